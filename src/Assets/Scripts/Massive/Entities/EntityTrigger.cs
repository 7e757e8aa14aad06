using UnityEngine;

// Please extend me
public class EntityTrigger : GameEntity {

    protected override void Awake() {
        base.Awake();
        gameObject.layer = 15; // Trigger
    }
}
