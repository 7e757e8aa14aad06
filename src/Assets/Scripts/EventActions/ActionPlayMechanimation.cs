/*
 * Jumps an Animator straight into the state named after the assigned clip. Nothing happens unless
 * both references are set.
 */
using UnityEngine;

public class ActionPlayMechanimation : EventResponderAction {

    public Animator animationComponent;

    public AnimationClip animationClip;

    public override void Act(ref EntityEventArgs args) {
        if(animationComponent != null && animationClip != null)
        {
            animationComponent.Play(animationClip.name);
        }
    }


}
