/*
 * Clears the on flag of every GameEntity component on each listed GameObject, skipping a null or
 * empty array.
 */
using UnityEngine;

public class ActionTurnOffEntities : EventResponderAction {
	public GameObject[] gameObjectsWithEntities;
	public override void Act(ref EntityEventArgs args)
	{
		if(gameObjectsWithEntities == null || gameObjectsWithEntities.Length <= 0)
			return;

		for(int i=0; i < gameObjectsWithEntities.Length; i++)
		{
			// Null slots are skipped so one missing reference does not stop the rest of the array
			// from being processed.
			if(gameObjectsWithEntities[i] == null)
				continue;

			// Find and turn off each GameEntity component
			var entities = gameObjectsWithEntities[i].GetComponents<GameEntity>();
			if(entities == null)
				continue;

			for(int j=0; j < entities.Length; j++)
			{
				entities[j].on = false;
			}
		}
	}
}
