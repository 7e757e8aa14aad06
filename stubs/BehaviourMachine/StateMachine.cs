// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): StateMachine, the component that runs a tree while
// enabled; the events sent to it are kept in order (no states switch on them yet).
using System.Collections.Generic;
using UnityEngine;

namespace BehaviourMachine
{
	public class StateMachine : MonoBehaviour
	{
		[System.NonSerialized] public List<string> sentEvents = new List<string>();

		public bool SendEvent(string eventName)
		{
			sentEvents.Add(eventName);
			return true;
		}
	}
}
