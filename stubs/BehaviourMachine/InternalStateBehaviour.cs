// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): InternalStateBehaviour, the base of its states.
using UnityEngine;

namespace BehaviourMachine.Internal
{
	public class InternalStateBehaviour : MonoBehaviour
	{
		public string stateName;
	}
}
