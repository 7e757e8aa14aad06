/*
 * Succeeds when the parent's NavMeshAgent has no positive baseOffset; any height above zero, as
 * flying and hopping units use, gives Failure.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Condition/")]
    public class Bug_IsGrounded : ConditionNode
    {
        NavMeshAgent navAgent;

        public override void Awake()
        {
            navAgent = self.transform.parent.GetComponent<NavMeshAgent>();
        }

        public override Status Update()
        {
            if (navAgent.baseOffset > 0f)
            {
                return Status.Failure;
            }

            return Status.Success;
        }

    }
}
