/*
 * Base for stage event actions; Act does nothing until a subclass overrides it.
 */
using UnityEngine;

public class EventResponderAction : MonoBehaviour {
	
	public float delay;

	public virtual void Act(ref EntityEventArgs args)
	{
		
	}
}
