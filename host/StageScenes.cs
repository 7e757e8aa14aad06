// The stage scenes that the stage data names (each level's file name, and "Prologue", the tutorial stage that a new player
// is sent to), built from the game's real components as the editor's scene files would hold them, and the prefabs a stage
// spawns by path. Each stage has the actors' spawn points (the local player's tank, the CPU insects with their nest), a
// trigger of each kind, responders with their actions, the map zones and the counters, selectors and repositioners.
// The tank and the insects here carry only what their classes need to start; their own issues bring their full prefabs.
using System;
using System.Linq;
using System.Reflection;
using com.ootii.Actors;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using static Scenes;

public static class StageScenes
{
	public static void Register()
	{
		Engine.RegisterScene(Constants.PrologueSceneName, () => Stage(Constants.TutorialStageID));
		TextAsset levels = Resources.Load<TextAsset>("DB/LevelsDatabase");
		foreach (JToken level in JObject.Parse(levels.text)["levels"])
		{
			string file = (string)level["levelFilename"];
			Engine.RegisterScene(file, () => Stage(null, file));
		}

		Engine.RegisterPrefab("prefabs/" + EntitySpawnAutoActor.localHuman, () => Actor<ActorHumanLocal>(EntitySpawnAutoActor.localHuman));
		Engine.RegisterPrefab("prefabs/" + EntitySpawnAutoActor.localCPUInsects, () => Actor<ActorCPULocalInsects>(EntitySpawnAutoActor.localCPUInsects));
		Engine.RegisterPrefab("prefabs/Tank_Type10", () => Tank("Tank_Type10"));
		Engine.RegisterPrefab("prefabs/Tank_Type61", () => Tank("Tank_Type61"));
		Engine.RegisterPrefab("prefabs/insectCaptureEffect", () => Make("insectCaptureEffect", null));
		Engine.RegisterPrefab("prefabs/Marker", () => Make("Marker", null));
		AgentPrefabs.Register();
		WeaponPrefabs.Register();
	}

	/// The kinds that a level's scene spawns besides its ants, one each: the garden's walkers and leapers (and an ant that
	/// patrols), the forest's beetles and fliers.
	static readonly System.Collections.Generic.Dictionary<string, string[]> kinds = new System.Collections.Generic.Dictionary<string, string[]> {
		["Stage01"] = new[] { "0002grasshopper", "0001ant_patrol", "0005cockroach", "0011cicada", "0012stick_insect", "0013mantis", "0015assassin_bug", "0016fire_ant", "0017flea", "0029spittlebug", "0045exploding_ant" },
		["Stage02"] = new[] { "0003beetle_boss", "0004hornet", "0009rhinoceros_beetle", "0010pill_bug", "0014bombardier_beetle", "0006hoverfly", "0007housefly", "0008dragonfly", "0018moth", "0019firefly" },
	};

	/// A stage scene. A scene opened directly (the prologue) names its stage; the others play GameManager's active stage, and
	/// a level's scene spawns its kinds (the forest has a CPU tank too).
	static void Stage(string stageID, string level = null)
	{
		sceneViewIDs = 0;
		GameObject stageGO = Make("Stage", null);
		Stage stage = stageGO.AddComponent<Stage>();
		stageGO.AddComponent<StageManager>();
		stage.isTutorial = stageID == Constants.TutorialStageID;
		Set(stage, "stageID", stageID);
		GameObject camera = Make("GameCamera", stageGO.transform);
		stage.gameCamera = camera.AddComponent<Camera>();
		stage.gameCameraShaker = camera.AddComponent<CameraShaker>();

		GameObject sounds = Make("Sounds", null);
		sounds.AddComponent<EnvSoundList>().clips = Enum.GetNames(typeof(EnvSFX)).Select(Asset<AudioClip>).ToArray();
		sounds.AddComponent<MixerController>().SoundEffect = Asset<AudioMixerGroup>("SoundEffect");
		WeaponSoundList weaponSounds = sounds.AddComponent<WeaponSoundList>();
		foreach (FieldInfo clips in typeof(WeaponSoundList).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)) clips.SetValue(weaponSounds, new[] { Asset<AudioClip>(clips.Name) });

		// The local player's actor: its tank spawns at the start point.
		GameObject playerEntities;
		EntitySpawnAutoActor player = ActorSpawn("PlayerSpawn", ActorType.localHuman, out playerEntities);
		EntitySpawnAutoTank tankSpawn = Entity<EntitySpawnAutoTank>("TankSpawn", playerEntities.transform, new Vector3(0f, 0f, -5f));
		tankSpawn.startTimerBeforeStage = true;
		tankSpawn.maxTotalSpawns = 1;
		// A multiplayer stage's second player, with its tank; either player's actor may be this client's or a peer's.
		GameObject secondEntities;
		EntitySpawnAutoActor second = ActorSpawn("PlayerSpawn2", ActorType.remoteHuman, out secondEntities);
		player.canSpawnActorTypes = second.canSpawnActorTypes = new[] { ActorType.localHuman, ActorType.remoteHuman };
		EntitySpawnAutoTank tankSpawn2 = Entity<EntitySpawnAutoTank>("TankSpawn2", secondEntities.transform, new Vector3(10f, 0f, -5f));
		tankSpawn2.startTimerBeforeStage = true;
		tankSpawn2.maxTotalSpawns = 1;

		// The CPU insects' actor: a nest with its insect spawner, and a spawner in the open.
		GameObject insectEntities;
		ActorSpawn("InsectsSpawn", ActorType.localCPUInsects, out insectEntities);
		EntityStructureNest nest = Entity<EntityStructureNest>("Nest", insectEntities.transform, new Vector3(0f, 0f, 60f));
		nest.gameObject.AddComponent<BoxCollider>().size = new Vector3(6f, 6f, 6f);
		Set(nest, "modelAnimator", Make("Model", nest.transform).AddComponent<Animator>());
		nest.agitateProximityRadius = 25f;
		EntitySpawnAutoInsect nestSpawn = Entity<EntitySpawnAutoInsect>("NestSpawn", nest.transform, new Vector3(0f, 0f, 60f));
		nestSpawn.prefabName = "0001ant";
		nestSpawn.secondsUntilSpawn = 5f;
		nestSpawn.continuallySpawn = true;
		nestSpawn.maxCoexistingSpawns = 2;
		nestSpawn.maxTotalSpawns = 4;
		nestSpawn.onAgitatedSpawnImmediate = 2;
		nestSpawn.agitatedSecondsUntilSpawn = 3f;
		nestSpawn.agitatedMaxCoexistingSpawns = 4;
		nestSpawn.agitatedMaxTotalSpawns = 8;
		EntitySpawnAutoInsect fieldSpawn = Entity<EntitySpawnAutoInsect>("FieldSpawn", insectEntities.transform, new Vector3(-30f, 0f, 30f));
		fieldSpawn.prefabName = "0001ant";
		fieldSpawn.secondsUntilSpawn = 2f;
		fieldSpawn.continuallySpawn = true;
		fieldSpawn.maxCoexistingSpawns = 1;
		fieldSpawn.maxTotalSpawns = 3;
		string[] levelKinds = level != null && kinds.ContainsKey(level) ? kinds[level] : new string[0];
		for (int i = 0; i < levelKinds.Length; i++)
		{
			EntitySpawnAutoInsect kindSpawn = Entity<EntitySpawnAutoInsect>("Spawn" + levelKinds[i], insectEntities.transform, new Vector3(-60f + 12f * i, 0f, 90f));
			kindSpawn.prefabName = levelKinds[i];
			kindSpawn.secondsUntilSpawn = 2f;
			kindSpawn.maxCoexistingSpawns = 1;
			kindSpawn.maxTotalSpawns = 1;
		}
		if (level == "Stage02") UnityEngine.Object.Instantiate(Resources.Load<GameObject>("prefabs/CPUTank"), new Vector3(60f, 0f, 90f), Quaternion.Euler(0f, 180f, 0f)).name = "CPUTank";

		// The patrols' waypoint path (SWS), by the spawner in the open.
		SWS.PathManager path = Make("PatrolPath", Make("Waypoints", null).transform).AddComponent<SWS.PathManager>();
		path.transform.parent.gameObject.AddComponent<SWS.WaypointManager>();
		path.waypoints = new[] { new Vector3(-30f, 0f, 31f), new Vector3(-20f, 0f, 40f), new Vector3(-10f, 0f, 30f) }.Select((p, i) =>
		{
			Transform point = Make("Waypoint" + i, path.transform).transform;
			point.position = p;
			return point;
		}).ToArray();

		// The map's zones: out of bounds (KO), a teleport back to the checkpoint, the destination waypoint, fog and minimap areas.
		Zone<EntityKOZone>("KOZone", new Vector3(0f, -30f, 0f), new Vector3(400f, 10f, 400f));
		Zone<EntityTeleToCheckpointZone>("TeleportZone", new Vector3(60f, 0f, 0f), new Vector3(10f, 10f, 10f));
		Entity<EntityPlayerDestWaypoint>("Waypoint", null, new Vector3(0f, 0f, 100f)).specialFXResourceToDisplay = "prefabs/Marker";
		FogArea fog = Zone<FogArea>("FogArea", new Vector3(0f, 0f, 30f), new Vector3(20f, 10f, 10f));
		fog.fogColor = Color.gray;
		fog.fogStart = 10f;
		fog.fogEnd = 80f;
		fog.updateCameraFarClip = true;
		MinimapArea minimap = Zone<MinimapArea>("MinimapArea", Vector3.zero, new Vector3(30f, 10f, 30f));
		minimap.mapTexture = new Texture2D(256, 256) { name = "Minimap" };
		Set(minimap, "MapWidth", 200f);
		Set(minimap, "MapHeight", 200f);

		// The triggers: the start area, a fixed time, every tick, a timer shown on a text, and an NPC's chat along the road.
		Zone<EntityTriggerArea>("StartArea", Vector3.zero, new Vector3(10f, 10f, 10f));
		Entity<EntityTriggerAtFixedTime>("AtOneMinute", null, Vector3.zero).triggerTimeSecondsElapsed = 60;
		Entity<EntityTriggerEveryGameTick>("EveryTick", null, Vector3.zero);
		EntityTriggerTimer timer = Entity<EntityTriggerTimer>("StageTimer", null, Vector3.zero);
		timer.timerDuration = 180f;
		timer.timerDisplay = Make("TimerText", timer.transform).AddComponent<Text>();
		EntityTriggerNPCChatBubble chat = Zone<EntityTriggerNPCChatBubble>("NPCChat", new Vector3(0f, 0f, 15f), new Vector3(10f, 10f, 10f));
		GameObject bubble = Make("ChatBubble", chat.transform);
		bubble.SetActive(false);
		WorldChatBubble bubbleScript = bubble.AddComponent<WorldChatBubble>();
		bubbleScript.bubbleText = Make("Text", bubble.transform).AddComponent<Text>();
		chat.chatBubblePrefab = bubbleScript;
		chat.lines = new[] {
			new EntityTriggerNPCChatBubble.NPCChatBubbleLine { timeStart = 0f, timeEnd = 3f, textKey = "NPCLine1", transform = chat.transform },
			new EntityTriggerNPCChatBubble.NPCChatBubbleLine { timeStart = 2f, timeEnd = 5f, textKey = "NPCLine2", transform = chat.transform },
		};

		// Props: a tree that falls when hit, a barrel that settles after a hit, a wall, a spotlight and a sign that turn to the
		// tank and the camera, and the flyover over the stage.
		GameObject tree = Make("Tree", null);
		tree.transform.position = new Vector3(20f, 0f, 0f);
		tree.AddComponent<Rigidbody>();
		BoxCollider trunk = tree.AddComponent<BoxCollider>(); // standing on the ground
		trunk.center = new Vector3(0f, 5f, 0f);
		trunk.size = new Vector3(2f, 10f, 2f);
		SenshaTree senshaTree = tree.AddComponent<SenshaTree>();
		Set(senshaTree, "instantiateOnDelete", Resources.Load<GameObject>("prefabs/Marker"));
		GameObject barrel = Make("Barrel", null);
		barrel.transform.position = new Vector3(-20f, 0f, 0f);
		PhysicsSleep sleep = barrel.AddComponent<PhysicsSleep>();
		sleep.sleepThing = barrel.AddComponent<Rigidbody>();
		sleep.sleepDelay = 1f;
		barrel.AddComponent<BoxCollider>();
		GameObject wall = Make("Wall", null); // on the layer of the walls that the tank jumps onto
		wall.layer = 13;
		wall.transform.position = new Vector3(-40f, 4f, -30f);
		wall.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 1f);
		GameObject spotlight = Make("Spotlight", null);
		spotlight.transform.position = new Vector3(0f, 10f, 0f);
		spotlight.AddComponent<Light>();
		spotlight.AddComponent<EnvironmentSpotlight>();
		Make("Sign", null).AddComponent<LookAtStageCamera>();
		MedalBossPathFollower_StageFlyover flyover = Make("Flyover", null).AddComponent<MedalBossPathFollower_StageFlyover>();
		flyover.speed = 50f;
		Transform flyoverPath = Make("FlyoverPath", null).transform;
		flyover.path = new[] { new Vector3(0f, 30f, 100f), new Vector3(0f, 30f, 0f) }.Select((p, i) =>
		{
			Transform point = Make("Point" + i, flyoverPath).transform;
			point.position = p;
			return point;
		}).ToArray();

		// Counters, a random selector and a repositioner.
		EntityNumberCounter counter = Entity<EntityNumberCounter>("Counter", null, Vector3.zero);
		counter.counters = new[] { new EntityNumberCounter.EntityNumberCounterEntry { name = "Destroyed" }, new EntityNumberCounter.EntityNumberCounterEntry { name = "Captured" } };
		EntityRandomSelector selector = Entity<EntityRandomSelector>("Selector", null, Vector3.zero);
		selector.slots = new[] {
			new EntityRandomSelectorSlot { obj = Make("RouteA", selector.transform), chance = 75f },
			new EntityRandomSelectorSlot { obj = Make("RouteB", selector.transform), chance = 25f },
		};
		EntityRepositioner repositioner = Entity<EntityRepositioner>("Crate", null, Vector3.zero);
		repositioner.positions = new System.Collections.Generic.List<RepositionerPoint> {
			new RepositionerPoint { position = new Vector3(10f, 0f, 10f), rotation = new Vector3(0f, 90f, 0f), localScale = Vector3.one },
			new RepositionerPoint { position = new Vector3(-10f, 0f, 10f), rotation = Vector3.zero, localScale = Vector3.one * 2f },
		};

		// Responders: what the stage does when entities are destroyed or insects captured.
		GameObject responders = Make("Responders", null);
		EntityEventResponder_Global onDestroyed = Responder(responders.transform, "OnEntityWillDestroy", EFEvent.OnEntityWillDestroy);
		ActionIncreaseNumberCounter countDestroyed = onDestroyed.gameObject.AddComponent<ActionIncreaseNumberCounter>();
		countDestroyed.target = counter;
		countDestroyed.counterName = "Destroyed";
		onDestroyed.actions = new EventResponderAction[] { countDestroyed };
		EntityEventResponder_Global onCaptured = Responder(responders.transform, "OnCaptureInsect", EFEvent.OnCaptureInsect);
		ActionIncreaseNumberCounter countCaptured = onCaptured.gameObject.AddComponent<ActionIncreaseNumberCounter>();
		countCaptured.target = counter;
		countCaptured.counterName = "Captured";
		if (stage.isTutorial)
		{
			// the tutorial is cleared by capturing an insect
			ActionStageCleared cleared = onCaptured.gameObject.AddComponent<ActionStageCleared>();
			cleared.delay = 2f;
			onCaptured.actions = new EventResponderAction[] { countCaptured, cleared };
		}
		else
		{
			onCaptured.actions = new EventResponderAction[] { countCaptured };
			// a stage is cleared when its nest is destroyed
			EntityEventResponder_Global onNestDestroyed = Responder(responders.transform, "OnNestDestroyed", EFEvent.OnEntityWillDestroy);
			onNestDestroyed.filterMethods = new[] { EntityEventFilterType.SenderGUID };
			onNestDestroyed.filterValues = new[] { nest.GUID };
			ActionStageCleared cleared = onNestDestroyed.gameObject.AddComponent<ActionStageCleared>();
			cleared.delay = 2f;
			onNestDestroyed.actions = new EventResponderAction[] { cleared };
		}
		WeaponPrefabs.Stage(stage);
		HudScene.Build(stage);
	}

	// --- Stage parts ---

	static EntitySpawnAutoActor ActorSpawn(string name, ActorType type, out GameObject entities)
	{
		GameObject go = Make(name, null);
		entities = Make(name + "Entities", go.transform);
		EntitySpawnAutoActor spawn = go.AddComponent<EntitySpawnAutoActor>();
		Set(spawn, "_GUID", name);
		spawn.canSpawnActorTypes = new[] { type };
		spawn.initiallyOn = false; // the stage turns it on when it gives it an actor
		Set(spawn, "entitiesToOwn", entities);
		return spawn;
	}

	static int sceneViewIDs;

	/// An entity placed at design time: it has its GUID (its name) in the scene file.
	static T Entity<T>(string name, Transform parent, Vector3 position) where T : GameEntity
	{
		GameObject go = Make(name, parent);
		go.transform.position = position;
		go.AddComponent<PhotonView>().viewID = ++sceneViewIDs; // a scene object's view, the same on every client
		T entity = go.AddComponent<T>();
		Set(entity, "_GUID", name);
		return entity;
	}

	/// A trigger zone: a component with its trigger box.
	static T Zone<T>(string name, Vector3 position, Vector3 size) where T : Component
	{
		GameObject go = Make(name, null);
		go.layer = WeaponPrefabs.IgnoreRaycastLayer;
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		T zone = go.AddComponent<T>();
		if (zone is GameEntity) Set(zone, "_GUID", name);
		return zone;
	}

	static EntityEventResponder_Global Responder(Transform parent, string name, EFEvent sfEvent)
	{
		EntityEventResponder_Global responder = Make(name, parent).AddComponent<EntityEventResponder_Global>();
		responder.sfEvent = sfEvent;
		return responder;
	}

	// --- Prefabs ---

	static GameObject Actor<T>(string name) where T : Actor
	{
		GameObject go = Make(name, null);
		go.AddComponent<PhotonView>();
		go.AddComponent<T>();
		return go;
	}

	/// A tank: its agent, driver and controller, its body, model, turret, fire point and camera dolly.
	static GameObject Tank(string name)
	{
		GameObject go = Make(name, null);
		go.tag = "Player";
		go.AddComponent<PhotonView>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 5f);
		go.AddComponent<ColliderAgentReference>();
		go.AddComponent<com.ootii.Input.UnityInputSource>();
		go.AddComponent<ActorController>().OrientToGround = true;
		TankDriver driver = go.AddComponent<TankDriver>();
		driver.JumpToWallRaycastMask = 1 << 13; // the walls' layer, the one it jumps onto
		driver.JumpToWallDistance = 3f; // from its centre to a little past its front
		AgentTank tank = go.AddComponent<AgentTank>();
		go.GetComponent<ColliderAgentReference>().agent = tank;
		GameObject model = Make("Model", go.transform);
		Set(tank, "modelAnimator", model.AddComponent<Animator>());
		tank.centerOfGravity = Make("Center", go.transform).transform;
		tank.tankSound = go.AddComponent<TankSound>();
		tank.cameraDolley = Make("CameraDolley", go.transform).AddComponent<TankCameraDolley>();
		GameObject turret = Make("Turret", model.transform);
		tank.tapFireTurretCtrl = turret.AddComponent<TankTurretController>();
		tank.tapFireTurretCtrl.turretParts = new[] { new TankTurretPart { transform = turret.transform, rot_x_delta = 30f, rot_y_delta = 180f, rotationSpeed = 50f } };
		tank.cannonFirePt = Make("CannonFirePoint", turret.transform).transform;
		tank.cannonFireAnim = turret.AddComponent<Animation>();
		// in a multiplayer stage its view sends its position (smoothed on the other clients) and its health
		go.GetComponent<PhotonView>().ObservedComponents = new System.Collections.Generic.List<Component> { go.AddComponent<PhotonPositionInterpolation>(), tank };
		return go;
	}
}
