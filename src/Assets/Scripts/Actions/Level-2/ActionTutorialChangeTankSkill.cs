/*
 * Replaces the local player's tank skills, passing null for each of the three slots whose toggle
 * is off.
 */
using UnityEngine;

public class ActionTutorialChangeTankSkill : EventResponderAction {
	public bool attackSkillOn;
	public string attackSkillID;
	public bool defenseSkillOn;
	public string defenseSkillID;
	public bool utilitySkillOn;
	public string utilitySkillID;
	public override void Act(ref EntityEventArgs args)
	{
		// The cast assumes the main agent is an AgentTank; any other type throws.
		var agentTank = (AgentTank)Stage.instance.localHumanActor.mainAgent;
		agentTank.ReplaceSkills(attackSkillOn ? attackSkillID : null,
		                defenseSkillOn ? defenseSkillID : null, 
		                utilitySkillOn ? utilitySkillID : null);
	}
}
