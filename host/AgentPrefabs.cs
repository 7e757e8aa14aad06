// The prefabs of the stage's agents, as the editor's prefab files would hold them: the insects with their AI (a child "AI" with
// the blackboard, the state machine and its behaviour trees, built from the game's own nodes as the tree assets hold them) and
// their weapon. StageScenes registers them after its own.
using System;
using System.Reflection;
using BehaviourMachine;
using BehaviourMachine.Project;
using UnityEngine;
using UnityEngine.AI;

public static class AgentPrefabs
{
	public static void Register()
	{
		Engine.RegisterPrefab("prefabs/ant0", () => Insect<AgentInsect>("ant0"));
	}

	// --- Insects ---

	/// An insect: its agent, nav agent, body, model, weapon (a bite that always hits) and its AI.
	static GameObject Insect<T>(string name) where T : AgentInsect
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
		Set(insect, "squishTrigger", squish.AddComponent<SimpleTriggerArea>());
		go.AddComponent<InsectSound>().source = go.AddComponent<AudioSource>();
		WalkerAI(Make("AI", go.transform));
		return go;
	}

	/// The walking insects' AI. "Fight": when attacked, or an ally is, or a tank is within sight, it raises the alarm and goes for
	/// the tank, biting when in reach; else it wanders. After a bite with a long cooldown ("JUST_ATTACK") it keeps its distance
	/// until it can bite again.
	static void WalkerAI(GameObject ai)
	{
		Blackboard bb = ai.AddComponent<Blackboard>();
		bb.floatVars = new[] {
			Float("wander_speed_xz", 2f), Float("wander_speed_y", 0f), Float("wander_range_xz", 8f), Float("wander_range_y", 0f),
			Float("pursue_speed_xz", 4f), Float("pursue_speed_y", 0f), Float("detect_radius", 25f),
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
		var pursue = fight.AddNode<Bug_NavWalkToPoint>();
		pursue.target = bb.GetGameObjectVar("tank_target");
		pursue.speed = bb.GetFloatVar("pursue_speed_xz");
		var wander = fight.AddNode<Bug_Wander>();
		wander.wander_center = bb.GetVector3Var("wander_center");
		wander.speed_xz = bb.GetFloatVar("wander_speed_xz");
		wander.speed_y = bb.GetFloatVar("wander_speed_y");
		wander.range_xz = bb.GetFloatVar("wander_range_xz");
		wander.range_y = bb.GetFloatVar("wander_range_y");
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

	// --- Builder helpers ---

	static GameObject Make(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	/// Sets a serialized field, public or private, as the editor's inspector does.
	static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}
}
