// Stand-in for BehaviourMachine (a behaviour-tree and state-machine plug-in): SendEvent, the plug-in's own action node that sends
// an event to its tree's state machine.
namespace BehaviourMachine
{
	public class SendEvent : ActionNode
	{
		public string eventName;

		public override Status Update()
		{
			return blackboard.SendEvent(eventName) ? Status.Success : Status.Failure;
		}
	}
}
