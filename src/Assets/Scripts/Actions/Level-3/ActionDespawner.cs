/*
 * Destroys the entity that received the event after removing every ITargettable under it, inactive
 * ones included, from the stage.
 */
using UnityEngine;

public class ActionDespawner : EventResponderAction {

	public override void Act(ref EntityEventArgs args)
	{
		GameEntity entity = GameEntity.EntityWithGUID(args.eventReceiverGUID);
		if(entity != null)
		{
			foreach(ITargettable target in entity.GetComponentsInChildren<ITargettable>(true))
			{	
				Stage.instance.RemoveITargettable(target);
			}
			GameEntity.DestroyEntity(entity);
		}

	}
}
