/*
 * Turns on the single target GameObject, then every object in the targets array, when the event
 * fires. Either one may be left empty.
 */
using UnityEngine;

public class ActionEnableGO : EventResponderAction {

	[Space]
	public GameObject target;

	[Header("Optional: specify array")]
	[Space]
	public GameObject[] targets;

	public override void Act(ref EntityEventArgs args) {
		if(target != null)
		{
			target.SetActive(true);
		}

		if(targets != null && targets.Length > 0)
		{
			for(int i = 0; i < targets.Length; i++)
			{
				targets[i].SetActive(true);
			}
		}
	}
}
