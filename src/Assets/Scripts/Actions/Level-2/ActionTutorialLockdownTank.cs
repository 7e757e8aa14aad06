/*
 * Locks or unlocks the local player's tank through its ActorController, with one toggle for all
 * three position axes and one for all three rotation axes.
 */
using UnityEngine;
using com.ootii.Actors;

public class ActionTutorialLockdownTank : EventResponderAction {
	public bool engagePositionLock = true;
	public bool engageRotationLock = true;
	public override void Act(ref EntityEventArgs args)
	{
		var agentTank = (AgentTank)Stage.instance.localHumanActor.mainAgent;	
		var actorController = agentTank.GetComponent<ActorController>();

		// Both toggles default to true, so an unchanged action freezes the tank completely.
		actorController.FreezePositionX = engagePositionLock;
		actorController.FreezePositionY = engagePositionLock;
		actorController.FreezePositionZ = engagePositionLock;

		actorController.FreezeRotationX = engageRotationLock;
		actorController.FreezeRotationY = engageRotationLock;
		actorController.FreezeRotationZ = engageRotationLock;
	}
}
