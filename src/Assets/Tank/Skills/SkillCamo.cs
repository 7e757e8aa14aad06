using UnityEngine;

public class SkillCamo : Skill {

    private float camoTime;

    void Awake() {
        gameObject.layer = 15; // Layer 15 makes the physics manager ignore collisions between this and the player
    }

	public override bool Use(){
        if(base.Use()){
            // Camo lasts the skill data duration, the same span the duration timer disables this
            // component after.
            camoTime = _skillDat.duration;
            _tank.ActivateCamo(camoTime);
            if(skillSound != null)
           	{
	           	skillSound.PlaySound(SkillSFX.Camouflage);
           	}
           	else
           	{
	           	// A missing sound is logged; the skill still counts as used.
	           	Debug.LogError("skillSound not found.\n");
           	}
            return true;
        }
        return false;
	}
}
