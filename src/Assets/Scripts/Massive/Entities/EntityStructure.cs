/*
 * Base for damageable, targetable level structures. Awake fills in the nav obstacle and renderer
 * from the same object when they are unset, and resets hp to max. It also caches an aim-point
 * offset from centerByTransform, else from the renderer's bounds center, else zero. Damage clamps
 * hp into 0..maxHP and broadcasts OnDamage. When hp reaches zero it computes point and coin values
 * and calls OnDeath. OnDeath announces the coming destroy, removes every ITargettable in the
 * hierarchy from the Stage, and destroys the entity after a 1.5 second death animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

// environment structure that can be damaged and targetted


public abstract class EntityStructure : GameEntity, ITargettable {
    /// <summary>
    /// This world-space offset is computed once in Awake, so GetBullseyePt follows later moves but
    /// not later rotation or scaling.
    /// </summary>
    private Vector3 _centerOffset;

    [Header("EntityStructure")]
    public NavMeshObstacle navObstacle;
    [SerializeField]
    protected Animator modelAnimator;
    [SerializeField]
    protected AudioSource audioSource;
    [Header("Pick one (priority is transform):")]
    [SerializeField]
    protected Transform centerByTransform;
    [SerializeField]
    protected Renderer centerByRenderer;
    [SerializeField]
    [ExposeProperty]
    [Header("ITargettable")]
    private float _hp = 100;
    [SerializeField]
    private float _maxHP = 100;
    [SerializeField]
    private bool _isDamagable = true;
    protected float _pointValue;
    protected int _coinValue;
    private Collider _hitboxCollider;
	
	protected override void Awake () {
      
        if (navObstacle == null) {
            navObstacle = GetComponent<NavMeshObstacle>();
        }
        if (centerByRenderer == null) {
            centerByRenderer = GetComponent<Renderer>();
        }
        // Any hp value set in the inspector is overwritten, so structures always start at full
        // health.
        _hp = _maxHP;
        if (centerByTransform != null) {
            _centerOffset = centerByTransform.position - transform.position;
        } else if (centerByRenderer != null) {
            _centerOffset = centerByRenderer.bounds.center - transform.position;
        } else {
            _centerOffset = Vector3.zero;
        }
        base.Awake();
        gameObject.layer = Constants.layerStructures; // Targettable
    }

    #region ITargettable stuff
    public virtual TargettableType targettableType { get { return TargettableType.Structure; } }
    public bool doesNavAgentCollision { get { return true; } }
    public int targettingPriority { get { return 100; } }
    public bool isDamagable { get { return _isDamagable; } }
    public float hp { get { return _hp; } }
    public float maxHP { get { return _maxHP; } }
    public GameEntity GetEntity() {
        return this;
    }
    public virtual string GetUnitID() {
        return OtherUnitIDs.Building.ToString();
    }
    public virtual void Heal(float val) {
        // For example, hp 90 with max 100 healed by 20 gives 100. A negative value can lower hp,
        // but never below 0.
        _hp = Mathf.Clamp(_hp + val, 0, _maxHP);
    }
    /// <summary>
    /// Lowering the max trims hp down to it, while raising the max leaves hp unchanged.
    /// </summary>
    public virtual void SetMaxHP(float val) {
        _maxHP = val;
        if (_hp > _maxHP) {
            _hp = _maxHP;
        }
    }
    public virtual void Damage(GameEntity sourceEntity, string sourceSkillID, float damageAmount) {
        // Hits on a structure that is off or already dead are ignored, so OnDeath runs only once.
        if (!on || hp <= 0) {
            return;
        }
        _hp = Mathf.Clamp(_hp - damageAmount, 0, _maxHP);
        if (hp <= 0) {
            // Values are set before the OnDamage broadcast, so handlers of the killing hit already
            // see them. For example, hp 30 hit for 50 clamps to 0 and lands here.
            CalculatePointAndCoinValues();
        }
        EntityEvents.BroadcastEntityEvent(sourceEntity, new EntityEventArgs(
            sourceEntity,
            EFEvent.OnDamage,
            this,
            sourceSkillID,
            -1,
            damageAmount));

        if (hp <= 0) {
            _hp = 0;
            OnDeath();
        }
    }
    protected virtual void CalculatePointAndCoinValues() {
        _coinValue = 0;
        _pointValue = 0;
    }
    public float GetScoreValue() {
        return _pointValue;
    }
    public int GetCoinValue() {
        return _coinValue;
    }
    public Vector3 GetBullseyePt() {
        return transform.position + _centerOffset;
    }
    public Collider GetHitBox() {
        // The collider lookup is done once and cached. A null result is looked up again on the
        // next call.
        if (_hitboxCollider == null) {
            _hitboxCollider = GetComponent<Collider>();
        }
        return _hitboxCollider;
    }
    public float GetHitBoxRadius() {
        if (navObstacle != null) {
            return navObstacle.radius;
        }
        // The fallback radius of 1 applies when there is no NavMeshObstacle.
        return 1;
    }

    protected virtual void OnDeath() {
        EntityEvents.BroadcastEntityEvent(this, new EntityEventArgs(
            this,
            EFEvent.OnEntityWillDestroy));
        foreach (ITargettable target in GetComponentsInChildren<ITargettable>()) {
            Stage.instance.RemoveITargettable(target);
        }
        // The coroutine is started by name, so this string must match the DoDeathAnimation method.
        StartCoroutine("DoDeathAnimation");
    }
    GameObject ITargettable.gameObject {
        get {
            return this.gameObject;
        }
    }
    Transform ITargettable.transform {
        get {
            return this.transform;
        }
    }
    #endregion

    protected virtual IEnumerator DoDeathAnimation() {
        if (modelAnimator != null) {
            modelAnimator.SetTrigger("die");
        }
        yield return new WaitForSeconds(1.5f);
        DestroyEntity(this);
    }
}
