// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): Variable, a named value of a Blackboard.
namespace BehaviourMachine
{
	[System.Serializable]
	public abstract class Variable
	{
		public string name;

		public abstract object genericValue { get; set; }
	}
}
