// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): StateMachine, the component that runs a tree while enabled.
using UnityEngine;

namespace BehaviourMachine
{
	public class StateMachine : MonoBehaviour
	{
	}
}
