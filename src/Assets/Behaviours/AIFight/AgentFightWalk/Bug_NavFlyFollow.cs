using UnityEngine;

using BehaviourMachine;
using BehaviourMachine.Internal;

namespace BehaviourMachine.Project
{
    /// <summary>
    /// Will follow the transform that is specified for as long as it takes!.
    /// </summary>
    [NodeInfo(
        category = "*Project/Actions/",
        icon = "Transform"
    )]
    public class Bug_NavFlyFollow : ActionNode
    {
        public GameObjectVar target;
        public BoolVar requireLineOfSight;
        public FloatVar followDistance;
        public FloatVar xz_speed;
        public FloatVar y_speed;
        public FloatVar targetYOffset;
        private Animator animator;

        private UnityEngine.AI.NavMeshAgent navAgent;
        private AgentInsect agent;



        /// <summary>
        /// The Reset is used to create all the necessary variables and set their default value.
        /// It is called when the script is attached to a game object or when the 'Reset' menu item
        /// is executed in the inspector.
        /// </summary>
        public override void Reset()
        {
            target = new ConcreteGameObjectVar();

            followDistance = new ConcreteFloatVar();
            requireLineOfSight = new ConcreteBoolVar();
            xz_speed = new ConcreteFloatVar();
            y_speed = new ConcreteFloatVar();
            targetYOffset = new ConcreteFloatVar();
        }



        /// <summary>
        /// The Awake method is called every time a game object initializes a machine.
        /// This is only called once in it's lifetime, the first time the machine initializes.
        /// Usefull to get components, initialize variables and take time only once.
        /// </summary>
        public override void Awake()
        {
            // AgentInsect and NavMeshAgent are both read from the parent; GetModelAnimator is
            // called without a null check, so the parent must carry an AgentInsect.
            AgentInsect agentInsect = base.self.transform.parent.GetComponent<AgentInsect>();

            animator = agentInsect.GetModelAnimator();
            navAgent = base.self.transform.parent.GetComponent<UnityEngine.AI.NavMeshAgent>();
        }


        /// <summary>
        /// The Start method is called everytime a node is set as active and it isn't on the machine stack.
        /// This mean that when the node is enabled it's start method will be called only once until
        /// the node ends (when the start method is called, it's inside the machine stack).
        /// Setting a node as active is the standard way of activating nodes with events, transitions and commands.
        /// </summary>
        public override void Start()
        {
            if (navAgent)
            {
                float targetHitBoxRadius = 0f;
                if (target != null && target.Value != null)
                {
                    var targetHitBox = target.Value.GetComponent<ITargettable>();
                    if (targetHitBox != null)
                    {
                        targetHitBoxRadius = targetHitBox.GetHitBoxRadius();
                    }
                    else
                    {
                        Debug.LogError("Couldn't find ITargettable component on " + target.Value.name);
                    }
                }
                // The agent stops 5% beyond touching the target's hit box; nav radius 0.5 and hit
                // box 1.5 give (0.5 + 1.5) * 1.05 = 2.1.
                navAgent.stoppingDistance = (navAgent.radius + targetHitBoxRadius) * 1.05f;
                // Speed is applied only here, so changes to xz_speed while running take effect on
                // the next Start.
                navAgent.speed = xz_speed.Value;
            }

            if (animator)
            {
                animator.SetFloat("accel", 1f);
            }
        }



        /// <summary>
        /// This End method is called when the node is de-activated > at this point is no more
        /// inside the stack but the node was activated.
        /// </summary>
        public override void End()
        {
            if (animator)
            {
                // Reset to 0 so the movement animation stops when the node ends.
                animator.SetFloat("accel", 0f);
            }
        }



        /// <summary>
        /// The Update function is were all the magic happens, tick method is called from the machine
        /// when it's this node turn to run in the machine stack.
        /// </summary>
        /// <returns>
        /// The method must return success (1), failure (2)
        /// or running (4) to inform the machine status.
        /// </returns>
        public override Status Update()
        {
            // Checked before any SetDestination call, which needs an enabled agent.
            if (target == null || target.Value == null || !navAgent.enabled)
            {
                return Status.Error;
            }

            if (BehaviorsHelper.CheckCamouflagedTarget(target.Value.GetComponent<AgentTank>()) == Status.Failure)
            {
                // The destination is set to the current position so the agent halts before
                // failing.
                navAgent.SetDestination(navAgent.transform.position);
                return Status.Failure;
            }

            if (animator)
            {
                // While running, accel carries velocity as a fraction of the set speed.
                animator.SetFloat("accel", navAgent.velocity.magnitude / navAgent.speed);
            }

            Vector3 targetPos = target.transform.position;

            float distToTarget = Vector3.Distance(navAgent.transform.position, targetPos);
            float destinationPosErrAmt = Vector3.Distance(navAgent.destination, targetPos);

            float targetPosYPlusOffset = target.transform.position.y + targetYOffset.Value;
            // If we are on the ground (baseOffset is 0) and the yPos we want is below us, we can't go any lower,
            //  so we should consider we're near the yPos we want
            //  (or else our y movement would never settle, which would keep us from completing this action)
            bool nearYPos = (navAgent.baseOffset <= 0f && targetPosYPlusOffset < navAgent.transform.position.y)
                || Mathf.Abs(targetPosYPlusOffset - navAgent.transform.position.y) < 0.5f;

            // The destination is refreshed before the arrival checks, so they see this frame's
            // path.
            CheckSetNavMeshAgentDestination(targetPos, distToTarget, destinationPosErrAmt);

            if(CheckToClearPathIfSeeTheTarget(nearYPos, distToTarget) == Status.Success)
            {
                return Status.Success;
            }

            // Fail if the nav agent has stopped while we're near the yPos we want
            if ((navAgent.isStopped || navAgent.HasReachedDestination()) && nearYPos)
            {
                // Reaching the path end at the wanted height without meeting the range or sight
                // test counts as Failure.
                return Status.Failure;
            }

            // Otherwise, we're successfully flying:

            // Update the baseOffset immediately (based on fly speed), so that it can count as having landed and allowed additional actions that need to wait for this node to complete.
            float targetPosYOffset = Mathf.MoveTowards(navAgent.transform.position.y, targetPosYPlusOffset, Time.deltaTime * (float)y_speed) - navAgent.transform.position.y;
            // Height changes by at most y_speed per second; y_speed 2 at 0.02 s per frame moves
            // 0.04. The 0 floor matches the ground test in nearYPos.
            navAgent.baseOffset = Mathf.Clamp(navAgent.baseOffset + targetPosYOffset, 0f, 100f);

            return Status.Running;
        }



        /// <summary>
        /// Returns only Success or Running. Success clears the path so the agent stops where it is.
        /// </summary>
        private Status CheckToClearPathIfSeeTheTarget(bool nearYPos, float distToTarget)
        {
            // Check to clear path If i see the target(every frame) during the last action -> I reach the target & the distance is good -> finish the action (The 0.5f is so that they don't not rush at someone butting up against them).
            if (nearYPos && distToTarget <= navAgent.stoppingDistance + followDistance.Value + 0.5f)
            {
                if (!requireLineOfSight.Value)
                {
                    navAgent.ResetPath();
                    return Status.Success;
                }
                else
                {
                    bool hasLineOfSight = Agent.LineOfSight(base.self.transform, Vector3.up, target.Value, Vector3.up, 8192);
                    if (hasLineOfSight)
                    {
                        navAgent.ResetPath();
                        return Status.Success;
                    }
                }
            }
            return Status.Running;
        }

        /// <summary>
        /// Re-path thresholds scale with followDistance. With 10: over 20 away, re-path when the
        /// destination is off by more than 2; over 10 away, when off by more than 1; otherwise,
        /// when off by more than 0.5.
        /// </summary>
        private void CheckSetNavMeshAgentDestination(Vector3 targetPos, float distToTarget, float destinationPosErrAmt)
        {
            if (distToTarget > followDistance.Value * 2f && destinationPosErrAmt > followDistance.Value / 5f)
            {
                navAgent.SetDestination(targetPos);
            }
            else if (distToTarget > followDistance.Value && destinationPosErrAmt > followDistance.Value / 10f)
            {
                navAgent.SetDestination(targetPos);
            }
            else if (destinationPosErrAmt > 0.5f)
            {
                navAgent.SetDestination(targetPos);
            }
        }
    }
}
