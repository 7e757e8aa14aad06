using UnityEngine;

using BehaviourMachine;
using BehaviourMachine.Internal;

namespace BehaviourMachine.Project
{
    /// <summary>
    /// Maintains a distance set by min/max bounds
    /// </summary>
    [NodeInfo(
        category = "*Project/Actions/",
        icon = "Transform"
    )]
    public class Bug_NavFlyMaintainDistance : ActionNode
    {
        public GameObjectVar target;
        public FloatVar maxFollowDistance;
        public FloatVar bestFollowDistance;
        public BoolVar requireLineOfSight;
        public FloatVar xz_speed;
        public FloatVar y_speed;
        public FloatVar targetYOffset;
        private Animator animator;

        private UnityEngine.AI.NavMeshAgent navAgent;
        private Agent agent;



        /// <summary>
        /// The Reset is used to create all the necessary variables and set their default value.
        /// It is called when the script is attached to a game object or when the 'Reset' menu item
        /// is executed in the inspector.
        /// </summary>
        public override void Reset()
        {
            target = new ConcreteGameObjectVar();
            maxFollowDistance = new ConcreteFloatVar();
            bestFollowDistance = new ConcreteFloatVar();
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
                navAgent.stoppingDistance = navAgent.radius;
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
            if (target == null || target.Value == null || !navAgent.enabled)
            {
                return Status.Error;
            }

            if (animator)
            {
                animator.SetFloat("accel", navAgent.velocity.magnitude / navAgent.speed);
            }

            Vector3 targetPos = target.transform.position;

            // Squared distance, compared against squared bounds below.
            float distToTargetSqrErr = Vector3.SqrMagnitude(navAgent.transform.position - targetPos);

            float targetPosYPlusOffset = target.transform.position.y + targetYOffset.Value;
            bool nearYPos = Mathf.Abs(targetPosYPlusOffset - navAgent.transform.position.y) < 0.5f;

            if(distToTargetSqrErr > maxFollowDistance.Value * maxFollowDistance.Value)
            {
                navAgent.ResetPath();
                // Action failed I got too far away!
                return Status.Failure;
            }
            else if (distToTargetSqrErr > bestFollowDistance.Value * bestFollowDistance.Value && nearYPos)
            {
                navAgent.ResetPath();
                // Action success good enough distance!...
                return Status.Success;
            }

            // Else start moving to a place with some distance between the min and max range:
            // Find a point in the middle of min and max
            var ray = new Ray(targetPos, navAgent.transform.position - targetPos);
            Vector3 destinationSomewhereBetweenMinAndMaxPoints = ray.GetPoint((maxFollowDistance.Value + bestFollowDistance.Value) / 2f);
            navAgent.SetDestination(destinationSomewhereBetweenMinAndMaxPoints);
            // Fly up or down towards:
            float targetPosYOffset = Mathf.MoveTowards(navAgent.transform.position.y, targetPosYPlusOffset, Time.deltaTime * (float)y_speed) - navAgent.transform.position.y;
            navAgent.baseOffset = Mathf.Clamp(navAgent.baseOffset + targetPosYOffset, 0f, 100f);

            return Status.Running;
        }
    }
}
