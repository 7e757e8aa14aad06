/*
 * Agent of unknown type whose unit ID is OtherUnitIDs.NPC as a string.
 */
using UnityEngine;
using BehaviourMachine;

public class AgentNPC : Agent 
{
	public override AgentType agentType
	{
		get { return AgentType.Unknown; }
	}

	public override string GetUnitID()
	{
		return OtherUnitIDs.NPC.ToString();
	}
}
