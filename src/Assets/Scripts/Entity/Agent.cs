/*
 * Defines a networked game character that combines health and damage handling, AI state-machine
 * toggling, NavMesh-driven movement, a consumable inventory and carried pickups. It also keeps
 * static registries of agents and offers static target-search helpers. Awake caches components and
 * registers the agent. OnInstantiated then binds the state machine and blackboard, and
 * OnValueChanged switches AI and navigation on or off. Because the NavMeshAgent does not move the
 * transform itself, FixedUpdate copies its planned position each physics step. Damage that brings
 * hp to zero runs OnDeath, which starts DoDeathAnimation and finally destroys the entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;

/// <summary>
/// A targettable, damage-dealing agent whose AI is counted on and off through _disableAI and whose
/// transform follows its NavMeshAgent manually.
/// </summary>
public class Agent : GameEntity, ITargettable, IDamager {
	[Header("Agent properties")]
	[SerializeField]	protected Animator modelAnimator;
	/// <summary>
	/// iTween argument table built once in Awake and reused for every charge; only its "time" entry
	/// is rewritten per charge.
	/// </summary>
	private Hashtable modelChargeTweenHashTable;
	/// <summary>
	/// Non-null while a charge coroutine runs, which makes DoChargeModelForward ignore overlapping
	/// requests until the coroutine clears it.
	/// </summary>
	private Coroutine modelChargeCoroutine;
	[SerializeField]	protected AudioSource audioSource;
	public Transform centerOfGravity;
	
	/// <summary>
	/// When set, UpdateNavAgentMovement does not move this transform from the NavMeshAgent.
	/// </summary>
	[ExposeProperty]	public bool isRemote;
	/// <summary>
	/// Optional prefab spawned as a child in OnInstantiated to supply the state machine and
	/// blackboard.
	/// </summary>
	public GameObject behaviourToInstantiate;

	protected Rigidbody rigidbody;
	protected BehaviourMachine.Blackboard blackboard;
	protected BehaviourMachine.StateMachine statemachine;
	protected NavMeshAgent navAgent;
	/// <summary>
	/// Position from the last LateUpdate in which IsDead was false.
	/// </summary>
	protected Vector3 lastPos;

	/// <summary>
	/// Count of outstanding DisableAI requests; the state machine runs only when it is zero.
	/// Example: DisableAI twice, then EnableAI once, leaves 1, so the AI stays off.
	/// </summary>
	protected int _disableAI;
	protected string _currentMainHandItem;
	protected int _coinValue;
	protected float _pointValue;

	/// <summary>
	/// Registries shared by every instance. Awake adds to them, and ResetAgentReferenceCache is the
	/// only method here that empties them.
	/// </summary>
	static private List<Agent> allAgents = new List<Agent>(20);
	static private List<Agent> allCreep = new List<Agent>(20);
	static private List<Agent> allTank = new List<Agent>(20);

	/// <summary>
	/// Inventory entry for one consumable type; nextSpawnableTime is compared against Time.time.
	/// </summary>
	protected class ConsumableItemInventoryInformation {
		public int count;
		public float nextSpawnableTime;
		public ConsumableItemInventoryInformation(int count, float nextSpawnableTime) {
			this.count = count;
			this.nextSpawnableTime = nextSpawnableTime;
		}
	}

	protected List<EntityPickup> _pickups = new List<EntityPickup>();
	protected Dictionary<EntityConsumableType, ConsumableItemInventoryInformation> _consumableItems = new Dictionary<EntityConsumableType, ConsumableItemInventoryInformation>();

	public virtual bool canBeControlled {
		get { return true; }
	}
	
	/// <summary>
	/// Reads navAgent directly, so the agent must have a NavMeshAgent.
	/// </summary>
	public bool wasPlacedOnNavMesh {
		get { return navAgent.enabled && navAgent.isOnNavMesh; }
	}
	
	public Vector3 LastPos {
		get { return lastPos; }
	}
	
	
	public Animator GetModelAnimator()
	{
		return modelAnimator;
	}
	
	protected override void Awake()
	{
		rigidbody = GetComponent<Rigidbody>();
		blackboard = GetComponent<BehaviourMachine.Blackboard>();
		statemachine = GetComponent<BehaviourMachine.StateMachine>();
		navAgent = GetComponent<NavMeshAgent>();

		// With updatePosition off, the NavMeshAgent only plans; UpdateNavAgentMovement applies its
		// nextPosition to the transform.
		if( navAgent != null )
			navAgent.updatePosition = false;

		// Health starts full before base initialization runs.
		_hp = _maxHP;

		base.Awake();
		allAgents.Add( this );

		// agentType is virtual and the base returns Unknown, so a plain Agent goes only into
		// allAgents.
		if( this.agentType == AgentType.Insect )
			allCreep.Add( this );
		else if( this.agentType == AgentType.Tank )
			allTank.Add( this );

		lastPos = transform.position;
		
		// The charge offset is derived from localScale as it is at Awake.
		InitModelChargeTweenHashTable();
	}

	/// <summary>
	/// Drops pickups and announces the destruction first, then removes this object and its children
	/// from Stage targeting. It stops navigation and disables trigger colliders before the death
	/// animation starts.
	/// </summary>
	protected virtual void OnDeath()
	{
		DropAllPickups();
		EntityEvents.BroadcastEntityEvent( this, new EntityEventArgs(this, EFEvent.OnEntityWillDestroy) );

		ITargettable[] allTargettables = GetComponentsInChildren<ITargettable>();
		foreach( ITargettable t in allTargettables )
			Stage.instance.RemoveITargettable( t );

		if( navAgent != null )
			navAgent.enabled = false;
		// A state machine living on another object, such as a spawned behaviour child, has that
		// whole object deactivated.
		if( statemachine != null && statemachine.gameObject != gameObject )
			statemachine.gameObject.SetActive( false );

		// Only trigger colliders are disabled, so solid colliders keep blocking while the body
		// plays its death animation.
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach( Collider c in colliders ) 
		{
			if( c.isTrigger )
				c.enabled = false;
		}

		StartCoroutine( "DoDeathAnimation" );
	}

	/// <summary>
	/// Stops the AI and plays the "die" trigger, then after 4 seconds switches the entity off and
	/// destroys it.
	/// </summary>
	protected virtual IEnumerator DoDeathAnimation()
	{
		DisableAI();
		modelAnimator.SetTrigger( "die" );
		yield return new WaitForSeconds( 4.0f );
		on = false;
		DestroyEntity( this );
	}

	/// <summary>
	/// hp is written after the base data, and reads must consume values in the same order they were
	/// written.
	/// </summary>
	public override void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		base.OnPhotonSerializeView(stream, info);
		if( stream.isWriting )
		{
			stream.SendNext( hp );
		}
		else
		{
			_hp = (float) stream.ReceiveNext();
		}
	}
	
	/// <summary>
	/// Linear search by variable name. It does nothing if there is no blackboard or no matching
	/// variable, and only the first match is changed.
	/// </summary>
	public void ChangeBlackboardValue( string varID, object newVal )
	{
		BehaviourMachine.Blackboard bb = null;
		if( blackboard == null )
			bb = GetComponent<BehaviourMachine.Blackboard>();
		else
			bb = blackboard;

		if( bb != null )
		{
			BehaviourMachine.Variable[] vars = bb.variables;
			for( int i = 0; i < vars.Length; ++i )
				if( vars[i].name == varID )
				{
					vars[i].genericValue = newVal;
					return;
				}
		}
	}

	public void ChangeBlackboardValue( string varID, BehaviourMachine.Variable newVal )
	{
		ChangeBlackboardValue( varID, newVal.genericValue );
	}
	
	protected void EnableAI()
	{
		// Clamping at zero stops surplus EnableAI calls from driving the counter negative, which
		// would keep the state machine disabled.
		_disableAI = Mathf.Max(0, _disableAI - 1);
		if( statemachine != null )
			this.statemachine.enabled = (_disableAI == 0);
	}
	
	protected void DisableAI()
	{
		_disableAI ++;
		if( statemachine != null )
			this.statemachine.enabled = (_disableAI == 0);
	}
	
	/// <summary>
	/// Turning on re-enables the NavMeshAgent and resumes it, first snapping it to the NavMesh if
	/// needed. Turning off stops it without disabling it.
	/// </summary>
	protected override void OnValueChanged(bool newValue)
	{
		base.OnValueChanged (newValue);

		if( statemachine != null )
		{
			if( newValue )
				EnableAI();
			else
				DisableAI();
		}

		if( navAgent != null )
		{
			if( newValue )
			{
				navAgent.enabled = true;
				
				if( !navAgent.isOnNavMesh )
				{
					// Passing false restricts the search to the agent's own area mask.
					PlaceAgentOnNavMesh( false );
				}
				if( navAgent.isOnNavMesh && navAgent.isStopped )
					navAgent.isStopped = false;

			}
			else if( !newValue && navAgent.isOnNavMesh && !navAgent.isStopped )
			{
				navAgent.isStopped = true;
			}
		}
	}

	/// <summary>
	/// Binds the AI components. Without behaviourToInstantiate they are looked up on this object,
	/// then on its children. Otherwise the prefab is spawned under this transform, and its
	/// blackboard receives matching values from the root blackboard.
	/// </summary>
	protected override void OnInstantiated(GameEntity sender, bool localInstantiation, object[] extraData, int exIx = 4)
	{
		base.OnInstantiated(sender, localInstantiation, extraData, exIx);
		
		if( behaviourToInstantiate == null )
		{
			blackboard = GetComponent<BehaviourMachine.Blackboard>(); 
			if( blackboard == null )
				blackboard = GetComponentInChildren<BehaviourMachine.Blackboard>();

			statemachine = GetComponent<BehaviourMachine.StateMachine>(); 
			if (statemachine == null)
				statemachine = GetComponentInChildren<BehaviourMachine.StateMachine>();
		}
		else
		{
			GameObject xx = UnityEngine.Object.Instantiate( behaviourToInstantiate, transform.position, transform.rotation, this.transform );
			statemachine = xx.GetComponent<BehaviourMachine.StateMachine>(); 

			BehaviourMachine.Blackboard bb0 = GetComponent<BehaviourMachine.Blackboard>();
			BehaviourMachine.Blackboard bb1 = xx.GetComponent<BehaviourMachine.Blackboard>();
			blackboard = bb1;

			// Variables are matched by name, and each root value is copied into the first
			// same-named variable of the spawned blackboard. The spawned prefab must carry a
			// Blackboard for this to work.
			if( bb0 != null )
			{
				// Look through bb0's variables. If any on the xx list are the same, copy them over
				BehaviourMachine.Variable[] v0 = bb0.variables;
				BehaviourMachine.Variable[] v1 = bb1.variables;
				foreach( BehaviourMachine.Variable var0 in bb0.variables ) 
				{
					foreach( BehaviourMachine.Variable var1 in v1 ) 
					{
						if( var0.name == var1.name )
						{
							var1.genericValue = var0.genericValue;
							break;
						}
					}
				}
			}
		}
		

		// Resets the disable counter to 0 or 1 to match the current on state, discarding earlier
		// DisableAI counts.
		if( statemachine != null )
		{
			if( on )
			{
				_disableAI = 0;
				this.statemachine.enabled = true;
			}
			else
			{
				_disableAI = 1;
				this.statemachine.enabled = false;
			}
		}

		if( navAgent != null )
		{
			if( navAgent.isOnNavMesh )
			{
				if( !on && !navAgent.isStopped )
					navAgent.isStopped = true;
				if( on && navAgent.isStopped )
					navAgent.isStopped = false;
			}
		}

	}
	
	public Rigidbody GetRigidbody()
	{
		return rigidbody;
	}

	/// <summary>
	/// Returns true without re-requesting a path when the destination is unchanged. Otherwise it
	/// reports whether the NavMeshAgent accepted the new target.
	/// </summary>
	public bool SetDestination ( Vector3 target )
	{
		if( navAgent.destination == target )
			return true;
		else if( navAgent.SetDestination( target ) )
			return true;
		else
			return false;
	}

	[ContextMenu("Place on navmesh")]
	public void PlaceOnNavMeshContext()
	{
		PlaceAgentOnNavMesh( false );
	}
	
	/// <summary>
	/// Does nothing while the NavMeshAgent is disabled or the entity is off. It snaps to the
	/// nearest NavMesh point within maxDist, and when no point is found it deactivates the whole
	/// GameObject.
	/// </summary>
	public void PlaceAgentOnNavMesh( bool allLayersAllowed = true, float maxDist = 50.0f )
	{
		if( !navAgent.enabled || !on )
			return;

		Vector3 myPos = this.transform.position;
		UnityEngine.AI.NavMeshHit hit;
		if( NavMesh.SamplePosition( myPos, out hit, maxDist, allLayersAllowed ? NavMesh.AllAreas : navAgent.areaMask ) )
		{
			navAgent.Warp( hit.position );
			navAgent.enabled = true;
		}
		else
		{
			Debug.LogError( "DISABLING BADLY PLACED AGENT : " + name );
			gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// A cap of zero or less means no cap; otherwise the count rises by at most cap minus count.
	/// Example: count 3, cap 5, amount 4 gives count 5. A type seen for the first time is stored
	/// with the full amount and no cooldown, without applying the cap.
	/// </summary>
	public void AddConsumableItem( EntityConsumableType consumableType, int amount, int cap = 0 )
	{
		ConsumableItemInventoryInformation information;
		if( _consumableItems.TryGetValue( consumableType, out information ) )
		{
			if( cap <= 0 )
			{
				information.count += amount;
			}
			else
			{
				int countUntilMax = cap - information.count;
				if( countUntilMax > 0 )
				{
					information.count += Mathf.Min( countUntilMax, amount );
				}
			}
		}
		else
		{
			_consumableItems.Add( consumableType, new ConsumableItemInventoryInformation(amount, 0) );
		}
	}

	/// <summary>
	/// Unknown types are ignored, and the count never drops below zero.
	/// </summary>
	public void RemoveConsumableItem( EntityConsumableType consumableType, int amount )
	{
		ConsumableItemInventoryInformation information;
		if( !_consumableItems.TryGetValue( consumableType, out information ) )
		{
			return;
		}

		information.count = Mathf.Max( 0, information.count - amount);
	}
	
	public int ConsumableItemCount( EntityConsumableType consumableType )
	{
		ConsumableItemInventoryInformation information;
		if( !_consumableItems.TryGetValue( consumableType, out information ) )
		{
			return 0;
		}
		return information.count;
	}
	
	/// <summary>
	/// Both outputs are zero for an unknown type. The remaining cooldown is clamped so it never
	/// goes negative.
	/// </summary>
	public void GetConsumableItemInfo( EntityConsumableType consumableType, out int count, out float cooldownRemaining )
	{
		count = 0;
		cooldownRemaining = 0.0f;
		
		ConsumableItemInventoryInformation information;
		if( !_consumableItems.TryGetValue( consumableType, out information ) )
		{
			return;
		}

		count = information.count;
		cooldownRemaining = information.nextSpawnableTime - Time.time;
		if( cooldownRemaining < 0.0f )
		{
			cooldownRemaining = 0.0f;
		}
	}

	/// <summary>
	/// Returns null for an unknown type, an empty count or an active cooldown. The count is not
	/// reduced here; it drops by one when the spawned item raises onTimerStarted.
	/// </summary>
	public EntityConsumableItem SpawnConsumable( EntityConsumableType consumableType, Vector3 direction )
	{
		ConsumableItemInventoryInformation information;
		if( !_consumableItems.TryGetValue( consumableType, out information ) )
		{
			return null;
		}

		if( information.count <= 0 )
			return null;

		if( Time.time < information.nextSpawnableTime )
		{
			return null;
		}
		else
		{
			EntityConsumableItem spawnedObj = EntityConsumableItem.Instantiate( consumableType, direction, this );
			// The cooldown length comes from the spawned item, not from the inventory entry.
			information.nextSpawnableTime = Time.time + spawnedObj.spawnCooldown;

			spawnedObj.onTimerStarted += (GameEntity sender, EntityEventArgs e) => 
			{
				EntityConsumableItem consumableItem = (EntityConsumableItem)sender;
				ConsumableItemInventoryInformation curInformation = _consumableItems[ consumableItem.consumableType ];
				curInformation.count --;
			};
			return spawnedObj;
		}
	}

	/// <summary>
	/// Iterating from the end keeps the remaining indices valid if an entry is removed while the
	/// loop runs.
	/// </summary>
	public void DropAllPickups()
	{
		for( int i = _pickups.Count - 1; i >= 0; --i )
		{
			_pickups[i].Drop();
		}
	}

	/// <summary>
	/// Subscribes OnPickupDelete so that a destroyed pickup is taken out of _pickups.
	/// </summary>
	public void AddPickup( EntityPickup item )
	{
		_pickups.Add( item );

		item.onEntityDestroyed += this.OnPickupDelete;
	}

	public bool HasPickup( EntityPickup item )
	{
		return _pickups.Contains( item );
	}

	/// <summary>
	/// Retries placement within 150 units using only the agent's own area mask.
	/// </summary>
	public virtual void OnNavmeshLayerDisabled()
	{
		if( navAgent != null && navAgent.enabled )
		{
			Debug.Log( "OnNavmeshLayerDisabled() called PathStatus: " + navAgent.pathStatus );
			PlaceAgentOnNavMesh( allLayersAllowed : false, maxDist : 150 );
		}
	}

	public virtual void AddForce( Vector3 force )
	{
		
	}

	/// <summary>
	/// Prefers the NavMeshAgent velocity, falls back to a Rigidbody, and otherwise returns zero.
	/// </summary>
	public virtual Vector3 GetVelocity()
	{
		if( navAgent != null )
			return navAgent.velocity;
		else
		{
			Rigidbody rb = GetComponent<Rigidbody>();
			if( rb != null )
				return rb.velocity;
		}
		return Vector3.zero;
	}

	public virtual void OnEnteredTeleportationZone( EntityTeleToCheckpointZone sender ) { }
	public virtual void OnEnteredKOZone( EntityKOZone sender ) { }


	#region ITargettable
	public virtual AgentType agentType { get { return AgentType.Unknown; } }
	public virtual bool canAcquireObjects { get { return false; } }
	public virtual bool ShouldPickUp( EntityPickup item ) { return false; }

	public virtual void OnAcquiredObject( EntityPickup item ) 
	{
		_pickups.Add( item );
	}
	
	private void OnPickupDelete(object sender, EntityEventArgs args)
	{
		_pickups.Remove( (EntityPickup) sender );
	}
	
	[Header("ITargettable")]
	[ExposeProperty] [SerializeField] private float _hp = 100;
	[SerializeField] private float _maxHP = 100;
	[SerializeField] private bool _isDamagable = true;

	/// <summary>
	/// The base returns false and ignores sets, so LateUpdate keeps recording lastPos unless a
	/// subclass overrides this.
	/// </summary>
	public virtual bool IsDead { get { return false; }  set { }}

	public virtual void RaiseAnimationTrigger( int trigger )
	{
		if( modelAnimator != null )
		{
			modelAnimator.SetTrigger( trigger );
		}
	}
	
	public virtual void RaiseAnimationTrigger(string trigger)
	{
		if( modelAnimator != null )
		{
			modelAnimator.SetTrigger( trigger );
		}
	}

	public virtual Transform GetConsumableAttachmentTransform()
	{
		return this.transform;
	}

	protected virtual void CalculatePointAndCoinValues()
	{
		_coinValue = 0;
		_pointValue = 0;
	}

	public virtual TargettableType targettableType { get { return TargettableType.NPCPassive; } }
	public bool doesNavAgentCollision { get { return true; } }
	public int targettingPriority { get { return 100; } }
	/// <summary>
	/// True only while the entity is on, flagged damagable and above zero hp.
	/// </summary>
	public virtual bool isDamagable { get { return on && _isDamagable && _hp>0; } }
	public float hp { get { return _hp; } }
	public float maxHP { get { return _maxHP; } }
	/// <summary>
	/// Computed lazily; a stored zero is treated as not yet computed.
	/// </summary>
	public float Reach { get { if( _reach == 0 ) CalculateReach(); return _reach; } }
	[SerializeField] protected float _reach;
	
	public float GetScoreValue() { return _pointValue; }
	public int GetCoinValue() { return _coinValue; }
	GameObject ITargettable.gameObject { get { return base.gameObject; } }
	Transform ITargettable.transform { get { return base.transform; } }
	public GameEntity GetEntity() { return this; }

	/// <summary>
	/// Example: hp 90, maxHP 100, Heal(25) gives 100; a negative value can lower hp but not below
	/// 0.
	/// </summary>
	public virtual void Heal( float val )
	{
		_hp = Mathf.Clamp( _hp + val, 0, _maxHP );
	}

	public virtual void SetMaxHP( float val )
	{
		_maxHP = val;
		if( _hp > _maxHP ) _hp = _maxHP;
	}

	/// <summary>
	/// Ignored while the entity is off or already at zero hp. Score and coin values are computed
	/// before the damage event is broadcast, so listeners can read them, and OnDeath runs
	/// afterwards. Example: hp 30 and damage 50 clamp to 0, and the agent dies.
	/// </summary>
	public virtual void	Damage( GameEntity sourceEntity, string sourceSkillID, float damageAmount )
	{
		if( !this.on || hp <= 0.0f ) return;

		_hp = Mathf.Clamp( _hp - damageAmount, 0, _maxHP);

		if(hp <= 0)
		{
			CalculatePointAndCoinValues();
		}

		EntityEvents.BroadcastEntityEvent( sourceEntity, new EntityEventArgs(sourceEntity, EFEvent.OnDamage, this, sourceSkillID, -1, damageAmount));

		if( hp <= 0)
		{
			_hp = 0.0F;
			OnDeath();
		}
	}

	[SerializeField] private Collider _hitboxCollider;
	/// <summary>
	/// Falls back to the first Collider on this object and caches it.
	/// </summary>
	public Collider GetHitBox() 
	{
		if( _hitboxCollider == null )
			_hitboxCollider = GetComponent<Collider>();
		return _hitboxCollider; 
	}
	
	/// <summary>
	/// The collider shape is used only when there is no NavMeshAgent and a hitbox is already
	/// cached. Otherwise it returns the NavMeshAgent radius, or 1 when there is no NavMeshAgent.
	/// </summary>
	public virtual float GetHitBoxRadius() 
	{
		if( navAgent == null && _hitboxCollider != null )
		{
			if( _hitboxCollider is CapsuleCollider )
				return ((CapsuleCollider)_hitboxCollider).radius;
			else if( _hitboxCollider is BoxCollider )
				return ((BoxCollider)_hitboxCollider).bounds.extents.x;
			else if( _hitboxCollider is SphereCollider )
				return ((SphereCollider)_hitboxCollider).radius;
		}
		return navAgent == null ? 1.0f : navAgent.radius; 	
	}                           
	
	public virtual Vector3 GetBullseyePt() { return centerOfGravity.position; }

	public virtual string GetUnitID() { return OtherUnitIDs.unknown.ToString(); }
	
	#region IDamager
	
	/// <summary>
	/// Reach is the distance from the pivot to the hitbox point closest to a spot 10 units ahead.
	/// Squishable insects get 25% more. Example: a centred capsule of radius 0.5 gives 0.5, or
	/// 0.625 if squishable.
	/// </summary>
	protected virtual void CalculateReach()
	{
		float percentAdjust = 1.0f;
		Collider col = GetHitBox();
		if( col == null ) { _reach = 10; return; } // default to 10m, as this is likely a structure
		
		if( this is AgentInsect && ((AgentInsect)this).squishable ) percentAdjust = 1.25f;
		
		_reach = ( col.ClosestPoint( transform.position + 10 * transform.forward ) - transform.position ).magnitude * percentAdjust;
	}
	
	/// <summary>
	/// Without a hitbox, the agent's own position stands in as the closest point.
	/// </summary>
	public Vector3 GetClosestPointOnBound( Vector3 checkPoint ) 
	{
		Collider col = GetHitBox();
		if( col == null ) return transform.position;
		
		return col.ClosestPointOnBounds( checkPoint ); 
		
	}
	
	public void SendDamage( ITargettable target, string sourceWeaponSkillID, float amount )
	{
		if( target != null )
		{
			target.Damage( this, sourceWeaponSkillID, GetModifiedSendDamage(amount) );
		}
	}
	
	/// <summary>
	/// Example: a percent modifier of 1.5, an amount of 20 and a flat modifier of 5 give 35.
	/// </summary>
	public float GetModifiedSendDamage( float damageToSend )
	{
		return GetCurrentDamagePercentModifier() * damageToSend + GetCurrentDamageFlatModifier();
	}
	
	public virtual float GetCurrentDamagePercentModifier() { return 1.0f; }
	public virtual float GetCurrentDamageFlatModifier() { return 0; }
	
	#endregion
	
	#endregion // ITargettable
	
	protected virtual void Update()
	{
	}

	protected virtual void LateUpdate()
	{
		if ( !IsDead )
			lastPos = transform.position;
	}
	
	protected virtual void FixedUpdate()
	{
		UpdateNavAgentMovement();
	}

	/// <summary>
	/// Moves the transform to the NavMeshAgent's planned position unless the agent is remote.
	/// Inside the stopping distance it settles short of the destination and clears the path
	/// instead.
	/// </summary>
	protected void UpdateNavAgentMovement()
	{
		if( navAgent != null && navAgent.enabled )
		{
			if( !isRemote && !navAgent.updatePosition )
			{
				// If we are close, don't let it pass!
				float dist = Vector3.SqrMagnitude( navAgent.nextPosition - navAgent.destination );
				// Squared distances are compared, which avoids a square root.
				if( dist <= navAgent.stoppingDistance * navAgent.stoppingDistance )
				{
					// Places the agent stoppingDistance away from the destination, on the side of
					// its current position.
					navAgent.transform.position = Vector3.MoveTowards( navAgent.destination, transform.position, navAgent.stoppingDistance );
					navAgent.ResetPath();
				}
				else
				{
					float speed = navAgent.desiredVelocity.magnitude;
					// Sweeps the rigidbody along one physics step of desired movement. Any hit on
					// an AgentTank body skips this step's move.
					RaycastHit[] hits = rigidbody.SweepTestAll( navAgent.desiredVelocity, speed * Time.fixedDeltaTime, QueryTriggerInteraction.Collide );
					if( hits != null && hits.Length > 0 )
					{
						foreach( RaycastHit hit in hits ) 
						{
							if( hit.rigidbody == null ) continue;
							if( hit.rigidbody.GetComponent<AgentTank>() != null )
							{
								// DON't MOVE YET! Next frame we should be good to go!
								return;
							}
						}
					}

					navAgent.transform.position = navAgent.nextPosition;
					
					// Editor-only debug drawing of the current path corners.
					for ( int ii = 0; ii < navAgent.path.corners.Length-1; ii++) 
					{ Debug.DrawLine( navAgent.path.corners[ii], navAgent.path.corners[ii+1], Color.cyan ); }
				}
			}
		}
	}

	public void ToggleNavAgentGroundOrienter( bool isOn )
	{
		NavAgentGroundOrienter orienter = GetComponent<NavAgentGroundOrienter>();
		if( orienter == null ) return;
		
		orienter.enabled = isOn;
	}

	public bool IsNavAgentGroundOrienterActive()
	{
		NavAgentGroundOrienter orienter = GetComponent<NavAgentGroundOrienter>();
		if( orienter == null ) return false;
		
		return orienter.enabled;
	}

	/// <summary>
	/// Returns the first candidate that passes every check, in Stage order, which need not be the
	/// closest.
	/// </summary>
	public static ITargettable GetFirstTargetInSight( UnityEngine.Transform transform, UnityEngine.Vector3 positionOffset, float fieldOfViewAngle, float viewDistance, UnityEngine.Vector3 targetOffset, int ignoreLayerMask, Actor ignoreOwner = null )
	{
		return GetClosestTargetInSight( transform, positionOffset, fieldOfViewAngle, viewDistance, targetOffset, ignoreLayerMask, ignoreOwner, true );
	}

	/// <summary>
	/// Skips the searcher itself, anything owned by ignoreOwner and dead targets. It keeps the
	/// nearest remaining target within viewDistance that has line of sight, comparing squared
	/// distances throughout.
	/// </summary>
	public static ITargettable GetClosestTargetInSight( UnityEngine.Transform transform, UnityEngine.Vector3 positionOffset, float fieldOfViewAngle, float viewDistance, UnityEngine.Vector3 targetOffset, int layerMask, Actor ignoreOwner = null, bool returnFirstHit = false, TargettableType targetTypeFilter = TargettableType.Unknown )
	{
		ITargettable closest = null;
		float closestDistance = float.PositiveInfinity;
		
		IList<ITargettable> allTargettables = Stage.instance.GetAllITargettables( targetTypeFilter );
		
		foreach( ITargettable go in allTargettables )
		{
			if( go.transform == transform )
				continue;

			if( ignoreOwner != null && go.GetOwner() == ignoreOwner )
				continue;
			
			if( go.hp <= 0 )
				continue;

			GameObject goo = go.gameObject;
			Vector3 direction = goo.transform.position - transform.TransformPoint( positionOffset );
			float distance = direction.sqrMagnitude;
			direction.y = 0;
			
			if (distance < closestDistance && distance < viewDistance*viewDistance && LineOfSight( transform, positionOffset, goo.gameObject, targetOffset, layerMask ) )
			{
				closest = go;
				closestDistance = distance;
				if( returnFirstHit )
				{
					return closest;
				}
			}
		}
		return closest;
	}

	/// <summary>
	/// Same search, but it only accepts targets whose y is more than heightGap below the searcher.
	/// </summary>
	public static ITargettable GetClosestTargetInSightAndBelow( float heightGap, UnityEngine.Transform transform, UnityEngine.Vector3 positionOffset, float fieldOfViewAngle, float viewDistance, UnityEngine.Vector3 targetOffset, int layerMask, Actor ignoreOwner = null, bool returnFirstHit = false, TargettableType targetTypeFilter = TargettableType.Unknown )
	{
		ITargettable closest = null;
		float closestDistance = float.PositiveInfinity;
		
		IList<ITargettable> allTargettables = Stage.instance.GetAllITargettables( targetTypeFilter );
		
		foreach( ITargettable go in allTargettables )
		{
			if( go.transform == transform )
				continue;
			
			if( ignoreOwner != null && go.GetOwner() == ignoreOwner )
				continue;
			
			if( go.hp <= 0 )
				continue;

			GameObject goo = go.gameObject;
			Vector3 direction = goo.transform.position - transform.TransformPoint( positionOffset );
			float distance = direction.sqrMagnitude;
			direction.y = 0;
			
			if (distance < closestDistance && distance < viewDistance*viewDistance && LineOfSight( transform, positionOffset, goo.gameObject, targetOffset, layerMask ) )
			{
				if( go.transform.position.y < transform.position.y - heightGap )
				{
					closest = go;
					closestDistance = distance;
					if( returnFirstHit )
					{
						return closest;
					}
				}
			}
		}
		return closest;
	}
	
	/// <summary>
	/// Uses a caller predicate in place of the owner check and always scans the whole list.
	/// </summary>
	public static ITargettable GetClosestTargetInSight( UnityEngine.Transform transform, UnityEngine.Vector3 positionOffset, float fieldOfViewAngle, float viewDistance, UnityEngine.Vector3 targetOffset, int layerMask, TargettableType targetTypeFilter, Func<ITargettable,bool> filter )
	{
		ITargettable closest = null;
		float closestDistance = float.PositiveInfinity;
		
		IList<ITargettable> allTargettables = Stage.instance.GetAllITargettables( targetTypeFilter );
		
		foreach( ITargettable go in allTargettables )
		{
			if( go.transform == transform )
				continue;
			
			if( !filter( go) )
				continue;
			
			if( go.hp <= 0 )
				continue;
			
			GameObject goo = go.gameObject;
			Vector3 direction = goo.transform.position - transform.TransformPoint( positionOffset );
			float distance = direction.sqrMagnitude;
			direction.y = 0;
			
			if (distance < closestDistance && distance < viewDistance*viewDistance && LineOfSight( transform, positionOffset, goo.gameObject, targetOffset, layerMask ) )
			{
				closest = go;
				closestDistance = distance;
			}
		}
		return closest;
	}

	/// <summary>
	/// Sight is clear when the line hits nothing on layerMask, or when the first hit is the target
	/// or one of its children.
	/// </summary>
	public static bool LineOfSight( UnityEngine.Transform transform, UnityEngine.Vector3 positionOffset, UnityEngine.GameObject targetObject, UnityEngine.Vector3 targetOffset, int layerMask )
	{
		RaycastHit hit;
		if ( !Physics.Linecast (transform.TransformPoint (positionOffset), targetObject.transform.TransformPoint (targetOffset), out hit, layerMask) )
		{
			return true;
		}

		if ( hit.transform == targetObject.transform || hit.transform.IsChildOf (targetObject.transform))
        {
			return true;
        }
        else
        {
            return false;
        }
	}

	public static void ResetAgentReferenceCache()
	{
		allAgents.Clear();
		allCreep.Clear();
		allTank.Clear();
	}

	/// <summary>
	/// Linear scan of allAgents; returns null when no GUID matches.
	/// </summary>
	public static Agent AgentWithGUID( string guid )
	{
		foreach( Agent a in allAgents )
			if( a.GUID == guid )
				return a;
		
		return null;
	}

	public static IList<Agent> GetAllAgents()
	{
		return allAgents.AsReadOnly();
	}
	
	/// <summary>
	/// Insect and Tank types return their cached lists, while other types build a filtered copy of
	/// allAgents on each call.
	/// </summary>
	public static IList<Agent> GetAllAgents( AgentType typeOfAgent )
	{
		if( typeOfAgent == AgentType.Insect )
			return allCreep.AsReadOnly();
		else if( typeOfAgent == AgentType.Tank )
			return allTank.AsReadOnly();
		
		List<Agent> agentsOfType = new List<Agent>();
		foreach( Agent a in allAgents )
		{
			if( a.agentType == typeOfAgent )
				agentsOfType.Add( a );
		}
			
		return agentsOfType.AsReadOnly();
	}

	/// <summary>
	/// Works on a copy, so the registries are untouched. It drops destroyed or null agents and
	/// those farther than radius, compared squared.
	/// </summary>
	public static IList<Agent> GetAllAgentsWithinRadius( AgentType typeOfAgent, Vector3 centerPoint, float radius )
	{
		List<Agent> agentsOfType = new List<Agent>( GetAllAgents( typeOfAgent ) );
		// Go through the list and make sure its in range
		agentsOfType.RemoveAll( (agent) => 
		{
			return agent == null || (agent.transform.position - centerPoint).sqrMagnitude > radius*radius;
		} );
		
		return agentsOfType.AsReadOnly();
	}

	/// <summary>
	/// Starts a charge only when none is already running.
	/// </summary>
	protected void DoChargeModelForward(float totalDuration)
	{
		if( modelChargeCoroutine == null )
			modelChargeCoroutine = StartCoroutine( IEDoChargeModelForward(totalDuration) );
	}
	/// <summary>
	/// Ping-pongs the model backwards along its local z by 1.5 times the scale magnitude, eased in
	/// and out.
	/// </summary>
	private void InitModelChargeTweenHashTable()
	{
		modelChargeTweenHashTable = new Hashtable();
		modelChargeTweenHashTable.Add( "looptype", iTween.LoopType.pingPong );
		modelChargeTweenHashTable.Add( "z", -transform.localScale.magnitude * 1.5f );
		modelChargeTweenHashTable.Add( "space", Space.Self );
		modelChargeTweenHashTable.Add( "easetype", iTween.EaseType.easeInOutQuart );
	}

	IEnumerator IEDoChargeModelForward(float totalDuration)
	{
		Vector3 prevPos = modelAnimator.transform.localPosition;

		// Half the duration per leg fits one out-and-back cycle into totalDuration.
		modelChargeTweenHashTable[ "time" ] = totalDuration / 2.0f;
		iTween.MoveBy( modelAnimator.gameObject, modelChargeTweenHashTable );
		
		yield return new WaitForSeconds( totalDuration );
		
		iTween.Stop( modelAnimator.gameObject );
		yield return new WaitForEndOfFrame(); // Needed to apply the stop previously

		// Restores the model's starting local offset after the tween is stopped.
		modelAnimator.transform.localPosition = prevPos; // Hide the next frames move

		yield return new WaitForEndOfFrame(); // Needed to be before anything that might change transforms or collision callbacks
		modelChargeCoroutine = null;
	}
}
