/*
 * Insect agent whose NavMeshAgent drives position and rotation, and whose reach comes from the
 * blackboard's attack_distance.
 */
using UnityEngine;
using BehaviourMachine;

public class AgentInsectClimbing : AgentInsect 
{
	protected override void Awake()
	{
		base.Awake();
		
		if(this.navAgent != null)
		{
			navAgent.updatePosition = true;
			navAgent.updateRotation = true;
		}
	}
	
	protected override void CalculateReach ()
	{
		_reach = blackboard.GetFloatVar("attack_distance", true).Value;
		Debug.Log("_reach: " + _reach);
		// An attack_distance of zero falls back to a reach of 10.
		if(_reach == 0.0f) _reach = 10.0f;
	}
}
