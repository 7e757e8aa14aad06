// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): BehaviourTree, a state that ticks its tree of
// nodes each frame while enabled. Its nodes are held as the tree asset holds them; each instance works on its own copy, made
// when it first ticks, whose variables with a name are its blackboard's. AddNode adds a node as the editor does.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviourMachine
{
	public class BehaviourTree : StateBehaviour
	{
		public ActionNode root;
		[System.NonSerialized] ActionNode m_Root;
		[System.NonSerialized] List<ActionNode> m_Nodes;

		public Status status { get { return m_Root == null ? Status.Ready : m_Root.status; } }

		public T AddNode<T>() where T : ActionNode, new()
		{
			var node = new T { tree = this, self = gameObject, blackboard = blackboard };
			node.Reset();
			return node;
		}

		/// The object at the same place under this tree's root as the given one is under the given root (itself if it is not there).
		internal Object Counterpart(Object o, Transform root)
		{
			GameObject go = o is Component c ? c.gameObject : o as GameObject;
			if (go == null || root == transform.root || !go.transform.IsChildOf(root)) return o;
			var path = new List<string>();
			for (Transform t = go.transform; t != root; t = t.parent) path.Insert(0, t.name);
			Transform mine = path.Count == 0 ? transform.root : transform.root.Find(string.Join("/", path));
			if (mine == null) return o;
			if (o is GameObject) return mine.gameObject;
			int index = System.Array.IndexOf(go.GetComponents(o.GetType()), o);
			Component[] same = mine.GetComponents(o.GetType());
			return index >= 0 && index < same.Length ? same[index] : o;
		}

		void Update()
		{
			if (root == null) return;
			if (m_Root == null)
			{
				var copies = new Dictionary<ActionNode, ActionNode>();
				m_Root = root.CopyFor(this, copies);
				m_Nodes = new List<ActionNode>(copies.Values);
				foreach (ActionNode node in m_Nodes) node.Awake();
			}
			m_Root.OnTick();
		}

		void OnDisable()
		{
			if (m_Root == null) return;
			m_Root.ResetStatus();
			foreach (ActionNode node in m_Nodes) node.OnDisable();
		}
	}
}
