/*
 * Condition that succeeds while less than duration seconds of level time have passed since this
 * node's Awake.
 */
using UnityEngine;
using BehaviourMachine;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Condition/", description = "Check if this behavious tree duration is under value")]
    public class IsBehaviourTreeDurationUnder : ConditionNode
    {
        float startTime;

        public float duration = 0f;

        public override void Awake()
        {
            base.Awake();
            startTime = Time.timeSinceLevelLoad;
        }

        public override Status Update()
        {
            // Example: Awake at 2 s with a duration of 5 succeeds until 7 s. A duration of 0
            // always fails.
            if(Time.timeSinceLevelLoad - startTime < duration)
            {
                return Status.Success;
            }

            return Status.Failure;
        }
    }
}
