/*
 * Dive attack. Use looks for the closest hostile NPC below the tank within radius, falls back to a
 * passive one, and only then spends the skill; the tank loses control while TankDriver dives it at
 * the target. Update watches the vertical gap to the target, and once it is under 2 units it calls
 * AboutToCrash exactly once, which raises OnAboutToSmash and damages everything within 12 units.
 * The three flags are reset on each Use, so one dive triggers one crash.
 */
using UnityEngine;

using com.ootii.Actors;

public partial class SkillDiveBomb : Skill {

	public float controlLossDuration;
    public event EntityEvent OnAboutToSmash;

    private TankDriver _TankDriver;
    private Vector3 difference;

	[Header ("The force applied each frame to the upwards axis")] public float jumpForce;
	[Header ("How much to reduce the upward force each frame")] public float falloffSize;
	[Header("How long to apply the jump force.")] public float jumpTime;
    public float radius;
    public LayerMask layers;
    public float power;

    public ITargettable targetHostile;
    public ITargettable targetPassive;
    public ITargettable target;

    private bool diveBoom = false;
    private bool crashed = false;
    private bool used = false;

    public override bool Use(){
        // Both searches always run, and a hostile target wins even when a passive one is closer.
        targetHostile = Agent.GetClosestTargetInSightAndBelow(5.0f, transform, Vector3.up, 360f, radius, Vector3.up, layers.value, this._tank.owner, false, TargettableType.NPCHostile);
        targetPassive = Agent.GetClosestTargetInSightAndBelow(5.0f, transform, Vector3.up, 360f, radius, Vector3.up, layers.value, this._tank.owner, false, TargettableType.NPCPassive);
        if (targetHostile != null)
        {
            target = targetHostile;
        }
        else if (targetPassive != null)
        {
           target = targetPassive;
        }
        else
        {
            // Returning before base.Use leaves the cooldown untouched and broadcasts nothing.
            Debug.Log("no suitable targets, going to return false to save your skill use");
            return false;
        }

        diveBoom = false;
        used = false;
        crashed = false;

        if (base.Use()){
			_tank.LoseControl(controlLossDuration);
			_TankDriver = _tank.GetComponent<TankDriver>();
            // used becomes true only after base.Use succeeds, so a use refused by cooldown starts
            // no crash watch, although target has already been replaced.
            used = true;
			_TankDriver.DiveBomb(transform, target );
            if(skillSound != null)
           	{
	           	skillSound.PlaySound(SkillSFX.DiveBomb);
           	}
           	else
           	{
	           	Debug.LogError("skillSound not found.\n");
           	}
           return true;
        }
        return false;
	}
    /// <summary>
    /// This Update replaces Skill's private one, so the base duration check and SkillUpdate do not
    /// run for this skill.
    /// </summary>
    private void Update()
    {
        if (used && !diveBoom)
        {
            difference = this.transform.position - target.transform.position;
            // Only the vertical gap counts: a tank 1.5 units above or below the target triggers
            // the crash at any horizontal distance.
            float height = Mathf.Abs(difference.y);
            
            if (height < 2)
            {
               diveBoom = true;
            }
        }

        if (diveBoom && !crashed)
        {
            AboutToCrash();
            crashed = true;
        }
}
    public void AboutToCrash()
    {
        
        if (OnAboutToSmash != null) // nothing listens in the game
            OnAboutToSmash(_tank, new EntityEventArgs(_tank, EFEvent.Other, null, null, 0, 0));
        // The crash radius is fixed at 12, separate from the radius field used to find targets,
        // and the sphere checks every layer rather than the layers mask.
        DiveCrashZone(transform.position,12);
    }

    public void DiveCrashZone(Vector3 center, float radius)
    {
        Collider[] hitColliders = Physics.OverlapSphere(center, radius);
        System.Collections.Generic.List<GameObject> hurt = new System.Collections.Generic.List<GameObject>(); // a target with several colliders is hurt once
        int i = 0;
        while (i < hitColliders.Length)
        {
            // Colliders are grouped by their rigidbody's object when they have one, otherwise by
            // their own object.
            GameObject go = hitColliders[i].attachedRigidbody != null ?
            hitColliders[i].attachedRigidbody.gameObject : hitColliders[i].gameObject;
            if (!hurt.Contains(go))
            {
                hurt.Add(go);
                DoDamage(go, transform.position, power);
            }

            
            i++;
        }
    }

    void DoDamage(GameObject hitObj, Vector3 atWorldPos, float damageAmount)
    {

        ITargettable target = hitObj.GetComponent<ITargettable>();
        // The tank's own colliders fall inside the sphere too; comparing GUIDs keeps it from
        // damaging itself.
        if (target != null && target.GUID != this._tank.GUID)
        {

            _tank.SendDamage(target, this._skillDat.id, damageAmount);
           

        }
    }
}
