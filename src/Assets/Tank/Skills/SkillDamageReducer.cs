/*
 * Shield skill: enabling the component, as Use does, shows the shield meshes and plays its sound,
 * and disabling it when the duration ends hides them. While enabled, Tank_OnDamage returns a
 * negative adjustment to the incoming damage.
 */
using UnityEngine;

public class SkillDamageReducer : Skill {

	[SerializeField] private GameObject meshes;
    public bool reduceToPercentage;
    public float reduceValue;
    public event EntityEvent OnDamagedReduced;

    void OnEnable() {
		meshes.SetActive(true);
		// skillSound is created in Initialize, so an enable that comes before it takes the logging
		// branch.
		if(skillSound != null)
        {
	        skillSound.PlaySound(SkillSFX.Shield);
        }
        else
        {
	        Debug.LogError("skillSound not found.\n");
        }
    }

    void OnDisable() {
	    meshes.SetActive(false);
    }

    public override float Tank_OnDamage(GameEntity sourceEntity, string sourceSkillID, float damageAmount) {
        if (!enabled) {
            return 0.0f;
        }
        if (reduceToPercentage)
        {
            // reduceValue is a multiplier here: 100 damage with 0.25 gives 25 final damage and
            // returns -75.
            float finalDamage = damageAmount * reduceValue;
            float reflectedDamage = finalDamage - damageAmount;

            if (OnDamagedReduced != null) // nothing listens in the game
            OnDamagedReduced(_tank, new EntityEventArgs(_tank, EFEvent.OnDamageReducedTo, null, null, 0, reflectedDamage));
            return finalDamage - damageAmount;
        }
        else
        {
            // reduceValue is a flat amount here and the result is always -reduceValue, so 100
            // damage with 20 returns -20, and so does 10 damage.
            float reflectedDamage = damageAmount - reduceValue;
            return reflectedDamage - damageAmount;
        }
    }
}
