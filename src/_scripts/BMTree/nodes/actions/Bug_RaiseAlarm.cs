/*
 * Spreads an attack alert to nearby allies. When this insect's blackboard records a newer hit,
 * Update copies the attacker and the hit time into the blackboard of each ally within the alarm
 * radius, under the ally keys that Bug_IsAllyBeingAttacked reads. Reset binds the local variables
 * and Awake finds the owning agent on the parent object.
 */
using UnityEngine;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Actions/")]
    public class Bug_RaiseAlarm : ActionNode
    {
        public FloatVar lastAttackedTimeFV;
        public GameObjectVar attackingEnemyGOV;
        public FloatVar alarmRadiusFV;

        private Animator animator;
        private AgentInsect thisAgent;
        /// <summary>
        /// Hit time of the last broadcast. It starts at zero, so the first recorded hit later than
        /// 0.1 s sends an alarm.
        /// </summary>
        float lastRaiseAlarmTime;

        public override void Reset()
        {
            if (lastAttackedTimeFV == null) lastAttackedTimeFV = blackboard.GetFloatVar("last_attacked_time", true);
            if (attackingEnemyGOV == null) attackingEnemyGOV = blackboard.GetGameObjectVar("attacking_enemy", true);
            if (alarmRadiusFV == null) alarmRadiusFV = blackboard.GetFloatVar("alarm_radius", true);
        }

        public override void Awake()
        {
            thisAgent = self.transform.parent.GetComponent<AgentInsect>();
            animator = thisAgent.GetModelAnimator();
        }

        public override Status Update()
        {
            if (lastAttackedTimeFV == null || alarmRadiusFV == null || attackingEnemyGOV == null) return Status.Error;

            // Having nothing to report is not an error, so the node still succeeds.
            if (lastAttackedTimeFV.isNone || alarmRadiusFV.isNone || attackingEnemyGOV.Value == null)
            {
                return Status.Success;
            }

            // Rebroadcasts only when the hit time has moved on by more than 0.1 s. For example,
            // after a broadcast at 10.0 a hit at 10.05 is skipped, while a hit at 10.2 is sent.
            if (lastAttackedTimeFV.Value - lastRaiseAlarmTime > 0.1f)
            {
                lastRaiseAlarmTime = lastAttackedTimeFV.Value;
                var otherBlackBoards = thisAgent.GetNearbyAlliesBlackBoards(alarmRadiusFV.Value);

                foreach (var otherBlackBoard in otherBlackBoards)
                {
                    otherBlackBoard.SetGameObjectVar("ally_attacker", attackingEnemyGOV.Value);
                    otherBlackBoard.SetFloatVar("ally_last_attacked_time", lastAttackedTimeFV.Value);
                }
            }

            return Status.Success;
        }
    }
}
