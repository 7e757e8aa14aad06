/*
 * Delayed area damage skill: a use starts a coroutine that waits timeWaitToDamage seconds. It then
 * damages every targettable object within swarmRadius of this object's position at that moment,
 * skipping the caster tank. Configure can set the firing tank, skill ID and power before use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillSuperBomb : Skill
{
    [Tooltip("How much damage will be done")]
    public float power;

    public float swarmRadius;
    public float timeWaitToDamage;

    protected AgentTank tank;

    //save which skill that fired this.
    protected string firedBySkill;
    protected string firedByGUID;

    void Awake()
    {
        gameObject.layer = 15;
    }

    public override bool Use()
    {
        if (base.Use())
        {
            // As a coroutine on this component, the pending blast stops if this object is
            // deactivated or destroyed during the wait.
            StartCoroutine(DelayThenDamage(timeWaitToDamage));

            if (skillSound != null)
            {
                skillSound.PlaySound(SkillSFX.Stun);
            }
            else
            {
                Debug.LogError("skillSound not found.\n");
            }


            return true;
        }

        return false;
    }

    public void Configure(AgentTank tank, string skillID, float power)
    {
        this.tank = tank;
        this.firedBySkill = skillID;
        this.power = power;
    }

    void BombZone(Vector3 center, float radius)
    {
        Collider[] hitColliders = Physics.OverlapSphere(center, radius);
        List<GameObject> hurt = new List<GameObject>(); // a target with several colliders is hurt once

        for (int i = 0; i < hitColliders.Length; i++)
        {
            GameObject go = null;
            if (hitColliders[i].attachedRigidbody != null)
            {
                go = hitColliders[i].attachedRigidbody.gameObject;
            }
            else
            {
                go = hitColliders[i].gameObject;
            }

            // Example: a target with a body collider and a turret collider both in range resolves
            // to one rigidbody object, so it takes power once, not twice.
            if (hurt.Contains(go)) continue;
            hurt.Add(go);
            DoDamage(go, transform.position, power);
        }
    }

    public void StopFireParticleEffects()
    {
        ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
        foreach (var particle in particleSystems)
        {
            particle.Stop();
        }
    }

    void DoDamage(GameObject hitObj, Vector3 atWorldPos, float damageAmount)
    {
        var targettable = hitObj.GetComponent<ITargettable>();
        if (targettable != null)
        {
            // Comparing GUIDs keeps the blast from hurting the tank that set it off.
            if (targettable.GUID != _tank.GUID)
            {
                _tank.SendDamage(targettable, _skillDat.id, damageAmount);
            }
        }
    }

    IEnumerator DelayThenDamage(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The centre is read after the delay, so the blast lands wherever this object is at that
        // point.
        BombZone(transform.position, swarmRadius);
    }
}
