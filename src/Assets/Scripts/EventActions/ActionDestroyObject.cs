/*
 * Event response that destroys the assigned object, ignoring the event arguments.
 */
using UnityEngine;

public class ActionDestroyObject : EventResponderAction
{
	public GameObject ObjectToDestroy;

	public override void Act(ref EntityEventArgs args)
	{
		Destroy(ObjectToDestroy);
	}
}
