/*
 * Twin flamethrower skill. Initialize nudges both emitters to fit the tank model named by its
 * prefix and hands every FlamethrowDamager underneath it the tank, the skill id and
 * powerPerSecond. Use turns the flame objects on and starts a countdown of the skill's duration.
 * This class's own Update, which replaces Skill's, turns the flames off when the countdown reaches
 * zero.
 */
using UnityEngine;

public class SkillFlameThrower : Skill
{

	[Tooltip ("The Power Per Second Of Each Flamethrower")] public float powerPerSecond;
	public GameObject flameTLeft, flameTRight;
	public GameObject flamesL,flamesR;

	float _flameTimeRemaining;

	public override void Initialize(AgentTank tank, SkillData skillData) {
		base.Initialize(tank, skillData);

		// Move the flamethrower to model
		
		if (_tank.name.StartsWith("Tank_M1A2"))
		{
			// These are world-space shifts along x: M1A2 tanks move both emitters 0.525 toward
			// negative x and Type90A tanks 0.575 toward positive x, and each further Initialize
			// call shifts them again.
			Vector3 FTMRAdjust = new Vector3(0.525f,0,0);
			flameTLeft.transform.position -= FTMRAdjust;
			flameTRight.transform.position -= FTMRAdjust;
		}
		if (_tank.name.StartsWith("Tank_Type90A"))
		{
			Vector3 FT90Adjust = new Vector3(-0.575f,0,0);
			flameTLeft.transform.position -= FT90Adjust;
			flameTRight.transform.position -= FT90Adjust;
		}
		
		// Passing true also configures damagers under flame objects that are still inactive.
		FlamethrowDamager[] flameDamagers = GetComponentsInChildren<FlamethrowDamager>(true);
		for (int i = 0; i < flameDamagers.Length; i++) {
			flameDamagers[i].Configure(tank, skillData.id, powerPerSecond);
		}
	}

	public override bool Use () {
		if (base.Use()) 
		{
			flamesL.SetActive(true);
			flamesR.SetActive(true);
			_flameTimeRemaining = _skillDat.duration;
			
			if(skillSound != null)
           	{
	           	skillSound.PlayLoopSound(SkillSFX.FlameThrower, _skillDat.duration);
           	}
           	else
           	{
	           	Debug.LogError("skillSound not assigned.\n");
           	}
			return true;
		}
		return false;
	}


	void Stop () {
		flamesL.SetActive(false);
		flamesR.SetActive(false);
	}

	void Update() {

		if (_flameTimeRemaining > 0.0f) {
			_flameTimeRemaining -= Time.deltaTime;
			if (_flameTimeRemaining <= 0.0f) {
				Stop();
			}
		}
	}
}
