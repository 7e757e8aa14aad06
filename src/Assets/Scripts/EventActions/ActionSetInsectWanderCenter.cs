/*
 * Sets the receiving Agent's wander_center blackboard value to the position of newWanderCenter.
 */
using UnityEngine;
using BehaviourMachine;

public class ActionSetInsectWanderCenter : EventResponderAction
{
    public Transform newWanderCenter;

    public override void Act(ref EntityEventArgs args)
    {
        GameEntity gameEntityTarget = GameEntity.EntityWithGUID(args.eventReceiverGUID);
        if (gameEntityTarget != null && gameEntityTarget is Agent)
        {
            Agent insect = (Agent)gameEntityTarget;
            // Stores a snapshot of the current position, so later moves of newWanderCenter are not
            // followed.
            insect.ChangeBlackboardValue("wander_center", new ConcreteVector3Var(newWanderCenter.position));
        }
    }
}
