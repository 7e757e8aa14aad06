/*
 * Base behaviour for a fired projectile that damages what it hits. OnInstantiated reads the sender
 * GUID, skill and power from the instantiation data, stops the projectile colliding with the
 * sender and passes the values to Configure. Fire then sets the velocity, starts the lifetime
 * clock and marks the projectile live. The first trigger or collision while on and live clears
 * isLive, so DoDamage and OnHitObj run once per projectile. DoDamage hits either the struck object
 * or every target inside explosionRadius, applying DOT, stun and slow before the damage itself.
 * OnHitObj and OnTimedOut end in HideAndDestroyProjectile when autoBroken is set.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Collections; using UnityEngine; using System.Threading;

public class EntityProjectile : GameEntity {

	[Header("projectile settings")]
	[Tooltip("Speed of the projectile")]
	public float projectileVelocity = 250; //How fast the projectile moves
	[Tooltip("Acceleration of the projectile (as in the case of a rocket)")]
	public float acceleration;
	[Tooltip("Life time of the projectile. (Sec)")]
	public float lifeTime = 5.0f;
	[Tooltip("Prefab of the broken object.")]
	public GameObject brokenObject;
	/// <summary>
	/// When false, OnHitObj and OnTimedOut leave the projectile visible and in place.
	/// </summary>
	public bool autoBroken = true;

    [Tooltip("What layers to interact with")]
    public LayerMask hitLayerMask;

    [Tooltip("Explosion radius (0 = no explosion)")]
    public float explosionRadius;
    [Tooltip("Should the explosive effect from this projectile also damage the sender if nearby?")]
    public bool allowExplosionToSelfDmg;
    
    [Header("Special Damage Settings:")]
    #region specialDamageSettings
    [Tooltip("Add Fire DOT")]
    public bool fireDOT = false;
    [Tooltip("Add Poison DOT")]
    public bool poisonDOT = false;
    [Tooltip("Damage Over Time Duration")]
    public float skillDOTDuration = 1.0f;
    public GameObject fireDamager;
    public GameObject poisonDamager;

    public bool doStun;
    public bool doSlow;
    public float stunTime = 1.0f;
    public float slowTime = 1.0f;
    [Tooltip("How Much To Slow? 10 = 10% of normal speed")]
    public float percentageOfNormalSpeed = 0.5f;
    #endregion
    #region internalMembersVariables
    //internal stuff
    protected Rigidbody thisRigidbody;
    protected MeshRenderer[] thisRenderer;
    protected Light thisLight;
    protected Collider thisCollider;

    /// <summary>
    /// Set by Configure; compared with target GUIDs to skip self-damage and self-DOT, and used to
    /// look up the sender entity passed to Damage.
    /// </summary>
    protected string firedByGUID;
    protected string firedBySkill;

    protected float power;
    /// <summary>
    /// True from Fire until the first hit is handled; the collision handlers and subclass raycasts
    /// act only while it is set, which limits damage to one application.
    /// </summary>
    protected bool isLive;
    /// <summary>
    /// Time.time value at which lifeTime runs out, set in Fire.
    /// </summary>
    protected float autoDestroyTime;

    /// <summary>
    /// Prefab picked by ApplyDOT; when both fire and poison are enabled the poison prefab wins
    /// because it is assigned last.
    /// </summary>
    protected GameObject dotType;
    #endregion

    public float Power
    {
        get
        {
            return power;
        }
    }
   
	protected override void Awake() {
		base.Awake();
		this.gameObject.layer = 15;
		thisRigidbody = this.GetComponent<Rigidbody>();

		thisLight = this.GetComponentInChildren<Light>();
		thisCollider = this.GetComponent<Collider>();
		// Uses renderers on this object if there are any, otherwise those on children, so
		// HideAndDestroyProjectile can hide either layout.
		thisRenderer = this.GetComponents<MeshRenderer>();
		if (thisRenderer.Length == 0) {
			thisRenderer = this.GetComponentsInChildren<MeshRenderer>();
		}

	}

	/// <summary>
	/// Reads up to three values starting at exIx: sender GUID, skill name and power, in that order.
	/// exIx is a by-value copy, so subclasses that call this still hold their own exIx and must
	/// skip these three slots themselves.
	/// </summary>
	protected override void OnInstantiated(GameEntity sender, bool localInstantiation, object[] extraData = null, int exIx = 4) {
		base.OnInstantiated(sender, localInstantiation, extraData, exIx);
				
		//Check out InstantiateEvent.cs and GameEntity.cs for understanding what the parameters mean here
		string firedByGUID = null;
		string firedBySkill = null;
        float power;
		// Configure runs only when the power slot is present, so with fewer values none of the
		// three fields is stored, because the locals here shadow the fields.
		if (extraData.Length > exIx)
		{
			firedByGUID = (string)extraData[exIx];

			//Ignore collision between this projectile and the sender
            GameEntity thisSender = GameEntity.EntityWithGUID(firedByGUID);
            if (thisSender != null)
			{
                // Every collider under the sender is excluded, so a projectile spawned inside the
                // sender's colliders does not hit it at once.
                foreach (Collider c in thisSender.GetComponentsInChildren<Collider>())
                {
                    Physics.IgnoreCollision(c, thisCollider);
                }
			}
		}
		exIx++;
		if (extraData.Length > exIx)
		{
			firedBySkill = (string)extraData[exIx];
		}
        exIx++;
        if (extraData.Length > exIx)
        {
            power = (float)extraData[exIx];
            Configure(firedByGUID, firedBySkill, power);
        }
	}

	public virtual void Configure( string firedByGUID, string firedBySkill, float power)
	{
		this.firedByGUID = firedByGUID;
		this.firedBySkill = firedBySkill;
        this.power = power;
	}

	//handy structure to use for faking explosion damage (targetting multiple things)
	protected static Transform[] explosionTargetTransformsCache = new Transform[20];
	protected static Collider[] explosionCollidersCache = new Collider[20];

	/// <summary>
	/// direction is scaled by projectileVelocity, so a unit vector gives that speed in units per
	/// second and a longer vector gives proportionally more.
	/// </summary>
	public virtual void Fire(Vector3 direction)
	{
		if(thisRigidbody){
			thisRigidbody.velocity = direction * projectileVelocity;
		}
		
		autoDestroyTime = Time.time + lifeTime;
		isLive = true;
	}

	public void StopFireParticleEffects()
	{
		ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem particle in particles)
		{
			particle.Stop();
		}

	}

	public void HideAndDestroyProjectile() {
		// Clearing on stops the subclass FixedUpdate loops and the collision handlers before
		// destruction completes.
		on = false;

		// Shut it off
		foreach (MeshRenderer renderer in thisRenderer) {
			renderer.enabled = false;
		}

		if (thisLight) {
			thisLight.enabled = false;
		}
		if (thisRigidbody) {
			thisRigidbody.velocity = Vector3.zero;
		}

		if (thisCollider) {
			thisCollider.enabled = false;
		}

        // Without a GUID the object is destroyed directly after 0.5 s; otherwise removal goes
        // through GameEntity.DestroyEntity.
        if (string.IsNullOrEmpty(GUID))
        {
            Destroy(this.gameObject, 0.5f);
        }
        else
        {
            GameEntity.DestroyEntity(this);
        }
	}

	protected void DoDamage( GameObject hitObj, Vector3 atWorldPos )
	{
		if(explosionRadius>0){
			// Fills the shared collider cache, triggers included; unused slots stay null and are
			// skipped below.
			Physics.OverlapSphereNonAlloc( atWorldPos, explosionRadius, explosionCollidersCache, hitLayerMask.value, QueryTriggerInteraction.Collide );
			int i = 0;
			foreach( Collider c in explosionCollidersCache )
			{
				if( c == null ) 
					continue;
				
				ITargettable t = null;
				// Looks the target up on the rigidbody's owner so several colliders of one body
				// resolve to a single entity.
				if( c.attachedRigidbody != null )
				{
					t = c.attachedRigidbody.GetComponent<ITargettable>();
				}else{
					t = c.GetComponent<ITargettable>();
				}

				if( t != null )
				{
					if( t.GUID == firedByGUID && !allowExplosionToSelfDmg ) //Don't damage our self
						continue;
               
					// The transform list removes duplicates, so an entity with several colliders
					// inside the sphere gets one Damage call, not one per collider.
					if( !Enumerable.Contains( explosionTargetTransformsCache, t.transform ) )
					{
						//Add it
						explosionTargetTransformsCache[i] = t.transform;
						i++;
						ApplyDOT(t);
						// directHit is true only for the object actually struck; the base
						// ApplyExtraDamage does not use it.
						ApplyExtraDamage(t, t.gameObject == hitObj);
						t.Damage( GameEntity.EntityWithGUID( firedByGUID ), firedBySkill, power );
					}     
				}
			}
          
			//clear cache
			for( var j = 0; j < explosionTargetTransformsCache.Length; j++ )
			{
				explosionTargetTransformsCache[j] = null;
				explosionCollidersCache[j] = null;
			}
		}
		else{
			// Without an explosion only the struck object's own ITargettable is checked; the
			// callers already pass the rigidbody owner when there is one.
			ITargettable t = hitObj.GetComponent<ITargettable>();
			if( t != null ) { ApplyDOT(t); ApplyExtraDamage(t, true); t.Damage( GameEntity.EntityWithGUID( firedByGUID ), firedBySkill, power ); }
		}
	}

    protected virtual void ApplyExtraDamage(ITargettable target, bool directHit)
    {
        if (doStun)
        {
            Stun(target);
        }
        if (doSlow)
        {
            Slow(target);
        }
    }

    /// <summary>
    /// Gives each target at most one DOT damager: if it already carries a DOTRoundsDamager, that
    /// timer is extended by skillDOTDuration instead of adding a second one. The sender never
    /// receives a DOT, even when allowExplosionToSelfDmg lets explosion damage reach it.
    /// </summary>
    private void ApplyDOT(ITargettable target)
    {
        if (fireDOT || poisonDOT)
        {
            if (fireDOT)
            {
                if (fireDamager != null)
                {
                    dotType = fireDamager;
                }
                else
                {
                    Debug.Log("no firedamager has been set for this projectile, please set it in the inspector");
                }
            }

            if (poisonDOT)
            {
                if (poisonDamager != null)
                {
                    dotType = poisonDamager;
                }
                else
                {
                    Debug.Log("no poisonDamager has been set for this projectile, please set it in the inspector");
                }
            }

            if (target.GUID != firedByGUID)
            {
                DOTRoundsDamager dotDamage = target.transform.GetComponentInChildren<DOTRoundsDamager>();
                if (dotDamage == null)
                {
                    // The damager is parented to the target so it moves with it, and gets this
                    // projectile's sender, skill, power and DOT duration.
                    GameObject go = Instantiate(dotType, target.transform.position, target.transform.rotation * dotType.transform.rotation);
                    go.transform.parent = target.transform;
                    DOTRoundsDamager dot = go.GetComponent<DOTRoundsDamager>();
                    dot.Configure(firedByGUID, firedBySkill, power, skillDOTDuration);
                }
                else
                {
                    dotDamage.ChangeDestroyTime(skillDOTDuration);
                }
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider collision)
    {
		// isLive is cleared first so a second contact in the same step cannot deal damage again.
		if (on && isLive)
        {
            isLive = false;
            GameObject go = null;
            if (collision.attachedRigidbody != null)
            {
                go = collision.attachedRigidbody.gameObject;
            }
            else
            {
                go = collision.gameObject;
            }

            // Damage is centred on the projectile's position, not on the contact point.
            DoDamage(go, transform.position);
            OnHitObj(go);
        }
    }

    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (on && isLive)
        {
            isLive = false;
            GameObject go = null;
            if (collision.rigidbody != null)
            {
                go = collision.rigidbody.gameObject;
            }
            else
            {
                go = collision.gameObject;
            }
            DoDamage(go, transform.position);
            OnHitObj(go);
        }
    }
    /// <summary>
    /// Spawns the broken prefab at the impact pose, combining the projectile's rotation with the
    /// prefab's own rotation.
    /// </summary>
    protected virtual void OnHitObj(GameObject hitObj)
    {
        if (brokenObject != null)
        {
            Instantiate(brokenObject, transform.position, transform.rotation * brokenObject.transform.rotation);
        }

        if(autoBroken)
        {
            HideAndDestroyProjectile();
        }
    }

	/// <summary>
	/// Subclass FixedUpdate calls this every physics step once lifeTime has passed;
	/// HideAndDestroyProjectile clears on, which stops the repeats.
	/// </summary>
	protected virtual void OnTimedOut()
	{
		if(autoBroken)
        {
            HideAndDestroyProjectile();
        }
	}

    #region ProjectileExtras
    /// <summary>
    /// Only AgentTank targets react to stun and slow; other targettables are left unchanged.
    /// </summary>
    protected virtual void Stun(ITargettable target)
    {
        if (target is AgentTank)
        {
            AgentTank entity = target as AgentTank;
            entity.LoseControl(stunTime);
        }
    }
    protected virtual void Slow(ITargettable target)
    {
        if (target is AgentTank)
        {
            AgentTank entity = target as AgentTank;
            com.ootii.Actors.TankDriver tankDriver = entity.GetComponent<com.ootii.Actors.TankDriver>();
            tankDriver.Boost(slowTime, percentageOfNormalSpeed / 100.0f);
        }
    }
    #endregion
}
