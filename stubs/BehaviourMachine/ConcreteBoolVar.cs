// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): ConcreteBoolVar, a bool variable that holds a constant.
namespace BehaviourMachine
{
	[System.Serializable]
	public class ConcreteBoolVar : BoolVar
	{
		public ConcreteBoolVar()
		{
		}

		public ConcreteBoolVar(bool value)
		{
			Value = value;
		}
	}
}
