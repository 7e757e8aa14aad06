/*
 * Radar skill: a successful use copies the skill's duration into radarTime and plays the radar
 * sound. Configure stores the tank and skill id and also reads the duration, so Initialize must
 * have run first.
 */
using UnityEngine;

public class SkillRadar : Skill {

	[Tooltip ("The Radar Duration")] public float radarTime;
	[Tooltip ("Radar Update Rate In Seconds")] public float radarUpdateRate;

	protected AgentTank tank;
	protected string firedBySkill;

	void Awake() {
		gameObject.layer = 15; // Layer 15 makes the physics manager ignore collisions between this and the player
	}
	
	public override bool Use() 
	{
		if (base.Use()) 
		{
			radarTime = _skillDat.duration;
			if(skillSound != null)
            {
	            skillSound.PlaySound(SkillSFX.Radar);
            }
            else
            {
	            Debug.LogError("skillSound not found.\n");
            }
			return true;
		}
		return false;
	}
	public void Configure(AgentTank tank, string skillID, float power) 
	{
		this.tank = tank;
		firedBySkill = skillID;
		// _skillDat is set only in Initialize; calling Configure before it throws a
		// NullReferenceException.
		radarTime = _skillDat.duration;
	}
	
}
