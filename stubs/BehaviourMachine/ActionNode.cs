// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): ActionNode, a node of a BehaviourTree. Each tick
// (OnTick) a node that is not running starts, then updates; a node that stops running ends. Awake runs once, when its tree
// first ticks; Reset sets its defaults when it is added to a tree (as the editor does). A copied tree keeps the same nodes, which
// each tree instance copies for itself when it first ticks.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BehaviourMachine
{
	[System.Serializable]
	public class ActionNode
	{
		public GameObject self;
		public BehaviourTree tree;
		public Blackboard blackboard;
		public Status status = Status.Ready;

		public BehaviourTree owner { get { return tree; } }

		public virtual void Reset() { }
		public virtual void Awake() { }
		public virtual void Start() { }
		public virtual void End() { }
		public virtual Status Update() { return Status.Success; }
		public virtual void OnEnable() { }
		public virtual void OnDisable() { }

		public void OnTick()
		{
			if (status != Status.Running) Start();
			status = Update();
			if (status != Status.Running) End();
		}

		/// Stops a running node (its tree is disabled or its parent moved on).
		public virtual void ResetStatus()
		{
			if (status == Status.Running) End();
			status = Status.Ready;
		}

		/// The node's copy for a tree instance: constants are copied, variables with a name are the blackboard's own, and objects in
		/// the hierarchy of the tree it was made in are the instance's own.
		internal ActionNode CopyFor(BehaviourTree instance, Dictionary<ActionNode, ActionNode> copies)
		{
			ActionNode copy;
			if (copies.TryGetValue(this, out copy)) return copy;
			copy = (ActionNode)MemberwiseClone();
			copies[this] = copy;
			copy.tree = instance;
			copy.self = instance.gameObject;
			copy.blackboard = instance.blackboard;
			copy.status = Status.Ready;
			for (System.Type t = GetType(); t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(this);
					if (value is Variable v) f.SetValue(copy, v.CopyFor(instance.blackboard));
					else if (value is Object o && o != null && tree != null && tree != instance) f.SetValue(copy, instance.Counterpart(o, tree.transform.root));
					else if (value is ActionNode n) f.SetValue(copy, n.CopyFor(instance, copies));
					else if (value is ActionNode[] ns)
					{
						var array = new ActionNode[ns.Length];
						for (int i = 0; i < ns.Length; i++) array[i] = ns[i]?.CopyFor(instance, copies);
						f.SetValue(copy, array);
					}
				}
			return copy;
		}
	}

	/// A node that only tests: it succeeds or fails.
	public class ConditionNode : ActionNode
	{
	}

	/// A node with children that it ticks as it decides.
	public class CompositeNode : ActionNode
	{
		public ActionNode[] children = new ActionNode[0];

		public override void End()
		{
			foreach (ActionNode child in children) child?.ResetStatus();
		}
	}

	/// Ticks its children in order while they succeed.
	public class Sequence : CompositeNode
	{
		public override Status Update()
		{
			foreach (ActionNode child in children)
			{
				child.OnTick();
				if (child.status != Status.Success) return child.status;
			}
			return Status.Success;
		}
	}

	/// Ticks its children in order until one does not fail.
	public class Selector : CompositeNode
	{
		public override Status Update()
		{
			foreach (ActionNode child in children)
			{
				child.OnTick();
				if (child.status != Status.Failure) return child.status;
			}
			return Status.Failure;
		}
	}
}
