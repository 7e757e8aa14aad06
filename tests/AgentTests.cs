/*
 * Tests of the player's tank, the insects' AI and CPU tanks. Each test starts a new player in the
 * prologue through GameTest.StartInPrologue, then moves objects, issues player commands and steps
 * the engine frame by frame. RunSeconds turns seconds into a whole number of engine frames.
 * Engine.RunUntil returns whether its condition came true within its frame budget, and the
 * assertions check that result, so a condition that never comes true fails the test. Insect state
 * is read from the Blackboard in each insect's children (its tank_target variable) and from its
 * child StateMachine (its enabled state and sent events). Helpers such as FirstInsect, SpawnKind
 * and Alone wait for spawns or set up a lone behaviour node before a test drives it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BehaviourMachine;
using BehaviourMachine.Project;
using UnityEngine;
using Xunit;

// The tank, the insects and their AI, run in the prologue's stage scene as the program runs them.
public class AgentTests : GameTest
{

	// --- Driving the tank ---

	[Fact]
	public void TheJoysticksAxesMoveAndTurnTheTankAtItsTankTypesSpeed()
	{
		StartInPrologue();
		// The expected speeds come from the database entry for the tank's owner's tank config, so
		// the assertions below follow the data rather than fixed numbers.
		TankBasicData data = UnitSettingsDatabase.instance.GetTank(Tank.owner.tankConfig);
		Vector3 start = Tank.transform.position;
		Command("joystick 0 1");
		RunSeconds(1f);
		// xUnit's precision argument rounds both values to one decimal place. With a speed of 5,
		// for example, the distance covered in the second must round to 5.0, so it must lie in
		// roughly 4.95–5.05.
		Assert.Equal(data.speed, Vector3.Distance(start, Tank.transform.position), 1);
		Command("joystick 1 0");
		// DeltaAngle gives a signed yaw change that stays correct when the heading wraps past 360.
		// Half a second of turning must match rotationSpeed × 0.5 to whole degrees (precision 0).
		float yaw = Tank.transform.eulerAngles.y;
		RunSeconds(0.5f);
		Assert.Equal(data.rotationSpeed * 0.5f, Mathf.DeltaAngle(yaw, Tank.transform.eulerAngles.y), 0);
		// Releasing the stick must stop the tank at once: the position is compared exactly after
		// another half second, so any coasting fails the test.
		Command("joystick 0 0");
		Vector3 stopped = Tank.transform.position;
		RunSeconds(0.5f);
		Assert.Equal(stopped, Tank.transform.position);
	}

	[Fact]
	public void TheTanksModesTakeOverFromTheJoystickInTheDriversOrder()
	{
		StartInPrologue();
		var driver = Tank.GetComponent<com.ootii.Actors.TankDriver>();
		Tank.transform.rotation = Quaternion.Euler(0f, 180f, 0f); // toward the open ground behind the start, not the nest
		// The base movement speed is read before any mode changes it; the boost check later
		// expects the driver to come back to exactly this value.
		float speed = driver.MovementSpeed;
		// The displacement over the given seconds is projected onto the tank's facing, so moving
		// backwards gives a negative result and sideways drift does not count.
		Func<float, float> forward = seconds => { Vector3 from = Tank.transform.position; RunSeconds(seconds); return Vector3.Dot(Tank.transform.position - from, Tank.transform.forward); };

		driver.Ram(0.5f); // rams ahead at ram speed, joystick or not
		// The expected distance is speed × ramSpeed × 0.5 s, with 3 m allowed either side. For
		// example, speed 10 and ramSpeed 3 expect 15 m and accept 12 to 18.
		Assert.InRange(forward(0.5f), speed * driver.ramSpeed * 0.5f - 3f, speed * driver.ramSpeed * 0.5f + 3f);
		driver.Sting(0.5f); // stings backwards
		// The sting window is the mirror image of the ram window: the expected forward
		// displacement is negative.
		Assert.InRange(forward(0.5f), -speed * driver.stingSpeed * 0.5f - 3f, -speed * driver.stingSpeed * 0.5f + 3f);

		Command("joystick 0 1");
		driver.Boost(1f, 2f); // twice the speed for its time, then back
		// With the stick held forward, the boosted second must cover 2 × speed metres, compared to
		// whole units (precision 0).
		Assert.Equal(2f * speed, forward(1f), 0);
		Command("joystick 0 0");
		// Two frames past the boost's second give the driver time to restore its speed; the exact
		// equality below requires the original value, not an approximation.
		Engine.Run(2);
		Assert.Equal(speed, driver.MovementSpeed);

		driver.Ram(0.5f);
		// The two half-second windows below are measured back to back. The flight check (within 1
		// m) comes first, then the ram check (within 3 m), so the ram issued first must still run
		// once the flight is over.
		driver.Fly(0.5f); // flying comes before ramming: it flies first, then rams
		Assert.InRange(forward(0.5f), speed * driver.flySpeedMultiplier * 0.5f - 1f, speed * driver.flySpeedMultiplier * 0.5f + 1f);
		Assert.InRange(forward(0.5f), speed * driver.ramSpeed * 0.5f - 3f, speed * driver.ramSpeed * 0.5f + 3f);

		float ground = Tank.transform.position.y;
		// After 1.5 s the height above the starting ground must lie between 2.3 and 2.7, a range
		// centred on 2.5, the last argument passed here.
		driver.Hover(2f, 1f, 0.03f, -0.03f, 2.5f); // rises to its hover height
		RunSeconds(1.5f);
		Assert.InRange(Tank.transform.position.y - ground, 2.3f, 2.7f);
	}

	[Fact]
	public void DrivingAtAWallTheTankJumpsOntoItsFaceAndStaysThere()
	{
		StartInPrologue();
		// The wall's collider bounds locate it. The tank starts 10 m toward -z from the wall's
		// centre and 4 m below it, then is driven forward.
		Bounds wall = Player.Find("Wall").GetComponent<Collider>().bounds;
		Tank.transform.position = wall.center - new Vector3(0f, 4f, 10f);
		Command("joystick 0 1");
		// RunUntil gives up after 150 frames. The climb counts as done once the tank's up vector
		// is within 1° of -z.
		Assert.True(Engine.RunUntil(() => Vector3.Angle(Tank.transform.up, Vector3.back) < 1f, 150)); // up along the face's normal
		Command("joystick 0 0");
		// With the stick released, another second must leave the orientation unchanged and the
		// tank above 2 m, so it stays on the face instead of sliding off.
		RunSeconds(1f);
		Assert.True(Vector3.Angle(Tank.transform.up, Vector3.back) < 1f);
		Assert.True(Tank.transform.position.y > 2f);
		Assert.InRange(wall.min.z - Tank.transform.position.z, 1f, 1.05f); // its underside on the face (half its height away), not through it
	}

	[Fact]
	public void FromAboveTheTankDiveBombsAnInsect()
	{
		StartInPrologue();
		AgentInsect insect = FirstInsect();
		var driver = Tank.GetComponent<com.ootii.Actors.TankDriver>();
		// The tank is put 10 m above the insect and 15 m behind it on z, which is √(10² + 15²) ≈
		// 18.03 m away.
		Tank.transform.position = insect.transform.position + new Vector3(0f, 10f, -15f);
		float distance = Vector3.Distance(Tank.transform.position, insect.transform.position);
		driver.DiveBomb(Tank.transform, insect);
		RunSeconds(0.5f);
		// Half a second of the dive must close at least 3 m of that starting distance.
		Assert.True(Vector3.Distance(Tank.transform.position, insect.transform.position) < distance - 3f);
		Assert.True(Vector3.Angle(Tank.transform.forward, insect.transform.position - Tank.transform.position) < 10f); // facing it
	}

	// --- Insect AI ---

	static AgentInsect FirstInsect()
	{
		// This RunUntil is given no frame count. The engine's logged errors are joined into the
		// failure message, so a spawn that throws shows why no insect appeared.
		Assert.True(Engine.RunUntil(() => Insects().Any()), string.Join("\n", Engine.errors));
		return Insects().First();
	}

	/// <summary>
	/// Only live, switched-on insects count: null entries and agents whose on flag is false are
	/// filtered out before the cast. A new list is built on each call, so counts and indices
	/// reflect the current frame.
	/// </summary>
	static System.Collections.Generic.List<AgentInsect> Insects() => Agent.GetAllAgents(AgentType.Insect).Where(a => a != null && a.on).Cast<AgentInsect>().ToList();
	/// <summary>
	/// The insect's AI variables live on a Blackboard in its children; the tests read tank_target
	/// from it to see whom the insect is after.
	/// </summary>
	static Blackboard AI(AgentInsect insect) => insect.GetComponentInChildren<Blackboard>();

	[Fact]
	public void AnInsectWandersThenSeesATankWithinRangePursuesItAndBitesAfterItsCooldown()
	{
		StartInPrologue();
		AgentInsect insect = FirstInsect();
		Vector3 spawned = insect.transform.position;
		// Two seconds of wandering must move the insect while tank_target stays null, because the
		// tank is still too far away to be seen.
		RunSeconds(2f);
		Assert.NotEqual(spawned, insect.transform.position);
		Assert.Null(AI(insect).GetGameObjectVar("tank_target").Value);
		Assert.InRange(Vector3.Distance(spawned, insect.transform.position), 0f, 8f); // within its range (a random point of it may lie near where it spawned)

		// Moving the tank 20 m along z from the insect brings it into sight; two frames must be
		// enough for tank_target to be set.
		Tank.transform.position = insect.transform.position + new Vector3(0f, 0f, 20f);
		float hp = Tank.hp;
		Engine.Run(2);
		Assert.Same(Tank.gameObject, AI(insect).GetGameObjectVar("tank_target").Value);
		float distance = Vector3.Distance(insect.transform.position, Tank.transform.position);
		RunSeconds(1f);
		// One further second of pursuit must close at least 3 m of the gap.
		Assert.True(Vector3.Distance(insect.transform.position, Tank.transform.position) < distance - 3f);
		// A bite is detected as any drop in the tank's hp within 500 frames, which leaves room for
		// the attack cooldown.
		Assert.True(Engine.RunUntil(() => Tank.hp < hp, 500));
	}

	[Fact]
	public void InsectsDoNotSeeACamouflagedTankUntilItsCamouflageEnds()
	{
		StartInPrologue();
		AgentInsect insect = FirstInsect();
		// The camouflage lasts 2 s. At 1 s the insect 15 m away must still have no target; 1.5 s
		// later, at 2.5 s, it must have picked the tank up.
		Tank.ActivateCamo(2f);
		Tank.transform.position = insect.transform.position + new Vector3(0f, 0f, 15f);
		RunSeconds(1f);
		Assert.Null(AI(insect).GetGameObjectVar("tank_target").Value);
		RunSeconds(1.5f);
		Assert.Same(Tank.gameObject, AI(insect).GetGameObjectVar("tank_target").Value);
	}

	/// <summary>
	/// The insect's behaviour state machine, a child component. The tests read its enabledState and
	/// sentEvents, and disable it to hold the AI still.
	/// </summary>
	static StateMachine Machine(AgentInsect insect) => insect.GetComponentInChildren<StateMachine>();

	/// <summary>
	/// Warp moves the insect through its NavMeshAgent, which drives its position, rather than
	/// setting the transform alone.
	/// </summary>
	static void Place(AgentInsect insect, Vector3 position) => insect.GetComponent<UnityEngine.AI.NavMeshAgent>().Warp(position);

	[Fact]
	public void AnInsectAttackedRaisesTheAlarmAndItsAlliesWithinItsRadiusGoForTheAttacker()
	{
		StartInPrologue();
		// Waits up to 1000 frames for at least three live insects, so indices 0 to 2 below exist.
		Assert.True(Engine.RunUntil(() => Insects().Count >= 3, 1000), string.Join("\n", Engine.errors));
		AgentInsect attacked = Insects()[0], ally = Insects()[1], farAlly = Insects()[2];
		// The attacked insect and its near ally are 10 m apart. The far ally is about 94.9 m from
		// the attacked one (90 on x, 30 on z). The tank is about 70.7 m from the attacked insect
		// and 78.1 m from the near ally.
		Place(attacked, new Vector3(-30f, 0f, 30f));
		Place(ally, new Vector3(-40f, 0f, 30f));
		Place(farAlly, new Vector3(60f, 0f, 60f)); // beyond the alarm's radius
		Tank.transform.position = new Vector3(20f, 0f, -20f); // farther than they see
		Engine.Run(2);
		// Before any damage the near ally must have no target, so a target after the hit can only
		// come from the alarm.
		Assert.Null(AI(ally).GetGameObjectVar("tank_target").Value);

		// One point of missile damage from the tank is enough to raise the alarm; three frames
		// then let it reach the allies.
		Tank.SendDamage(attacked, "default_missiles0", 1f);
		Engine.Run(3);
		Assert.Same(Tank.gameObject, AI(attacked).GetGameObjectVar("tank_target").Value);
		Assert.Same(Tank.gameObject, AI(ally).GetGameObjectVar("tank_target").Value);
		Assert.Null(AI(farAlly).GetGameObjectVar("tank_target").Value);
		float distance = Vector3.Distance(ally.transform.position, Tank.transform.position);
		RunSeconds(1f);
		Assert.True(Vector3.Distance(ally.transform.position, Tank.transform.position) < distance - 3f);
	}

	[Fact]
	public void AfterABiteAnInsectKeepsItsDistanceUntilItsBiteIsReadyThenBitesAgain()
	{
		StartInPrologue();
		AgentInsect insect = FirstInsect();
		Tank.transform.position = insect.transform.position + new Vector3(0f, 0f, 3f);
		float hp = Tank.hp;
		// Starting 3 m away, the first bite is awaited for up to 200 frames. Hp is then re-read so
		// that the second bite shows as a new drop.
		Assert.True(Engine.RunUntil(() => Tank.hp < hp, 200));
		hp = Tank.hp;
		Engine.Run(2);
		// Two frames after the bite, the state machine must have moved to KeepDistance.
		Assert.Equal("KeepDistance", Machine(insect).enabledState.stateName);
		RunSeconds(1f);
		// After a second in that state, the insect must be more than 5 m from the tank.
		Assert.True(Vector3.Distance(insect.transform.position, Tank.transform.position) > 5f);
		// The second bite must land within 300 frames, and the machine must return to KeepDistance
		// within 50 more.
		Assert.True(Engine.RunUntil(() => Tank.hp < hp, 300));
		Assert.True(Engine.RunUntil(() => Machine(insect).enabledState.stateName == "KeepDistance", 50));
		// Each bite sends JUST_ATTACK, so two bites must give exactly two entries in sentEvents.
		Assert.Equal(2, Machine(insect).sentEvents.Count(e => e == "JUST_ATTACK")); // once a bite
		// The private onFireAnimSyncStart field of the first weapon's GenericWeaponController is
		// read through reflection as a Delegate. Its invocation list counts how many handlers are
		// subscribed.
		var charge = (Delegate)typeof(GenericWeaponController).GetField("onFireAnimSyncStart", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(insect.weapons[0]);
		Assert.Single(charge.GetInvocationList()); // its model's charge too, not once for every bite so far
	}

	// --- Insects' damage and effects ---

	[Fact]
	public void InsectsTakeDamageAreStunnedSlowedSquishedKilledAndCapturedIntoTheStagesRecord()
	{
		StartInPrologue();
		// Two insects are warped about 60.8 m apart. The tank is about 99 m from the first and
		// 80.6 m from the second, so neither targets it before the hits.
		Assert.True(Engine.RunUntil(() => Insects().Count >= 2), string.Join("\n", Engine.errors));
		AgentInsect insect = Insects()[0], other = Insects()[1];
		Place(insect, new Vector3(-30f, 0f, 30f));
		Place(other, new Vector3(30f, 0f, 40f));
		Tank.transform.position = new Vector3(40f, 0f, -40f); // out of their sight
		Engine.Run(2);

		float hp = insect.hp;
		Tank.SendDamage(insect, "default_missiles0", 1f);
		// Damage applies within the call: hp must fall by exactly the 1 point sent, with no frame
		// run in between.
		Assert.Equal(hp - 1f, insect.hp);

		// stunned: its AI stops and it stays where it is; then it moves again
		insect.Stun(1f);
		// Two frames let the 1 s stun switch the machine off. The position is then compared
		// exactly after 0.8 s, still inside the stun, and the machine must be back on 1.8 s in.
		Engine.Run(2);
		Vector3 at = insect.transform.position;
		Assert.False(Machine(insect).enabled);
		RunSeconds(0.8f);
		Assert.Equal(at, insect.transform.position);
		RunSeconds(1f);
		Assert.True(Machine(insect).enabled);

		// slowed: its speeds drop for the time, then come back
		float pursue = AI(insect).GetFloatVar("pursue_speed_xz").Value;
		// Slow(1, 0.5) must halve pursue_speed_xz. Precision 3 compares to thousandths, so a base
		// of 6 must read 3.000 one frame later.
		insect.Slow(1f, 0.5f);
		Engine.Run(1);
		Assert.Equal(pursue * 0.5f, AI(insect).GetFloatVar("pursue_speed_xz").Value, 3);
		// After 1.2 s, past the slow's one second, the base value must be back.
		RunSeconds(1.2f);
		Assert.Equal(pursue, AI(insect).GetFloatVar("pursue_speed_xz").Value, 3);
		// The overlapping pair starts 0.5 s apart, so the later one ends about 1.5 s after the
		// first began. The check at 1.7 s requires the original value again.
		insect.Slow(1f, 0.5f);
		RunSeconds(0.5f);
		insect.Slow(1f, 0.5f); // a second slow while the first lasts: both end, and so do their slowings
		RunSeconds(1.2f);
		Assert.Equal(pursue, AI(insect).GetFloatVar("pursue_speed_xz").Value, 3);

		// squished: the tank on top of it crushes it
		Tank.transform.position = insect.transform.position;
		// Five frames with the tank set at the insect's position must cost the insect hp and add
		// SQUISHED to its machine's sent events.
		hp = insect.hp;
		Engine.Run(5);
		Assert.True(insect.hp < hp);
		Assert.Contains("SQUISHED", Machine(insect).sentEvents);

		// killed: its AI stops, and it goes after its death, counted by the stage
		EntityNumberCounter counter = Player.Find("Counter").GetComponent<EntityNumberCounter>();
		// Damage equal to the remaining hp kills the insect within the call: the AI child is
		// inactive and the stage counter reads 1 before any frame runs. The destroyed insect then
		// compares equal to null within 300 frames.
		Tank.SendDamage(insect, "default_missiles0", insect.hp);
		Assert.False(insect.transform.Find("AI").gameObject.activeSelf);
		Assert.Equal(1, counter.counters[0].count);
		Assert.True(Engine.RunUntil(() => insect == null, 300));
		Assert.True(Stage.instance.FinalPlayerRecord.score > 0); // its kind's points, found by the id its name starts with

		// captured by a drug dart: the stage records its kind and it goes (the tutorial's clearing is off here: its results
		// screen would pause the stage)
		Player.Find("OnCaptureInsect").SetActive(false);
		// The capture is credited to the tank's GUID. The stage record is checked at once, with no
		// frame run, and the captured insect must be gone within 500 frames.
		other.HitWithDrugDart(Tank.GUID);
		Assert.Equal(new[] { "0001" }, Stage.instance.FinalPlayerRecord.insectTypesCaptured); // the ant's id in the data
		Assert.True(Engine.RunUntil(() => other == null, 500));
	}

	[Fact]
	public void AnInsectChasingAHoveringTankStaysOnTheGround()
	{
		StartInPrologue();
		AgentInsect insect = FirstInsect();
		float ground = insect.transform.position.y;
		// Only hover0 is placed, in the attack slot, so AttackSkill().Use() below triggers the
		// hover; its true result means the skill was accepted.
		Tank.ReplaceSkills("hover0", "", "");
		Engine.Run(1);
		Assert.True(Tank.AttackSkill().Use());
		RunSeconds(1f); // up at its hover height
		// The new y is the insect's y plus the tank's hover height, 10 m along z, so the tank is
		// close on the ground plane but raised above it.
		Tank.transform.position = insect.transform.position + new Vector3(0f, Tank.transform.position.y, 10f);
		Engine.Run(2);
		Assert.Same(Tank.gameObject, AI(insect).GetGameObjectVar("tank_target").Value);
		// RunUntil returns false when its 100 frames pass without the insect rising 1 cm above its
		// ground height, which is the outcome wanted here.
		Assert.False(Engine.RunUntil(() => insect.transform.position.y > ground + 0.01f, 100)); // it goes under the tank, not up
		// Distance is measured on the x–z plane only, since the heights differ on purpose; under 7
		// m means the insect closed in from the 10 m start.
		Assert.True(Vector2.Distance(new Vector2(insect.transform.position.x, insect.transform.position.z), new Vector2(Tank.transform.position.x, Tank.transform.position.z)) < 7f);
	}

	[Fact]
	public void AnInsectShotByACPUTanksGunTakesItForItsTargetWithoutErrors()
	{
		StartInPrologue();
		AgentInsect insect = FirstInsect();
		// A CPU tank is instantiated from Resources at (-60, 0, -60); its gun's AgentNPC is the
		// source of the damage below.
		GameObject cpu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/CPUTank"), new Vector3(-60f, 0f, -60f), Quaternion.Euler(0f, 180f, 0f));
		AgentNPC gun = cpu.GetComponentInChildren<AgentNPC>();
		Engine.Run(1);
		// The error count is taken after one frame of setup, so only errors raised by the hit and
		// the ten frames after it fail the test.
		int errors = Engine.errors.Count;
		gun.SendDamage(insect, "default_missiles0", 1f);
		Engine.Run(10);
		Assert.Same(gun.gameObject, AI(insect).GetGameObjectVar("tank_target").Value); // no tank: it is not in reach of one, nor walks to one
		Assert.Equal(errors, Engine.errors.Count);
	}

	[Fact]
	public void AnInsectSwitchedOffAndOnAgainMovesAgain()
	{
		StartInPrologue();
		AgentInsect insect = FirstInsect();
		// Two frames switched off, then two seconds switched back on, must move the insect away
		// from where it was re-enabled.
		insect.on = false;
		Engine.Run(2);
		insect.on = true;
		Vector3 at = insect.transform.position;
		RunSeconds(2f);
		Assert.NotEqual(at, insect.transform.position);
	}

	[Theory]
	[InlineData(typeof(Bug_IsReadyForNextAttackSoon)), InlineData(typeof(Bug_WalkAttack))]
	public void ANodeStartedWhileItsTargetIsUnsetErrs(Type type)
	{
		StartInPrologue();
		AgentInsect insect = FirstInsect(); // far from the tank: it has no target
		// AddNode<T> is generic, so reflection builds the closed method for each theory type and
		// calls it, with no arguments, on the insect's BehaviourTree.
		var node = (ActionNode)typeof(BehaviourTree).GetMethod("AddNode").MakeGenericMethod(type).Invoke(insect.GetComponentInChildren<BehaviourTree>(), null);
		// Awake and a single OnTick are called by hand; after that one tick the status must be
		// Error, because tank_target is unset.
		node.Awake();
		node.OnTick();
		Assert.Equal(Status.Error, node.status);
	}

	// --- Flying, leaping and boss insects ---

	/// A node of the insect's kind on its own (the insect's machine is off), after the tank.
	static T Alone<T>(AgentInsect insect) where T : ActionNode, new()
	{
		// Disabling the state machine first leaves the test's node as the only behaviour being
		// driven. Pointing tank_target at the tank gives any node that reads it a target.
		Machine(insect).enabled = false;
		AI(insect).GetGameObjectVar("tank_target").Value = Tank.gameObject;
		// The node is added but not awakened: callers set its fields and call Awake themselves.
		T node = insect.GetComponentInChildren<BehaviourTree>().AddNode<T>();
		return node;
	}

	static Status Tick(ActionNode node, int frames)
	{
		// OnTick runs once per RunUntil check until the status leaves Running. If the frame budget
		// runs out first, the returned status is still Running.
		Engine.RunUntil(() => { node.OnTick(); return node.status != Status.Running; }, frames);
		return node.status;
	}

	[Fact]
	public void ALeapingInsectWhoseTankCamouflagesMidLeapLandsThenGivesUp()
	{
		StartInPrologue();
		AgentInsect grasshopper = SpawnKind("0002grasshopper");
		var nav = grasshopper.GetComponent<UnityEngine.AI.NavMeshAgent>();
		var leap = Alone<Bug_NavLeapFollow>(grasshopper);
		leap.target = AI(grasshopper).GetGameObjectVar("tank_target");
		// The leap's speeds, time limit and height cap are set directly. The curve goes 0 → 1 at
		// its middle → 0, a single arc.
		leap.xz_speed.Value = 4f; leap.y_speed.Value = 2f; leap.maxDuration.Value = 1.5f; leap.maxLeapHeight.Value = 5f;
		leap.leapCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		leap.Awake();
		Tank.transform.position = grasshopper.transform.position + new Vector3(0f, 0f, 20f);
		// The leap is ticked by hand until the agent's baseOffset exceeds 1, meaning the
		// grasshopper is airborne, within 50 frames.
		Assert.True(Engine.RunUntil(() => { leap.OnTick(); return nav.baseOffset > 1f; }, 50));
		// Camouflage mid-leap must end the node with Failure within 100 frames. The offset must
		// also be exactly 0, so the grasshopper came down before giving up.
		Tank.ActivateCamo(5f);
		Assert.Equal(Status.Failure, Tick(leap, 100));
		Assert.Equal(0f, nav.baseOffset);
	}

	[Fact]
	public void AFlyingInsectHaltedNearATankItCannotSeeGivesUp()
	{
		StartInPrologue();
		AgentInsect hornet = SpawnKind("0004hornet");
		var fly = Alone<Bug_NavFlyFollow>(hornet);
		fly.target = AI(hornet).GetGameObjectVar("tank_target");
		fly.xz_speed.Value = 4f; fly.y_speed.Value = 2f; fly.followDistance.Value = 1f; fly.requireLineOfSight.Value = true;
		fly.Awake();
		Tank.transform.position = hornet.transform.position + new Vector3(0f, 0f, 10f);
		GameObject cover = new GameObject("Cover"); // hides the tank from it, on the layer its sight checks
		cover.layer = 13;
		cover.transform.position = Tank.transform.position;
		// A 4 × 4 × 6 box at the tank's own position hides it; the follow node, which requires
		// line of sight, must return Failure within 400 frames.
		cover.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 6f);
		Assert.Equal(Status.Failure, Tick(fly, 400));
	}

	/// In the prologue, the field spawner spawns this kind of insect; runs until it is there.
	AgentInsect SpawnKind(string prefab)
	{
		// Setting prefabName on the prologue's field spawner changes what it spawns. Spawned
		// insects are matched by names starting with that prefab string.
		Player.Find("FieldSpawn").GetComponent<EntitySpawnAutoInsect>().prefabName = prefab;
		Assert.True(Engine.RunUntil(() => Insects().Any(i => i.name.StartsWith(prefab))), string.Join("\n", Engine.errors));
		// The tank is moved away as soon as the kind appears, so the new insect does not react
		// before the test places things.
		Tank.transform.position = new Vector3(40f, 0f, -40f); // out of sight
		return Insects().First(i => i.name.StartsWith(prefab));
	}

	[Fact]
	public void AFlyingInsectFliesAfterTheTankAndFallsWhenKilled()
	{
		StartInPrologue();
		AgentInsect hornet = SpawnKind("0004hornet");
		var nav = hornet.GetComponent<UnityEngine.AI.NavMeshAgent>();
		Tank.transform.position = hornet.transform.position + new Vector3(0f, 0f, 20f);
		// Twenty metres along z puts the tank within the hornet's reach; after 1.5 s more, the
		// hornet must be at least 3 m closer.
		Engine.Run(2);
		float distance = Vector3.Distance(hornet.transform.position, Tank.transform.position);
		RunSeconds(1.5f);
		Assert.True(Vector3.Distance(hornet.transform.position, Tank.transform.position) < distance - 3f);
		Assert.True(Engine.RunUntil(() => Mathf.Abs(nav.baseOffset - 2f) < 0.05f, 200)); // 2 m over the tank

		// A killing hit must, one frame later, leave the hornet to physics (non-kinematic
		// rigidbody, NavMeshAgent off) and switch on the fall collider that AgentInsectFlying
		// holds.
		Tank.SendDamage(hornet, "default_missiles0", hornet.hp);
		Engine.Run(1);
		Assert.False(hornet.GetRigidbody().isKinematic);
		Assert.False(nav.enabled);
		Assert.True(((AgentInsectFlying)hornet).fallFromSkyCollider.activeSelf);
	}

	[Fact]
	public void ALeapingInsectLeapsTowardATankFartherThanItsTakeOffDistanceAndLands()
	{
		StartInPrologue();
		AgentInsect grasshopper = SpawnKind("0002grasshopper");
		var nav = grasshopper.GetComponent<UnityEngine.AI.NavMeshAgent>();
		Tank.transform.position = grasshopper.transform.position + new Vector3(0f, 0f, 20f);
		// distance is the 20 m offset just set. Fifty frames record the highest baseOffset, which
		// must exceed 1 for a leap; the grasshopper must end more than 3 m closer and land (offset
		// exactly 0) within 100 further frames.
		float distance = 20f, highest = 0f;
		for (int i = 0; i < 50; i++) { Engine.Run(1); highest = Mathf.Max(highest, nav.baseOffset); }
		Assert.True(highest > 1f);
		Assert.True(Vector3.Distance(grasshopper.transform.position, Tank.transform.position) < distance - 3f);
		Assert.True(Engine.RunUntil(() => nav.baseOffset == 0f, 100));
	}

	[Fact]
	public void ABossTakesNoDamageUntilAPartBreaksThenIsDazedForItsTime()
	{
		StartInPrologue();
		var boss = (AgentInsectBoss)SpawnKind("0003beetle_boss");
		Assert.False(boss.isDamagable); // the tank cannot target it

		// The first EntityBossPart in the boss's children takes damage equal to its maxHP. Two
		// frames later the machine must be in Dazed and the boss damageable.
		EntityBossPart horn = boss.GetComponentsInChildren<EntityBossPart>()[0];
		Tank.SendDamage(horn, "default_missiles0", horn.maxHP);
		Engine.Run(2);
		Assert.Equal("Dazed", Machine(boss).enabledState.stateName);
		Assert.True(boss.isDamagable);
		float hp = boss.hp;
		Tank.SendDamage(boss, "default_missiles0", 10f);
		// Body damage then applies in full: 10 sent, 10 lost.
		Assert.Equal(hp - 10f, boss.hp);

		// After dazedDuration seconds the state is back to Fight, the part is restored to full hp,
		// and the boss is undamageable again.
		RunSeconds(boss.dazedDuration);
		Assert.Equal("Fight", Machine(boss).enabledState.stateName);
		Assert.Equal(horn.maxHP, horn.hp);
		Assert.False(boss.isDamagable);
	}

	// --- CPU tanks ---

	[Fact]
	public void ACPUTanksTreeSwingsItsGunAtTheNearestTank()
	{
		StartInPrologue();
		// With the CPU tank at (0, 0, 20), sixty frames record the gun's local yaw as signed
		// angles. The swing passes if it reaches beyond both -20° and +20°; the angles are printed
		// on failure.
		GameObject cpu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/CPUTank"), new Vector3(0f, 0f, 20f), Quaternion.identity);
		Transform gun = cpu.transform.Find("Gun");
		var angles = new System.Collections.Generic.List<float>();
		for (int i = 0; i < 60; i++) { Engine.Run(1); angles.Add(Mathf.DeltaAngle(0f, gun.localEulerAngles.y)); }
		Assert.True(angles.Min() < -20f && angles.Max() > 20f, string.Join(" ", angles));
		// The CPU tank keeps its choice of target on its own Blackboard, and that choice must be
		// the player's tank.
		Assert.Same(Tank.gameObject, cpu.GetComponent<Blackboard>().GetGameObjectVar("target").Value);
	}

	[Fact]
	public void ACPUTankFiresItsSwingingGunAtTheTankAheadEachTimeItIsReady()
	{
		StartInPrologue();
		Tank.transform.position = new Vector3(40f, 0f, -40f); // away from the insects
		float hp = Tank.hp;
		// The CPU tank is placed 6 m along +z from the tank and turned 180° about y, back toward
		// the tank.
		GameObject cpu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/CPUTank"), Tank.transform.position + new Vector3(0f, 0f, 6f), Quaternion.Euler(0f, 180f, 0f));
		GenericWeaponController gun = cpu.GetComponentInChildren<GenericWeaponController>();
		int shots = 0;
		// Each reload start counts as one shot.
		gun.onReloadStart += (sender, args) => shots++;
		RunSeconds(3f);
		// Three seconds must give 4 to 6 shots, and the tank must have lost at least 20 hp; the
		// failure message prints its hp and the engine's errors.
		Assert.InRange(shots, 4, 6); // a shot each time its gun is ready
		Assert.True(Tank.hp <= hp - 20f, Tank.hp + " " + string.Join("\n", Engine.errors));
	}

	[Fact]
	public void ACPUTankWithNoLivingTankLeftStopsFiringAndItsGunSwingsBack()
	{
		StartInPrologue();
		Tank.transform.position = new Vector3(40f, 0f, -40f);
		GameObject cpu = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/CPUTank"), Tank.transform.position + new Vector3(0f, 0f, 6f), Quaternion.Euler(0f, 180f, 0f));
		GenericWeaponController gun = cpu.GetComponentInChildren<GenericWeaponController>();
		int shots = 0;
		gun.onReloadStart += (sender, args) => shots++;
		RunSeconds(1f);
		Assert.True(shots > 0);
		Stage.instance.RemoveITargettable(Tank); // the only tank is gone from the stage's targets, as a removed agent is
		// One second is allowed for the CPU to react. Over the next two seconds the shot count
		// must not change, and the gun's local yaw must come back to 0 at one decimal place.
		RunSeconds(1f);
		int after = shots;
		RunSeconds(2f);
		Assert.Equal(after, shots);
		Assert.Equal(0f, Mathf.DeltaAngle(0f, gun.transform.localEulerAngles.y), 1);
	}

	[Fact]
	public void EachKindOfTheDataIsMetInTheGardenOrTheForestWhichHasACPUTank()
	{
		StartInPrologue();
		var met = new System.Collections.Generic.HashSet<string>();
		// The two stages are loaded in turn. After 5 s in each, the unit ids of the live insects
		// are added to one set, whose sorted contents must equal all the enemy ids in the
		// database, sorted.
		foreach ((string stage, string scene) in new[] { ("stage_area1", "Stage01"), ("stage_area2", "Stage02") })
		{
			GameManager.instance.LoadStage(StagesDatabase.instance.GetStage(stage), DifficultyLevel.Normal, new BoostItemData[0]);
			Assert.True(Engine.RunUntil(() => Engine.activeScene == scene && Stage.instance != null && Tank != null), string.Join("\n", Engine.errors));
			RunSeconds(5f);
			met.UnionWith(Insects().Select(i => i.GetUnitID()));
		}
		Assert.Equal(UnitSettingsDatabase.instance.enemies.Select(e => e.id).OrderBy(id => id), met.OrderBy(id => id));
		// A CPUTank object must be found once the second stage has run.
		Assert.NotNull(GameObject.Find("CPUTank"));
	}

	[Fact]
	public void AStageLoadedAfterAnotherKnowsOnlyItsOwnTanks()
	{
		StartInPrologue();
		// Loading stage_area1 after the prologue must leave exactly one tank agent, the new
		// stage's, in Agent.GetAllAgents.
		GameManager.instance.LoadStage(StagesDatabase.instance.GetStage("stage_area1"), DifficultyLevel.Normal, new BoostItemData[0]);
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "Stage01" && Stage.instance != null && Tank != null), string.Join("\n", Engine.errors));
		Assert.Equal(new Agent[] { Tank }, Agent.GetAllAgents(AgentType.Tank));
	}

	[Theory]
	[InlineData("0016fire_ant"), InlineData("0015assassin_bug"), InlineData("0009rhinoceros_beetle")] // a burning bite, a stunning bite, a charged-up horn
	[InlineData("0045exploding_ant"), InlineData("0029spittlebug"), InlineData("0014bombardier_beetle")] // a bomb, spit in an arc, a guided spray
	public void EachKindAttacksTheTankAsItsWeaponFires(string kind)
	{
		StartInPrologue();
		AgentInsect insect = SpawnKind(kind);
		// Eight metres along z puts the tank within each kind's attack reach.
		Tank.transform.position = insect.transform.position + new Vector3(0f, 0f, 8f);
		float hp = Tank.hp;
		// The wait ends on an hp drop, with an extra condition for two kinds: the fire ant must
		// also leave a DOTRoundsDamager under the tank, and the assassin bug must make the tank
		// uncontrollable.
		Assert.True(Engine.RunUntil(() => Tank.hp < hp && (kind != "0016fire_ant" || Tank.GetComponentInChildren<DOTRoundsDamager>() != null) && (kind != "0015assassin_bug" || !Tank.canBeControlled), 500));
	}

	[Fact]
	public void APatrolFollowsTheNearestPathsWaypointsInTurn()
	{
		StartInPrologue();
		var path = Player.Find("PatrolPath").GetComponent<SWS.PathManager>(); // the stage's
		AgentInsect patrol = SpawnKind("0001ant_patrol");
		var reached = new System.Collections.Generic.List<int>();
		// Up to 600 frames run, stopping early once both waypoints are reached. A waypoint is
		// recorded the first time the patrol comes within 0.3 m of it, so the list keeps the order
		// of arrival.
		for (int frame = 0; frame < 600 && reached.Count < 2; frame++)
		{
			Engine.Run(1);
			for (int i = 1; i < 3; i++) // from the end it stands at (the first waypoint) to the other
				if (!reached.Contains(i) && Vector3.Distance(patrol.transform.position, path.waypoints[i].position) < 0.3f) reached.Add(i);
		}
		// Equality with [1, 2] requires waypoint 1 to be reached before waypoint 2.
		Assert.Equal(new[] { 1, 2 }, reached);
	}
}
