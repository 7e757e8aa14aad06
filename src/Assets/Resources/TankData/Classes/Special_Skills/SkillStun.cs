/*
 * Area stun skill: a use gathers every collider within StunRadius of this object. For each one
 * whose object, or whose rigidbody's object, has an AgentInsect, it stuns that insect for
 * stunTime, or with onlySlow set slows it for stunTime at slowSpeed. Configure records the firing
 * tank and skill ID.
 */
using UnityEngine;

public class SkillStun : Skill
{

    [Tooltip("The length of the stun")]
    public float stunTime;
    [Tooltip("Radius of the Stun Sphere")]
    public float StunRadius;
    
    [Tooltip("Slow instead of Stun")]
    public bool onlySlow;
    [Tooltip("How Slow? % 0 ~ 1")]
    public float slowSpeed;



    protected AgentTank tank;

    //save which skill that fired this.
    protected string firedBySkill;
    
    protected bool canDamage = false;
    protected float nextDmgTick = 0;

    void Awake()
    {
        gameObject.layer = 15;
    }

    public override bool Use()
    {
        if (base.Use())
        {
            StunZone(transform.position, StunRadius);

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
    }

    void StunZone(Vector3 center, float radius)
    {
        // Colliders are not merged per target, so an insect with several colliders in range gets
        // one stun or slow call per collider.
        Collider[] hitColliders = Physics.OverlapSphere(center, radius);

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

            // Objects without an AgentInsect are passed on anyway and then ignored by Stun and
            // Slow.
            if (!onlySlow)
                Stun(go);
            else
                Slow(go);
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

    void Stun(GameObject target)
    {
        var insect = target.GetComponent<AgentInsect>();
        if (insect != null)
        {
            insect.Stun(stunTime);
        }
    }

    void Slow(GameObject target)
    {
        var insect = target.GetComponent<AgentInsect>();
        if (insect != null)
        {
            // The same stunTime sets how long the slow lasts; slowSpeed is the 0 to 1 value from
            // the tooltip.
            insect.Slow(stunTime, slowSpeed);
        }
    }

}
