/*
 * Moves the parent's NavMeshAgent toward a tank target and reports Success once it is within 0.1
 * units of an aim point on that tank. Start sets the stopping distance and speed, widens the
 * blackboard attack distance and sets the animator's accel to 1. Each Update checks the target,
 * counts stalled ticks and drives accel from velocity. It then picks an aim point and sends a new
 * destination only when the old one has drifted far enough for the current range. A camouflaged or
 * non-tank target halts the agent and fails the node, and End sets accel back to zero.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Actions/", icon = "Transform")]
    public class Bug_NavWalkToPoint : ActionNode
    {
        public GameObjectVar target;
        [Tooltip("Blackboardのspeedと掛け合わせる")]
        public FloatVar speed;
        public FloatVar attackDistanceFV;
        public FloatVar discouragedDurationFV;
        public FloatVar discouragedMaxDurationFV;
        public float extraStoppingDistance;

        private Animator animator;
        private NavMeshAgent navAgent;
        private AgentTank tankAgent;
        private AgentInsect thisAgent;
        /// <summary>
        /// Counts consecutive ticks with speed below discouragingSpeed; any faster tick resets it
        /// to zero.
        /// </summary>
        int haventMoveFrameCount;
        /// <summary>
        /// After this many slow ticks in a row, the discouraged duration is filled to its maximum.
        /// </summary>
        int discouragedThreshold = 30;
        float discouragingSpeed = 1f;

        public override void Reset()
        {
            // Target and speed are replaced with fresh variables, but the three blackboard
            // bindings below are set only when still null, so existing bindings survive a Reset.
            target = new ConcreteGameObjectVar();
            speed = new ConcreteFloatVar();
            if (attackDistanceFV == null) attackDistanceFV = blackboard.GetFloatVar("attack_distance", true);
            if (discouragedDurationFV == null) discouragedDurationFV = blackboard.GetFloatVar("discouraged_duration", true);
            if (discouragedMaxDurationFV == null) discouragedMaxDurationFV = blackboard.GetFloatVar("discouraged_max_duration", true);
        }

        public override void Awake()
        {
            thisAgent = self.transform.parent.GetComponent<AgentInsect>();
            animator = thisAgent.GetModelAnimator();
            navAgent = self.transform.parent.GetComponent<NavMeshAgent>();
        }

        public override void Start()
        {
            if (navAgent)
            {
                float attackingEnemyRadius = 0f;
                if (target != null && target.Value != null)
                {
                    ITargettable itarget = target.Value.GetComponent<ITargettable>();
                    if (itarget != null)
                    {
                        attackingEnemyRadius = itarget.GetHitBoxRadius();
                    }
                    else
                    {
                        Debug.LogError("Couldn't find ITargettable component on " + target.Value.name);
                    }
                }

                // Stops slightly inside reach: a Reach of 2 gives a stopping distance of 1.9.
                navAgent.stoppingDistance = thisAgent.Reach * 0.95f;
                navAgent.speed = speed.Value;
            }
            // Raises the shared attack distance to at least Reach plus 4 and never lowers it: with
            // Reach 2, a stored 5 becomes 6 while a stored 9 is kept.
            if (attackDistanceFV.Value < thisAgent.Reach + 4f) attackDistanceFV.Value = thisAgent.Reach + 4f;
            if (animator)
            {
                animator.SetFloat("accel", 1f);
            }
        }

        public override void End()
        {
            if (animator)
            {
                animator.SetFloat("accel", 0f);
            }
        }

        public override Status Update()
        {
            if (target == null || target.Value == null || !navAgent.enabled)
            {
                return Status.Error;
            }

            // Looks up AgentTank again only when the target object has changed, so the component
            // stays cached across ticks.
            if (tankAgent == null || tankAgent.gameObject != target.Value) tankAgent = target.Value.GetComponent<AgentTank>();

            if (tankAgent == null || tankAgent.isCamouflaged)
            {
                // Setting the destination to the agent's own position halts it in place before
                // failing.
                navAgent.SetDestination(navAgent.transform.position);
                return Status.Failure;
            }

            CheckIfHaventMoved();

            if (animator)
            {
                // Animation speed is the fraction of full speed: a velocity of 1.5 at speed 3
                // gives accel 0.5.
                animator.SetFloat("accel", navAgent.velocity.magnitude / speed.Value);
            }

            return UpdateNavAgent();
        }

        Status UpdateNavAgent()
        {
            var targetPos = GetTargetPos();
            float distToTarget = Vector3.Distance(navAgent.transform.position, targetPos);
            float destinationPosErrAmt = Vector3.Distance(navAgent.destination, targetPos);
            CheckSetNavMeshAgentDestination(targetPos, distToTarget, destinationPosErrAmt);

            // Arrival is measured against the chosen aim point, not the tank's center, so reaching
            // a flank or hull point counts as success.
            if (distToTarget <= 0.1f)
            {
                navAgent.transform.LookAt(target.transform, navAgent.transform.up);
                return Status.Success;
            }
            else if (navAgent.isStopped)
            {
                return Status.Failure; //Force stop
            }
            else
            {
                return Status.Running;
            }
        }

        Vector3 GetTargetPos()
        {
            Vector3 targetPos = tankAgent.transform.position;
            // A squared distance above 100 means farther than 10 units. Far targets are approached
            // at the nearer flank point, close ones at the nearest point on the tank's bounds.
            if ((target.Value.transform.position - self.transform.position).sqrMagnitude > 100f)
            {
                var leftPoint = tankAgent.GetFlankAttackPoint(true);
                var rightPoint = tankAgent.GetFlankAttackPoint(false);
                if ((leftPoint - self.transform.position).sqrMagnitude < (rightPoint - self.transform.position).sqrMagnitude)
                {
                    targetPos = leftPoint;
                }
                else
                {
                    targetPos = rightPoint;
                }
            }
            else
            {
                Debug.DrawLine(self.transform.position, tankAgent.GetClosestPointOnBound(self.transform.position), Color.cyan);
                // Go for tank's hull
                targetPos = tankAgent.GetClosestPointOnBound(self.transform.position);
            }

            // Leads the moving tank by one frame of its velocity.
            return targetPos + tankAgent.GetVelocity()*Time.deltaTime;
        }

        void CheckSetNavMeshAgentDestination(Vector3 targetPos, float distToTarget, float destinationPosErrAmt)
        {
            // The tolerance for a stale destination grows with range, so the path is recomputed
            // rarely when far and almost every tick when close: at 30 units a destination 4 units
            // off is kept, one 6 units off is replaced.
            bool setDestination = false;
            // 目標が両手合わせて50メートル以上の距離だった場合
            if (distToTarget > 50f)
            {
                if (destinationPosErrAmt > 8f)
                {
                    setDestination = true;
                }
            }
            // 目標が両手合わせて20メートル以上50メートル未満の距離だった場合
            else if (distToTarget > 20f)
            {
                if (destinationPosErrAmt > 5f)
                {
                    setDestination = true;
                }
            }
            // 20未満の場合
            else
            {
                if (destinationPosErrAmt > 0.1f)
                {
                    setDestination = true;
                }
            }

            if (setDestination)
            {
                navAgent.SetDestination(targetPos);
            }
        }

        void CheckIfHaventMoved()
        {
            if (navAgent.velocity.sqrMagnitude < discouragingSpeed * discouragingSpeed)
            {
                haventMoveFrameCount++;

                if (haventMoveFrameCount >= discouragedThreshold)
                {
                    haventMoveFrameCount = 0;
                    // The counter restarts, so a continued stall refills the duration only after
                    // another 30 slow ticks.
                    discouragedDurationFV.Value = discouragedMaxDurationFV.Value;
                }
            }
            else
            {
                haventMoveFrameCount = 0;
            }
        }
    }
}
