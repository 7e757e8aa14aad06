// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): Blackboard, the named variables of a tree, looked up by name.
using UnityEngine;

namespace BehaviourMachine
{
	public class Blackboard : MonoBehaviour
	{
		public Variable[] variables = new Variable[0];
	}
}
