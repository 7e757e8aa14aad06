/*
 * Succeeds while the current time is before the blackboard's next available attack time, that is,
 * while an attack cooldown is still running.
 */
using UnityEngine;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Condition/")]
    public class Bug_IsAttacking : ConditionNode
    {
        public FloatVar nextAvailableAttackTimeFV;

        public override void Reset()
        {
            base.Reset();
            if (nextAvailableAttackTimeFV == null) nextAvailableAttackTimeFV = blackboard.GetFloatVar("next_available_attack_time", true);
        }

        public override Status Update()
        {
            if (nextAvailableAttackTimeFV == null) return Status.Error;

            // A variable set to none counts as not attacking rather than as an error.
            if (nextAvailableAttackTimeFV.isNone) return Status.Failure;

            if (UnityEngine.Time.time < nextAvailableAttackTimeFV.Value)
            {
                return Status.Success;
            }

            return Status.Failure;
        }
    }
}
