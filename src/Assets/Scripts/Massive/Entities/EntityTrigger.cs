/*
 * Base trigger entity that moves onto the no-raycast entities layer after base setup.
 */
using UnityEngine;

// Please extend me
public class EntityTrigger : GameEntity {

    protected override void Awake() {
        base.Awake();
        gameObject.layer = Constants.layerEntitiesNoRaycast; // Trigger
    }
}
