// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): StateBehaviour, a state of a StateMachine (enabled
// while it is the machine's current state), with the blackboard of its object.
using UnityEngine;

namespace BehaviourMachine
{
	public class StateBehaviour : Internal.InternalStateBehaviour
	{
		[System.NonSerialized] Blackboard m_Blackboard;

		public Blackboard blackboard
		{
			get
			{
				if (m_Blackboard == null) m_Blackboard = GetComponent<Blackboard>() ?? GetComponentInParent<Blackboard>();
				return m_Blackboard;
			}
		}

		public StateMachine parent { get { return GetComponent<StateMachine>(); } }

		public bool SendEvent(string eventName)
		{
			return blackboard != null && blackboard.SendEvent(eventName);
		}
	}
}
