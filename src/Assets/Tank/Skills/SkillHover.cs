/*
 * After base.Use accepts the use, passes the inspector's hover settings to TankDriver.Hover and
 * loops the hover sound for hoverTime.
 */
using UnityEngine;

using com.ootii.Actors;

public class SkillHover : Skill {

	private TankDriver _TankDriver;
    [Header ("The rate the tank floats up and down: default 1")] public float hoverBobRate;
    [Header ("Max height for bob: default 0.03")] public float bobMax;
    [Header ("Min height for bob: default -0.03")] public float bobMin;
    /// <summary>
    /// The defaults in these headers are only labels; the fields start at 0 unless set in the
    /// inspector.
    /// </summary>
    [Header ("Hover Time")] public float hoverTime;
    [Header ("The height the tank hovers at: default 2.68")] public float hoverHeight;

    public override bool Use () {
		if (base.Use () )
		{
			_TankDriver = _tank.GetComponent<TankDriver> ();
            // hoverTime, not the skill data's duration, sets how long the hover and its sound
            // last, so the two can differ from the base duration timer.
            _TankDriver.Hover(hoverTime, hoverBobRate, bobMax, bobMin, hoverHeight);
			
			if(skillSound != null)
            {
	            skillSound.PlayLoopSound(SkillSFX.Hover, hoverTime);
            }
            else
            {
	            Debug.LogError("skillSound not assigned.\n");
            }
			return true;
		}
		return false;
	}
}
