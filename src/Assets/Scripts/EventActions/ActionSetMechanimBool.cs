/*
 * Sets the named Animator bool parameter to val when triggered, and skips quietly if no Animator
 * is assigned.
 */
using UnityEngine;

public class ActionSetMechanimBool : EventResponderAction {

    public Animator animationComponent;

    public string boolName;

    public bool val;

    public override void Act(ref EntityEventArgs args) {
        if(animationComponent != null)
        {
            animationComponent.SetBool(boolName, val);
        }
    }


}
