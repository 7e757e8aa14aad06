// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): ConcreteGameObjectVar, a GameObject variable that holds a constant.
using UnityEngine;

namespace BehaviourMachine
{
	[System.Serializable]
	public class ConcreteGameObjectVar : GameObjectVar
	{
		public ConcreteGameObjectVar()
		{
		}

		public ConcreteGameObjectVar(GameObject value)
		{
			Value = value;
		}
	}
}
