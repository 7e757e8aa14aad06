// The prefabs of the stage's agents, as the editor's prefab files would hold them: the insects with their AI (a child "AI" with
// the blackboard, the state machine and its behaviour trees, built from the game's own nodes as the tree assets hold them) and
// their weapon. StageScenes registers them after its own.
using System;
using System.Linq;
using System.Reflection;
using BehaviourMachine;
using BehaviourMachine.Project;
using UnityEngine;
using UnityEngine.AI;
using static Scenes;

public static class AgentPrefabs
{
	public static void Register()
	{
		Engine.RegisterPrefab("prefabs/0001ant", () => Insect<AgentInsect>("0001ant", Walker));
		Engine.RegisterPrefab("prefabs/0002grasshopper", () => Insect<AgentInsect>("0002grasshopper", Leaper));
		Engine.RegisterPrefab("prefabs/0001ant_patrol", () => Patroller(Insect<AgentInsect>("0001ant_patrol", Walker)));
		Engine.RegisterPrefab("prefabs/CPUTank", CPUTank);
		Engine.RegisterPrefab("prefabs/0003beetle_boss", () => Boss(Insect<AgentInsectBoss>("0003beetle_boss", Walker)));
		// the kinds whose skills the tank takes, each with the body of the kind it moves like
		foreach (string name in new[] { "0005cockroach", "0010pill_bug", "0011cicada", "0012stick_insect", "0013mantis" })
			Engine.RegisterPrefab("prefabs/" + name, () => Insect<AgentInsect>(name, Walker));
		foreach (string name in new[] { "0004hornet", "0006hoverfly", "0007housefly", "0008dragonfly", "0018moth", "0019firefly" })
			Engine.RegisterPrefab("prefabs/" + name, () => Flier(Insect<AgentInsectFlying>(name, Flier)));
		Engine.RegisterPrefab("prefabs/0017flea", () => Insect<AgentInsect>("0017flea", Leaper));
		// their weapons, as each kind attacks: a bite that burns, a bite that stuns, a horn that charges up first, a bomb
		// dropped in front, spit in an arc and a guided spray
		Engine.RegisterPrefab("prefabs/0016fire_ant", () => { GameObject go = Insect<AgentInsect>("0016fire_ant", Walker); Bite(go).ApplyDotOnMelee = true; Bite(go).DOTDamager = Resources.Load<GameObject>("effects/dot"); Bite(go).DOTDuration = 3f; return go; });
		Engine.RegisterPrefab("prefabs/0015assassin_bug", () => { GameObject go = Insect<AgentInsect>("0015assassin_bug", Walker); Bite(go).ApplyStunOnMelee = true; return go; });
		Engine.RegisterPrefab("prefabs/0009rhinoceros_beetle", () => { GameObject go = Insect<AgentInsect>("0009rhinoceros_beetle", Walker); Bite(go).chargeupTimeDelay = 1f; return go; });
		Engine.RegisterPrefab("prefabs/0045exploding_ant", () => Shooter(Insect<AgentInsect>("0045exploding_ant", Walker), GenericWeaponController.GenericWeaponFireBehavior.AOE, WeaponPrefabs.Bomb));
		Engine.RegisterPrefab("prefabs/0029spittlebug", () => Shooter(Insect<AgentInsect>("0029spittlebug", Leaper), GenericWeaponController.GenericWeaponFireBehavior.Ballistic, WeaponPrefabs.Guided));
		Engine.RegisterPrefab("prefabs/0014bombardier_beetle", () => Shooter(Insect<AgentInsect>("0014bombardier_beetle", Walker), GenericWeaponController.GenericWeaponFireBehavior.BallisticGuided, WeaponPrefabs.Guided));
	}

	static GenericWeaponController Bite(GameObject go) => go.GetComponent<GenericWeaponController>();

	/// An insect that shoots: its weapon fires what it fires from its mouth, and it reaches as far as it shoots.
	static GameObject Shooter(GameObject go, GenericWeaponController.GenericWeaponFireBehavior behaviour, string bullet)
	{
		GenericWeaponController weapon = Bite(go);
		weapon.firingBehavior = behaviour;
		weapon.bulletPrefab = bullet;
		Transform mouth = Make("Mouth", go.transform).transform;
		mouth.localPosition = new Vector3(0f, 0f, 1.5f);
		weapon.firePoints = new[] { new WeaponFirePoint { transform = mouth } };
		Set(go.GetComponent<AgentInsect>(), "_reach", 12f);
		return go;
	}

	// --- Insects ---

	/// An insect: its agent, nav agent, body, model, weapon (a bite that always hits) and its AI, whose pursuit is its kind's.
	static GameObject Insect<T>(string name, Func<BehaviourTree, Blackboard, ActionNode> pursuit) where T : AgentInsect
	{
		GameObject go = Make(name, null);
		go.AddComponent<PhotonView>();
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 2f);
		go.AddComponent<NavMeshAgent>();
		GenericWeaponController bite = go.AddComponent<GenericWeaponController>();
		bite.initialSkillID = "rapidfire0";
		bite.power = 10f;
		bite.reloadTime = 2f;
		bite.animationSyncDelay = 0.25f; // the bite lands with its animation
		bite.firePoints = new WeaponFirePoint[0];
		T insect = go.AddComponent<T>();
		insect.weapons = new[] { bite };
		Set(insect, "modelAnimator", Make("Model", go.transform).AddComponent<Animator>());
		insect.centerOfGravity = Make("Center", go.transform).transform;
		insect.squishable = true;
		insect.dmgSourceModifiers = new AgentInsect.DamageSourceModifier[0];
		GameObject squish = Make("SquishTrigger", go.transform); // where a tank on top of it squishes it
		squish.layer = 2; // Ignore Raycast: it blocks no one's sight
		BoxCollider squishBox = squish.AddComponent<BoxCollider>();
		squishBox.size = new Vector3(1.5f, 2f, 2.5f);
		squishBox.isTrigger = true;
		SimpleTriggerArea squishArea = squish.AddComponent<SimpleTriggerArea>();
		squishArea.enabledForAgents = new Agent[0]; // the editor serializes an empty array, never null
		Set(insect, "squishTrigger", squishArea);
		go.AddComponent<InsectSound>().source = go.AddComponent<AudioSource>();
		InsectAI(Make("AI", go.transform), pursuit);
		return go;
	}

	/// A flying insect: when it dies, its body falls with the collider it falls on.
	static GameObject Flier(GameObject go)
	{
		GameObject fall = Make("FallFromSkyCollider", go.transform);
		fall.AddComponent<BoxCollider>().enabled = false;
		fall.SetActive(false);
		go.GetComponent<AgentInsectFlying>().fallFromSkyCollider = fall;
		Blackboard bb = go.GetComponentInChildren<Blackboard>(); // it wanders up to 4 m high
		bb.GetFloatVar("wander_range_y").Value = 4f;
		bb.GetFloatVar("wander_speed_y").Value = 2f;
		return go;
	}

	/// A boss: its head, and two horns that break on their own; when one breaks it is dazed and only then takes damage.
	static GameObject Boss(GameObject go)
	{
		AgentInsectBoss boss = go.GetComponent<AgentInsectBoss>();
		boss.headCenter = Make("Head", go.transform).transform;
		boss.headCenter.localPosition = new Vector3(0f, 1f, 1f);
		boss.partsHP = 100;
		boss.dazedDuration = 5f;
		foreach (string part in new[] { "LeftHorn", "RightHorn" })
		{
			GameObject horn = Make(part, go.transform);
			horn.transform.localPosition = new Vector3(part == "LeftHorn" ? -0.5f : 0.5f, 1f, 1.5f);
			horn.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.6f);
			horn.AddComponent<EntityBossPart>();
		}
		StateMachine machine = go.GetComponentInChildren<StateMachine>();
		machine.transitions = machine.transitions.Concat(new[] {
			new StateTransition { eventName = "DAZED", to = "Dazed" },
			new StateTransition { from = "Dazed", eventName = "UNDAZED", to = "Fight" },
		}).ToArray();
		State(machine.gameObject, "Dazed"); // it does nothing while dazed
		return go;
	}

	/// A patrolling insect: instead of wandering, it follows the nearest of the stage's waypoint paths (end to end) on its nav agent.
	static GameObject Patroller(GameObject go)
	{
		go.AddComponent<SWS.navMove>();
		GameObject ai = go.transform.Find("AI").gameObject;
		BehaviourTree fight = ai.GetComponent<BehaviourTree>();
		var patrol = fight.AddNode<NaviMoveToPath>();
		patrol.paths = new SWS.PathManager[0];
		patrol.waypointManager = ai.AddComponent<SWS.WaypointManager>(); // the stage's paths
		patrol.speed = 3f;
		CompositeNode root = (CompositeNode)fight.root;
		root.children = new[] { root.children[0], patrol };
		return go;
	}

	// --- CPU tanks ---

	/// A CPU tank: it drives on its nav agent with its engine's sound, and its tree swings its gun at the nearest tank and fires it
	/// (a shot straight ahead of the gun each time it is ready), or stops.
	static GameObject CPUTank()
	{
		GameObject go = Make("CPUTank", null);
		go.AddComponent<NavMeshAgent>();
		go.AddComponent<AudioSource>();
		go.AddComponent<TankSeController>();
		GameObject gun = Make("Gun", go.transform);
		SwingMachine swing = gun.AddComponent<SwingMachine>();
		swing.speed = 2f;
		swing.rotationStart = new Vector3(0f, -30f, 0f);
		swing.rotationEnd = new Vector3(0f, 30f, 0f);
		gun.AddComponent<AgentNPC>(); // the weapon's owner, which the weapon finds on its own object
		GenericWeaponController weapon = gun.AddComponent<GenericWeaponController>();
		weapon.initialSkillID = "default_missiles0";
		weapon.firingBehavior = GenericWeaponController.GenericWeaponFireBehavior.InstantRaycast;
		weapon.power = 10f;
		weapon.reloadTime = 0.5f;
		weapon.instant_hitLayerMask = Physics.DefaultRaycastLayers;
		weapon.firePrefab = Resources.Load<GameObject>("effects/instantBullet");
		weapon.firePoints = new[] { new WeaponFirePoint { transform = Make("Muzzle", gun.transform).transform } };
		Blackboard bb = go.AddComponent<Blackboard>();
		bb.gameObjectVars = new[] { new GameObjectVar { name = "target" } };
		StateMachine machine = go.AddComponent<StateMachine>();
		machine.startState = "Fight";
		BehaviourTree fight = State(go, "Fight");
		var nearest = fight.AddNode<Bug_GetNearestEnemy>();
		nearest.target = bb.GetGameObjectVar("target");
		var autoFire = fight.AddNode<Tank_AutoFire>();
		autoFire.weaponController = weapon;
		var fire = fight.AddNode<Tank_Fire>();
		var stop = fight.AddNode<Tank_AutoFire>();
		stop.weaponController = weapon;
		stop.stop = true;
		fight.root = Node<Selector>(fight, Node<Sequence>(fight, nearest, autoFire, fire), stop);
		return go;
	}

	// --- Their pursuits ---

	static ActionNode Walker(BehaviourTree tree, Blackboard bb)
	{
		var pursue = tree.AddNode<Bug_NavWalkToPoint>();
		pursue.target = bb.GetGameObjectVar("tank_target");
		pursue.speed = bb.GetFloatVar("pursue_speed_xz");
		return pursue;
	}

	static ActionNode Leaper(BehaviourTree tree, Blackboard bb)
	{
		var leap = tree.AddNode<Bug_NavLeapFollow>();
		leap.target = bb.GetGameObjectVar("tank_target");
		leap.xz_speed = bb.GetFloatVar("pursue_speed_xz");
		leap.y_speed = bb.GetFloatVar("pursue_speed_y");
		leap.maxDuration.Value = 1.5f;
		leap.maxLeapHeight.Value = 5f;
		leap.cooldown = 3f;
		leap.leapCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
		// on the ground, or too near to leap, it walks
		return Node<Selector>(tree, leap, Walker(tree, bb));
	}

	static ActionNode Flier(BehaviourTree tree, Blackboard bb)
	{
		var fly = tree.AddNode<Bug_NavFlyFollow>();
		fly.target = bb.GetGameObjectVar("tank_target");
		fly.xz_speed = bb.GetFloatVar("pursue_speed_xz");
		fly.y_speed = bb.GetFloatVar("pursue_speed_y");
		fly.followDistance.Value = 1f;
		fly.targetYOffset.Value = 2f;
		return fly;
	}

	/// An insect's AI. "Fight": when attacked, or an ally is, or a tank is within sight, it raises the alarm and goes for the tank
	/// its own way, biting when in reach; else it wanders. After a bite with a long cooldown ("JUST_ATTACK") it keeps its distance
	/// until it can bite again.
	static void InsectAI(GameObject ai, Func<BehaviourTree, Blackboard, ActionNode> pursuit)
	{
		Blackboard bb = ai.AddComponent<Blackboard>();
		bb.floatVars = new[] {
			Float("wander_speed_xz", 2f), Float("wander_speed_y", 0f), Float("wander_range_xz", 8f), Float("wander_range_y", 0f),
			Float("pursue_speed_xz", 4f), Float("pursue_speed_y", 2f), Float("detect_radius", 25f),
			Float("attack_distance", 3f), Float("minimum_kite_duration", 1f), Float("hostile_to_attacker_duration", 10f),
			Float("alarm_radius", 20f), Float("keep_distance_max", 20f), Float("keep_distance_best", 8f),
		};
		bb.vector3Vars = new[] { new Vector3Var { name = "wander_center" } };
		bb.gameObjectVars = new[] { new GameObjectVar { name = "tank_target" } };
		StateMachine machine = ai.AddComponent<StateMachine>();
		machine.startState = "Fight";
		machine.transitions = new[] {
			new StateTransition { from = "Fight", eventName = "JUST_ATTACK", to = "KeepDistance" },
			new StateTransition { from = "KeepDistance", eventName = "FIGHT", to = "Fight" },
		};

		BehaviourTree fight = State(ai, "Fight");
		var attacked = fight.AddNode<Bug_IsBeingAttacked>();
		var allyAttacked = fight.AddNode<Bug_IsAllyBeingAttacked>();
		var sees = fight.AddNode<Bug_HasEnemyNearby>();
		sees.radius = bb.GetFloatVar("detect_radius");
		sees.layers = Physics.DefaultRaycastLayers;
		sees.storeGameObject = bb.GetGameObjectVar("tank_target");
		var inReach = fight.AddNode<Bug_IsWithinAttackPosition>();
		var bite = fight.AddNode<Bug_WalkAttack>();
		bite.target = bb.GetGameObjectVar("tank_target");
		ActionNode pursue = pursuit(fight, bb);
		var wander = fight.AddNode<Bug_Wander>();
		wander.wander_center = bb.GetVector3Var("wander_center");
		wander.speed_xz = bb.GetFloatVar("wander_speed_xz");
		wander.speed_y = bb.GetFloatVar("wander_speed_y");
		wander.range_xz = bb.GetFloatVar("wander_range_xz");
		wander.range_y = bb.GetFloatVar("wander_range_y");
		wander.isFlyingUnit = pursuit == Flier;
		wander.isHoppingUnit = pursuit == Leaper;
		fight.root = Node<Selector>(fight,
			Node<Sequence>(fight,
				Node<Selector>(fight, attacked, allyAttacked, sees),
				fight.AddNode<Bug_RaiseAlarm>(),
				Node<Selector>(fight, Node<Sequence>(fight, inReach, bite), pursue)),
			wander);

		BehaviourTree keep = State(ai, "KeepDistance");
		var away = keep.AddNode<Bug_NavWalkMaintainDistance>();
		away.target = bb.GetGameObjectVar("tank_target");
		away.maxFollowDistance = bb.GetFloatVar("keep_distance_max");
		away.bestFollowDistance = bb.GetFloatVar("keep_distance_best");
		away.xz_speed = bb.GetFloatVar("pursue_speed_xz");
		var back = keep.AddNode<SendEvent>();
		back.eventName = "FIGHT";
		keep.root = Node<Selector>(keep, Node<Sequence>(keep, keep.AddNode<Bug_IsAttacking>(), away), back);
	}

	static BehaviourTree State(GameObject ai, string name)
	{
		BehaviourTree tree = ai.AddComponent<BehaviourTree>();
		tree.stateName = name;
		tree.enabled = false;
		return tree;
	}

	static T Node<T>(BehaviourTree tree, params ActionNode[] children) where T : CompositeNode, new()
	{
		T node = tree.AddNode<T>();
		node.children = children;
		return node;
	}

	static FloatVar Float(string name, float value) => new FloatVar { name = name, Value = value };
}
