/*
 * Ram skill: a successful use enables a trigger collider for the skill's duration and tells the
 * tank's driver to ram for that same time. Each targettable object the collider touches takes
 * power damage, once per use. While the timer runs, damage aimed at the tank is answered with a
 * huge negative adjustment. When the timer reaches zero, Update disables the collider.
 */
using UnityEngine;
using com.ootii.Actors;

public class SkillRam : Skill
{
    [Tooltip("Ram damage amount")]
    public float power;



    TankDriver _TankDriver;

    public BoxCollider RamCollider;

    float _ramTimeRemaining;
    System.Collections.Generic.List<GameObject> _hit = new System.Collections.Generic.List<GameObject>(); // what this use has hurt, once each

    public override bool Use()
    {
        if (base.Use())
        {
            RamCollider.enabled = true;
            // Cleared on each use, so a target hit in an earlier ram can be hit again.
            _hit.Clear();
            _ramTimeRemaining = _skillDat.duration;

            _TankDriver = _tank.GetComponent<TankDriver>();
            _TankDriver.Ram(_skillDat.duration);

            if (skillSound != null)
            {
                skillSound.PlaySound(SkillSFX.Ram);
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

        if (_ramTimeRemaining > 0)
        {
            //don't take damage during ram
            return -1e10f;
        }

        return 0;
    }

    void Update()
    {
        if (_ramTimeRemaining > 0)
        {
            _ramTimeRemaining -= Time.deltaTime;
            if (_ramTimeRemaining <= 0)
            {
                Stop();
            }
        }

    }

    void Stop()
    {
        RamCollider.enabled = false;
    }

    void OnTriggerEnter(Collider collision)
    {
        GameObject go = null;
        // Using the rigidbody's object means a target built from several colliders is counted
        // once.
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
