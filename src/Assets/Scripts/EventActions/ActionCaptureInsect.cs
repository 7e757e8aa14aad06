using UnityEngine;

public class ActionCaptureInsect : EventResponderAction
{
    public override void Act(ref EntityEventArgs args)
    {
        string targetGUID = args.eventReceiverGUID;
        // The insect is looked up from the receiver GUID. The sender is only used as the origin of
        // the broadcast.
        GameEntity target = GameEntity.EntityWithGUID(targetGUID);

        //Run checks to see if this is actually an insect worth capturing
        if (target)
        {
            if(target is AgentInsect)
            {
                AgentInsect insect = target as AgentInsect;

                if (insect.druggedBy != null)
                {
                    // Capture needs a drugger of one of these four actor types; any other drugger
                    // leaves the insect alone.
                    if(insect.druggedBy.actorType == ActorType.localHuman ||
                        insect.druggedBy.actorType == ActorType.remoteHuman ||
                        insect.druggedBy.actorType == ActorType.local ||
                        insect.druggedBy.actorType == ActorType.remoteCPUTank)
                    {
                        //let itself and the other world in the scene know this is happening
                        EntityEvents.BroadcastEntityEvent(GameEntity.EntityWithGUID(args.senderGUID), new EntityEventArgs(args.senderGUID, EFEvent.OnCaptureInsect, args.eventReceiverGUID));

                        // The stage is notified before the entity is destroyed, so it still sees a
                        // live insect.
                        Stage.instance.OnInsectCollected(insect);
                        GameEntity.DestroyEntity(insect);
                    }
                }
            }
        }
    }
}
