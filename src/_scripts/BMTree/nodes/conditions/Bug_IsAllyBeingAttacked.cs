/*
 * Turns an alarm received from an ally into this bug's own target. It reads the attacker and hit
 * time that Bug_RaiseAlarm wrote into this blackboard. If the hit is recent enough and the
 * attacker passes the camouflage check, the attacker is copied into tank_target and the node
 * succeeds.
 */
using UnityEngine;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Condition/", description = "Check if there is a neably ally is being attacked in the last few seconds.")]
    public class Bug_IsAllyBeingAttacked : ConditionNode
    {
        public GameObjectVar tank_target;
        public FloatVar allyLastAttackedTimeFV;
        public GameObjectVar allyAttackerGOV;
        public FloatVar hostile_to_attacker_duration;

        public override void Reset()
        {
            base.Reset();
            if (tank_target == null) tank_target = blackboard.GetGameObjectVar("tank_target", true);
            if (allyLastAttackedTimeFV == null) allyLastAttackedTimeFV = blackboard.GetFloatVar("ally_last_attacked_time", true);
            if (allyAttackerGOV == null) allyAttackerGOV = blackboard.GetGameObjectVar("ally_attacker", true);

            if (hostile_to_attacker_duration == null) hostile_to_attacker_duration = blackboard.GetFloatVar("hostile_to_attacker_duration");
        }

        public override Status Update()
        {
            if (tank_target == null || hostile_to_attacker_duration == null) return Status.Error;

            // If no alarm has been received yet, the result is Failure, not Error.
            if (allyLastAttackedTimeFV == null || allyAttackerGOV == null
                || allyLastAttackedTimeFV.isNone || allyAttackerGOV.Value == null)
            {
                return Status.Failure;
            }

            // A camouflaged attacker gives Failure and leaves tank_target unchanged.
            if (BehaviorsHelper.CheckCamouflagedTarget(allyAttackerGOV.Value.GetComponent<AgentTank>()) == Status.Failure)
            {
                return Status.Failure;
            }

            // For example, an alarm at 12 s with a 5 s duration is honoured until just before 17 s
            // after the level loaded.
            if (UnityEngine.Time.timeSinceLevelLoad - allyLastAttackedTimeFV.Value < hostile_to_attacker_duration)
            {
                tank_target.Value = allyAttackerGOV.Value;
                return Status.Success;
            }

            return Status.Failure;
        }
    }
}
