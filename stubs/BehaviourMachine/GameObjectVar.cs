// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): GameObjectVar, a GameObject variable.
using UnityEngine;

namespace BehaviourMachine
{
	[System.Serializable]
	public class GameObjectVar : Variable
	{
		public GameObject Value;

		public override object genericValue
		{
			get { return Value; }
			set { Value = (GameObject)value; }
		}

		public Transform transform { get { return Value != null ? Value.transform : null; } }
	}
}
