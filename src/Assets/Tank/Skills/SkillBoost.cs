/*
 * Once base.Use accepts the use, asks the tank's TankDriver for a boost lasting the skill's
 * duration and plays the boost sound.
 */
using UnityEngine;

using com.ootii.Actors;

public class SkillBoost : Skill {

	private TankDriver _TankDriver;
	public float boostPercentage;

	private float _boostTimeRemaining;

	public override bool Use(){
        if(base.Use()){
			// The driver is looked up on every use; boostPercentage is a whole percent, so 25
			// reaches Boost as 0.25.
			_TankDriver = _tank.GetComponent<TankDriver>();
			//tank boost 
			_TankDriver.Boost(_skillDat.duration,boostPercentage/100f);
			if(skillSound != null)
           	{
	           	skillSound.PlaySound(SkillSFX.Boost);
           	}
           	else
           	{
	           	Debug.LogError("skillSound not found.\n");
           	}
           return true;
        }
        return false;
	}
}
