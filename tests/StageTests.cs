/*
 * Plays stages through the GameTest host and checks the stage's parts: loading and replaying a
 * stage, the local tank's death rules, entity GUIDs and target caching, triggers, event responders
 * and their actions, spawners, nests, zones, counters, random selectors and props. Most tests
 * begin with StartInPrologue and reach the scene's named objects through Find. Others build a
 * responder at run time with Responder, wire its action components, activate its object and fire
 * an event with Raise. Time passes as whole frames with Engine.Run or as game time with
 * RunSeconds. Handlers on the static stage events are removed in finally blocks so later tests
 * don't receive them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.ootii.Actors;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// The stage's jobs, run as the program runs them: a new player is sent into the prologue (the tutorial stage), and the
// stage data's other stages are loaded from the game start through GameManager.LoadStage.
public class StageTests : GameTest
{
	/// <summary>
	/// Returns the T component of the scene object that Player finds by that name.
	/// </summary>
	static T Find<T>(string name) => Player.Find(name).GetComponent<T>();

	/// <summary>
	/// Places the tank directly instead of driving it, then runs two frames so that area triggers,
	/// zones and proximity checks see the new position.
	/// </summary>
	static void MoveTank(Vector3 position)
	{
		Tank.transform.position = position;
		Engine.Run(2);
	}

	/// A responder placed in the scene: on the event, its actions (components of its object) run.
	static EntityEventResponder_Global Responder(EFEvent sfEvent, params Type[] actions)
	{
		// The object is created inactive so that the responder's fields and its actions' fields
		// can be set before the components wake. Tests activate it only when the wiring is
		// finished.
		var go = new GameObject("Responder");
		go.SetActive(false);
		var responder = go.AddComponent<EntityEventResponder_Global>();
		responder.sfEvent = sfEvent;
		// The actions array follows the order of the given types, so a[0], a[1] and so on in the
		// tests match the argument list.
		responder.actions = actions.Select(a => (EventResponderAction)go.AddComponent(a)).ToArray();
		return responder;
	}

	static void Raise(EFEvent type, GameEntity receiver = null)
	{
		// The tank is both sender and source. The optional receiver becomes the event's target,
		// which the despawner test uses to remove an insect.
		EntityEvents.BroadcastEntityEvent(Tank, new EntityEventArgs(Tank, type, receiver));
	}

	/// <summary>
	/// Drops agents that Unity's overloaded null check reports as destroyed before casting, so
	/// callers get only live insects.
	/// </summary>
	static List<AgentInsect> Insects() => Agent.GetAllAgents(AgentType.Insect).Where(a => a != null).Cast<AgentInsect>().ToList();

	// --- Loading a stage ---

	[Fact]
	public void LoadingAStageOpensItsSceneWithAnInGameSessionAndSpawnsThePlayersTankAndTheInsects()
	{
		StartInPrologue();
		// The prologue is the tutorial stage, and loading stage_area1 replaces it.
		Assert.True(Stage.instance.isTutorial);
		Assert.Equal(Constants.TutorialStageID, Stage.instance.StageData.id);

		GameManager.instance.LoadStage(StagesDatabase.instance.GetStage("stage_area1"), DifficultyLevel.Normal, new BoostItemData[0]);
		// Waits for the new scene, the stage and the tank together, because they come up over
		// several frames.
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "Stage01" && Stage.instance != null && Tank != null), string.Join("\n", Engine.errors));
		string session = GameManager.instance.ingameSessionID;
		// The session id is 32 lowercase hex digits.
		Assert.Matches("^[0-9a-f]{32}$", session);
		Assert.Equal("stage_area1", Stage.instance.StageData.id);
		Assert.False(Stage.instance.isTutorial);
		Assert.Equal(PlayerData.Instance.TankConfig, Tank.owner.tankConfig);
		Assert.StartsWith("Tank_Type10", Tank.name);
		Assert.Equal("default_missiles0", Tank.CurrentTapToFireWpn.SkillDataID);
		// Actor 0 is the local human; actor 1 is the CPU actor that owns every spawned insect.
		Assert.Equal(ActorType.localHuman, Stage.instance.Actors[0].actorType);
		Assert.IsType<ActorCPULocalInsects>(Stage.instance.Actors[1]);
		Assert.Equal(1350f, Find<EntityStructureNest>("Nest").maxHP); // the normal difficulty's nest
		Assert.True(Engine.RunUntil(() => Insects().Count > 0));
		Assert.All(Insects(), i => Assert.Same(Stage.instance.Actors[1], i.owner));

		// played again (retry): the same stage and difficulty, in a new session
		GameManager.instance.LoadStage(null, DifficultyLevel.Undefined, null);
		// A null stage, Undefined difficulty and null boosts ask for a replay. The wait is for a
		// new session id, because the scene name stays Stage01.
		Assert.True(Engine.RunUntil(() => GameManager.instance.ingameSessionID != session && Stage.instance != null && Tank != null));
		Assert.Equal("Stage01", Engine.activeScene);
		Assert.Equal(DifficultyLevel.Normal, GameManager.instance.activeDifficultyLevel);
	}

	[Fact]
	public void TheLocalTankStaysForTheRespawnWhenItDiesButNotInTheTutorial()
	{
		StartInPrologue();
		Tank.Damage(null, "test", 100000f);
		Assert.Equal(1f, Tank.hp); // the tutorial's tank keeps 1 HP

		// In a normal stage the same damage raises OnLocalTankDied once with the tank's GUID. Five
		// seconds later the tank object still exists and is active.
		GameManager.instance.LoadStage(StagesDatabase.instance.GetStage("stage_area1"), DifficultyLevel.Easy, null);
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "Stage01" && Stage.instance != null && Tank != null));
		var died = new List<string>();
		StageEvents.StageEvent onDied = (sender, data) => died.Add(data);
		// The handler is removed in finally so that a failing assertion doesn't leave it on the
		// static event for later tests.
		StageEvents.OnLocalTankDied += onDied;
		try
		{
			AgentTank tank = Tank;
			tank.Damage(null, "test", 100000f);
			RunSeconds(5f);
			Assert.Equal(new[] { tank.GUID }, died);
			Assert.True(tank != null && tank.gameObject.activeInHierarchy);
		}
		finally { StageEvents.OnLocalTankDied -= onDied; }
	}

	[Fact]
	public void TheStageGivesEachEntityItsOwnGUIDKeepsEachTargetOnceAndEndsOnce()
	{
		StartInPrologue();
		// Two calls give different GUIDs. Caching the nest explicitly still leaves exactly one
		// structure entry, and tanks are listed only under their own type.
		Assert.NotEqual(Stage.instance.GetNewEntityGUID(), Stage.instance.GetNewEntityGUID());
		EntityStructureNest nest = Find<EntityStructureNest>("Nest");
		Stage.instance.CacheITargettable(nest);
		Assert.Single(Stage.instance.GetAllITargettables(TargettableType.Structure));
		Assert.Contains(Tank, Stage.instance.GetAllITargettables(TargettableType.Tank));
		Assert.DoesNotContain(Tank, Stage.instance.GetAllITargettables(TargettableType.Structure));

		var ends = new List<string>();
		StageEvents.StageEvent onEnd = (sender, data) => ends.Add(data);
		StageEvents.OnStageEnd += onEnd;
		try
		{
			// The second StageEnded is ignored: only the first result, tank_dead, reaches
			// OnStageEnd, and the stage's update loop has stopped.
			Stage.instance.StageEnded(StageResult.tank_dead);
			Stage.instance.StageEnded(StageResult.win);
		}
		finally { StageEvents.OnStageEnd -= onEnd; }
		Assert.Equal(new[] { "tank_dead" }, ends);
		Assert.False(Stage.instance.IsStageUpdateRunning());
	}

	// --- Triggers and responders ---

	[Fact]
	public void AnAreaTriggerRaisesItsEventsForTanksOnly()
	{
		StartInPrologue();
		EntityTriggerArea area = Find<EntityTriggerArea>("StartArea");
		var events = new List<string>();
		area.onAgentEnter += (s, e) => events.Add("enter " + e.eventReceiverGUID);
		area.onAgentExit += (s, e) => events.Add("exit " + e.eventReceiverGUID);
		// The tank starts inside StartArea. Moving to z = 200 and back gives exit, then enter,
		// both carrying the tank's GUID as receiver.
		MoveTank(new Vector3(0f, 0f, 200f));
		MoveTank(Vector3.zero);
		Assert.Equal(new[] { "exit " + Tank.GUID, "enter " + Tank.GUID }, events);

		Assert.True(Engine.RunUntil(() => Insects().Count > 0));
		// An insect moved into the area adds no event, because the area reacts to tanks only.
		Insects()[0].transform.position = Vector3.zero;
		Engine.Run(2);
		Assert.Equal(2, events.Count);

		// When the area is turned off, leaving it reports no exit.
		area.TurnOff();
		MoveTank(new Vector3(0f, 0f, 200f));
		Assert.Equal(2, events.Count);
	}

	[Fact]
	public void AFixedTimeTriggerFiresOnceWhenTheStageClockReachesItsTime()
	{
		StartInPrologue();
		EntityTriggerAtFixedTime trigger = Find<EntityTriggerAtFixedTime>("AtOneMinute");
		int fired = 0;
		trigger.onTimeElapsed += (s, e) => fired++;
		// The time is set two seconds past the stage's current elapsed time, and the trigger is
		// cycled off and on. It has not fired at 1 s, fires once by 4 s, and then reports done.
		trigger.triggerTimeSecondsElapsed = Stage.instance.GetTimeLimitElapsed() + 2;
		trigger.TurnOff();
		trigger.TurnOn();
		RunSeconds(1f);
		Assert.Equal(0, fired);
		RunSeconds(3f);
		Assert.Equal(1, fired);
		Assert.True(trigger.IsDone());
	}

	[Fact]
	public void TickAndTimerTriggersFireEachFrameAndWhenTheirTimeRunsOut()
	{
		StartInPrologue();
		EntityTriggerEveryGameTick tick = Find<EntityTriggerEveryGameTick>("EveryTick");
		int ticks = 0;
		tick.onUpdateTick += (s, e) => ticks++;
		// The tick trigger fires once per frame, ten for ten frames, and not at all while off.
		Engine.Run(10);
		Assert.Equal(10, ticks);
		tick.TurnOff();
		Engine.Run(10);
		Assert.Equal(10, ticks);

		EntityTriggerTimer timer = Find<EntityTriggerTimer>("StageTimer");
		int elapsed = 0;
		timer.onTimerElapsed += (s, e) => elapsed++;
		timer.showTimeElapsed = true; // the time gone, not the time left
		// Counting up, 2.5 s into a 3 s timer shows 0:02, so partial seconds are dropped.
		timer.SetNewTimerDuration(3f);
		RunSeconds(2.5f);
		Assert.Equal("0:02", timer.timerDisplay.text);
		timer.showTimeElapsed = false;
		// Counting down after a restart, the display begins at 0:03 and shows 0:01 two seconds
		// later. The elapsed event fires once, only after the full 3 s.
		timer.SetNewTimerDuration(3f);
		Engine.Run(1);
		Assert.Equal("0:03", timer.timerDisplay.text);
		RunSeconds(2f);
		Assert.Equal("0:01", timer.timerDisplay.text);
		Assert.Equal(0, elapsed);
		RunSeconds(1.5f);
		Assert.Equal(1, elapsed);
		Assert.True(timer.IsDone());
	}

	[Fact]
	public void AnNPCChatBubbleShowsItsLinesInTurnWhileTheTankIsNear()
	{
		StartInPrologue();
		// At z = 15 the first line shows. After 2.5 s the second line shows, and a second later
		// the first line is gone. Back at z = -5 the bubble is hidden.
		MoveTank(new Vector3(0f, 0f, 15f));
		Assert.Contains("ChatBubble(Clone)\n    Text \"Over here! The nest is up the road.\"", Player.Show().Replace("\r", ""));
		RunSeconds(2.5f);
		Assert.Contains("Text \"Capture one with a dart!\"", Player.Show());
		RunSeconds(1f);
		Assert.DoesNotContain("Over here!", Player.Show());
		MoveTank(new Vector3(0f, 0f, -5f));
		Assert.DoesNotContain("Capture one", Player.Show());
	}

	[Fact]
	public void AResponderRunsItsActionsInOrderAfterTheirDelayWhenItsFiltersPass()
	{
		StartInPrologue();
		Assert.True(Engine.RunUntil(() => Insects().Count > 0));
		var ends = new List<string>();
		StageEvents.StageEvent onEnd = (sender, data) => ends.Add(data);
		StageEvents.OnStageEnd += onEnd;
		try
		{
			// the tutorial's responder: a capture counts at once and clears the stage two seconds later
			Insects()[0].HitWithDrugDart(Tank.GUID);
			EntityNumberCounter counter = Find<EntityNumberCounter>("Counter");
			Assert.Equal(1, counter.counters.Single(c => c.name == "Captured").count);
			Assert.Empty(ends);
			RunSeconds(1.9f);
			Assert.Empty(ends);
			RunSeconds(0.2f);
			Assert.Equal(new[] { "win" }, ends);
		}
		finally { StageEvents.OnStageEnd -= onEnd; }
	}

	[Fact]
	public void AResponderWhoseFiltersFailRunsNothing()
	{
		StartInPrologue();
		EntityNumberCounter counter = Find<EntityNumberCounter>("Counter");
		EntityEventResponder_Global onDestroyed = Find<EntityEventResponder_Global>("OnEntityWillDestroy");
		Assert.True(Engine.RunUntil(() => Insects().Count > 1));

		// The filter list reads as AND( OR( ) ). The empty OR fails, so the whole AND fails and
		// the destroy counter stays at 0.
		onDestroyed.filterMethods = new[] { EntityEventFilterType.AND_GROUP_START, EntityEventFilterType.OR_GROUP_START, EntityEventFilterType.GROUP_END, EntityEventFilterType.GROUP_END };
		Insects()[0].Damage(Tank, "default_missiles0", 100000f);
		Assert.Equal(0, counter.counters.Single(c => c.name == "Destroyed").count); // an empty OR group passes nothing

		// OR( AND( ) ): the empty AND passes, so the OR passes and this kill is counted.
		onDestroyed.filterMethods = new[] { EntityEventFilterType.OR_GROUP_START, EntityEventFilterType.AND_GROUP_START, EntityEventFilterType.GROUP_END, EntityEventFilterType.GROUP_END };
		// Picks an insect with hp above zero, because the insect killed above may still be in the
		// list.
		Insects().First(i => i.hp > 0).Damage(Tank, "default_missiles0", 100000f);
		Assert.Equal(1, counter.counters.Single(c => c.name == "Destroyed").count); // an empty AND group passes all
	}

	// --- Actions ---

	[Fact]
	public void ActionsTurnEntitiesOnAndOffAndEnableDisableOrDestroyObjects()
	{
		StartInPrologue();
		Assert.True(Engine.RunUntil(() => Insects().Count > 0));
		AgentInsect insect = Insects()[0];
		GameObject pickup = new GameObject("Pickup"); // placed off in the level, never picked up
		pickup.SetActive(false);
		pickup.AddComponent<EntityPickup>().initiallyOn = false;
		// The private _GUID is set by reflection while the object is inactive, so the pickup has a
		// known GUID before it wakes.
		typeof(GameEntity).GetField("_GUID", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pickup.GetComponent<EntityPickup>(), "Pickup");
		pickup.SetActive(true);
		// The despawner, a[3], gets no settings here, yet the insect given as receiver is gone
		// afterwards. The counter name "destroyed" matches the counter named Destroyed, because
		// name matching ignores case, as the counter test shows.
		EntityEventResponder_Global responder = Responder(EFEvent.OnSkillUsed, typeof(ActionTurnOffEntities), typeof(ActionDisableGO),
			typeof(ActionDestroyObject), typeof(ActionDespawner), typeof(ActionIncreaseNumberCounter), typeof(ActionToggleGameObject), typeof(ActionChangeSpawnTimer));
		EventResponderAction[] a = responder.actions;
		((ActionTurnOffEntities)a[0]).gameObjectsWithEntities = new[] { Player.Find("Waypoint"), Player.Find("StageTimer") };
		((ActionDisableGO)a[1]).targets = new[] { Player.Find("RouteA") };
		((ActionDestroyObject)a[2]).ObjectToDestroy = Player.Find("Crate");
		((ActionIncreaseNumberCounter)a[4]).target = Find<EntityNumberCounter>("Counter");
		((ActionIncreaseNumberCounter)a[4]).counterName = "destroyed";
		((ActionToggleGameObject)a[5]).gameObjectTarget = Player.Find("RouteB");
		((ActionChangeSpawnTimer)a[6]).spawner = Find<EntitySpawnAutoInsect>("FieldSpawn");
		((ActionChangeSpawnTimer)a[6]).newDuration = 42f;
		responder.gameObject.SetActive(true);

		Raise(EFEvent.OnSkillUsed, insect);
		// One raise and one frame run all seven actions.
		Engine.Run(1);
		Assert.False(Find<EntityTriggerTimer>("StageTimer").on);
		Assert.DoesNotContain("Marker(Clone)", Player.Show()); // the waypoint hides its marker when turned off
		Transform selector = Player.Find("Selector").transform;
		// RouteA was disabled and RouteB toggled from active to inactive, both under Selector.
		Assert.False(selector.Find("RouteA").gameObject.activeSelf);
		Assert.False(selector.Find("RouteB").gameObject.activeSelf);
		Assert.Null(GameObject.Find("Crate"));
		// Unity's null check shows the insect destroyed, and it is also gone from the stage's
		// target list.
		Assert.True(insect == null);
		Assert.DoesNotContain((ITargettable)insect, Stage.instance.GetAllITargettables());
		Assert.Equal(1, Find<EntityNumberCounter>("Counter").counters.Single(c => c.name == "Destroyed").count);
		Assert.Equal(42f, Find<EntitySpawnAutoInsect>("FieldSpawn").secondsUntilSpawn);

		// A second responder, on OnDamage, turns the waypoint and the pickup back on and
		// re-enables RouteA. Raise needs no receiver for these.
		var on = Responder(EFEvent.OnDamage, typeof(ActionTurnOnEntities), typeof(ActionEnableGO));
		((ActionTurnOnEntities)on.actions[0]).gameObjectsWithEntities = new[] { Player.Find("Waypoint"), pickup };
		((ActionEnableGO)on.actions[1]).target = selector.Find("RouteA").gameObject;
		on.gameObject.SetActive(true);
		Raise(EFEvent.OnDamage);
		Assert.Contains("Marker(Clone)", Player.Show());
		Assert.True(selector.Find("RouteA").gameObject.activeSelf);
		Assert.True(pickup != null && pickup.GetComponent<EntityPickup>().on);
	}

	[Fact]
	public void ActionsRepositionInstantiatePlayAnimationsAndSoundsAndCallFunctions()
	{
		StartInPrologue();
		EntityEventResponder_Global responder = Responder(EFEvent.OnSkillUsed, typeof(ActionReposition), typeof(ActionInstantiatePrefab),
			typeof(ActionPlayAnimation), typeof(ActionPlayMechanimation), typeof(ActionSetMechanimBool), typeof(ActionSetMechanimTrigger),
			typeof(ActionPlayEnvSound), typeof(ActionPlaySound3d), typeof(ActionSendObjectMessage), typeof(ActionInvokeObjectFunction),
			typeof(ActionDamageITargettable));
		EventResponderAction[] a = responder.actions;
		Transform marker = new GameObject("Target").transform;
		((ActionReposition)a[0]).transformToMove = marker;
		((ActionReposition)a[0]).destinations = new List<RepositionerPoint> { new RepositionerPoint { position = new Vector3(5f, 0f, 5f), rotation = new Vector3(0f, 90f, 0f) } };
		((ActionInstantiatePrefab)a[1]).prefabToInstantiate = Resources.Load<GameObject>("prefabs/Marker");
		Animation animation = responder.gameObject.AddComponent<Animation>();
		animation.clip = new AnimationClip { name = "Open", length = 1f };
		((ActionPlayAnimation)a[2]).animationComponent = animation;
		((ActionPlayAnimation)a[2]).specificClipToPlay = animation.clip;
		Animator animator = Player.Find("Nest").GetComponentInChildren<Animator>();
		((ActionPlayMechanimation)a[3]).animationComponent = animator;
		((ActionPlayMechanimation)a[3]).animationClip = new AnimationClip { name = "Shake" };
		((ActionSetMechanimBool)a[4]).animationComponent = animator;
		((ActionSetMechanimBool)a[4]).boolName = "Open";
		((ActionSetMechanimBool)a[4]).val = true;
		((ActionSetMechanimTrigger)a[5]).animationComponent = animator;
		((ActionSetMechanimTrigger)a[5]).triggerName = "Pulse";
		((ActionPlayEnvSound)a[6]).sfx = EnvSFX.TreeFall;
		((ActionPlaySound3d)a[7]).soundClip = new AudioClip { name = "Chime" };
		((ActionSendObjectMessage)a[8]).gameObjectToMessage = Player.Find("StageTimer");
		((ActionSendObjectMessage)a[8]).functionName = "TurnOff";
		int invoked = 0;
		((ActionInvokeObjectFunction)a[9]).unityEvent = new UnityEvent();
		((ActionInvokeObjectFunction)a[9]).unityEvent.AddListener(() => invoked++);
		((ActionDamageITargettable)a[10]).target = Find<EntityStructureNest>("Nest");
		responder.gameObject.SetActive(true);

		Raise(EFEvent.OnSkillUsed);
		// No frame runs between Raise and these checks, so all eleven actions take effect within
		// the raise itself.
		Assert.Equal(new Vector3(5f, 0f, 5f), marker.position);
		Assert.Equal(90f, marker.eulerAngles.y, 3);
		Assert.Single(Engine.RootObjects(), g => g.name == "Marker(Clone)");
		Assert.True(animation.IsPlaying("Open"));
		Assert.Equal("Shake", animator.playingState);
		Assert.True(animator.GetBool("Open"));
		Assert.Contains("Pulse", animator.triggered);
		AudioSource envSound = Engine.RootObjects().Select(g => g.GetComponent<AudioSource>()).Single(s => s != null && s.clip != null && s.clip.name == "TreeFall");
		Assert.True(envSound.isPlaying);
		Assert.Equal("Chime", responder.GetComponent<AudioSource>().clip.name);
		Assert.True(responder.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(1f, responder.GetComponent<AudioSource>().spatialBlend); // heard from where it plays
		Assert.False(Find<EntityTriggerTimer>("StageTimer").on);
		Assert.Equal(1, invoked);
		// The prologue's nest starts at 900 HP (see the nest test), so 800 here means the damage
		// action dealt 100.
		Assert.Equal(800f, Find<EntityStructureNest>("Nest").hp);

		// After 1.1 s the one-second Open clip has ended.
		RunSeconds(1.1f);
		Assert.False(animation.isPlaying);
		Assert.True(envSound == null); // the environment sound's object goes once it has played

		Command("click menusBtn"); // paused: the game's clock stands still, the real one runs on
		var args = new EntityEventArgs(Tank, EFEvent.Other);
		// Calling Act directly restarts the clip under the pause. A time between 0.4 and 0.6 after
		// 0.5 s shows it advanced with the running clock.
		a[2].Act(ref args);
		RunSeconds(0.5f);
		Assert.InRange(animation["Open"].time, 0.4f, 0.6f);
	}

	[Fact]
	public void TheTutorialActionsOpenADialogLockTheTankPinItAndChangeItsSkills()
	{
		StartInPrologue();
		EntityEventResponder_Global responder = Responder(EFEvent.OnSkillUsed, typeof(ActionTutorialDialogActivator),
			typeof(ActionTutorialLockdownTank), typeof(ActionTutorialTankCopyPos), typeof(ActionTutorialChangeTankSkill));
		EventResponderAction[] a = responder.actions;
		GameObject dialog = new GameObject("NavigatorDialog");
		dialog.SetActive(false);
		((ActionTutorialDialogActivator)a[0]).entry = dialog.AddComponent<TutorialNavigatorDialogEntry>();
		Transform pin = new GameObject("Pin").transform;
		pin.position = new Vector3(3f, 0f, 3f);
		((ActionTutorialTankCopyPos)a[2]).copyPosTarget = pin;
		// Attack is turned off; defense and utility are turned on with empty ids. Afterwards slot
		// 0 is empty and slot 1 still holds its old skill, so an empty id leaves that slot as it
		// was.
		var change = (ActionTutorialChangeTankSkill)a[3];
		change.attackSkillOn = false;
		change.defenseSkillOn = true;
		change.defenseSkillID = "";
		change.utilitySkillOn = true;
		change.utilitySkillID = "";
		responder.gameObject.SetActive(true);
		// The array is cloned before the raise so that the old slot contents can be compared
		// afterwards.
		Skill[] before = (Skill[])Tank.activeSkills.Clone();

		Raise(EFEvent.OnSkillUsed);
		Engine.Run(2);
		Assert.True(dialog.activeSelf);
		ActorController controller = Tank.GetComponent<ActorController>();
		// Lockdown freezes X and Z movement and Y rotation on the actor controller.
		Assert.True(controller.FreezePositionX && controller.FreezePositionZ && controller.FreezeRotationY);
		Assert.Equal(pin.position, Tank.transform.position);
		// Moving the pin and running one frame moves the tank with it, so the copy follows the pin
		// each frame instead of happening once.
		pin.position = new Vector3(-3f, 0f, 3f);
		Engine.Run(1);
		Assert.Equal(pin.position, Tank.transform.position);
		Assert.Null(Tank.activeSkills[0]);
		Assert.Same(before[1], Tank.activeSkills[1]);
	}

	// --- Spawners, nests and structures ---

	[Fact]
	public void ASpawnerSpawnsOnItsTimerUpToItsCapsAndStopsAtItsTotal()
	{
		StartInPrologue();
		EntitySpawnAutoInsect spawner = Find<EntitySpawnAutoInsect>("FieldSpawn");
		var spawned = new List<GameEntity>();
		var spawnedAt = new List<Vector3>(); // where each was spawned (insects wander off)
		spawner.onSpawn += (s, e) => { spawned.Add(GameEntity.EntityWithGUID(e.eventReceiverGUID)); spawnedAt.Add(spawned[spawned.Count - 1].transform.position); };
		// The first spawn comes on its own within the wait.
		Assert.True(Engine.RunUntil(() => spawned.Count == 1));
		RunSeconds(5f);
		Assert.Single(spawned); // one may live at a time
		Assert.False(spawner.IsDone());
		Assert.InRange(spawner.GetTimeToSpawn(), 0f, 2f); // its timer runs again

		// Destroying the living insect frees its place, and the next spawns within 200 frames;
		// this is done for spawns 2 and 3.
		for (int n = 2; n <= 3; n++)
		{
			GameEntity.DestroyEntity(spawned[n - 2]);
			Assert.True(Engine.RunUntil(() => spawned.Count == n, 200));
		}
		// After the third is destroyed no fourth comes. All three were spawned at the spawner's
		// own position.
		GameEntity.DestroyEntity(spawned[2]);
		RunSeconds(5f);
		Assert.Equal(3, spawned.Count); // its total
		Assert.True(spawner.IsDone());
		Assert.All(spawnedAt, p => Assert.Equal(spawner.transform.position, p));
	}

	[Fact]
	public void ANestIsAgitatedWhenDamagedOrApproachedAndDiesAtZeroHP()
	{
		StartInPrologue();
		EntityStructureNest nest = Find<EntityStructureNest>("Nest");
		EntitySpawnAutoInsect spawner = Find<EntitySpawnAutoInsect>("NestSpawn");
		int spawned = 0;
		spawner.onSpawn += (s, e) => spawned++;
		Assert.Equal(900f, nest.maxHP); // easy, the prologue's difficulty
		Animator hatch = spawner.onSpawnAnimator = new GameObject("Hatch").AddComponent<Animator>();

		// Coming within 20 units agitates the nest. It gives two immediate spawns, sets the hatch
		// animator to Fast, and sets the spawner's limits to 4 living and 8 in total.
		MoveTank(nest.transform.position + new Vector3(0f, 0f, -20f));
		Assert.Equal(2, spawned); // agitated: its immediate spawns
		Assert.Equal("Fast", hatch.playingState); // each hatches as a timed spawn does
		Assert.Equal(4, spawner.maxCoexistingSpawns);
		Assert.Equal(8, spawner.maxTotalSpawns);

		var willDestroy = new List<string>();
		EntityEvents.OnEntityWillDestroy += (s, e) => willDestroy.Add(e.senderGUID);
		// 899 damage from 900 HP leaves exactly 1 HP without destroying the nest. Five more damage
		// takes it below zero and fires OnEntityWillDestroy once with the nest's GUID.
		nest.Damage(Tank, "default_missiles0", 899f);
		Assert.Equal(1f, nest.hp);
		Assert.Empty(willDestroy);
		nest.Damage(Tank, "default_missiles0", 5f);
		Assert.Equal(new[] { nest.GUID }, willDestroy);
		Assert.Equal(1, Find<EntityNumberCounter>("Counter").counters.Single(c => c.name == "Destroyed").count);
		Assert.DoesNotContain((ITargettable)nest, Stage.instance.GetAllITargettables());
		// A root object plays HiveDestroyed, and two seconds later the nest object itself is
		// destroyed.
		Assert.Contains(Engine.RootObjects(), g => g.GetComponent<AudioSource>()?.clip?.name == "HiveDestroyed");
		RunSeconds(2f);
		Assert.True(nest == null);
	}

	// --- Zones ---

	[Fact]
	public void TheKOZoneAndTheTeleportZoneSendTheTankBackToItsCheckpoint()
	{
		StartInPrologue();
		Vector3 checkpoint = Player.Find("TankSpawn").transform.position;
		// Dropping to y = -30 puts the tank in the KO zone. A second later it is back at TankSpawn
		// with its scale at one.
		MoveTank(new Vector3(0f, -30f, 0f));
		RunSeconds(1f);
		Assert.Equal(checkpoint, Tank.transform.position);
		Assert.Equal(Vector3.one, Tank.transform.localScale);

		var entered = new List<string>();
		// The teleport zone raises onPlayerEntered with the tank's GUID on arrival and returns the
		// tank to the checkpoint within 1.5 s.
		Find<EntityTeleToCheckpointZone>("TeleportZone").onPlayerEntered += (s, e) => entered.Add(e.eventReceiverGUID);
		MoveTank(Player.Find("TeleportZone").transform.position);
		Assert.Equal(new[] { Tank.GUID }, entered);
		RunSeconds(1.5f);
		Assert.Equal(checkpoint, Tank.transform.position);
	}

	[Fact]
	public void TheWaypointFogAndMinimapAreasFollowTheTank()
	{
		StartInPrologue();
		// The prologue starts in MinimapArea, with the waypoint's marker shown as its child.
		Assert.Same(Find<MinimapArea>("MinimapArea"), Stage.instance.currentMinimapArea);
		Assert.Contains("Waypoint\n  Marker(Clone)", Player.Show().Replace("\r", ""));

		// Entering FogArea sets the fog to run from 10 to 80 and pulls the camera's far clip in to
		// the fog's end, 80.
		MoveTank(Player.Find("FogArea").transform.position);
		Assert.Equal(80f, RenderSettings.fogEndDistance);
		Assert.Equal(10f, RenderSettings.fogStartDistance);
		Assert.Equal(80f, Stage.instance.gameCamera.farClipPlane);

		Find<EntityPlayerDestWaypoint>("Waypoint").TurnOff();
		Assert.DoesNotContain("Marker(Clone)", Player.Show());
	}

	// --- Counters, random selectors and repositioners ---

	[Fact]
	public void ACounterCountsByNameOrAllTogetherAndTellsEachStep()
	{
		StartInPrologue();
		EntityNumberCounter counter = Find<EntityNumberCounter>("Counter");
		var steps = new List<string>();
		counter.onCountChange += (s, e) => steps.Add(e.message + "=" + e.intParam);
		// "DESTROYED" with 2 gives two single steps, 1 then 2, on the counter named Destroyed. A
		// null name with -1 applies to every counter, giving Destroyed=1 and Captured=-1. An
		// unknown name changes nothing.
		counter.IncreaseCount("DESTROYED", 2);
		counter.IncreaseCount(null, -1);
		counter.IncreaseCount("unknown", 1);
		Assert.Equal(new[] { "Destroyed=1", "Destroyed=2", "Destroyed=1", "Captured=-1" }, steps);
		// While the counter is off, increases are ignored, so Destroyed stays at 1.
		counter.TurnOff();
		counter.IncreaseCount("Destroyed", 1);
		Assert.Equal(1, counter.counters[0].count);
	}

	[Fact]
	public void ARandomSelectorPicksBySlotChanceAndARepositionerPlacesItsObjectAtOneOfItsPoints()
	{
		StartInPrologue();
		EntityRandomSelector selector = Find<EntityRandomSelector>("Selector");
		// Two hundred picks at RouteA's chance should give about 150 RouteA results, so 120 to 180
		// leaves room for chance.
		var picks = Enumerable.Range(0, 200).Select(_ => ((GameObject)selector.GetRandom()).name).ToList();
		Assert.InRange(picks.Count(p => p == "RouteA"), 120, 180); // 75 of 100
		// With slot 0's chance at zero, every pick is RouteB; once turned off, the selector
		// returns null.
		selector.slots[0].chance = 0f;
		Assert.All(Enumerable.Range(0, 50), _ => Assert.Equal("RouteB", ((GameObject)selector.GetRandom()).name));
		selector.TurnOff();
		Assert.Null(selector.GetRandom());

		// The crate's repositioner chose one of two points, each with its own scale, so either
		// position and scale pair is accepted.
		Transform crate = Player.Find("Crate").transform;
		Assert.True(crate.position == new Vector3(10f, 0f, 10f) && crate.localScale == Vector3.one
			|| crate.position == new Vector3(-10f, 0f, 10f) && crate.localScale == Vector3.one * 2f, crate.position + " " + crate.localScale);
	}

	// --- Props ---

	[Fact]
	public void TheStagePropsReactToTheTankAndTheFlyoverTellsTheStageItHasFinished()
	{
		StartInPrologue();
		Transform spotlight = Player.Find("Spotlight").transform;
		// Within a second the spotlight's z angle lies between 1 and 90 degrees, swung toward the
		// tank.
		MoveTank(new Vector3(5f, 0f, -5f));
		RunSeconds(1f);
		Assert.InRange(spotlight.localEulerAngles.z, 1f, 90f); // swung toward the tank
		Assert.True(Engine.RunUntil(() => StageManager.instance.flyoverFinished, 300));

		// One frame after the camera turns, the sign faces the same way as the camera.
		Stage.instance.gameCamera.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
		Engine.Run(1);
		Assert.True(Vector3.Distance(Stage.instance.gameCamera.transform.forward, Player.Find("Sign").transform.forward) < 0.001f);

		// The tree sleeps until the tank reaches it. It then falls, plays TreeFall, and after 4 s
		// is gone, leaving a marker at (20, 0, 0).
		Rigidbody tree = Player.Find("Tree").GetComponent<Rigidbody>();
		Assert.True(tree.IsSleeping());
		MoveTank(tree.position);
		Assert.False(tree.IsSleeping());
		Engine.Run(3);
		Assert.Contains(Engine.RootObjects(), g => g.GetComponent<AudioSource>()?.clip?.name == "TreeFall");
		RunSeconds(4f);
		Assert.True(tree == null);
		Assert.Contains(Engine.RootObjects(), g => g.name == "Marker(Clone)" && g.transform.position == new Vector3(20f, 0f, 0f));

		// The barrel becomes non-kinematic when the tank reaches it, and about a second later is
		// kinematic and asleep again.
		Rigidbody barrel = Player.Find("Barrel").GetComponent<Rigidbody>();
		MoveTank(barrel.position);
		Assert.False(barrel.isKinematic);
		RunSeconds(1.1f);
		Assert.True(barrel.isKinematic && barrel.IsSleeping());
	}
}
