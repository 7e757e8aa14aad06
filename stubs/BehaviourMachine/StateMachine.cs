// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): StateMachine, the component that runs one of its
// states (StateBehaviours of its object) at a time: the start state is enabled on Start, and an event sent to it follows the
// first transition from the current state (or from any state, "") named by that event; while it is disabled, so is its state.
// The events sent are kept in order.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviourMachine
{
	[System.Serializable]
	public class StateTransition
	{
		public string from = "";
		public string eventName;
		public string to;
	}

	public class StateMachine : MonoBehaviour
	{
		public string startState;
		public StateTransition[] transitions = new StateTransition[0];
		[System.NonSerialized] public List<string> sentEvents = new List<string>();

		public StateBehaviour enabledState { get; private set; }

		void Start()
		{
			if (enabledState == null && !string.IsNullOrEmpty(startState)) ChangeState(startState);
		}

		void OnEnable()
		{
			if (enabledState != null) enabledState.enabled = true;
		}

		void OnDisable()
		{
			if (enabledState != null) enabledState.enabled = false;
		}

		public bool SendEvent(string eventName)
		{
			sentEvents.Add(eventName);
			string current = enabledState != null ? enabledState.stateName : null;
			foreach (StateTransition t in transitions)
				if (t.eventName == eventName && (t.from == "" || t.from == current))
				{
					ChangeState(t.to);
					return true;
				}
			return false;
		}

		void ChangeState(string name)
		{
			foreach (StateBehaviour state in GetComponents<StateBehaviour>())
			{
				bool on = state.stateName == name;
				state.enabled = on;
				if (on) enabledState = state;
			}
		}
	}
}
