/*
 * On a successful use, takes adrenalineReduce seconds off the cooldown of every skill in the
 * tank's activeSkills, including this one if it is listed, and plays the adrenaline loop for that
 * many seconds.
 */
using UnityEngine;

public class SkillAdrenaline : Skill {

    public float adrenalineReduce;

	public override bool Use(){
        if(base.Use ()){
           		// Null slots are skipped; every other skill restarts its cooldown from its
           		// remaining time minus adrenalineReduce.
           		for(int i = 0; i < _tank.activeSkills.Length; i++){ 
                    if(_tank.activeSkills[i] != null){
                        _tank.activeSkills[i].ReduceTimerAndStart(adrenalineReduce);
                      
               		}
                }
            skillSound.PlayLoopSound(SkillSFX.Adrenaline, adrenalineReduce);
                
            return true;
        }
        return false;
	}
}
