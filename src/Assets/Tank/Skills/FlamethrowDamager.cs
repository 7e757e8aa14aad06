/*
 * Damages whatever stays inside a flame's trigger collider, on behalf of the tank and skill set by
 * Configure. Configure must run before any overlap because damage is routed through
 * tank.SendDamage. OnTriggerStay hits the rigidbody's object, or the collider's own object, once
 * the reload window has passed.
 */
using UnityEngine;

public class FlamethrowDamager : MonoBehaviour {

	[Tooltip ("The damage done per tick")] public float power;
	[Tooltip ("The wait time for the next tick")] public float reloadTime;

	protected Collider thisCollider;
	protected AgentTank tank;
	protected string firedBySkill;
	protected bool canDamage;
	protected float nextDmgTick;

	void Awake() {
		gameObject.layer = 15; // Layer 15 makes the physics manager ignore collisions between this and the player
		thisCollider = GetComponent<Collider>();
	}

	void OnEnable() {
		canDamage = true;
	}

	public void Configure(AgentTank tank, string skillID, float power) {
		this.tank = tank;
		firedBySkill = skillID;
		this.power = power;
		canDamage = true;
	}

	public void StopFireParticleEffects () 
	{
		ParticleSystem[] parts = GetComponentsInChildren<ParticleSystem> ();
		foreach(ParticleSystem part in parts)
		{
			part.Stop ();
		}
	}

	void DoDamage(GameObject hitObj) 
	{
	    // One shared timer covers all colliders, so a hit on any object, even one without
	    // ITargettable, makes every other overlapping object wait; the strict comparison in
	    // OnTriggerStay allows at most one hit per physics step even when reloadTime is 0.
	    nextDmgTick = Time.time + reloadTime;
		ITargettable target = hitObj.GetComponent<ITargettable>();
		if (target != null) 
		{
			// Power is scaled per physics step; with power 50 and a fixedDeltaTime of 0.02 each
			// hit deals 1.
			tank.SendDamage(target, firedBySkill, power * Time.fixedDeltaTime);
		}
	}
    void OnTriggerStay(Collider collision)
    {
        if (canDamage && (Time.time > nextDmgTick))
        {
            GameObject go = collision.attachedRigidbody != null ?
            collision.attachedRigidbody.gameObject : collision.gameObject;
            DoDamage(go);
        }
    }
}
