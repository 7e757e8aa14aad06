/*
 * Molt skill: for the skill's duration the tank loses control, shows MoltMesh, is hidden from the
 * camera, has its weapons disabled and heals continuously, while Tank_OnDamage returns a huge
 * negative adjustment. The countdown runs in this class's own Update, which replaces Skill's. When
 * it ends, Stop hides the mesh and passes 0 to the camera's hide call.
 */
using UnityEngine;

public class SkillMolt : Skill {

	public GameObject MoltMesh;
	public float healAmount;

	private float _moltTimeRemaining;

	public event EntityEvent OnMoltDeflect;

    public override bool Use(){
        if(base.Use()){
			_moltTimeRemaining = _skillDat.duration;
			_tank.LoseControl(_skillDat.duration);
			MoltMesh.SetActive(true);
			_tank.cameraDolley.ForceTankToHideForSeconds(_skillDat.duration);
			TurnOffWeapons();
			if(skillSound != null)
           	{
	           	skillSound.PlayLoopSound(SkillSFX.Molt, _skillDat.duration);
           	}
           	else
           	{
	           	Debug.LogError("skillSound not found.\n");
           	}
           return true;
        }
        return false;
	}

	void TurnOffWeapons()
	{
		_tank.DisableWeapons(_skillDat.duration);
	}
	void Update() {
	
		if (_moltTimeRemaining > 0.0f) {
			heal ();
			// Healing scales with frame time, so healAmount is per second: 10 over a 3-second molt
			// heals about 30.
			_moltTimeRemaining -= Time.deltaTime;
			if (_moltTimeRemaining <= 0.0f) {
				Stop();
			}
		}
	}

	void Stop() {

		MoltMesh.SetActive(false);
		_tank.cameraDolley.ForceTankToHideForSeconds( 0 );
	}

	void heal(){
		_tank.Heal(healAmount * Time.deltaTime);
	}

	public override float Tank_OnDamage(GameEntity sourceEntity, string sourceSkillID, float damageAmount) {
		if (!enabled) {
			return 0.0f; 
		}

		if (_moltTimeRemaining > 0.0f )
		{
			// -1e10 is returned whatever damageAmount is, while OnMoltDeflect reports the full
			// damageAmount.
			float percentAmount = -1e10f;
		
		if (OnMoltDeflect != null) // nothing listens in the game
		OnMoltDeflect(_tank, new EntityEventArgs(_tank, EFEvent.OnDamageReducedTo, null, null, 0, damageAmount) );
		
			return percentAmount;
		}	

		return 0.0f;
    }
}
