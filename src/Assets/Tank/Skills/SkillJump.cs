/*
 * Jump skill: after base.Use accepts the use, the tank loses control for controlLossDuration while
 * its TankDriver applies the upward force, falloff and time set below, and the jump sound plays.
 */
using UnityEngine;

using com.ootii.Actors;

public class SkillJump : Skill {

	public float controlLossDuration;

	private TankDriver _TankDriver;

	[Header ("The force applied each frame to the upwards axis")] public float jumpForce;
	[Header ("How much to reduce the upward force each frame")] public float falloffSize;
	[Header("How long to apply the jump force.")] public float jumpTime;

	public override bool Use(){
        if(base.Use()){
			// controlLossDuration is independent of jumpTime, so control can return before or
			// after the force stops.
			_tank.LoseControl(controlLossDuration);
			_TankDriver = _tank.GetComponent<TankDriver>();
			//tank jump
			_TankDriver.Jump(jumpForce, falloffSize, jumpTime);
			if(skillSound != null)
           	{
	           	skillSound.PlaySound(SkillSFX.Jump);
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
