using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The tank's weapons, skills and projectiles and tap to attack, run in the prologue as the program runs them: the
// host's typed taps on the stage, the skills' prefabs that the tank loads by path, and the game's own classes.
public class WeaponTests : GameTest
{
	/// A new player registers and is sent into the prologue; runs until the tank and an insect are there.
	void StartInPrologue()
	{
		base.StartInPrologue(() => Insects().Count > 0);
	}

	/// <summary>
	/// Destroyed Unity objects compare equal to null, so those agents are dropped before the cast.
	/// </summary>
	static List<AgentInsect> Insects() => Agent.GetAllAgents(AgentType.Insect).Where(a => a != null).Cast<AgentInsect>().ToList();

	/// Holds an insect still as a target: its AI, which would wander or go for the tank, is off, and it stops where it is.
	static AgentInsect Still(AgentInsect insect)
	{
		insect.GetComponentInChildren<BehaviourMachine.StateMachine>().enabled = false;
		// Drops any path the insect was already on; turning off the state machine alone would
		// leave it moving along that path.
		insect.GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
		return insect;
	}

	/// Moves the tank (or an insect) clear of the stage's start area, whose trigger would stop the bullets there.
	static void MoveTo(Agent agent, Vector3 position)
	{
		agent.transform.position = position;
		// Two frames run so that the new position takes effect before the test goes on.
		Engine.Run(2);
	}

	// --- Tap to attack ---

	[Fact]
	public void TappingAnInsectLocksOnTurnsTheTurretToItAndFiresWhenItFacesIt()
	{
		StartInPrologue();
		MoveTo(Tank, new Vector3(-45f, 0f, 0f));
		AgentInsect insect = Still(Insects()[0]);
		insect.name = "Target";
		Quaternion turret = Tank.tapFireTurretCtrl.transform.rotation;

		Command("tap Target");
		Assert.Same(insect, Tank.CurrentTapToFireWpn.GetLockedOnTarget());
		Assert.True(Engine.RunUntil(() => Tank.tapFireTurretCtrl.FacingTargetDirection() && Object.FindObjectOfType<EntityProjectileBullet>() != null, 100));
		Assert.NotEqual(turret, Tank.tapFireTurretCtrl.transform.rotation);
		Vector3 toInsect = (insect.GetBullseyePt() - Tank.cannonFirePt.position).normalized;
		// The direction to the bullseye is flattened, so only the turret's turn about the vertical
		// is checked, within 8 degrees.
		Assert.True(Vector3.Angle(Tank.tapFireTurretCtrl.transform.forward, new Vector3(toInsect.x, 0f, toInsect.z)) < 8f);

		Assert.True(Engine.RunUntil(() => insect == null || insect.hp <= 0f, 200));
		Assert.NotNull(Player.Find("missileExplosion(Clone)")); // where it broke
		RunSeconds(1.2f);
		// Player.Find throws ArgumentException when nothing by that name exists.
		Assert.Throws<ArgumentException>(() => Player.Find("missileExplosion(Clone)")); // gone with its particles
		Assert.Null(Tank.CurrentTapToFireWpn.GetLockedOnTarget()); // a dead target's lock-on ends
	}

	[Fact]
	public void TappingTheGroundFiresAtThePoint()
	{
		StartInPrologue();
		MoveTo(Tank, new Vector3(40f, 0f, -10f)); // no insect in the tap's direction
		Vector3 point = new Vector3(60f, -1f, 20f);

		Command("tap 60,-1,20");
		Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<EntityProjectileBullet>() != null, 100));
		EntityProjectileBullet bullet = Object.FindObjectOfType<EntityProjectileBullet>();
		Vector3 flight = bullet.GetComponent<Rigidbody>().velocity;
		// Only the horizontal heading is compared with the direction to the tapped point, within
		// 10 degrees; the point's height plays no part.
		Assert.True(Vector3.Angle(new Vector3(flight.x, 0f, flight.z), new Vector3(point.x - Tank.transform.position.x, 0f, point.z - Tank.transform.position.z)) < 10f, flight.ToString());
		Assert.Null(Tank.CurrentTapToFireWpn.GetLockedOnTarget());
	}

	[Fact]
	public void DraggingOverTargetsChainsThemAndTheMissilesGoAtEachInTurn()
	{
		StartInPrologue();
		MoveTo(Tank, new Vector3(-30f, 0f, 5f));
		AgentInsect insect = Still(Insects()[0]);
		insect.name = "Target";
		EntityStructureNest nest = Object.FindObjectOfType<EntityStructureNest>();
		float nestHP = nest.hp;

		Command("drag Target Nest");
		Assert.Null(Tank.CurrentTapToFireWpn.GetLockedOnTarget()); // a chain is not locked on
		// Both targets of the chain must be hit within 400 frames: the insect dead and the nest
		// hurt.
		Assert.True(Engine.RunUntil(() => (insect == null || insect.hp <= 0f) && nest.hp < nestHP, 400));
	}

	[Fact]
	public void AnInsectUnderAHeldFingerThatDiesTakesItsLockOnReticleAway()
	{
		StartInPrologue();
		MoveTo(Tank, new Vector3(-45f, 0f, 0f));
		AgentInsect insect = Still(Insects()[0]);
		insect.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(new Vector3(-30f, 0f, -17f)); // where the camera sees it clear of the zones
		TapToAttackControl area = Object.FindObjectOfType<TapToAttackControl>();
		// The finger goes down on the screen point of the insect collider's centre, as the game
		// camera shows it.
		var finger = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = Stage.instance.gameCamera.WorldToScreenPoint(insect.GetComponent<Collider>().bounds.center) };
		area.OnPointerDown(finger);
		Engine.Run(1);
		Assert.True(area.lockOnReticle.gameObject.activeSelf);

		// Far more damage than any insect has, so the insect dies while the finger is still held.
		insect.Damage(Tank, "default_missiles0", 100000f);
		Engine.Run(2);
		Assert.False(area.lockOnReticle.gameObject.activeSelf);
		// The reticle losing its target must log no error from TapToAttackControl.
		Assert.DoesNotContain(Engine.errors, e => e.Contains("TapToAttackControl"));
	}

	[Fact]
	public void DartsToggledInPlaceOfTheMissilesCaptureATappedInsect()
	{
		StartInPrologue();
		MoveTo(Tank, new Vector3(-30f, 0f, 0f));
		Still(Insects()[0]).name = "Target";
		Tank.ToggleDartsOrDefault(true);
		Assert.Equal("default_darts0", Tank.CurrentTapToFireWpn.SkillDataID);
		int captures = 0;
		EntityEvents.OnCaptureInsect += (sender, args) => captures++;

		Command("tap Target");
		// On failure, the logged errors are shown.
		Assert.True(Engine.RunUntil(() => captures > 0, 300), string.Join("\n", Engine.errors));
	}

	// --- Skills ---

	/// The tank with one skill in its slot (as the tutorial's change-skill action puts it there), clear of the start area.
	Skill StartWithSkill(string skillID)
	{
		StartInPrologue();
		MoveTo(Tank, new Vector3(-30f, 0f, 0f));
		// Empty IDs leave the defense and utility slots with no skill.
		Tank.ReplaceSkills(skillID, "", "");
		Engine.Run(1);
		return Tank.AttackSkill();
	}

	[Theory]
	[InlineData("boost0"), InlineData("jump0"), InlineData("hover0"), InlineData("fly0"), InlineData("ram0"), InlineData("sting0")]
	[InlineData("damagereducer0"), InlineData("shell0"), InlineData("molt0"), InlineData("camo0"), InlineData("slash0"), InlineData("superbomb0")]
	[InlineData("stun0"), InlineData("flamethrower0"), InlineData("adrenaline0"), InlineData("rapidfire0"), InlineData("radar0")]
	public void EachSkillIsUsedThenRefusedUntilItsCooldownEnds(string skillID)
	{
		Skill skill = StartWithSkill(skillID);
		Assert.Equal(skillID, skill.SkillDataID);
		// Only errors logged after this count takes them are checked, and exceptions that mention
		// EnvironmentSpotlight are let through.
		int errors = Engine.errors.Count;

		Assert.True(skill.Use());
		Assert.True(skill.enabled);
		Engine.Run(1);
		Assert.True(skill.cooldownRemaining > 0f);
		Assert.False(skill.Use()); // on cooldown
		// One frame of the cooldown has already passed, so waiting the full cooldown is enough for
		// the skill to be ready again.
		RunSeconds(skill.cooldown);
		Assert.True(skill.Use());
		// The exceptions logged while each skill is used are what fail this test.
		Assert.DoesNotContain(Engine.errors.Skip(errors), e => e.Contains("Exception") && !e.Contains("EnvironmentSpotlight"));
	}

	[Fact]
	public void SkillsDoWhatTheySayForTheirDuration()
	{
		StartInPrologue();
		MoveTo(Tank, new Vector3(-30f, 0f, 20f));
		AgentInsect insect = Insects()[0]; // 10 m away
		Tank.ReplaceSkills("stun0", "damagereducer0", "camo0");
		Engine.Run(1);

		// stun: the insects around stop thinking for the stun's time
		Assert.True(Tank.AttackSkill().Use());
		Engine.Run(2);
		Assert.False(insect.GetComponentInChildren<BehaviourMachine.StateMachine>().enabled);
		// The stun ends within 3 s, after which the insect's state machine runs again.
		RunSeconds(3f);
		Assert.True(insect.GetComponentInChildren<BehaviourMachine.StateMachine>().enabled);

		// damage reducer: half the damage while it lasts, all of it after
		Assert.True(Tank.DefenseSkill().Use());
		float hp = Tank.hp;
		Tank.Damage(insect, "crush0", 100f);
		// Halved while the reducer lasts: 100 damage takes 50, compared to one decimal place.
		Assert.Equal(hp - 50f, Tank.hp, 1);
		RunSeconds(5.1f);
		hp = Tank.hp; // the insect, its stun over, may have bitten the tank meanwhile
		Tank.Damage(insect, "crush0", 100f);
		Assert.Equal(hp - 100f, Tank.hp, 1);

		// camo: hidden for its duration
		Assert.True(Tank.UtilitySkill().Use());
		Assert.True(Tank.isCamouflaged);
		RunSeconds(5.1f);
		Assert.False(Tank.isCamouflaged);

		// rapid fire halves the missiles' reload for its duration; adrenaline cuts the other skills' cooldowns
		Tank.ReplaceSkills("rapidfire0", "", "adrenaline0");
		Engine.Run(1);
		GenericWeaponController missiles = Tank.GetDefaultMissileSkill().GetComponent<GenericWeaponController>();
		Assert.True(Tank.AttackSkill().Use());
		// Rapid fire halves the 2 s reload to 1 s, and the reload is back to 2 s once its 5 s are
		// over.
		Assert.Equal(1f, missiles.reloadTime, 2);
		float cooldown = Tank.AttackSkill().cooldownRemaining;
		Assert.True(Tank.UtilitySkill().Use());
		// Adrenaline takes more than 4 s off the attack skill's cooldown that remains.
		Assert.True(Tank.AttackSkill().cooldownRemaining < cooldown - 4f);
		RunSeconds(5.1f);
		Assert.Equal(2f, missiles.reloadTime, 2);
	}

	// --- Weapons ---

	/// A weapon on the tank, fired from its cannon at what the turret faces, initialized as a skill initializes it.
	GenericWeaponController TankWeapon(GenericWeaponController.GenericWeaponFireBehavior behaviour, float power, string bullet = null, Transform firePoint = null)
	{
		GameObject go = new GameObject("Weapon");
		go.transform.SetParent(Tank.transform, false);
		GenericWeaponController weapon = go.AddComponent<GenericWeaponController>();
		// Turned off before the fields below are set, so that Initialize, called by hand with the
		// tank and the missiles' skill data, works from these values.
		weapon.autoInitializeFromProperties = false;
		weapon.firePoints = new WeaponFirePoint[0];
		weapon.firingBehavior = behaviour;
		weapon.power = power;
		weapon.bulletPrefab = bullet;
		weapon.reloadTime = 0.5f;
		// Clears bit 15 from the default raycast layers, so an instant shot's ray passes through
		// whatever is on layer 15 and hits only what the other default layers hold.
		weapon.instant_hitLayerMask = Physics.DefaultRaycastLayers & ~(1 << 15);
		// With no fire point given, the shot leaves from the cannon; the empty firePoints above
		// are replaced by the one passed here.
		weapon.Initialize(Tank, UnitSettingsDatabase.instance.GetSkill("default_missiles0"), new[] { new WeaponFirePoint { transform = firePoint ?? Tank.cannonFirePt } });
		Engine.Run(1);
		return weapon;
	}

	/// The tank clear of the start area, its turret turned to the field's insect straight ahead.
	AgentInsect StartFacingAnInsect()
	{
		StartInPrologue();
		MoveTo(Tank, new Vector3(-30f, 0f, 0f));
		AgentInsect insect = Still(Insects()[0]);
		Tank.tapFireTurretCtrl.SetTarget(insect.GetBullseyePt(), true);
		return insect;
	}

	[Fact]
	public void AnAlwaysHitWeaponWaitsItsChargeUpAndSyncDealsItsDamageAndDamageOverTimeThenReloads()
	{
		AgentInsect insect = StartFacingAnInsect();
		GenericWeaponController weapon = TankWeapon(GenericWeaponController.GenericWeaponFireBehavior.AlwaysHit, 10f);
		weapon.chargeupTimeDelay = 0.5f;
		weapon.animationSyncDelay = 0.2f;
		weapon.ApplyDotOnMelee = true;
		weapon.DOTDamager = Resources.Load<GameObject>("effects/dot");
		weapon.DOTDuration = 2f;
		float hp = insect.hp;

		weapon.Fire(new ITargettable[] { insect });
		Assert.False(weapon.isReady);
		// Charge-up 0.5 s plus sync 0.2 s puts the hit at about 0.7 s, so nothing has landed at
		// 0.6 s and the hit has landed by 0.8 s.
		RunSeconds(0.6f);
		Assert.Equal(hp, insect.hp); // still charging up and syncing
		RunSeconds(0.2f);
		Assert.True(insect.hp <= hp - 10f);
		Assert.NotNull(insect.GetComponentInChildren<DOTRoundsDamager>());
		weapon.Fire(new ITargettable[] { insect }); // refused while reloading
		RunSeconds(1.5f);
		Assert.True(weapon.isReady);
		// 10 from the hit itself, and more than 10 more from the damage over time.
		Assert.True(insect.hp < hp - 20f); // the damage over time ticks
		RunSeconds(1f);
		Assert.Null(insect.GetComponentInChildren<DOTRoundsDamager>());
	}

	[Fact]
	public void BulletBombBallisticAndGuidedShotsDealTheirDamageToTheirTarget()
	{
		AgentInsect insect = StartFacingAnInsect();
		foreach (var shot in new[] {
			(GenericWeaponController.GenericWeaponFireBehavior.BulletOrBomb, WeaponPrefabs.Missile),
			(GenericWeaponController.GenericWeaponFireBehavior.AOE, WeaponPrefabs.Bomb),
			(GenericWeaponController.GenericWeaponFireBehavior.Ballistic, WeaponPrefabs.Guided),
			(GenericWeaponController.GenericWeaponFireBehavior.BallisticGuided, WeaponPrefabs.Guided) })
		{
			GenericWeaponController weapon = TankWeapon(shot.Item1, 10f, shot.Item2);
			float hp = insect.hp;
			weapon.Fire(new ITargettable[] { insect });
			Assert.True(Engine.RunUntil(() => insect.hp < hp, 150), shot.ToString());
			Engine.Run(10);
			// Ten more frames pass after the first damage, so a second hit or a second blast would
			// show as 20 lost.
			Assert.Equal(hp - 10f, insect.hp); // once, a bomb's blast too
			Assert.Null(Object.FindObjectOfType<EntityProjectile>());
		}
	}

	[Theory]
	[InlineData(GenericWeaponController.GenericWeaponFireBehavior.Ballistic), InlineData(GenericWeaponController.GenericWeaponFireBehavior.BallisticGuided)]
	public void AnArcingWeaponFiredWithNoTargetReloadsAndThenFiresAtOne(GenericWeaponController.GenericWeaponFireBehavior behaviour)
	{
		AgentInsect insect = StartFacingAnInsect();
		GenericWeaponController weapon = TankWeapon(behaviour, 10f, WeaponPrefabs.Guided);
		float hp = insect.hp;
		weapon.Fire(); // the message "Fire", as a tap on the ground sends it
		RunSeconds(1f);
		Assert.True(weapon.isReady);
		weapon.Fire(new ITargettable[] { insect });
		Assert.True(Engine.RunUntil(() => insect.hp < hp, 150));
	}

	[Fact]
	public void InstantRaycastAndLightningHitWhatIsAheadAndChainLightningJumpsWithRisingDamage()
	{
		AgentInsect insect = StartFacingAnInsect();
		foreach (var behaviour in new[] { GenericWeaponController.GenericWeaponFireBehavior.InstantRaycast, GenericWeaponController.GenericWeaponFireBehavior.Lightning })
		{
			GenericWeaponController weapon = TankWeapon(behaviour, 10f);
			// Lightning and the instant bullet each need their own effect prefab, or no effect is
			// shown.
			weapon.firePrefab = Resources.Load<GameObject>(behaviour == GenericWeaponController.GenericWeaponFireBehavior.Lightning ? "effects/lightning" : "effects/instantBullet");
			float hp = insect.hp;
			weapon.Fire();
			Engine.Run(2);
			Assert.Equal(hp - 10f, insect.hp);
			Assert.NotNull(Object.FindObjectOfType<InstantBulletParticlePair>()); // the shot's effect, from the cannon to the hit
			if (behaviour == GenericWeaponController.GenericWeaponFireBehavior.Lightning)
				Assert.True(Object.FindObjectOfType<InstantBulletParticlePair_Lightning>().GetComponent<LineRenderer>().positionCount > 2); // a jagged bolt
		}

		EntityStructureNest nest = Object.FindObjectOfType<EntityStructureNest>();
		Tank.ReplaceSkills("lightning0", "", "");
		Engine.Run(1);
		Tank.UseAttackSkill();
		// Using the lightning skill makes it the weapon a tap or a drag fires.
		Assert.Same(Tank.AttackSkill(), Tank.CurrentTapToFireWpn);
		float insectHP = insect.hp, nestHP = nest.hp;
		insect.name = "Target";
		Command("drag Target Nest");
		Assert.True(Engine.RunUntil(() => nest.hp < nestHP, 100), insect.hp + " " + insectHP + " " + nest.hp + string.Join("\n", Engine.errors.Where(e => !e.Contains("Spotlight"))));
		// The chain's first link deals 50 and the second 100.
		Assert.Equal(insectHP - 50f, insect.hp);
		Assert.Equal(nestHP - 100f, nest.hp); // the second link hits harder
	}

	/// An instant shot from a point of the cannon's (its own direction turned by the angles given), with its effect.
	GenericWeaponController InstantShot(Vector3 from, Vector3 angles)
	{
		Transform point = new GameObject("Point").transform;
		point.SetParent(Tank.cannonFirePt, false);
		point.localPosition = from;
		point.localEulerAngles = angles;
		GenericWeaponController weapon = TankWeapon(GenericWeaponController.GenericWeaponFireBehavior.InstantRaycast, 10f, null, point);
		weapon.firePrefab = Resources.Load<GameObject>("effects/instantBullet");
		weapon.Fire();
		Engine.Run(2);
		return weapon;
	}

	[Fact]
	public void AnInstantShotThroughItsOwnerShowsItsHitOnTheTargetBeyond()
	{
		AgentInsect insect = StartFacingAnInsect();
		float hp = insect.hp;
		InstantShot(new Vector3(0f, 0f, -10f), Vector3.zero); // from behind the tank, through its body
		Assert.Equal(hp - 10f, insect.hp);
		Vector3 hit = Object.FindObjectOfType<InstantBulletParticlePair>().transform.Find("Hit").position;
		Assert.True(Vector3.Distance(hit, insect.transform.position) < 2f, hit.ToString());
	}

	[Fact]
	public void AnInstantShotThatMissesWithNoEffectOnMissLeavesNoEffectBehind()
	{
		StartFacingAnInsect();
		InstantShot(Vector3.zero, new Vector3(-90f, 0f, 0f)); // at the sky
		Assert.Empty(Tank.GetComponentsInChildren<InstantBulletParticlePair>(true));
	}

	// --- Projectiles ---

	[Fact]
	public void ABulletWithDamageOverTimeAndNoBrokenObjectHurtsAndBurnsItsTarget()
	{
		AgentInsect insect = StartFacingAnInsect();
		float hp = insect.hp;
		Vector3 from = Tank.cannonFirePt.position, to = (insect.GetBullseyePt() - from).normalized;
		// Spawned 3 m ahead of the cannon along the line to the insect and facing along it.
		EntityProjectile bullet = (EntityProjectile)GameEntity.Instantiate(WeaponPrefabs.Missile, Tank.owner, Tank, from + to * 3f, Quaternion.LookRotation(to), Tank.GUID, "default_missiles0", 10f, to);
		bullet.fireDOT = true;
		bullet.fireDamager = Resources.Load<GameObject>("effects/dot");
		bullet.brokenObject = null;
		Assert.True(Engine.RunUntil(() => insect.hp < hp, 100));
		Assert.NotNull(insect.GetComponentInChildren<DOTRoundsDamager>());
	}

	[Fact]
	public void ArtilleryDropsItsMissilesWithThePowerGivenAndEachGoesWhenItHits()
	{
		AgentInsect insect = StartFacingAnInsect();
		float hp = insect.hp;

		// the signal lands on the insect, as the artillery skill's weapon would fire it
		GameEntity.Instantiate("bullets/artillery", Tank.owner, Tank, insect.transform.position, Quaternion.identity, Tank.GUID, "0029artillery_strike0", 30f);
		RunSeconds(0.4f);
		// Nothing lands in the first 0.4 s.
		Assert.Equal(hp, insect.hp); // the strike waits for its launch
		// The strike waits for its launch, so at least 0.4 s passes before the three missiles take
		// 90.
		Assert.True(Engine.RunUntil(() => insect.hp <= hp - 90f, 150));
		Engine.Run(30);
		// Three missiles at a power of 30 take 90.
		Assert.Equal(hp - 90f, insect.hp); // three missiles of the power given
		Assert.Empty(Object.FindObjectsOfType<ArtilleryDamager>());
	}

	[Fact]
	public void AnArtilleryMissileThatHitsTheGroundBlastsAroundWhereItHit()
	{
		AgentInsect insect = StartFacingAnInsect();
		insect.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(new Vector3(60f, 0f, 60f)); // far from the ground's centre
		float hp = insect.hp;
		GameObject missile = Resources.Load<GameObject>("bullets/artillery").GetComponent<ArtilleryStrike>().MissileToLaunch;
		// Put 7 m to the side of the insect and 3 m up; the insect is hurt only if the blast is
		// centred where the missile hits the ground.
		Object.Instantiate(missile, new Vector3(67f, 3f, 60f), Quaternion.identity).GetComponent<ArtilleryDamager>().Configure(Tank.GUID, "0029artillery_strike0", 30f);
		RunSeconds(0.5f);
		Assert.Equal(hp - 30f, insect.hp);
	}

	[Theory]
	[InlineData("0029artillery_strike0", 1.6f, 200f)] // the signal, and its three missiles where it landed
	[InlineData("0045time_bomb0", 3.2f, 100f)] // the bomb's blast once its fuse has burnt
	public void TheArtilleryAndTheTimeBombFiredAtTheNestDamageIt(string skillID, float seconds, float damage)
	{
		StartWithSkill(skillID);
		MoveTo(Tank, new Vector3(0f, 0f, 40f));
		EntityStructureNest nest = Object.FindObjectOfType<EntityStructureNest>();
		float hp = nest.hp;
		// The button picks the attack skill, and the tap on the nest then aims it there.
		Command("click attackSkillBtn");
		Command("tap Nest");
		RunSeconds(seconds);
		Assert.Equal(hp - damage, nest.hp);
	}

	[Fact]
	public void ATimeBombCountsDownThenExplodesOnceOverItsRadius()
	{
		AgentInsect insect = StartFacingAnInsect();
		float hp = insect.hp;

		EntityProjectileBomb bomb = (EntityProjectileBomb)GameEntity.Instantiate("bullets/timebomb", Tank.owner, Tank, insect.transform.position + new Vector3(4f, 0f, 0f), Quaternion.identity, Tank.GUID, "0045time_bomb0", 30f, Vector3.zero);
		Engine.Run(2);
		UnityEngine.UI.Text fuse = bomb.GetComponentInChildren<UnityEngine.UI.Text>();
		// The text counts the fuse down as a percentage: "99%" two frames in and "49%" 1.5 s
		// later, so the fuse lasts about 3 s, and the blast has come by 3.1 s.
		Assert.Equal("99%", fuse.text);
		RunSeconds(1.5f);
		Assert.Equal("49%", fuse.text);
		Assert.Equal(hp, insect.hp);
		RunSeconds(1.6f);
		Assert.Equal(hp - 30f, insect.hp);
		// True once the bomb has been destroyed, because a destroyed Unity object compares equal
		// to null.
		Assert.True(bomb == null);
	}

	[Fact]
	public void MovementSkillsMoveTheTankForTheirTime()
	{
		Skill boost = StartWithSkill("boost0");
		com.ootii.Actors.TankDriver driver = Tank.GetComponent<com.ootii.Actors.TankDriver>();
		float speed = driver.MovementSpeed;
		Assert.True(boost.Use());
		RunSeconds(0.5f);
		// Boost raises the speed by half for its time: 1.5 times the speed it started with.
		Assert.Equal(speed * 1.5f, driver.MovementSpeed, 2);
		RunSeconds(4f);
		Assert.Equal(speed, driver.MovementSpeed, 2);

		Tank.ReplaceSkills("hover0", "jump0", "fly0");
		Engine.Run(1);
		Assert.True(Tank.AttackSkill().Use());
		RunSeconds(1f);
		// The tank bobs at its hover height, so a range is checked instead of one value.
		Assert.InRange(Tank.transform.position.y, 2f, 3.5f); // at its hover height, bobbing

		Vector3 start = Tank.transform.position;
		Assert.True(Tank.UtilitySkill().Use());
		RunSeconds(1f);
		Assert.True(Tank.transform.position.z > start.z + 1f); // flying ahead
		RunSeconds(4f);

		float y = Tank.transform.position.y;
		Assert.True(Tank.DefenseSkill().Use());
		RunSeconds(0.5f);
		Assert.True(Tank.transform.position.y > y + 1f); // up in a jump
		RunSeconds(4f);
		// Back on the ground, to two decimal places.
		Assert.Equal(0f, Tank.transform.position.y, 2); // back on the ground after hovering, flying and jumping
		start = Tank.transform.position;
		Command("joystick 0 1");
		RunSeconds(0.5f);
		Assert.Equal(0f, Tank.transform.position.y, 2);
		Assert.True(Vector3.Distance(start, Tank.transform.position) > 1f); // and drives on
	}

	[Fact]
	public void FlyingNoseDownTheTankComesDownOntoTheGroundAndDrivesOn()
	{
		Skill fly = StartWithSkill("fly0");
		Command("joystick 0 -1"); // the stick held back: nose down
		Assert.True(fly.Use());
		// RunUntil returns false when the tank never drops below -0.01 in 350 frames.
		Assert.False(Engine.RunUntil(() => Tank.transform.position.y < -0.01f, 350)); // never into the ground (nor the KO zone under it)
		Assert.Equal(0f, Tank.transform.position.y, 2);
		Vector3 start = Tank.transform.position;
		Command("joystick 0 1");
		RunSeconds(0.5f);
		Assert.Equal(0f, Tank.transform.position.y, 2);
		Assert.True(Vector3.Distance(start, Tank.transform.position) > 1f); // and drives on
	}

	[Fact]
	public void TheStingDashesBackHurtingWhatIsBehindThenIsDone()
	{
		SkillSting sting = (SkillSting)StartWithSkill("sting0");
		AgentInsect insect = Still(Insects()[0]);
		// Eight metres in front of the insect, so the insect is behind the tank.
		MoveTo(Tank, insect.transform.position + Tank.transform.forward * 8f);
		// The tank's place along its own forward axis; the sting dashes backwards, so this value
		// falls by more than 5.
		float hp = insect.hp, back = Vector3.Dot(Tank.transform.position, Tank.transform.forward);
		Assert.True(sting.Use());
		Assert.True(Engine.RunUntil(() => insect == null || insect.hp < hp, 100)); // the shield's clip calls Sting
		Assert.True(Vector3.Dot(Tank.transform.position, Tank.transform.forward) < back - 5f);
		RunSeconds(sting.duration + 0.5f);
		Assert.False(sting.ShieldCollider.enabled); // done, and cooling down
		Assert.True(sting.cooldownRemaining > 0f);
	}

	[Fact]
	public void TheStingsChargeHurtsTheNestItDrivesInto()
	{
		StartWithSkill("sting0");
		EntityStructureNest nest = Object.FindObjectOfType<EntityStructureNest>();
		// Eight metres in front of the nest along its forward axis, so that the backward charge
		// drives into the nest.
		MoveTo(Tank, nest.transform.position + Tank.transform.forward * 8f); // its back to the nest
		float hp = nest.hp;
		Command("click attackSkillBtn");
		RunSeconds(2f);
		Assert.Equal(hp - 200f, nest.hp);
	}

	[Fact]
	public void AttackSkillsHurtTheInsectsInTheirReach()
	{
		foreach (string id in new[] { "superbomb0", "flamethrower0", "slash0", "ram0" })
		{
			Skill skill = StartWithSkill(id);
			AgentInsect insect = Insects()[0];
			// Four metres short of the insect along z, so the skill reaches it.
			MoveTo(Tank, insect.transform.position - new Vector3(0f, 0f, 4f));
			float hp = insect.hp;
			Assert.True(skill.Use());
			Assert.True(Engine.RunUntil(() => insect == null || insect.hp < hp, 100), id + " " + insect.transform.position + " " + Tank.transform.position);
		}
	}

	[Fact]
	public void TheShellHalvesTheDamageAndHitsBackAndTheMoltTakesNone()
	{
		Skill shell = StartWithSkill("shell0");
		AgentInsect insect = Insects()[0];
		float hp = Tank.hp, insectHP = insect.hp;
		Assert.True(shell.Use());
		Tank.Damage(insect, "crush0", 100f);
		Assert.Equal(hp - 50f, Tank.hp, 1);
		Assert.True(insect.hp < insectHP); // the shell hit back

		Tank.ReplaceSkills("molt0", "", "");
		Engine.Run(1);
		hp = Tank.hp;
		Assert.True(Tank.AttackSkill().Use());
		Tank.Damage(insect, "crush0", 100f);
		Assert.Equal(hp, Tank.hp, 1);
	}

	[Theory]
	[InlineData("superbomb0", 300f, 0f, -4f), InlineData("slash0", 200f, 0f, -4f), InlineData("divebomb0", 300f, 8f, -4f)]
	[InlineData("ram0", 200f, 0f, -4f), InlineData("sting0", 200f, 0f, 8f)]
	public void AnAttackSkillHurtsAnInsectOfTwoCollidersOnce(string id, float power, float above, float behind)
	{
		Skill skill = StartWithSkill(id);
		AgentInsect insect = Still(Insects()[0]); // its body and its squish trigger
		insect.squishable = false; // nor squished by the tank that comes down on it
		// Raised to 1000 and healed to full so that no skill kills the insect and the hp left
		// shows the exact damage.
		insect.SetMaxHP(1000f);
		insect.Heal(1000f);
		MoveTo(Tank, insect.transform.position + new Vector3(0f, above, behind));
		Assert.True(skill.Use());
		RunSeconds(3f);
		// Power is taken once even though the insect has two colliders: 1000 - 200 leaves 800 for
		// the slash, and 1000 - 300 leaves 700 for the superbomb.
		Assert.Equal(1000f - power, insect.hp);
	}

	[Theory]
	[InlineData(true, true, "", 0f)] // none at all
	[InlineData(false, false, "", 70f)] // less a fixed value
	[InlineData(false, true, "sting", 50f)] // halved, as one of its additional types
	public void TheShellWithNoOneListeningCutsTheDamageAsItIsSet(bool takeNone, bool toPercentage, string type, float taken)
	{
		SkillShell shell = (SkillShell)StartWithSkill("shell0");
		shell.TakeNoDamageAtAll = takeNone;
		shell.reduceToPercentage = toPercentage;
		// The same field is a fraction when reducing to a percentage and a fixed amount otherwise:
		// 100 damage becomes 50 with 0.5 and 70 with 30.
		shell.reduceValue = toPercentage ? 0.5f : 30f;
		shell.damageTypeToReduce = type;
		// Only a shell with no named type reduces every type; with "sting" named, the crush hit is
		// halved only because "crush" is among the additional types.
		shell.reduceAllDamageTypes = type == "";
		shell.AdditionalTypesToReduce = new[] { "crush" };
		float hp = Tank.hp;
		Assert.True(shell.Use());
		Tank.Damage(Insects()[0], "crush0", 100f);
		Assert.Equal(hp - taken, Tank.hp, 1);
	}

	[Fact]
	public void TheShellCutsTheDamageOfAShotWhoseShooterIsGone()
	{
		Skill shell = StartWithSkill("shell0");
		float hp = Tank.hp;
		Assert.True(shell.Use());
		Tank.Damage(null, "spit0", 100f); // an insect's shot that lands after the insect was destroyed has no source
		Assert.Equal(hp - 50f, Tank.hp, 1);
	}

	[Fact]
	public void WeaponsTurnedOffByAMoltFireAgainAfterTheTankDiesAndContinues()
	{
		StartInPrologue();
		GameManager.instance.LoadStage(StagesDatabase.instance.GetStage("stage_area1"), DifficultyLevel.Easy, null);
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "Stage01" && Stage.instance != null && Tank != null));
		// One second of the weapons turned off, with the tank then killed while they are still
		// off.
		Tank.DisableWeapons(1f); // as the molt turns them off for its time
		Tank.Damage(null, "test", 100000f);
		Engine.Run(2);
		// The player is given premium currency before the respawn button is clicked.
		PlayerData.Instance.PremiumCurrency = 15;
		Command("click respawnBtn");
		RunSeconds(2f);
		GenericWeaponController missiles = Tank.GetDefaultMissileSkill().GetComponent<GenericWeaponController>();
		Command("tap 30,-1,30");
		// The missiles leave the ready state only by firing, so this shows the tap fired them
		// after the respawn.
		Assert.True(Engine.RunUntil(() => !missiles.isReady, 100));
	}

	[Fact]
	public void ADiveBombComesDownOnTheInsectBelowHurtsItAndTheTankDrivesOn()
	{
		Skill dive = StartWithSkill("divebomb0");
		AgentInsect insect = Still(Insects()[0]);
		MoveTo(Tank, insect.transform.position + new Vector3(0f, 8f, -4f));
		float hp = insect.hp;
		Assert.True(dive.Use());
		Assert.True(Engine.RunUntil(() => insect == null || insect.hp < hp, 150));
		RunSeconds(3f);
		Assert.Equal(0f, Tank.transform.position.y, 2);
		Vector3 start = Tank.transform.position;
		Command("joystick 0 1");
		RunSeconds(0.5f);
		Assert.Equal(0f, Tank.transform.position.y, 2);
		Assert.True(Vector3.Distance(start, Tank.transform.position) > 1f);
	}

	[Fact]
	public void ADiveBombWithNoInsectBelowIsRefusedAndNotSpent()
	{
		Skill dive = StartWithSkill("divebomb0");
		Assert.False(dive.Use());
		// A refused dive bomb starts no cooldown.
		Assert.Equal(0f, dive.cooldownRemaining);
	}

	[Fact]
	public void AnInsectsMeleeWeaponWithStunTakesTheTanksControlForItsTime()
	{
		AgentInsect insect = StartFacingAnInsect();
		GameObject go = new GameObject("Sting");
		go.transform.SetParent(insect.transform, false);
		GenericWeaponController weapon = go.AddComponent<GenericWeaponController>();
		weapon.autoInitializeFromProperties = false;
		weapon.firePoints = new WeaponFirePoint[0];
		weapon.power = 10f;
		weapon.ApplyStunOnMelee = true;
		weapon.StunTime = 1f;
		weapon.Initialize(insect, UnitSettingsDatabase.instance.GetSkill("crush0"), new[] { new WeaponFirePoint { transform = insect.transform } });
		Engine.Run(1);
		float hp = Tank.hp;

		weapon.Fire(new ITargettable[] { Tank });
		Engine.Run(1);
		// One hit of 10 taken, and the tank's control is lost for the stun's 1 s, so it is back
		// after 1.1 s.
		Assert.Equal(hp - 10f, Tank.hp);
		Assert.False(Tank.canBeControlled);
		RunSeconds(1.1f);
		Assert.True(Tank.canBeControlled);
	}
}
