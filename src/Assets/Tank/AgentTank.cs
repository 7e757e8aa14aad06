/*
 * Runs a player or AI tank. On instantiation it builds three skill slots and the default missile
 * and dart weapons from the owner's settings, then applies the owner's boosts and the tank's
 * config to speed, HP and damage. Each frame, the first skill that claims the turret drives it;
 * otherwise the selected default weapon does. Incoming damage passes through every skill before
 * reaching the base agent. A stored checkpoint feeds the delayed-teleport coroutines used by KO
 * zones, teleport zones and continues. Loss of control is a timestamp compared against Time.time.
 */
using UnityEngine;
using System.Collections;

using com.ootii.Actors;

public class AgentTank : Agent
{
	/// <summary>
	/// Last checkpoint position. Vector3.zero counts as unset only in OnEnteredTeleportationZone;
	/// the KO zone and continue paths use it as is.
	/// </summary>
	private Vector3 _checkPoint;
	/// <summary>
	/// Flank points cached in local space by GetFlankAttackPoint; Vector3.zero means not yet
	/// computed.
	/// </summary>
	private Vector3 localRightFlankAttackPoint;
	private Vector3 localLeftFlankAttackPoint;
	[Header("AgentTank properties")]
	public Transform pt_CamRoot;
	public Transform pt_CamRootLookAtTarget; //used on end scene
	public TankSound tankSound;

	public TankCameraDolley cameraDolley;
	public bool isCamouflaged;

	//attacks and dual joysticks turret
	[Header("Tap-Fire turret+weapon")]
	public TankTurretController tapFireTurretCtrl; 
	public LayerMask lineOfSightMask;
	public Transform cannonFirePt;
	public Animation cannonFireAnim;

	bool _doingDelayedTeleport = false;
	string _unitIDCache = null;
	public float squishDamagePercentage { get; private set; }

	/// <summary>
	/// Control returns once Time.time passes _controlLossTimeEnd, which LoseControl and
	/// DoDelayedTeleport both set; the remaining value goes negative after that.
	/// </summary>
	public override bool canBeControlled { get { return Time.time > _controlLossTimeEnd; } }
	public float ControlLossCooldownRemaining { get { return _controlLossTimeEnd - Time.time; } }
	/// <summary>
	/// Holds only the duration from the last LoseControl call; DoDelayedTeleport moves the end time
	/// without updating it.
	/// </summary>
	public float ControlLossCooldownTotal { get { return _controlLossTimeDuration; } }

	public override TargettableType targettableType
	{
		get
		{
			return TargettableType.Tank;
		}
	}

	public override AgentType agentType
	{
		get
		{
			return AgentType.Tank;
		}
	}

	public override bool canAcquireObjects
	{
		get
		{
			return true;
		}
	}

	public MultiPlayerData multiPlayerData { get { return owner.multiPlayerData; } }

	int dmgFlatBoost = 0;
	float dmgPercentBoost = 1.0f;
	bool disableWeapons;
	/// <summary>
	/// Owner flat boost plus each non-null skill's flat modifier, e.g. boost 5 with skills giving 2
	/// and 3 returns 10.
	/// </summary>
	public override float GetCurrentDamageFlatModifier()
	{
		int ret = dmgFlatBoost;
		for (int i = 0; i < activeSkills.Length; i++)
		{
			if (activeSkills[i] != null)
				ret += activeSkills[i].Tank_GetFlatDmgModifier();
		}
		return ret;
	}

	/// <summary>
	/// Multiplicative: a 1.2 owner boost with one skill returning 1.5 gives 1.8; null slots are
	/// skipped.
	/// </summary>
	public override float GetCurrentDamagePercentModifier()
	{
		float ret = dmgPercentBoost;
		for (int i = 0; i < activeSkills.Length; i++)
		{
			if (activeSkills[i] != null)
				ret *= activeSkills[i].Tank_GetPercentDmgModifier();
		}
		return ret;
	}

	SkillTapToFire defaultMissileSkill;
	SkillTapToFire defaultDartSkill;

	/// <summary>
	/// Slot 0 is attack, 1 defense, 2 utility; any entry may be null when its skill is missing or
	/// cleared.
	/// </summary>
	[System.NonSerialized]
	public Skill[] activeSkills;

	ActorController mActorController;
	TankDriver tankDriver;

	int anim_accel;
	int anim_shooting;
	int anim_hit;



	#region unity lifecycles

	/// <summary>
	/// A sender's position becomes the checkpoint, otherwise the spawn position does; the base call
	/// runs last so all stats are already set.
	/// </summary>
	protected override void OnInstantiated(GameEntity sender, bool localInstantiation, object[] extraData, int exIx = 4)
	{
		if (sender != null)
			OnEnteredCheckpoint(sender);
		else _checkPoint = transform.position;

		//set skills based on the properties of owner
		string s1 = owner.attackSkill;
		string s2 = owner.defenseSkill;
		string s3 = owner.utilitySkill;

		activeSkills = new Skill[3];
		activeSkills[0] = InstantiateSkill(UnitSettingsDatabase.instance.GetSkill(s1));
		activeSkills[1] = InstantiateSkill(UnitSettingsDatabase.instance.GetSkill(s2));
		activeSkills[2] = InstantiateSkill(UnitSettingsDatabase.instance.GetSkill(s3));

		defaultMissileSkill = (SkillTapToFire)InstantiateSkill(UnitSettingsDatabase.instance.GetSkill("default_missiles0"));
		defaultDartSkill = (SkillTapToFire)InstantiateSkill(UnitSettingsDatabase.instance.GetSkill("default_darts0"));

		//calculate boosts per owner

		int hpFlatBoost = 0;
		float hpPercentBoost = 1.0f;
		dmgFlatBoost = 0;
		dmgPercentBoost = 1.0f;
		// Each boost type is assigned, not summed, so a later entry of the same type overwrites an
		// earlier one.
		if (owner.boosts != null)
		{
			for (int i = 0; i < owner.boosts.Length; i++)
			{
				switch (owner.boosts[i].boostType)
				{
					case BoostType.DamageFlatBoost:
						dmgFlatBoost = (int)owner.boosts[i].boostVal;
						break;

					case BoostType.DamagePercentBoost:
						dmgPercentBoost = owner.boosts[i].boostVal;
						break;

					case BoostType.HPFlatBoost:
						hpFlatBoost = (int)owner.boosts[i].boostVal;
						break;

					case BoostType.HPPercentBoost:
						hpPercentBoost = owner.boosts[i].boostVal;
						break;

					default:
						break;

				}
			}
		}

		//read tank config
		string tankID = owner.tankConfig;

		TankBasicData tank = UnitSettingsDatabase.instance.GetTank(tankID);

		tankDriver = GetComponent<TankDriver>();
		tankDriver.MovementSpeed = tank.speed;
		tankDriver.RotationSpeed = tank.rotationSpeed;

		defaultMissileSkill.GetComponent<GenericWeaponController>().power = tank.power;

		// Max HP is (hp + flat) * percent, e.g. 100 hp, +20 flat, 1.5 percent gives 180; Heal is
		// then passed the unboosted tank hp.
		SetMaxHP((tank.hp + hpFlatBoost) * hpPercentBoost);
		Heal(tank.hp);

		squishDamagePercentage = tank.weight_graph.Remap(0f, 1f, 0.6f, 1.4f);

		mActorController = gameObject.GetComponent<ActorController>();

		anim_accel = Animator.StringToHash("Accel");
		anim_shooting = Animator.StringToHash("Shooting");
		anim_hit = Animator.StringToHash("Hit");

		//init cam
		if (cameraDolley == null)
			cameraDolley = GetComponentInChildren<TankCameraDolley>();

		base.OnInstantiated(sender, localInstantiation, extraData, exIx + 4);
	}

	/// <summary>
	/// Per slot, null clears it, the empty-string default leaves it as is, and any other ID
	/// replaces it; nothing happens unless exactly three slots exist.
	/// </summary>
	public void ReplaceSkills(string attackSkill="", string defenseSkill="", string utilitySkill = "")
	{
		if (activeSkills.Length != 3)
			return;

		if (attackSkill == null)
			activeSkills[0] = null;
		else if (attackSkill != string.Empty)
			activeSkills[0] = InstantiateSkill(UnitSettingsDatabase.instance.GetSkill(attackSkill));

		if (defenseSkill == null)
			activeSkills[1] = null;
		else if (defenseSkill != string.Empty)
			activeSkills[1] = InstantiateSkill(UnitSettingsDatabase.instance.GetSkill(defenseSkill));

		if (utilitySkill == null)
			activeSkills[2] = null;
		else if (utilitySkill != string.Empty)
			activeSkills[2] = InstantiateSkill(UnitSettingsDatabase.instance.GetSkill(utilitySkill));
	}

	/// <summary>
	/// Loads "skills/" plus the prefab name from Resources; if that is missing, walks the skill
	/// group's lower levels from level-1 down to 0 and uses the first prefab found. Returns null
	/// for a null skill or when nothing loads. The instance is parented to the tank at its pose and
	/// initialized with this agent.
	/// </summary>
	Skill InstantiateSkill(SkillData skill)
	{
		if (skill == null)
			return null;

		GameObject effectPrefab = Resources.Load<GameObject>("skills/" + skill.effectPrefab);

		if (effectPrefab == null)
		{
			Debug.LogError("Could not find the skill prefab for ID: " + skill.id + " expected prefab name is: " + skill.effectPrefab);
			if (skill.level > 0)
			{
				var skillGroup = skill.group;
				for (int i = skill.level - 1; i >= 0; i--)
				{
					effectPrefab = Resources.Load<GameObject>("skills/" + skillGroup.SkillsReference[i].effectPrefab);

					if (effectPrefab != null)
					{
						Debug.LogWarning("Instantiated a copy of the skill prefab for a lower level!");
						break;
					}
				}
			}
		}

		if (effectPrefab == null)
			return null;

		var newSkillObj = Instantiate(effectPrefab, transform.position, transform.rotation, transform);
		Skill newSkill = newSkillObj.GetComponent<Skill>();
		newSkill.Initialize(this, skill);

		return newSkill;
	}

	/// <summary>
	/// In range within 100 units plus the target's hit box radius, e.g. radius 5 means farther than
	/// 105 is out of range.
	/// </summary>
	public bool InAttackRangeOf(ITargettable target)
	{
		var  distance = Vector3.Distance(transform.position, target.transform.position);

		if (distance > 100f + target.GetHitBoxRadius())
			return false;

		return true;
	}

	/// <summary>
	/// Kinematic so local physics no longer moves this tank.
	/// </summary>
	public void SetRemoteController()
	{
		if (rigidbody != null)
		{
			rigidbody.isKinematic = true;
		}
	}

	public Skill GetDefaultMissileSkill()
	{
		return defaultMissileSkill;
	}
	#endregion

	#region skill/weapons
	public Skill AttackSkill()
	{
	
		if (activeSkills[0] != null)
			return activeSkills[0];

		return null;
	}

	public Skill DefenseSkill()
	{
		if (activeSkills[1] != null)
			return activeSkills[1];

		return null;
	}

	public Skill UtilitySkill()
	{
		if (activeSkills[2] != null)
			return activeSkills[2];

		return null;
	}

	/// <summary>
	/// After any tap-to-fire skill is used, the default weapon choice goes back to missiles; the
	/// Defense and Utility variants do the same.
	/// </summary>
	public void UseAttackSkill()
	{
		if (activeSkills[0] != null)
		{
			activeSkills[0].Use();
			if (activeSkills[0] is SkillTapToFire)
				shouldUseMissiles = true;
		}
	}

	public void UseDefenseSkill()
	{
		if (activeSkills[1] != null)
		{
			activeSkills[1].Use();
			if (activeSkills[1] is SkillTapToFire)
				shouldUseMissiles = true;
		}
	}

	public void UseUtilitySkill()
	{
		if (activeSkills[2] != null)
		{
			activeSkills[2].Use();
			if (activeSkills[2] is SkillTapToFire)
				shouldUseMissiles = true;
		}
	}

	public void ActivateCamo(float time)
	{
		isCamouflaged = true;

		StartCoroutine(camoTimer(time));
	}

	public bool IsUsingDarts()
	{
		return !shouldUseMissiles;
	}

	public bool IsMovingInReverse()
	{
		return tankDriver.IsMovingInReverse();
	}

	public void ToggleDartsOrDefault(bool useDarts)
	{
		shouldUseMissiles = !useDarts;
	}

	bool shouldUseMissiles = true;


	/// <summary>
	/// The first enabled tap-to-fire skill in slot order wins; with none, the missile or dart
	/// default is chosen by shouldUseMissiles.
	/// </summary>
	public SkillTapToFire CurrentTapToFireWpn
	{
		get
		{
			for(int i =0 ; i < activeSkills.Length; i++)
			{
				if (activeSkills[i] != null && activeSkills[i].enabled && activeSkills[i] is SkillTapToFire)
					return (SkillTapToFire)activeSkills[i];
			}

			return shouldUseMissiles ? defaultMissileSkill : defaultDartSkill;
		}
	}

	#endregion

	#region update

	/// <summary>
	/// Accel gets the squared velocity. While weapons are disabled no turret update runs, and a
	/// skill returning true from Tank_OnUpdateTurret stops the loop so the default weapon is
	/// skipped.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		//update animation on moving
		if (modelAnimator && mActorController)
			modelAnimator.SetFloat(anim_accel, mActorController.Velocity.sqrMagnitude);

		if (disableWeapons)
			return;

		//update tap-to-fire weapons
		for(int i = 0; i < activeSkills.Length; i ++)
		{
			if (activeSkills[i] != null)
			{
				if (activeSkills[i].Tank_OnUpdateTurret(tapFireTurretCtrl))
					return;
			}
		}

		SkillTapToFire wpn = shouldUseMissiles ? defaultMissileSkill : defaultDartSkill;
		wpn.Tank_OnUpdateTurret(tapFireTurretCtrl);

	}

	[Header("Tank Size (insectAI stop dist)")]
	public float radiusSize = 5.0f;
	/// <summary>
	/// radiusSize also widens the InAttackRangeOf distance.
	/// </summary>
	public override float GetHitBoxRadius()
	{
		return radiusSize;
	}

	/// <summary>
	/// Caches the id of the first database tank whose prefab name starts the object's name; with no
	/// match it returns null and searches again next call.
	/// </summary>
	public override string GetUnitID()
	{
		if (string.IsNullOrEmpty( _unitIDCache))
		{
			for (int i = 0; i < UnitSettingsDatabase.instance.tanks.Length; i++)
			{
				if (gameObject.name.StartsWith(UnitSettingsDatabase.instance.tanks[i].prefabName))
				{
					_unitIDCache = UnitSettingsDatabase.instance.tanks[i].id;
					break;
				}	
			}
		}

		return _unitIDCache;
	}

	/// <summary>
	/// Each call starts its own timer, which clears the flag when it finishes.
	/// </summary>
	public void DisableWeapons(float duration)
	{
		disableWeapons = true;
		StartCoroutine(DisableWeaponsTimer(duration));
	}

	public void OnEnteredCheckpoint(GameEntity sender)
	{
		_checkPoint = sender.transform.position;
	}

	/// <summary>
	/// Only the local player, or a tank with no multiplayer data, teleports back, using 0.1 s waits
	/// and a 0.2 s shrink.
	/// </summary>
	public override void OnEnteredKOZone(EntityKOZone sender)
	{
		if (multiPlayerData == null || multiPlayerData.isLocalPlayer)
			StartCoroutine(DoDelayedTeleport(_checkPoint, Quaternion.identity, 0.1f, 0.2f));
	}

	public void Spin180()
	{
		StartCoroutine("DoSpin180");
		tankSound.PlaySound(TankSFX.Turn180);
	}

	/// <summary>
	/// Six steps of 30 degrees, one per fixed update, add up to 180; the ActorController rotation
	/// is overwritten each step so the controller keeps the new heading.
	/// </summary>
	IEnumerator DoSpin180()
	{
		ActorController spinActorController = GetComponent<ActorController>();
		var waitForFixedUpdate = new WaitForFixedUpdate();
		int currAngle = 0;
		while (currAngle < 180)
		{
			transform.Rotate(new Vector3(0, 30, 0), Space.Self);

			//override rotation
			if (spinActorController != null)
			{
				spinActorController.SetRotation(transform.rotation);
			}

			yield return waitForFixedUpdate;
			currAngle += 30;
		}
	}

	/// <summary>
	/// The flag blocks overlapping teleports from this zone and is cleared at the end of
	/// DoDelayedTeleport; with no checkpoint the tank stays where it is.
	/// </summary>
	public override void OnEnteredTeleportationZone(EntityTeleToCheckpointZone sender)
	{
		if (_doingDelayedTeleport)
			return;

		Vector3 target = transform.position;
		if (_checkPoint != Vector3.zero)
			target = _checkPoint;
		_doingDelayedTeleport = true;
		StartCoroutine(DoDelayedTeleport(target, default(Quaternion), 0.2f, 0.4f));
	}

	/// <summary>
	/// Skill results add up to a flat modifier, and the total is clamped to 0..5x the incoming
	/// damage. For example, 40 damage with -15 gives 25 and broadcasts a reduction of 15; with -60
	/// it gives 0 (reduction 40); with +300 it caps at 200.
	/// </summary>
	public override void Damage(GameEntity sourceEntity, string sourceSkillID, float damageAmount)
	{
		float flatModAmount = 0.0f;
		for(int i = 0 ; i < activeSkills.Length; i ++)
		{
			if (activeSkills[i] != null)
				flatModAmount += activeSkills[i].Tank_OnDamage(sourceEntity, sourceSkillID, damageAmount);
		}

		// When damageAmount is zero or negative and the modifier is not negative, this clamp is
		// discarded and the raw amount passes on.
		float trunkatedDmg = Mathf.Clamp(damageAmount + flatModAmount, 0.0f, damageAmount *5.0f);
		if (flatModAmount < 0.0f)
		{
			EntityEvents.BroadcastEntityEvent(sourceEntity, new EntityEventArgs(sourceEntity, EFEvent.OnDamageReducedTo, this, sourceSkillID, 0, damageAmount - trunkatedDmg));
			damageAmount = trunkatedDmg;
		}
		else if (damageAmount > 0.0f)
			damageAmount = trunkatedDmg;

		if (damageAmount > 0.0f)
		{
			modelAnimator.SetTrigger(anim_hit);
		}

		// In the tutorial, a hit that would be lethal becomes hp - 1, leaving the tank at 1 HP.
		if (Stage.instance.isTutorial && Mathf.Clamp(hp - damageAmount, 0.0f, maxHP) <= 0.0f)
		{
			damageAmount = hp - 1.0f;
		}



		base.Damage(sourceEntity, sourceSkillID, damageAmount);

		//update camera shaking
		if (owner.actorType == ActorType.localHuman)
		{
			Stage.instance.gameCameraShaker.ShakeCamera();
		}
	}

	/// <summary>
	/// Clears coroutines, weapon lock, scale and camouflage so a reused tank starts clean; the base
	/// death runs only if the stage decides to delete this tank.
	/// </summary>
	protected override void OnDeath()
	{
		StopAllCoroutines();
		_doingDelayedTeleport = false;
		disableWeapons = false;
		transform.localScale = Vector3.one;

		//lose buff
		if (isCamouflaged)
		{
			isCamouflaged = false;
		}

		//check delete

		if (Stage.instance.ShouldDeleteDeadTank(this))
			base.OnDeath();
	}

	/// <summary>
	/// For the local human's default dart shots, the remaining darts are owned minus consumed this
	/// run, e.g. 10 owned and 10 consumed gives 0, which switches back to missiles.
	/// </summary>
	public void OnWeaponFire(GenericWeaponController weapon)
	{
		//play fire animation
		modelAnimator.SetTrigger(anim_shooting);

		//it's local human player and  ... potentially the 'Fire' one
		if (!shouldUseMissiles
			&& Stage.instance.localHumanActor == owner
			&&  weapon.SourceSkill.id == "default_darts0")
		{
			Stage.instance.OnLocalPlayerDartFired();

			//check if no more
			long consumedCount = 0L;
			Stage.instance.FinalPlayerRecord.consumedItems.TryGetValue("DART", out consumedCount);

			long count = PlayerData.Instance.GetDartCount() - consumedCount;
            if (count <= 0)
            {
                //fire current
                shouldUseMissiles = true;
            }
		}
	}

	#endregion



	#region control
	float _controlLossTimeEnd;
	float _controlLossTimeDuration;

	/// <summary>
	/// Overwrites any earlier end time, even one that was later.
	/// </summary>
	public void LoseControl(float duration)
	{
		_controlLossTimeEnd = Time.time + duration;
		_controlLossTimeDuration = duration;		
	}
	#endregion

	#region glue logics

	/// <summary>
	/// Resets the same state as OnDeath, moves the tank to the checkpoint with velocities zeroed,
	/// and heals by maxHP.
	/// </summary>
	public void OnPlayerUsedContinue()
	{
		StopAllCoroutines();
		_doingDelayedTeleport = false;
		disableWeapons = false;
		isCamouflaged = false;
		transform.localScale = Vector3.one;

		//reposition
		ActorController ac = GetComponent<ActorController>();
		if (ac != null)
		{
			ac.SetPosition(_checkPoint);
			ac.SetVelocity(Vector3.zero);
			ac.SetRotationVelocity(Vector3.zero);
		}
		else
			transform.position = _checkPoint;

		//restore HP
		Heal(maxHP);
	}

	/// <summary>
	/// Control is lost for wait + anim + wait, e.g. 0.2 + 0.4 + 0.2 = 0.8 s. The tank shrinks over
	/// animDuration, and after a further wait plus animDuration its scale is restored and it moves.
	/// rot applies only when there is no ActorController.
	/// </summary>
	IEnumerator DoDelayedTeleport(Vector3 pos, Quaternion rot = default(Quaternion), float beforeAfterWait = 0.2f, float animDuration = 0.4f)
	{
		_controlLossTimeEnd = Time.time + beforeAfterWait + beforeAfterWait + animDuration;
		yield return new WaitForSeconds(beforeAfterWait);

		iTween.ScaleTo(this.gameObject, iTween.Hash("scale", new Vector3(0.001f, 0.001f, 0.001f), "time", animDuration, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds(beforeAfterWait + animDuration);

		transform.localScale = Vector3.one;

		ActorController ac = GetComponent<ActorController>();
		if (ac != null)
		{
			ac.SetPosition(pos);
			ac.SetVelocity(Vector3.zero);
			ac.SetRotationVelocity(Vector3.zero);
		}
		else
		{
			transform.position = pos;
			transform.rotation = rot;
		}

		_doingDelayedTeleport = false;
	}

	public override bool ShouldPickUp(EntityPickup item)
	{
		return true;
	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}

	/// <summary>
	/// Passes every collision to each non-null skill.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		for (int i = 0; i < activeSkills.Length; i++)
		{
			if (activeSkills[i] != null)
			{
				activeSkills[i].Tank_OnCollisionEnter(collision);
			}
		}
	}
	#endregion

	/// <summary>
	/// On first use, takes points 3 units right and left and 0.5 up, snaps them to the hit box
	/// bounds, and stores them in local space so they follow the tank.
	/// </summary>
	public Vector3 GetFlankAttackPoint(bool isRight)
	{
		if (localRightFlankAttackPoint == Vector3.zero || localLeftFlankAttackPoint == Vector3.zero)
		{
			//calculate
			var rightPoint = transform.position + 0.5f * transform.up + 3f * transform.right;
			var leftPoint = transform.position + 0.5f * transform.up - 3f * transform.right;
			localRightFlankAttackPoint = transform.InverseTransformPoint(GetHitBox().ClosestPointOnBounds(rightPoint));
			localLeftFlankAttackPoint = transform.InverseTransformPoint(GetHitBox().ClosestPointOnBounds(leftPoint));
		}

		return transform.TransformPoint(isRight?localRightFlankAttackPoint:localLeftFlankAttackPoint);
	}

	/// <summary>
	/// Each ActivateCamo call starts its own timer, and any finishing timer clears camouflage.
	/// </summary>
	IEnumerator camoTimer(float time)
	{
		yield return new WaitForSeconds(time);
		isCamouflaged = false;
	}

	IEnumerator DisableWeaponsTimer(float time)
	{
		yield return new WaitForSeconds(time);
		disableWeapons = false;
	}
}
