/*
 * Spawns a copy of the assigned prefab when triggered, or logs an error and stops if no prefab is
 * set.
 */
using UnityEngine;

public class ActionInstantiatePrefab : EventResponderAction {

	public GameObject prefabToInstantiate;
	public bool ChildToParentOfThisAction;
	public bool InstantiateAtThisLocation;

	public override void Act(ref EntityEventArgs args) {
		if(prefabToInstantiate == null)
		{
			Debug.LogError("prefabToInstantiate is null");
			return;
		}

		// Parenting wins if both flags are set: the copy goes under this object's parent at the
		// prefab's local offset, and this location is ignored.
		if(ChildToParentOfThisAction) {
			Instantiate(prefabToInstantiate, transform.parent);
		} else if(InstantiateAtThisLocation) {
			Instantiate(prefabToInstantiate, transform.position, transform.rotation);
		} else {
			Instantiate(prefabToInstantiate);
		}
	}
}
