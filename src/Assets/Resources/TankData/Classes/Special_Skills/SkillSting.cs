/*
 * Sting skill: a use only shows the shield and plays its animation, while Sting starts the
 * damaging phase. Sting raises an event, starts a timer of the skill's duration, enables the
 * shield trigger and tells the tank's driver to sting. While that timer runs, damage to the tank
 * gets a huge negative adjustment, and each targettable object entering the trigger takes power
 * damage once. When the timer ends, Update disables the trigger and plays the done animation.
 */
using UnityEngine;
using com.ootii.Actors;

public class SkillSting : Skill
{
    [Tooltip("Ram damage amount")]
    public float power;



    TankDriver _TankDriver;

    public GameObject Shield;
    public Collider ShieldCollider;

    public Animation slide;
    public Animator movement;

    float _stingTimeRemaining;
    System.Collections.Generic.List<GameObject> _hit = new System.Collections.Generic.List<GameObject>(); // what this use has hurt, once each

    //event to inform other components of what the skill is going to do
    public event EntityEvent OnAboutToSting;

    public override void Initialize(AgentTank tank, SkillData skillData)
    {
        // Base initialization runs first so _tank is set before its name is read.
        base.Initialize(tank, skillData);

        // This was due to a change to art. We can likely remove this when we more flushed out our vfx, but won't hurt for now.
        if (_tank.transform.name.StartsWith("Tank_M1A2"))
        {
            // Shifts the shield and its collider by half a unit along world x, only for tanks
            // whose object name starts with that prefix.
            Vector3 newPosition = new Vector3(.5f, 0f, 0f);
            Shield.transform.position += newPosition;
            ShieldCollider.transform.position += newPosition;
        }

    }

    public override bool Use()
    {
        if (base.Use())
        {
            Shield.SetActive(true);
            movement.Play("stingshield");
            if (skillSound != null)
            {
                skillSound.PlaySound(SkillSFX.Sting);
            }
            else
            {
                Debug.LogError("skillSound not found.\n");
            }

            return true;
        }

        return false;
    }

    public override float Tank_OnDamage(GameEntity sourceEntity, string sourceSkillID, float damageAmount)
    {
        if (!enabled)
            return 0;

        if (_stingTimeRemaining > 0)
        {
            //don't take damage during sting
            return -1e10f;
        }

        return 0;
    }

    void Update()
    {
        if (_stingTimeRemaining > 0)
        {
            _stingTimeRemaining -= Time.deltaTime;
            if (_stingTimeRemaining <= 0)
            {
                Stop();
            }
        }

    }

    void Stop()
    {
        ShieldCollider.enabled = false;
        movement.Play("done");
    }

    void Sting()
    {
        if (OnAboutToSting != null) // nothing listens in the game
            OnAboutToSting(_tank, new EntityEventArgs(_tank, EFEvent.Other, null, null, 0, 0f));


        _stingTimeRemaining = _skillDat.duration;
        ShieldCollider.enabled = true;
        // Cleared at each sting so every target can be hit again, but only once per sting.
        _hit.Clear();
        _TankDriver = _tank.GetComponent<TankDriver>();
        _TankDriver.Sting(_skillDat.duration);
    }

    void OnTriggerEnter(Collider collision)
    {
        GameObject go = null;
        if (collision.attachedRigidbody != null)
        {
            go = collision.attachedRigidbody.gameObject;
        }
        else
        {
            go = collision.gameObject;
        }
        if (_hit.Contains(go)) return;
        _hit.Add(go);

        var targettable = go.GetComponent<ITargettable>();

        if (targettable != null)
        {
            _tank.SendDamage(targettable, _skillDat.id, power);
        }
    }
}
