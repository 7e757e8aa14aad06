/*
 * Behaviour tree action that lowers a FloatVar toward stopCountingValue at countdownSpeed units
 * per second and clamps it at that floor. It reports Success on every tick.
 */
using UnityEngine;
using BehaviourMachine;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Actions/")]
    public class CountdownFloatVar : ActionNode
    {
        public FloatVar floatVarToCount;
        public float stopCountingValue = 0f;
        public float countdownSpeed = 1f;

        public override Status Update()
        {
            if(floatVarToCount == null)
            {
                return Status.Error;
            }

            if(floatVarToCount.Value > stopCountingValue)
            {
                // Example: value 3, speed 2 and deltaTime 0.5 give 2. A value already at or below
                // the floor is left alone.
                floatVarToCount.Value -= Time.deltaTime * countdownSpeed;

                if(floatVarToCount.Value < stopCountingValue)
                {
                    floatVarToCount.Value = stopCountingValue;
                }
            }

            return Status.Success;
        }
    }
}
