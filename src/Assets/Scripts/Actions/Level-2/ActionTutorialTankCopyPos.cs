/*
 * Makes the local player's tank copy a target Transform's world position through a
 * CopyWorldPosition component, adding one only if the tank has none.
 */
using UnityEngine;
using com.ootii.Actors;

public class ActionTutorialTankCopyPos : EventResponderAction {
	public Transform copyPosTarget;
	public bool includeRotation;
	public override void Act(ref EntityEventArgs args)
	{
		var agentTank = (AgentTank)Stage.instance.localHumanActor.mainAgent;
		var actorController = agentTank.GetComponent<ActorController>();
		
		CopyWorldPosition copyPos = agentTank.gameObject.GetComponent<CopyWorldPosition>();
		if (copyPos == null) {
			copyPos = agentTank.gameObject.AddComponent<CopyWorldPosition>();
		}
		copyPos.target = copyPosTarget;
		// Rotation copying is only ever switched on here, so earlier settings stay when
		// includeRotation is false.
		if (includeRotation) {
			copyPos.copyRotationX = true;
			copyPos.copyRotationY = true;
			copyPos.copyRotationZ = true;
		}
		copyPos.lateUpdate = false;

	}
}
