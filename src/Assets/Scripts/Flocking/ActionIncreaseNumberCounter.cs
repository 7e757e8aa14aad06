/*
 * Event response that adds amount (default 1) to the named count on target, skipped when target is
 * missing or its on flag is false.
 */
using UnityEngine;

public class ActionIncreaseNumberCounter : EventResponderAction {

	public EntityNumberCounter target;

	public string counterName;

	public int amount = 1;

	public override void Act(ref EntityEventArgs args) {

		if (target != null && target.on)

			target.IncreaseCount (counterName, amount);

	}
}
