using UnityEngine;

using BehaviourMachine;
using BehaviourMachine.Internal;

namespace BehaviourMachine.Project
{
    /// <summary>
    /// Will follow the TargetTankCaptor from the MobBase.
    /// </summary>
    [NodeInfo(
        category = "*Project/Actions/",
        icon = "Transform"
    )]
    public class Bug_FollowTankCaptor : ActionNode
    {
        public GameObjectVar target;
        public FloatVar minSpeed;
        public FloatVar maxSpeed;
        public float extraStoppingDistance;
        private float rotationSpeed;
        private Animator animator;

        private UnityEngine.AI.NavMeshAgent navAgent;





        /// <summary>
        /// The Reset is used to create all the necessary variables and set their default value.
        /// It is called when the script is attached to a game object or when the 'Reset' menu item
        /// is executed in the inspector.
        /// </summary>
        public override void Reset()
        {
            target = new ConcreteGameObjectVar();
            minSpeed = new ConcreteFloatVar();
            maxSpeed = new ConcreteFloatVar();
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
                navAgent.stoppingDistance = extraStoppingDistance + (navAgent.radius + targetHitBoxRadius) * 1.05f;
                navAgent.speed = minSpeed.Value;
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

            Vector3 foward = target.transform.forward;
            foward.y = 0f;
            foward = foward.normalized * 4f;
            Vector3 TargetPlusFoward = target.transform.position + (Quaternion.Euler(0f, -90f, 0f) * foward);

            float distToTarget = Vector3.Distance(navAgent.transform.position, TargetPlusFoward);
            float targetsMovedAmount = Vector3.Distance(navAgent.destination, TargetPlusFoward);

            bool allowSetDestination = false;

            navAgent.speed = Mathf.Lerp(minSpeed.Value, maxSpeed.Value, Mathf.Clamp01(distToTarget / 50f));// this is the ONLY place where I want to mess with the nav agent's speed in this function?

            if (animator)
            {
                animator.SetFloat("accel", navAgent.velocity.magnitude / navAgent.speed);
            }

            // Only set the destination once I've moved a certain amount (this is for performance)
            //
            // True for any of the following:
            // my distance to target is greater than 50m AND the target has moved 8m in any direction,
            if (distToTarget > 50f)
            {
                if (targetsMovedAmount > 8f)
                {
                    allowSetDestination = true;
                }
            }
            // 20m < my distance to target < 50m AND the target has moved 5m in any direction,
            // target has moved 5 meters in any direction,
            else if (distToTarget > 20f)
            {
                if (targetsMovedAmount > 5f)
                {
                    allowSetDestination = true;
                }
            }
            // the my distance to target < 20m AND the target has moved 0.5m in any direction,
            else if (targetsMovedAmount > 0.5f)
            {
                allowSetDestination = true;
            }

            if (allowSetDestination)
                navAgent.SetDestination(TargetPlusFoward);



            // Finish the action node if I'm within stopping distance. I also need to make the navmesh agent complete it's path.
            if (distToTarget <= navAgent.stoppingDistance + 0.5f)
                return Status.Success;
            else if (navAgent.isStopped)
                return Status.Failure;

            else return Status.Running;
        }


    }
}
