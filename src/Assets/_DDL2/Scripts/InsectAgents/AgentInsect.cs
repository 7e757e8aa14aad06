/*
 * Drives a hostile insect agent: it scales its stats by spawn size and game difficulty, and
 * handles tank squishing, drug-dart capture, stun and slow effects, and weapon firing. On
 * instantiation it reads the size passed by the spawner. Size and difficulty multipliers are then
 * applied once, in place, to max HP, squish damage, weapon power and timing, and the blackboard
 * speed values. Stun, slow and firing locks share one counter that FixedUpdate checks before
 * moving the nav agent. A squish countdown is set by the trigger and run down in FixedUpdate.
 * Capture disables weapons and trigger colliders, fades the animator, then destroys the entity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BehaviourMachine;

/// <summary>
/// Hostile insect Agent whose percent fields start at 1.0; ConformToSizeAndDifficultySettings
/// overwrites them by size and then multiplies in difficulty.
/// </summary>
public class AgentInsect : Agent
{ 
	#region CONSTANTS

	//preliminary stats change settings
	private const float SmallSizePct = 0.5f;
	private const float SmallHitPointsPct = 0.5f;
	/// <summary>
	/// Makes a small insect's squish damage huge; each squish tick is then clamped to the current
	/// hp, so contact takes whatever is left.
	/// </summary>
	private const float SmallSquishDamagePct = 9999999.0f;
	private const float SmallWeaponDamagePct = 0.5f;
	private const float SmallSpeedPct = 1.25f;
	private const float SmallAttackSpeedPct = 0.75f;

	private const float NormalSizePct = 1.0f;
	private const float NormalHitPointsPct = 1.0f;
	private const float NormalSquishDamagePct = 1.0f;
	private const float NormalWeaponDamagePct = 1.0f;
	private const float NormalSpeedPct = 1.0f;
	private const float NormalAttackSpeedPct = 1.0f;

	private const float LargeSizePct = 2.0f;
	private const float LargeHitPointsPct = 2.0f;
	/// <summary>
	/// Large insects deal no squish damage, and ConformToSizeAndDifficultySettings also makes them
	/// unsquishable.
	/// </summary>
	private const float LargeSquishDamagePct = 0.0f;
	private const float LargeWeaponDamagePct = 2.0f;
	private const float LargeSpeedPct = 0.75f;
	private const float LargeAttackSpeedPct = 1.5f;

	//difficulty settings
	private const float EasyDiffHitPointsPct	= 1.0f;
	/// <summary>
	/// Difficulty factors multiply the size factors rather than replace them. For example, a Large
	/// insect on Hard gets 2.0 × 2.3 = 4.6 times its hit points and 2.0 × 1.8 = 3.6 times its
	/// weapon power. Speed and attack speed are not touched by difficulty.
	/// </summary>
	private const float EasyDiffSquishDamagePct	= 1.0f;
	private const float EasyDiffWeaponDamagePct	= 1.0f;

	private const float NormalDiffHitPointsPct	= 1.65f;
	private const float NormalDiffSquishDamagePct=0.8f;
	private const float NormalDiffWeaponDamagePct=1.4f;

	private const float HardDiffHitPointsPct	= 2.3f;
	private const float HardDiffSquishDamagePct	= 0.6f;
	private const float HardDiffWeaponDamagePct	= 1.8f;

	private const float CruelDiffHitPointsPct = 2.95f;
	private const float CruelDiffSquishDamagePct = 0.5f;
	private const float CruelDiffWeaponDamagePct = 2.2f;

	private const float HellDiffHitPointsPct = 4.25f;
	private const float HellDiffSquishDamagePct = 0.4f;
	private const float HellDiffWeaponDamagePct = 3.0f;
	#endregion CONSTANTS

	#region STRUCTS, CLASSES
	/// <summary>
	/// Pairs a skill group ID with a damage multiplier; lookups use the first entry whose
	/// sourceGroupID matches.
	/// </summary>
	[System.Serializable]
	public struct DamageSourceModifier
	{
		public string sourceGroupID;
		public float modMultiplier;
	}
	#endregion STRUCTS, CLASSES




	#region PUBLIC FIELDS
	[Header("Insect properties")]
	public GameObject collidersGO;
	public float squishDamagePerSec = 10;
	public bool squishable;
	public GameObject squishEffectGO;
	public bool druggable = true;
	public GameObject dartCaptureEffect;
	/// <summary>
	/// Non-null means the insect is currently drugged; DrugDartTimeOut only acts while it is set.
	/// </summary>
	[System.NonSerialized] public Actor druggedBy = null;
	/// <summary>
	/// Fire indexes into this array, and size/difficulty scaling, capture and death iterate over
	/// every entry.
	/// </summary>
	public GenericWeaponController[] weapons;
	
	[Header("IMPORTANT: Size if not set by spawner")]
	[Tooltip("Size categories are important for sounds, particle effects, coin values")]
	public InsectSizes DefaultSizeCategory = InsectSizes.Normal;

	[Tooltip("Assign in-script custom weapon damage modifiers based on damage source here")]
	public DamageSourceModifier[] dmgSourceModifiers;

	/// <summary>
	/// Seconds added to the fire event's floatParam when the model charges forward during an
	/// attack.
	/// </summary>
	[SerializeField] private float modelChargeWhileAttackDuration;
	#endregion PUBLIC FIELDS




	#region PROTECTED FIELDS
	/// <summary>
	/// Its onAgentStay drives OnTankSquishingContinues: subscribed in Start, unsubscribed on death,
	/// and turned off for large insects.
	/// </summary>
	[SerializeField] protected SimpleTriggerArea squishTrigger;
	#endregion PROTECTED FIELDS




	#region PRIVATE FIELDS
	/// <summary>
	/// Shader property that SetColor writes on every material of every child renderer.
	/// </summary>
	private const string _MAT_COLOR = "_Emission";
	
	/// <summary>
	/// Cached blackboard variable, filled on the first successful lookup in GetTankTarget.
	/// </summary>
	private GameObjectVar _tank_target_var;

	private bool _canBeControlled = true;
	/// <summary>
	/// -1 when not squished. Each squish contact sets it to 3, and each FixedUpdate counts it down,
	/// so the squished state ends three physics steps after the last contact.
	/// </summary>
	private sbyte _squishReleaseCounter = -1;

	/// <summary>
	/// Unchanged means the spawner gave no size; DefaultSizeCategory is then reported and no size
	/// scaling is applied.
	/// </summary>
	private InsectSizes _insectSizeFromSpawner = InsectSizes.Unchanged;
	/// <summary>
	/// Per-instance multipliers that stay 1.0 until ConformToSizeAndDifficultySettings sets them.
	/// </summary>
	private float SizeScale = 1.0f;
	private float HitPointsPercent = 1.0f;
	private float SquishDamagePercent = 1.0f;
	private float WeaponDamagePercent = 1.0f;
	private float SpeedPercentage = 1.0f;
	private float AttackSpeedPct = 1.0f;

	/// <summary>
	/// Number of LockMovement coroutines still running; the nav agent is moved only while this is
	/// zero.
	/// </summary>
	private int navAgentLock = 0;

	private InsectSound insectSound;

	private Renderer[] renderers;
	#endregion PRIVATE FIELDS

	                                                   


	#region PROPERTIES
	public override bool canBeControlled
	{
		get
		{
			// Reports false while the squish countdown is still running.
			return _canBeControlled && !(_squishReleaseCounter > 0);
		}
	}

	public override TargettableType targettableType
	{
		get
		{
			return TargettableType.NPCHostile;
		}
	}

	public override AgentType agentType
	{
		get { return AgentType.Insect; }
	}

	public TankTurretController turretCtrl;

	public InsectSizes InsectSize
	{
		get
		{
			if (_insectSizeFromSpawner == InsectSizes.Unchanged) return DefaultSizeCategory;
			else return _insectSizeFromSpawner;
		}
	}
#endregion PROPERTIES








	//==================================================================================================
	// MONOBEHAVIOUR FUNCTIONALITY
	//==================================================================================================
	#region MONOBEHAVIOUR FUNCTIONALITY
	protected override void Awake()
	{
		base.Awake();
	}


	protected override void Start()
	{
		base.Start();

		// Without a trigger, no squish handler is attached here.
		if(squishTrigger != null)
		{
			squishTrigger.onAgentStay += OnTankSquishingContinues;
		}

		if (this.navAgent != null)
		{
			// Shrinks the agent radius by 20% and turns off braking near the destination before
			// placing the agent on the NavMesh.
			this.navAgent.radius *= 0.8f;
			this.navAgent.autoBraking = false;
			PlaceAgentOnNavMesh();
		}

		// Insect sounds
		if(GetComponent<InsectSound>() != null)
		{
			insectSound = GetComponent<InsectSound>();
		}

		// Falls back to the prefab loaded from Resources so OnCapture has an effect to
		// instantiate.
		if(dartCaptureEffect == null)
		{
			dartCaptureEffect = Resources.Load("prefabs/insectCaptureEffect") as GameObject;
		}

		if(squishEffectGO != null)
		{
			// The squish particles sit at the origin of squishEffectGO, so the squish code shows
			// or hides them by toggling that object's active state.
			GameObject squishFX = Instantiate(Resources.Load("ParticleEffects/SquishFX") as GameObject);
			squishFX.transform.parent = squishEffectGO.transform;
			squishFX.transform.localPosition = Vector3.zero;
		}

	}

	protected GameObject GetTankTarget()
	{
		if (blackboard != null)
		{
			// Looks up tank_target once and caches it. If the variable is missing, the lookup
			// repeats on every call and null is returned.
			if (_tank_target_var == null) _tank_target_var = blackboard.GetGameObjectVar("tank_target");
			if (_tank_target_var != null) return _tank_target_var.Value;
		}

		return null;
	}

	protected void SetTankTarget(GameObject go)
	{
		if (blackboard != null)
		{
			// Writes the same blackboard variable without caching and does nothing if it is
			// missing.
			GameObjectVar tank_target = blackboard.GetGameObjectVar("tank_target");
			if (tank_target != null) tank_target.Value = go;
		}
	}

	// general movement slow and stun
	public virtual void Stun(float stunTime)
	{
		StartCoroutine(StunMovement(stunTime));
	}
	public virtual void Slow(float slowTime, float slowSpeed)
	{
		StartCoroutine(SlowMovement(slowTime, slowSpeed));
	}

	// drugging
	public virtual void DrugDartTimeOut()
	{
		// Only undoes an active drug: it clears the drugger, sets the emission colour to grey,
		// drops the tank target and notifies the state machine.
		if(druggable && druggedBy != null)
		{
			druggedBy = null;
			SetColor (Color.gray);
			SetTankTarget(null);

			statemachine.SendEvent("UNDRUGGED");
		}
	}
	public virtual void HitWithDrugDart(string byGUID)
	{
		GameEntity entity = GameEntity.EntityWithGUID(byGUID);

		// The shooter is resolved by GUID. Capture needs a druggable insect, a live shooter agent,
		// a state machine, and a shooter owned by a human, Unset or remote CPU tank actor.
		if(druggable && entity.on && entity is Agent && ((Agent)entity).hp > 0 && statemachine != null)
		{
			if( entity.owner.actorType == ActorType.localHuman ||
				entity.owner.actorType == ActorType.remoteHuman ||
				entity.owner.actorType == ActorType.Unset ||
				entity.owner.actorType == ActorType.remoteCPUTank)
			{
				// Credits the shooter and the stage before OnCapture starts tearing the insect
				// down.
				EntityEvents.BroadcastEntityEvent (entity, new EntityEventArgs(entity, EFEvent.OnCaptureInsect, this));
				Stage.instance.OnInsectCollected(this);

				OnCapture();
			}
		}
	}

	protected virtual void OnCapture()
	{
		// DEATH TRIGGERS AND CLEANUP
		DropAllPickups();

		EntityEvents.BroadcastEntityEvent(this, new EntityEventArgs(this, EFEvent.OnEntityWillDestroy));

		// Child targets are removed from the stage so nothing keeps aiming at parts of a captured
		// insect.
		ITargettable[] childTargets = this.GetComponentsInChildren<ITargettable>();
		foreach(ITargettable child in childTargets)
		{
			Stage.instance.RemoveITargettable(child);
		}

		// isStopped is only valid on an agent that is on a NavMesh.
		if (navAgent != null && navAgent.isOnNavMesh) {
			navAgent.isStopped = true;
		}
		
		// CAPTURE ANIMATION
		insectSound.PlaySound (InsectSFX.Death);
		Instantiate(dartCaptureEffect, this.transform, false);

		foreach(GenericWeaponController gwc in weapons)
		{
			gwc.enabled = false;
		}

		// Only trigger colliders are turned off; solid colliders stay enabled while the animation
		// plays.
		foreach(Collider col in this.GetComponentsInChildren<Collider>())
		{
			if(col.isTrigger)
			{
				col.enabled = false;
			}
		}

		// DoCaptureAnimation ends by destroying the entity.
		StartCoroutine ("DoCaptureAnimation");
	}


	protected virtual IEnumerator StunMovement(float stunTime)
	{
		// Movement is locked for the same stunTime. AI resumes after the wait, but re-enabling the
		// nav agent is left to LockMovement's counter.
		StartCoroutine(LockMovement(stunTime));
		this.modelAnimator.StopPlayback();
		this.DisableAI();

		yield return new WaitForSeconds(stunTime);

		this.EnableAI();
	}
	protected virtual IEnumerator SlowMovement(float slowTime, float slowSpeed)
	{
		// slowSpeed is a fraction of the current speed, not an absolute speed; 0.25 turns an
		// animator speed of 1.0 into 0.75.
		this.modelAnimator.speed = this.modelAnimator.speed - slowSpeed * this.modelAnimator.speed;
		
		// The original values are kept so the exact amount removed can be added back later. A
		// pursue_speed_xz of 4 with slowSpeed 0.25 drops to 3, and 1 is added back after slowTime.
		float tempxz = (float)blackboard.GetFloatVar("pursue_speed_xz");
		float tempy =  (float)blackboard.GetFloatVar("pursue_speed_y");
		float tempWanderxz =  (float)blackboard.GetFloatVar("wander_speed_xz");

		ConcreteFloatVar newPursueSpeed_xz = new ConcreteFloatVar(tempxz - tempxz * slowSpeed);
		ConcreteFloatVar newPursueSpeed_y = new ConcreteFloatVar(tempy - tempy * slowSpeed);
		ConcreteFloatVar newWanderSpeed_xz = new ConcreteFloatVar(tempWanderxz - tempWanderxz * slowSpeed);

		ChangeBlackboardValue("pursue_speed_xz", newPursueSpeed_xz);
		ChangeBlackboardValue("pursue_speed_y", newPursueSpeed_y);
		ChangeBlackboardValue("wander_speed_xz", newWanderSpeed_xz);
		
		yield return new WaitForSeconds(slowTime);

		// gives back what this slow took, so that a slow that overlaps it does not restore slowed speeds
		newPursueSpeed_xz = new ConcreteFloatVar((float)blackboard.GetFloatVar("pursue_speed_xz") + tempxz * slowSpeed);
		newPursueSpeed_y = new ConcreteFloatVar((float)blackboard.GetFloatVar("pursue_speed_y") + tempy * slowSpeed);
		newWanderSpeed_xz = new ConcreteFloatVar((float)blackboard.GetFloatVar("wander_speed_xz") + tempWanderxz * slowSpeed);

		ChangeBlackboardValue("pursue_speed_xz", newPursueSpeed_xz);
		ChangeBlackboardValue("pursue_speed_y", newPursueSpeed_y);
		ChangeBlackboardValue("wander_speed_xz", newWanderSpeed_xz);
		
		// Animator speed is set to 1 rather than restored to its earlier value, so it ends at 1
		// even if another slow is still running.
		this.modelAnimator.speed = 1.0f;
		this.modelAnimator.StopPlayback();

		// a delay to prevent movement from happening straight away as to avoid FATAL ERRORS
		StartCoroutine(LockMovement(0.01f));

	}

	protected virtual IEnumerator DoCaptureAnimation()
	{
		this.DisableAI();

		// Drops animator speed by 0.06 every quarter second. From speed 1 this takes 16 steps,
		// about 4 seconds, to reach 0.04. An animator already at 0.06 or below goes straight to
		// destruction.
		while(this.modelAnimator.speed > 0.06)
		{
			yield return new WaitForSeconds(0.25f);
			this.modelAnimator.speed -= 0.06f;
		}
		
		on = false;
		GameEntity.DestroyEntity(this);
	}
	#endregion MONOBEHAVIOUR FUNCTIONALITY





	//==================================================================================================
	// PUBLIC FUNCTIONALITY
	//==================================================================================================
	#region PUBLIC FUNCTIONALITY
	public void SetColor(Color newColor)
	{
		// Renderers are cached on the first call, so renderers added later are not recoloured.
		if (renderers == null) renderers = GetComponentsInChildren<Renderer>();

		for (int i = 0; i < renderers.Length; i++) 
		{
			// materials returns this renderer's own material instances, so only this insect's
			// colour changes.
			Material[] mats = renderers[i].materials;
			for (int j = 0; j < mats.Length; j++)
			{
				mats[j].SetColor(_MAT_COLOR, newColor);
			}
		}
	}

	public override void Damage(GameEntity sourceEntity, string sourceSkillID, float damageAmount)
	{
		//modify damage based on the source. If there is no modifier for this source then the modifier 
		//will be 1 which means nothing changes
		float mod = 1.0f;

		// With no modifiers configured, the skill lookup is skipped and damage passes through at
		// 1.0×. With an entry for group crush set to 0.5, crush-group damage is halved.
		if (dmgSourceModifiers != null && dmgSourceModifiers.Length > 0)
		{
			mod = GetDamageModifierForSourceGroupID(UnitSettingsDatabase.instance.GetSkill(sourceSkillID).groupID);
		}

		base.Damage(sourceEntity, sourceSkillID, mod * damageAmount);

		// Recorded after the damage, so the AI's blackboard holds who hit last and when, in
		// seconds since level load.
		RecogniseAttacker(sourceEntity);
	}

	protected override void CalculatePointAndCoinValues()
	{
		EnemyData ins = UnitSettingsDatabase.instance.GetEnemy(GetUnitID());
		if(ins != null)
		{
			// Values come from the spawner's size, or from DefaultSizeCategory when none was
			// given. If no enemy data is found, the existing values are kept.
			_pointValue = ins.GetPlayerKillPointValue(_insectSizeFromSpawner == InsectSizes.Unchanged ? DefaultSizeCategory : _insectSizeFromSpawner);
			_coinValue = ins.GetPlayerKillCoinValue(_insectSizeFromSpawner == InsectSizes.Unchanged ? DefaultSizeCategory : _insectSizeFromSpawner);
		}

		// Adds ±5% jitter. A point value of 100 becomes a random float from 95 to 105, and a coin
		// value of 40 gets variance 2 and is drawn from the range 38 to 42.
		float varianceP = (0.05f) * _pointValue;
		int   varianceC = Mathf.RoundToInt((0.05f) * (float)_coinValue);

		_pointValue = Random.Range(_pointValue - varianceP, _pointValue + varianceP);
		_coinValue = Random.Range(_coinValue - varianceC, _coinValue + varianceC);
	}

	void RecogniseAttacker(GameEntity sourceEntity)
	{
		blackboard.SetGameObjectVar("attacking_enemy", sourceEntity.gameObject);
		blackboard.SetFloatVar("last_attacked_time", Time.timeSinceLevelLoad);

	}

	/// <summary>
	/// Default fire weaponIx is -1. Which causes it to search for the first weapon thats ready to fire and fire it
	/// </summary>
	/// <returns>The time until the slowest weapon is ready</returns>
	/// <param name="target">Target.</param>
	/// <param name="weaponIx">Weapon index.</param>
	public virtual float Fire(ITargettable target, int weaponIx = -1, EntityEvent onReloadStart = null, bool shouldChargeModelWhileAttack = false)
	{
		// -1 fires the first ready weapon; any other value must be a valid index into weapons.
		if(weaponIx == -1)
		{
			// find first weapon ready, and fire that. return the longest reload time.
			bool weaponFired = false;
			float longestTime = 999999;

			// Starts at zero, since weaponIx is -1 here. Every weapon is scanned, the first ready
			// one fires, and the smallest timeUntilReady is kept, read after the shot. Times 0.5,
			// 2 and 1.2 return 0.5, and with no weapons 999999 is returned.
			for(int i = weaponIx < 0 ? 0 : weaponIx; i < weapons.Length; i++)
			{
				if(!weaponFired && weapons[i].isReady == true)
				{
					// A weapon whose fire animation must play in place locks movement for its sync
					// delay plus its charge-up time.
					if(weapons[i].animationSyncDelay>0 && weapons[i].allowMovementDuringSyncDelay == false)
					{
						StartCoroutine(LockMovement(weapons[i].animationSyncDelay + weapons[i].chargeupTimeDelay));
					}
					FireWeaponWithIx(target, i, onReloadStart, shouldChargeModelWhileAttack);
					weaponFired = true;
				}
				
				if(weapons[i].timeUntilReady < longestTime)
				{
					longestTime = weapons[i].timeUntilReady;
				}
			}
			return longestTime;
		}
		else
		{
			// only try fire weapon with wepIX
			if(weapons[weaponIx].isReady == true)
			{
				if(weapons[weaponIx].animationSyncDelay>0 && weapons[weaponIx].allowMovementDuringSyncDelay == false)
				{
					StartCoroutine(LockMovement(weapons[weaponIx].animationSyncDelay + weapons[weaponIx].chargeupTimeDelay));
				}
				FireWeaponWithIx(target, weaponIx, onReloadStart, shouldChargeModelWhileAttack);
			}
			// Returned whether or not the weapon fired.
			return weapons[weaponIx].timeUntilReady;
		}
	}

	private void FireWeaponWithIx(ITargettable target, int weaponIx, EntityEvent onReloadStart, bool shouldChargeModelWhileAttack)
	{
		weapons[weaponIx].onReloadStart -= onReloadStart; // once a shot, not once for every shot so far
		weapons[weaponIx].onReloadStart += onReloadStart;

		weapons[weaponIx].onFireAnimSyncStart -= ChargeModelWhileAttack; // once a shot, as above
		if (shouldChargeModelWhileAttack)
		{
			weapons[weaponIx].onFireAnimSyncStart += ChargeModelWhileAttack;
		}
		
		weapons[weaponIx].Fire(new ITargettable[]{target}, this.modelAnimator, null, "damage");
	}

	void ChargeModelWhileAttack(GameEntity sender, EntityEventArgs data)
	{
		// Charges forward for the configured duration plus the time carried by the fire event.
		DoChargeModelForward (modelChargeWhileAttackDuration + data.floatParam);
	}

	IEnumerator LockMovement(float duration)
	{
		// Without a nav agent there is nothing to lock, and the counter is left untouched.
		if(navAgent == null) yield break;
		navAgentLock += 1;
		navAgent.enabled = false;

		float tEnd = Time.time + duration;

		while(Time.time < tEnd) yield return null;

		// The counter makes overlapping locks re-enable the agent only when the last one ends. A 2
		// s stun and a 0.5 s fire lock started together keep it off for 2 s. A dead insect stays
		// disabled.
		navAgentLock -= 1;

		if(navAgentLock <= 0 && hp > 0)
		{
			navAgent.enabled = true;
		}
	}

	protected float GetDamageModifierForSourceGroupID(string sourceGroupID)
	{
		// Linear search: the first matching entry wins, and 1.0 is returned when none match.
		for(int i=0; i<dmgSourceModifiers.Length; ++i)
		{
			if(dmgSourceModifiers[i].sourceGroupID == sourceGroupID)
			{
				return dmgSourceModifiers[i].modMultiplier;
			}
		}

		return 1.0f;
	}

	#endregion PUBLIC FUNCTIONALITY






	//==================================================================================================
	// PROTECTED FUNCTIONALITY
	//==================================================================================================

	#region PROTECTED FUNCTIONALITY

	protected override void OnDeath()
	{
		// Weapons are told of the owner's death before the squish handler is removed and the body
		// changes layer.
		foreach(GenericWeaponController wep in weapons)
		{
			wep.OnOwnerDeath();
		}

		if(squishTrigger != null){
			squishTrigger.onAgentStay -= OnTankSquishingContinues;
		}

		// insect sounds
		insectSound.PlaySound(InsectSFX.Death);
		
		// remove insect from any senses ignore.
		Collider[] cols = base.gameObject.GetComponentsInChildren<Collider>();
		// Only solid colliders move to the dead-insect layer; trigger colliders keep their layer.
		foreach(Collider c in cols)
		{
			if(!c.isTrigger)
			{
				c.gameObject.layer = Constants.layerDeadInsect;
			}
		}

		// Physics now moves the rigidbody instead of it being kinematic.
		GetRigidbody().isKinematic = false;
		
		// invoke units death behaviours.
		base.OnDeath();
	}

	protected virtual void OnTankSquishingContinues(Agent agent)
	{
		if(squishable == false) return;

		// SQUISHED is sent only at the start of a squish episode, when the counter is -1 or 0.
		// Every stay callback resets the countdown to 3.
		if (_squishReleaseCounter <= 0 && statemachine != null) statemachine.SendEvent("SQUISHED");
		_squishReleaseCounter = 3;

		if(squishEffectGO != null && !squishEffectGO.activeSelf) squishEffectGO.SetActive(true);

		modelAnimator.SetBool("squish", true);

		if(agent is AgentTank)
		{
			float _tankSpecificmultiplier = (agent as AgentTank).squishDamagePercentage;
			float mod = GetDamageModifierForSourceGroupID("crush");

			// Each callback deals one physics step's worth of damage: 10 per second, a tank
			// multiplier of 1, a modifier of 1 and a 0.02 s step give 0.2. The value is clamped to
			// hp, and Damage may scale it again by the crush0 skill's group modifier.
			float damageAmount = Time.fixedDeltaTime * mod * ((squishDamagePerSec * _tankSpecificmultiplier));
			if(damageAmount > hp) damageAmount = hp;

			Damage(agent, "crush0", damageAmount);
		}
	}

	protected override void Update()
	{
		base.Update();

		if (turretCtrl != null)
		{
			UpdateTurret();
		}
	}

	private void UpdateTurret()
	{
		// The turret tracks the blackboard's tank target, or follows its parent when there is
		// none. A target without AgentTank only logs an error.
		GameObject targetGO = GetTankTarget();

		if (targetGO != null)
		{
			AgentTank tankAgent = targetGO.GetComponent<AgentTank>();
			if (tankAgent != null)
			{
				turretCtrl.SetTarget(tankAgent.GetBullseyePt());
			}
			else
			{
				Debug.LogError("Insect : " + this.name + " is trying to turn turret toward tank, but couldn't find a tank on the target object : " + targetGO.name);
			}
		}
		else
		{
			turretCtrl.SetParentDirection();
		}
	}

	protected override void FixedUpdate()
	{
		// Nav movement is skipped entirely while any LockMovement is active.
		if(navAgentLock == 0) UpdateNavAgentMovement();
		
		if(squishable)
		{
			// Counts 3, 2, 1, 0 across physics steps. At 0 the squished visuals are cleared once,
			// and the counter parks at -1 until the next contact.
			if(_squishReleaseCounter>0) _squishReleaseCounter-=1;

			if(_squishReleaseCounter == 0)
			{
				_squishReleaseCounter = -1;

				if(squishEffectGO != null && squishEffectGO.activeSelf)
				{
					squishEffectGO.SetActive(false);
				}

				modelAnimator.SetBool("squish", false);

			}
		}
	}

	protected override void OnInstantiated (GameEntity sender, bool localInstantiation, object[] extraData, int exIx = 4)
	{
		base.OnInstantiated (sender, localInstantiation, extraData, exIx);

		// The spawner's size sits at index exIx of extraData; data that is null or too short
		// leaves the size Unchanged.
		if(extraData != null && extraData.Length > exIx)
		{
			_insectSizeFromSpawner = (InsectSizes)extraData[exIx];
		}

		// Must run once per instance, since it multiplies stats in place and a second call would
		// compound them.
		ConformToSizeAndDifficultySettings();

		Vector3Var wanderVar = blackboard.GetVector3Var("wander_center");
		if(wanderVar!=null)
		{
			// A zero wander centre counts as unset and is replaced by the spawner's position, or
			// by this insect's own position when there is no spawner.
			if(wanderVar.Value == Vector3.zero)
			{
				wanderVar.Value = sender != null ? sender.transform.position : this.transform.position;
			}
		}

		if(this.navAgent != null) navAgent.acceleration = 9999.0f;// insects are now perfect '9999.0f';
	}

	public override string GetUnitID()
	{
		// The unit ID is the first four characters of the object name; a shorter name makes
		// Substring throw.
		return gameObject.name.Substring(0, 4);
	}

	public List<Blackboard> GetNearbyAlliesBlackBoards(float radius)
	{
		List<Blackboard> boards = new List<Blackboard>();

		IList<Agent> others = GetAllAgentsWithinRadius(AgentType.Insect, this.transform.position, radius);
		foreach(Agent agent in others)
		{
			// Every agent found is cast to AgentInsect, relying on the Insect type filter.
			boards.Add(((AgentInsect)agent).blackboard);
		}

		return boards;
	}

	private void AdjustForSize()
	{
		// Overwrites all six percent fields from the size constants; it is only called when a size
		// was given.
		switch(this._insectSizeFromSpawner)
		{
		case InsectSizes.Small:
			SizeScale = SmallSizePct;
			HitPointsPercent = SmallHitPointsPct;
			SquishDamagePercent = SmallSquishDamagePct;
			WeaponDamagePercent = SmallWeaponDamagePct;
			SpeedPercentage = SmallSpeedPct;
			AttackSpeedPct = SmallAttackSpeedPct;
			break;
		case InsectSizes.Normal:
			SizeScale = NormalSizePct;
			HitPointsPercent = NormalHitPointsPct;
			SquishDamagePercent = NormalSquishDamagePct;
			WeaponDamagePercent = NormalWeaponDamagePct;
			SpeedPercentage = NormalSpeedPct;
			AttackSpeedPct = NormalAttackSpeedPct;
			break;
		case InsectSizes.Large:
			SizeScale = LargeSizePct;
			HitPointsPercent = LargeHitPointsPct;
			SquishDamagePercent = LargeSquishDamagePct;
			WeaponDamagePercent = LargeWeaponDamagePct;
			SpeedPercentage = LargeSpeedPct;
			AttackSpeedPct = LargeAttackSpeedPct;

			break;
		}
	}

	private void AdjustForDifficulty()
	{
		// Multiplies, rather than sets, the hit point, squish and weapon percents.
		switch(GameManager.instance.activeDifficultyLevel)
		{
		case DifficultyLevel.Easy:
			this.HitPointsPercent *= EasyDiffHitPointsPct;
			this.SquishDamagePercent *= EasyDiffSquishDamagePct;
			this.WeaponDamagePercent *= EasyDiffWeaponDamagePct;
			break;

		case DifficultyLevel.Normal:
			this.HitPointsPercent *= NormalDiffHitPointsPct;
			this.SquishDamagePercent *= NormalDiffSquishDamagePct;
			this.WeaponDamagePercent *= NormalDiffWeaponDamagePct;
		break;

		case DifficultyLevel.Hard:
			
			this.HitPointsPercent *= HardDiffHitPointsPct;
			this.SquishDamagePercent *= HardDiffSquishDamagePct;
			this.WeaponDamagePercent *= HardDiffWeaponDamagePct;
		break;

		case DifficultyLevel.Cruel:
			this.HitPointsPercent *= CruelDiffHitPointsPct;
			this.SquishDamagePercent *= CruelDiffSquishDamagePct;
			this.WeaponDamagePercent *= CruelDiffWeaponDamagePct;
		break;

		case DifficultyLevel.Hell:
			this.HitPointsPercent *= HellDiffHitPointsPct;
			this.SquishDamagePercent *= HellDiffSquishDamagePct;
			this.WeaponDamagePercent *= HellDiffWeaponDamagePct;
			break;
		}
	}

	protected void ConformToSizeAndDifficultySettings()
	{
		#region CONFORM TO SIZE

		// Size scaling, including the transform scale, applies only when the spawner gave a size.
		if (_insectSizeFromSpawner != InsectSizes.Unchanged)
		{
			this.AdjustForSize();

			//apply
			this.transform.localScale = new Vector3(this.SizeScale, this.SizeScale, this.SizeScale);

			// Large insects cannot be squished. Their solid hit-box colliders are turned off, and
			// the squish trigger becomes a solid collider with its component disabled.
			if (_insectSizeFromSpawner == InsectSizes.Large)
			{
				this.squishable = false;
				//use !isTrigger to disable colliders which aren't triggers
				foreach (Collider col in this.GetHitBox().gameObject.GetComponents<Collider>())
				{
					if (!col.isTrigger) col.enabled = false;
				}

				//clear the squish trigger area
				if (squishTrigger != null)
				{
					squishTrigger.gameObject.layer = 12; //SimpleCharacters Layer

					foreach (Collider col in squishTrigger.gameObject.GetComponents<Collider>())
					{
						col.isTrigger = false;
					}
					squishTrigger.enabled = false;
				}
			}
		}
		#endregion CONFORM TO SIZE

		#region CONFORM TO DIFFICULTY
		this.AdjustForDifficulty();
		#endregion CONFORM TO DIFFICULTY

		#region APPLY CHANGES
		// maxHP is scaled and the insect healed to full. A 100 maxHP Small insect on Normal
		// difficulty gets 0.5 × 1.65 = 0.825, giving 82.5 hp.
		SetMaxHP(this.maxHP * this.HitPointsPercent);

		Heal(maxHP);

		this.squishDamagePerSec *= this.SquishDamagePercent;

		// AttackSpeedPct scales times, so values below 1 mean faster attacks; Small's 0.75 turns a
		// 2 s reload into 1.5 s.
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i].power *= this.WeaponDamagePercent;
			weapons[i].reloadTime *= this.AttackSpeedPct;
			weapons[i].animationSyncDelay *= this.AttackSpeedPct;
		}

		modelAnimator.SetFloat("AttackPct", this.AttackSpeedPct);

		// wander_speed_y is optional and checked for null; the other speed variables are read
		// without a check.
		float speed = (float)blackboard.GetFloatVar("wander_speed_xz") * this.SpeedPercentage;
		ChangeBlackboardValue("wander_speed_xz", speed);

		float speedy = 0;
		if (blackboard.GetFloatVar("wander_speed_y") != null)
		{
			speedy = (float)blackboard.GetFloatVar("wander_speed_y") * this.SpeedPercentage;
			ChangeBlackboardValue("wander_speed_y", speedy);
		}

		float pursueSpeedXZ = (float)blackboard.GetFloatVar("pursue_speed_xz") * this.SpeedPercentage;
		ChangeBlackboardValue("pursue_speed_xz", pursueSpeedXZ);

		float pursuspeedy = (float)blackboard.GetFloatVar("pursue_speed_y") * this.SpeedPercentage;
		ChangeBlackboardValue("pursue_speed_y", pursuspeedy);
		#endregion APPLY CHANGES
	}
	#endregion PROTECTED FUNCTIONALITY
}
