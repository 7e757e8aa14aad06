/*
 * Raises onUpdateTick every frame in which the entity is on and has a subscriber, with no agent
 * attached.
 */
using UnityEngine;

// triggers once every update
public class EntityTriggerEveryGameTick : GameEntity {

	public event EntityEvent onUpdateTick;

    #region monobehaviors + event callers
    void Update() {
        if (!on) {
            return;
        }
		if (onUpdateTick != null) {
			onUpdateTick(this, new EntityEventArgs(
				this,
				EFEvent.Other));
		}
	}
    #endregion
}
