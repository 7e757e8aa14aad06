/*
 * Makes this bug target whoever hit it recently. If the last hit falls within the hostile duration
 * and the stored attacker passes the camouflage check, the attacker becomes tank_target and the
 * node succeeds.
 */
using UnityEngine;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Condition/", description = "Check if this unit is being attacked in the last few seconds.")]
    public class Bug_IsBeingAttacked : ConditionNode
    {
        public FloatVar last_attacked_time;
        public FloatVar hostile_to_attacker_duration;
        public GameObjectVar attacking_enemy;
        public GameObjectVar tank_target;

        public override void Reset()
        {
            base.Reset();
            if (last_attacked_time == null) last_attacked_time = blackboard.GetFloatVar("last_attacked_time", true);
            if (hostile_to_attacker_duration == null) hostile_to_attacker_duration = blackboard.GetFloatVar("hostile_to_attacker_duration", true);
            if (attacking_enemy == null) attacking_enemy = blackboard.GetGameObjectVar("attacking_enemy", true);
            if (tank_target == null) tank_target = blackboard.GetGameObjectVar("tank_target", true);
        }

        public override Status Update()
        {
            // A hit counts as recent when it is later than the current time minus the duration.
            // For example, a hit at 8 s with a 3 s duration stays recent until 11 s.
            bool isInTime = last_attacked_time.Value > UnityEngine.Time.timeSinceLevelLoad - hostile_to_attacker_duration.Value;
            GameObjectVar goV = attacking_enemy;
            if (isInTime && goV.Value != null)
            {
                // A camouflaged attacker gives Failure and leaves tank_target unchanged.
                if (BehaviorsHelper.CheckCamouflagedTarget(goV.Value.GetComponent<AgentTank>()) == Status.Failure)
                {
                    return Status.Failure;
                }
                tank_target.Value = goV.Value;
                return Status.Success;
            }

            return Status.Failure;
        }
    }
}
