/*
 * Fires the named Animator trigger parameter when triggered, if an Animator is assigned.
 */
using UnityEngine;

public class ActionSetMechanimTrigger : EventResponderAction {

    public Animator animationComponent;

    public string triggerName;

    public override void Act(ref EntityEventArgs args) {
        if(animationComponent != null)
        {
            animationComponent.SetTrigger(triggerName);
        }
    }


}
