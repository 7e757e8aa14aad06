/*
 * Event response that sets the assigned GameObject active or inactive according to enable, and
 * skips when none is assigned.
 */
using UnityEngine;

public class ActionToggleGameObject : EventResponderAction {

	public GameObject gameObjectTarget;

	public bool enable;

	public override void Act(ref EntityEventArgs args) {

		if(gameObjectTarget == null)
		{
			return;
		}

		gameObjectTarget.SetActive(enable);
	}

}
