/*
 * Slash skill: a use shows the blades, enables the damage trigger, restarts the slash animation
 * and starts a timer of the skill's duration. Each targettable object entering the trigger takes
 * power damage once per use. When the timer runs out, Update hides the blades and disables the
 * trigger.
 */
using UnityEngine;

public class SkillSlash : Skill
{

    [Tooltip("Slash damage amount")]
    public float power;

    public BoxCollider DamageCollider;

    public GameObject slashingBlades;
    public Animator slash;

    float _slashTimeRemaining;
    System.Collections.Generic.List<GameObject> _slashed = new System.Collections.Generic.List<GameObject>(); // what this slash has hurt, once each
    public override bool Use()
    {
        if (base.Use())
        {
            slashingBlades.SetActive(true);

            DamageCollider.enabled = true;
            _slashed.Clear();
            _slashTimeRemaining = _skillDat.duration;
            // Layer -1 and normalized time 0 restart the Slash state from its beginning, even if
            // it is already playing.
            slash.Play("Slash", -1, 0f);

            if (skillSound != null)
            {
                skillSound.PlaySound(SkillSFX.Slash);
            }
            else
            {
                Debug.LogError("skillSound not found.\n");
            }

            return true;
        }

        return false;
    }

    void Update()
    {
        if (_slashTimeRemaining > 0)
        {
            _slashTimeRemaining -= Time.deltaTime;
            if (_slashTimeRemaining <= 0)
            {
                Stop();
            }
        }

    }

    void Stop()
    {
        DamageCollider.enabled = false;
        slashingBlades.SetActive(false);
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
        // The list is cleared on each use, so an object is hurt at most once per slash.
        if (_slashed.Contains(go)) return;
        _slashed.Add(go);

        var targettable = go.GetComponent<ITargettable>();

        if (targettable != null)
        {
            _tank.SendDamage(targettable, _skillDat.id, power);
        }
    }
}
