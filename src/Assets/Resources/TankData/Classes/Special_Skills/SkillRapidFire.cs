/*
 * Rapid fire skill: a use shortens the reload time of every weapon controller under the tank by
 * FireRateReducePercent for the skill's duration. When the timer runs out, Update puts back the
 * reload times cached on the first use.
 */
using UnityEngine;

public class SkillRapidFire : Skill
{

    public float FireRateReducePercent;

    GenericWeaponController[] weapons;
    float[] oldFireRate;


    float _rapidFireTimeRemaining;
    int index;

    public override bool Use()
    {
        if (base.Use())
        {
            _rapidFireTimeRemaining = _skillDat.duration;
            if (weapons == null)
            {
                // Looked up once, including inactive children; the reload times cached here are
                // the values the timer restores.
                weapons = _tank.GetComponentsInChildren<GenericWeaponController>(true);

                oldFireRate = new float[weapons.Length];
                for(int i = 0; i < oldFireRate.Length; i++)
                {
                    oldFireRate[i] = weapons[i].reloadTime;
                }
            }

            ChangeFireRate();

            if (skillSound != null)
            {
                skillSound.PlayLoopSound(SkillSFX.RapidFire, _skillDat.duration);
            }
            else
            {
                Debug.LogError("skillSound not found.\n");
            }


            return true;
        }

        return false;
    }


    void ChangeFireRate()
    {
        for (int i = 0; i < weapons.Length; i++)
        {
            // Example: a reload time of 2 with FireRateReducePercent 25 becomes 2 - 0.5 = 1.5.
            weapons[i].reloadTime = weapons[i].reloadTime - (weapons[i].reloadTime * FireRateReducePercent / 100f);
        }
    }
    void Update()
    {
        if (_rapidFireTimeRemaining > 0)
        {
            _rapidFireTimeRemaining -= Time.deltaTime;
            if (_rapidFireTimeRemaining <= 0)
            {
                // Restoring from the cache, rather than reversing the percentage, gives back the
                // exact original values.
                for (int i = 0; i < weapons.Length; i++)
                {
                    weapons[i].reloadTime = oldFireRate[i];
                }
            }
        }
    }
}
