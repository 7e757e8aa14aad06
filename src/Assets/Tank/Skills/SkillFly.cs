/*
 * After base.Use accepts the use, makes the TankDriver fly for the skill's duration and loops the
 * hover sound for the same time.
 */
using UnityEngine;

using com.ootii.Actors;

public class SkillFly : Skill {
	
	private TankDriver _TankDriver;

	public override bool Use () {
		if (base.Use () )
		{
			_TankDriver = _tank.GetComponent<TankDriver> ();
			_TankDriver.Fly (_skillDat.duration);
			
			if(skillSound != null)
            {
	            skillSound.PlayLoopSound(SkillSFX.Hover, _skillDat.duration);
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
