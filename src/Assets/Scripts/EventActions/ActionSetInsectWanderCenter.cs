using UnityEngine;
using BehaviourMachine;

public class ActionSetInsectWanderCenter : EventResponderAction
{
    public Transform newWanderCenter;

    public override void Act(ref EntityEventArgs args)
    {
        GameEntity gamegameEntityTarget = GameEntity.EntityWithGUID(args.eventReceiverGUID);
        if (gamegameEntityTarget != null && gamegameEntityTarget is Agent)
        {
            Agent insect = (Agent)gamegameEntityTarget;
            insect.ChangeBlackboardValue("wander_center", new ConcreteVector3Var(newWanderCenter.position));
        }
    }
}
