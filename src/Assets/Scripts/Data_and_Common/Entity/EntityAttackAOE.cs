using UnityEngine;

public class EntityAttackAOE : GameEntity 
{
    #region Public Properties
    [Tooltip("What layers to interact with")]
    public LayerMask hitLayerMask;

    [Tooltip("Life time of the bullet. (Sec)")]
    public float lifeTime = 5.0f;
    public float Power { get { return power; } }
    #endregion

    #region Protected Properties


    protected Rigidbody thisRigidbody;
    protected MeshRenderer[] thisRenderer;
    protected Light thisLight;
    protected Collider thisCollider;

    protected string firedByGUID;
    protected string firedBySkill;
    protected float power;

    protected bool isLive;
    protected float autoDestroyTime;

    #endregion

    #region Monobehaviour Lifecycle

    protected override void Awake()
    {
        base.Awake();

        // Put the object into the 'bullets' layer so that it can collide with stuff
        gameObject.layer = 14;

        thisRigidbody = GetComponent<Rigidbody>();
        thisLight = GetComponentInChildren<Light>();
        thisCollider = GetComponent<Collider>();

        // Get all the Renderers in it
        thisRenderer = GetComponents<MeshRenderer>();
        if (thisRenderer.Length == 0)
        {
            thisRenderer = GetComponentsInChildren<MeshRenderer>();
        }
    }

    protected override void OnInstantiated(GameEntity sender, bool localInstantiation, object[] extraData = null, int exIx = 4)
    {
        base.OnInstantiated(sender, localInstantiation, extraData, exIx);

        string GUIDofCreator = null;
        if (extraData.Length > exIx) { GUIDofCreator = (string)extraData[exIx]; }
        exIx++;

        if (extraData.Length > exIx)
        {
            float attackPower = (float)extraData[exIx];
            Configure(GUIDofCreator, attackPower);
        }
        autoDestroyTime = Time.time + lifeTime;
    }
    #endregion

    #region Configuration
    // Call after the Instantiate
    public virtual void Configure(string firedByGUID, float power)
    {
        this.firedByGUID = firedByGUID;
        this.power = power;
    }
    #endregion

    #region Delayed actions
    public void StopFireParticleEffects()
    {
        //Turn off the particle effects
        ParticleSystem[] pSystems = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in pSystems)
        {
            p.Stop();
        }
    }

    public void HideAndDestroyBullet()
    {
        on = false;

        //Hide the bullet
        foreach (MeshRenderer r in thisRenderer)
        {
            r.enabled = false;
        }

        if (thisLight)
        {
            thisLight.enabled = false;
        }

        if (thisRigidbody)
        {
            thisRigidbody.velocity = Vector3.zero;
        }

        if (thisCollider)
        {
            thisCollider.enabled = false;
        }
        // If we might have other references to this thing, destroy it by GUID
        // Otherwise, just nuke the gameobject
        if (string.IsNullOrEmpty(GUID))
        {
            Destroy(gameObject, 0.5f);
        }
        else
        {
            GameEntity.DestroyEntity(this);
        }
    }
    #endregion
    #region Auto Destroy/Collision/Calc Damage
    // ----------------------------------------------
    //	Auto Destroy
    //		-updated in FixedUpdate as we would consider this an actual 
    //		-Physics-based internal update
    void FixedUpdate()
    {
        if (!on)
        {
            return;
        }

        if (lifeTime > 0)
        {
            if (Time.time >= autoDestroyTime)
            {
                OnTimedOut();
            }
        }
    }

    // Send the effect to the GameObject that was hit that applies
    private void DoDamage(GameObject hitObj, Vector3 atWorldPos)
    {
        ITargettable damageMe = hitObj.GetComponent<ITargettable>();
        if (damageMe != null)
        {
            damageMe.Damage(GameEntity.EntityWithGUID(firedByGUID), firedBySkill, this.power);
        }
    }
    #endregion

    #region Collision Detection callbacks
    // ----------------------------------------------
    //	Collision Detection
    void OnTriggerEnter(Collider collision)
    {
        bool isValidHitTarget = ((hitLayerMask & (1 << collision.gameObject.layer)) == (1 << collision.gameObject.layer));
        if (on && isValidHitTarget)
        {
            GameObject hitObj = null;

            // If a component of a thing was hit, root-level lookup for ITargetable in Damage()
            if (collision.attachedRigidbody != null)
            {
                hitObj = collision.attachedRigidbody.gameObject;
            }
            else
            {
                hitObj = collision.gameObject;
            }

            DoDamage(hitObj, this.transform.position);
        }
    }

    // Same, but for objects that don't have a trigger collider
    void OnCollisionEnter(Collision collision)
    {
        bool isValidHitTarget = ((hitLayerMask & (1 << collision.gameObject.layer)) == (1 << collision.gameObject.layer));
        if (on && isValidHitTarget)
        {
            GameObject hitObj = null;

            // If a component of a thing was hit, root-level lookup for ITargetable in Damage()
            if (collision.rigidbody != null)
            {
                hitObj = collision.rigidbody.gameObject;
            }
            else
            {
                hitObj = collision.gameObject;
            }

            DoDamage(hitObj, this.transform.position);
        }
    }
    #endregion

    #region Callbacks
    // ----------------------------------------------
    // When the bullet reaches the end of life...
    protected void OnTimedOut()
    {
        HideAndDestroyBullet();
    }
    #endregion
}
