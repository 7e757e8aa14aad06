/*
 * Condition that succeeds when self is within its Agent's Reach of the tank target's bounds.
 */
using UnityEngine;
using BehaviourMachine;
using UnityEngine.AI;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Condition/")]
    public class Bug_IsWithinAttackPosition : ConditionNode
    {
        public GameObjectVar tank_target;
        public AgentTank targetAgent;

        Agent myAgent;

        public override void Reset () {
            if (tank_target == null) tank_target = blackboard.GetGameObjectVar("tank_target", true);
        }

        public override void Start ()
        {
            if(tank_target != null && tank_target.Value != null)
            {
                targetAgent = tank_target.Value.GetComponent<AgentTank>();
            }

            myAgent = base.self.GetComponentInParent<Agent>();
        }

        public override Status Update ()
        {
            if (tank_target == null || tank_target.Value == null || myAgent == null)
            {
                return Status.Error;
            }

            // The cached AgentTank is refreshed when the blackboard target changes. A target
            // without one fails rather than errors.
            if (targetAgent == null || targetAgent.gameObject != tank_target.Value)
                targetAgent = tank_target.Value.GetComponent<AgentTank>();
            if (targetAgent == null)
                return Status.Failure;

            Vector3 closetPos = targetAgent.GetClosestPointOnBound(self.transform.position);
            // The bound point is shifted by LastPos minus the current position, so the test uses
            // the tank as placed at LastPos.
            closetPos += targetAgent.LastPos - targetAgent.transform.position;

            float dist = (closetPos - self.transform.position).sqrMagnitude;


            // Squared distances avoid a square root, so a Reach of 3 is compared against 9.
            if (dist > myAgent.Reach * myAgent.Reach)
            {
                return Status.Failure;
            }

            return Status.Success;
        }
    }
}
