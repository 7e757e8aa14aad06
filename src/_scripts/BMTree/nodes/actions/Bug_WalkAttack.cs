/*
 * Performs a timed attack on a target. Start caches the target's ITargettable and halts the
 * parent's NavMeshAgent, and Update fires once the cooldown has passed and the target still has
 * hp. Firing turns the agent to face the target, sets the next allowed attack time from the
 * duration the agent's Fire returns, and copies that time to the blackboard. A missing target
 * gives Error, a failed camouflage check gives Failure, and every other tick gives Success.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Actions/")]
    public class Bug_WalkAttack : ActionNode
    {
        public GameObjectVar target;
        public FloatVar nextAvailableAttackTimeFV;
        public FloatVar minimumKiteDurationFV;
        Animator animator;
        AgentInsect thisAgent;

        ITargettable itarget;
        /// <summary>
        /// Holds the Time.time before which Update only reports Success without attacking.
        /// </summary>
        float nextAvailableTime;
        NavMeshAgent navAgent;

        public override void Reset()
        {
            target = new ConcreteGameObjectVar();
            if (minimumKiteDurationFV == null) minimumKiteDurationFV = blackboard.GetFloatVar("minimum_kite_duration");
            if (nextAvailableAttackTimeFV == null) nextAvailableAttackTimeFV = blackboard.GetFloatVar("next_available_attack_time", true);
        }

        public override void Awake()
        {
            thisAgent = self.transform.parent.GetComponent<AgentInsect>();
            animator = thisAgent.GetModelAnimator();
            navAgent = self.transform.parent.GetComponent<NavMeshAgent>();
        }

        public override void Start()
        {
            itarget = target != null && target.Value != null ? target.Value.GetComponent<ITargettable>() : null;

            if (navAgent.enabled)
            {
                // Stop the navigation
                navAgent.SetDestination(navAgent.transform.position);
            }
        }

        public override Status Update()
        {
            if (target == null || target.Value == null)
            {
                return Status.Error;
            }

            if (BehaviorsHelper.CheckCamouflagedTarget(target.Value.GetComponent<AgentTank>()) == Status.Failure)
            {
                return Status.Failure;
            }

            if (Time.time < nextAvailableTime)
            {
                // while cooling down
                return Status.Success;
            }
            else
            {
                // itarget is set only in Start and is cleared after firing, so each run of the
                // node attacks at most once.
                if (itarget == null || itarget.hp <= 0f)
                {
                    itarget = null;
                }
                else
                {
                    Attack();
                }
            }

            return Status.Success;
        }

        void Attack()
        {
            Vector3 directionTankToThis = target.transform.position - navAgent.transform.position;
            // Flattening the direction onto the plane perpendicular to the agent's up keeps the
            // turn to a yaw, with no tilt.
            Vector3 turretForwardOnPlane = Vector3.ProjectOnPlane(directionTankToThis, navAgent.transform.up);
            navAgent.transform.rotation = Quaternion.LookRotation(turretForwardOnPlane, navAgent.transform.up);

            nextAvailableTime = Time.time + thisAgent.Fire(itarget, -1, delegate
            {
                // In the callback passed to Fire, JUST_ATTACK is sent only when the remaining
                // cooldown is at least the minimum kite duration: with the next attack at 12, the
                // time now 10 and a minimum of 1.5, 2 remains, so the event is sent.
                if ((nextAvailableAttackTimeFV.Value - Time.time) >= minimumKiteDurationFV.Value)
                {
                    blackboard.SendEvent("JUST_ATTACK");
                }
            }, thisAgent.squishable);
            nextAvailableAttackTimeFV.Value = nextAvailableTime;
            itarget = null;
        }
    }
}
