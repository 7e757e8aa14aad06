/*
 * Stands in for a human actor driven from another client: it reads vertical and horizontal input
 * from the Photon stream and switches each agent it receives to remote control.
 */
using UnityEngine;

public class ActorHumanRemote : ActorHuman
{
	private float horizontalInput;

	private float verticalInput;

	public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (!stream.isWriting)
		{
			// Reads only when at least two values arrived, vertical first, then horizontal.
			if (stream.Count >= 2)
			{
				this.verticalInput = (float)stream.ReceiveNext();
				this.horizontalInput = (float)stream.ReceiveNext();
			}
		}
	}

	private void UpdateInputs()
	{
		if (this.mainAgent != null && (this.mainAgent as AgentTank).canBeControlled)
		{
			Debug.Log("Input to extrapolate from is : " + this.horizontalInput + ", " + this.verticalInput);
		}
	}

	public override void OnMadeOwnerOf(GameEntity entity)
	{
		base.OnMadeOwnerOf(entity);
		if (entity is Agent)
		{
			(entity as AgentTank).SetRemoteController();
		}
	}
}
