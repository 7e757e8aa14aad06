/*
 * Condition that succeeds once the time left before the next allowed attack is no more than the
 * estimated time to reach the tank target, so the attacker can start closing in early. Reset binds
 * the blackboard variables by name, and Start caches the target's hit box and the parent Agent.
 * Update then compares the two times.
 */
using UnityEngine;
using BehaviourMachine;
using UnityEngine.AI;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Condition/")]
    public class Bug_IsReadyForNextAttackSoon : ConditionNode
    {

        private NavMeshAgent navAgent;

        public GameObjectVar tank_target;

        public FloatVar nextAvailableAttackTimeFV;

        public FloatVar attackDistanceFV;

        public FloatVar speed;

        Collider targetCollider;

        Agent myAgent;

        public override void Awake ()
        {
            navAgent = base.self.transform.parent.GetComponent<NavMeshAgent>();
        }

        public override void Start ()
        {
            if (tank_target != null && ! tank_target.isNone && tank_target.Value != null)
            {
                ITargettable targettable = tank_target.Value.GetComponent<ITargettable>();
                targetCollider = targettable != null ? targettable.GetHitBox() : null;
            }

            myAgent = base.self.GetComponentInParent<Agent>();
        }

        public override void Reset () {
                if (tank_target == null) tank_target = blackboard.GetGameObjectVar("tank_target", true);
                if (nextAvailableAttackTimeFV == null) nextAvailableAttackTimeFV = blackboard.GetFloatVar("next_available_attack_time", true);
                if (attackDistanceFV == null) attackDistanceFV = blackboard.GetFloatVar("attack_distance", true);
                if (speed == null) speed = blackboard.GetFloatVar("pursue_speed_xz", true);
        }

        public override Status Update ()
        {
            if (tank_target.Value == null)
            {
                return Status.Error;
            }
            if(nextAvailableAttackTimeFV == null)
            {
                // If the attack-time var is unbound it is looked up again. If it is still missing,
                // the check logs an error and succeeds.
                nextAvailableAttackTimeFV = blackboard.GetFloatVar("next_available_attack_time", true);

                if(nextAvailableAttackTimeFV == null)
                {
                    Debug.LogError("Null: " + (nextAvailableAttackTimeFV == null) + ". gameobject " + self.GetInstanceID());
                    return Status.Success;
                }
            }

            // Example: attack allowed at 12 s and now is 10 s, so 2 s remain. A travel time of 1.4
            // s gives Failure, and the check passes from about 10.6 s.
            float result = nextAvailableAttackTimeFV.Value - Time.time;

            //残りの時間が敵にたどり着く時間よりも短ければ問答無用でTrue。
            if (result <= TimeItTakeToReachTarget())
            {
                return Status.Success;
            }

            return Status.Failure;
        }

        private float TimeItTakeToReachTarget()
        {
            float d = 0;
            if (targetCollider == null)
            {
                // Without a hit box, the distance is center to center minus half the attack
                // distance, floored at 0. For example, 9 units with an attack distance of 4 gives
                // 7, which at speed 5 takes 1.4 s.
                d = Mathf.Max(0, Vector3.Distance(tank_target.transform.position, self.transform.position) - attackDistanceFV.Value / 2);
            }
            else
            {
                Vector3 delta = targetCollider.ClosestPoint(self.transform.position) - self.transform.position;
                float dist = delta.magnitude;
                // With a hit box, the distance is to its nearest surface point minus the agent's
                // Reach. This value can go negative.
                d = dist - myAgent.Reach;
            }

            // A speed of 0 or less gives 9999 s, so the check passes only when the remaining wait
            // is that long or shorter.
            return speed.Value > 0 ? d / speed.Value : 9999;
        }
    }
}
