// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): ConcreteVector3Var, a Vector3 variable that holds a constant.
using UnityEngine;

namespace BehaviourMachine
{
	[System.Serializable]
	public class ConcreteVector3Var : Vector3Var
	{
		public ConcreteVector3Var()
		{
		}

		public ConcreteVector3Var(Vector3 value)
		{
			Value = value;
		}
	}
}
