// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): ConcreteFloatVar, a float variable that holds a constant.
namespace BehaviourMachine
{
	[System.Serializable]
	public class ConcreteFloatVar : FloatVar
	{
		public ConcreteFloatVar()
		{
		}

		public ConcreteFloatVar(float value)
		{
			Value = value;
		}
	}
}
