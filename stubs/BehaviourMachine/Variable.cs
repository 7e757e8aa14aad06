// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): Variable, a named value of a Blackboard. A node's
// variable with a name is the blackboard's variable of that name; one without is a constant of the node.
namespace BehaviourMachine
{
	[System.Serializable]
	public abstract class Variable
	{
		public string name;

		public abstract object genericValue { get; set; }

		public bool isNone { get { return false; } }

		internal Variable CopyFor(Blackboard blackboard)
		{
			if (!string.IsNullOrEmpty(name) && blackboard != null)
				foreach (Variable v in blackboard.variables)
					if (v.name == name && GetType().IsInstanceOfType(v)) return v;
			return (Variable)MemberwiseClone();
		}
	}
}
