/*
 * Flying insect variant: its nav agent drives position and rotation, any tank squish contact deals
 * its full max HP, and on death a separate collider on the dead-insect layer is enabled.
 */
using UnityEngine;
using BehaviourMachine;

public class AgentInsectFlying : AgentInsect 
{
	[Header("AgentInsectFlying")]
	public GameObject fallFromSkyCollider;

	protected override void Awake()
	{
		base.Awake();
		
		if(this.navAgent != null)
		{
			navAgent.updatePosition = true;
			navAgent.updateRotation = true;
		}
	}
	
	protected override void OnTankSquishingContinues(Agent agent)
	{
		if(agent is AgentTank)
		{
			Damage(agent, "crush0", this.maxHP);
		}
	}

	protected override void OnDeath ()
	{
		base.OnDeath ();

		fallFromSkyCollider.SetActive(true);
		fallFromSkyCollider.GetComponent<Collider>().enabled = true;
		fallFromSkyCollider.layer = Constants.layerDeadInsect;

		GetRigidbody().isKinematic = false;
		navAgent.enabled = false;

	}
}
