// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): Vector3Var, a Vector3 variable.
using UnityEngine;

namespace BehaviourMachine
{
	[System.Serializable]
	public class Vector3Var : Variable
	{
		public Vector3 Value;

		public override object genericValue
		{
			get { return Value; }
			set { Value = (Vector3)value; }
		}
	}
}
