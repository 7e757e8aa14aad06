// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): Status, what a node's tick returns.
namespace BehaviourMachine
{
	public enum Status
	{
		Error = 0,
		Success = 1,
		Failure = 2,
		Running = 4,
		Ready = 8,
	}
}
