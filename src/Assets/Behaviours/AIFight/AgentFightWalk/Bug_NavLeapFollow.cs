using UnityEngine;

using BehaviourMachine;
using BehaviourMachine.Internal;

namespace BehaviourMachine.Project
{
    /// <summary>
    /// Will leap follow the subject, but only if he's out of a certain distance.
    /// </summary>
    [NodeInfo(
        category = "*Project/Actions/",
        icon = "Transform"
    )]
    public class Bug_NavLeapFollow : ActionNode
    {
        public GameObjectVar target;
        public BoolVar requireLineOfSight;
        public FloatVar landingDist;
        public FloatVar takingOffDist;
        public FloatVar xz_speed;
        public FloatVar y_speed;
        public FloatVar maxDuration;
        public float cooldown;
        public AnimationCurve leapCurve;
        public FloatVar maxLeapHeight;
        private Animator animator;

        private UnityEngine.AI.NavMeshAgent navAgent;
        private AgentInsect agent;



        /// <summary>
        /// cT is seconds since take-off; 0 marks the first tick, and Start resets it.
        /// </summary>
        private float cT;
        /// <summary>
        /// nextFlyTime is not reset in Start, so the cooldown carries across activations.
        /// </summary>
        private float nextFlyTime;
        /// <summary>
        /// Once set, justLand stops the leap curve until the next Start.
        /// </summary>
        private bool justLand;
        private float leapHeight;



        /// <summary>
        /// The Reset is used to create all the necessary variables and set their default value.
        /// It is called when the script is attached to a game object or when the 'Reset' menu item
        /// is executed in the inspector.
        /// </summary>
        public override void Reset()
        {
            // An existing curve is kept on Reset.
            if (leapCurve == null)
            {
                leapCurve = new AnimationCurve();
            }
            target = new ConcreteGameObjectVar();
            requireLineOfSight = new ConcreteBoolVar();
            xz_speed = new ConcreteFloatVar();
            y_speed = new ConcreteFloatVar();
            maxDuration = new ConcreteFloatVar();
            maxLeapHeight = new ConcreteFloatVar();
            if (landingDist == null)
            {
                // Both distances become blackboard variables with defaults 7 and 15, created only
                // when not yet assigned.
                landingDist = base.blackboard.GetFloatVar("landing_distance", true);
                landingDist.Value = 7f;
            }
            if(takingOffDist == null)
            {
                takingOffDist = base.blackboard.GetFloatVar("taking_off_distance", true);
                takingOffDist.Value = 15f;
            }
        }



        /// <summary>
        /// The Awake method is called every time a game object initializes a machine.
        /// This is only called once in it's lifetime, the first time the machine initializes.
        /// Usefull to get components, initialize variables and take time only once.
        /// </summary>
        public override void Awake()
        {
            agent = base.self.transform.parent.GetComponent<AgentInsect>();

            animator = agent.GetModelAnimator();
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
            cT = 0f;
            justLand = false;
        }



        /// <summary>
        /// This End method is called when the node is de-activated > at this point is no more
        /// inside the stack but the node was activated.
        /// </summary>
        public override void End()
        {
            if (animator)
            {
                // flying is cleared only on the ground; ending mid-air leaves it set.
                if (navAgent.baseOffset == 0f)
                    animator.SetBool("flying", false);
                animator.SetFloat("accel", 0f);
            }
        }



        /// <summary>
        /// Gates a leap on the cooldown, a present target and a distance of at least takingOffDist,
        /// then sets up the nav agent.
        /// </summary>
        Status StatusStart()
        {
            // Check on Cool-down
            if (Time.time < nextFlyTime)
            {
                // Wait....
                return Status.Failure;
            }

            if (navAgent)
            {
                // If we didn't have a target, don't bother flying:
                if (target != null && target.Value != null)
                {
                    // Cache pieces towards action.
                    float distToTarget = Vector3.Distance(target.Value.transform.position, base.self.transform.position);
                    if (distToTarget < takingOffDist.Value)
                        return Status.Failure;
                    // Leap height is capped at a third of the distance: 30 away with a maximum of
                    // 20 gives 10.
                    leapHeight = Mathf.Min(((float)maxLeapHeight), distToTarget / 3f);
                    float targetHitBoxRadius = 0f;
                    ITargettable targetOfChoice = target.Value.GetComponent<ITargettable>();
                    if(targetOfChoice != null)
                    {
                        targetHitBoxRadius = targetOfChoice.GetHitBoxRadius();
                    }
                    else
                    {
                        Debug.LogError("Couldn't find ITargettable component on " + target.Value.name);
                    }

                    // Start Nav Agent:
                    navAgent.stoppingDistance = (navAgent.radius + targetHitBoxRadius) * 1.05f;
                    navAgent.speed = xz_speed.Value;
                    // The next leap is blocked for maxDuration + cooldown from now; 2 + 3 gives 5
                    // seconds.
                    navAgent.SetDestination(target.transform.position);

                    // Set Action's cooldown.
                    nextFlyTime = Time.time + ((float)maxDuration) + cooldown;

                    if (animator)
                    {
                        animator.SetBool("flying", true);
                        // Here accel carries the raw speed rather than a 0 to 1 ratio.
                        animator.SetFloat("accel", xz_speed.Value);
                    }

                    return Status.Success;
                }
            }

            return Status.Failure;
        }

        public override Status Update()
        {
            if (!navAgent.enabled)
            {
                return Status.Error;
            }

            // StatusStart runs only while cT is still 0.
            if (cT == 0f)
            {
                if (StatusStart() == Status.Failure) return Status.Failure;
            }

            // If our target is suddenly unfindable, just reset:
            if (target == null || target.Value == null)
            {
                // With the target gone, the agent descends and returns Success once grounded.
                return OnNullTarget();
            }
            
            if (BehaviorsHelper.CheckCamouflagedTarget(target.Value.GetComponent<AgentTank>()) == Status.Failure)
            {
                navAgent.SetDestination(navAgent.transform.position);
                // Land first if we're in the air, then fail:
                return OnNullTarget() == Status.Success ? Status.Failure : Status.Running;
            }

            cT += Time.deltaTime;

            if (animator)
            {
                // accel carries the raw velocity magnitude during the leap.
                animator.SetFloat("accel", navAgent.velocity.magnitude);
            }

            float newOffset = 0f;
            UpdateNavAgent(ref newOffset);
            navAgent.baseOffset = newOffset;

            // Success once back at height 0, either after the curve ends or after landing.
            if(newOffset == 0f)
                return Status.Success;

            // Else we're not done yet, we have either taken off, are landing, or flying.
            return Status.Running;
        }

        Status CheckCamouflagedTarget()
        {
            var tank = target.Value.GetComponent<AgentTank>();
            if (tank != null && tank.isCamouflaged)
            {
                navAgent.SetDestination(navAgent.transform.position);
                return Status.Failure;
            }
            return Status.Success;
        }

        /// <summary>
        /// After justLand, wantOffset stays 0, so the agent only descends at y_speed.
        /// </summary>
        private void UpdateNavAgent(ref float newOffset)
        {
            float wantOffset = 0f;

            if (!justLand)
            { 
                // Make the Nav Agent fly unit:
                // Up:
                Vector3 targetPos = target.transform.position;

                float distToTarget = Vector3.Distance(navAgent.transform.position, targetPos);
                float destinationPosErrAmt = Vector3.Distance(navAgent.destination, targetPos);
                // The curve is sampled over 0 to 1 of the leap; with maxDuration 2 and cT 1 it
                // reads the curve at 0.5 times leapHeight. From cT 2 on, the wanted height is 0.
                wantOffset = cT >= ((float)maxDuration) ? 0 : leapCurve.Evaluate(cT / ((float)maxDuration)) * leapHeight;

                // Skips the frame(s) we are coming back down (this is to prevent a pop of coming back down off screen, then back up)
                if ((cT / ((float)maxDuration)) >= 0.75f && wantOffset > distToTarget)
                {
                    wantOffset = distToTarget;// Skip this frame's coming back down motion.
                }

                CheckToSetNavMeshDestination(distToTarget, destinationPosErrAmt, targetPos);

                CheckUpdateShouldLandStatus(distToTarget, ref wantOffset);

            }

            // Worry about a newOffset all the time:
            newOffset = Mathf.MoveTowards(navAgent.baseOffset, wantOffset, Time.deltaTime * ((float)y_speed));
            // MoveTowards caps each step at y_speed * deltaTime.
            if (Mathf.Approximately(newOffset, 0f))
                newOffset = 0f; // snap to exactly 0 so that the landed check works
        }

        /// <summary>
        /// Landing starts within stoppingDistance + landingDist; 2.1 + 7 gives 9.1.
        /// </summary>
        private void CheckUpdateShouldLandStatus(float distToTarget, ref float wantOffset)
        {
            // Land:
            // Check to clear path If i see the target(every frame) during the last action -> I reach the target & the distance is good -> finish the action.
            if (distToTarget <= navAgent.stoppingDistance + ((float)landingDist))
            {
                // if can land, then land.
                // Stop moving:
                if (!requireLineOfSight.Value)
                {
                    // if we don't need line of sight, just land:
                    navAgent.speed = 0.001f;
                    // Speed drops to 0.001, so horizontal travel nearly halts during the descent.
                    wantOffset = 0f;
                    justLand = true;
                }
                else
                {
                    bool hasLineOfSight = Agent.LineOfSight(base.self.transform, Vector3.up, target.Value, Vector3.up, 8192);
                    if (hasLineOfSight)
                    {
                        navAgent.speed = 0.001f;
                        wantOffset = 0f;
                        justLand = true;
                    }
                }
            }
        }

        /// <summary>
        /// Only lowers the height; it changes no destination.
        /// </summary>
        private Status OnNullTarget()
        {
            float newOffset = Mathf.MoveTowards(navAgent.baseOffset, 0f, Time.deltaTime * ((float)y_speed));
            if (Mathf.Approximately(newOffset, 0f))
                newOffset = 0f; // snap to exactly 0 so that the landed check works
            navAgent.baseOffset = newOffset;
            if (newOffset == 0f)
                return Status.Success;
            // Else we're not done yet, we're still landing.
            return Status.Running;
        }

        /// <summary>
        /// Same thresholds as follow, keyed to landingDist. The default 7 gives: over 14 away and
        /// off by more than 1.4, over 7 and off by more than 0.7, else off by more than 0.5.
        /// </summary>
        private void CheckToSetNavMeshDestination(float distToTarget, float destinationPosErrAmt, Vector3 targetPos)
        {
            // Check to move more (We're close to the target, so don't move far until we're closer)
            if (distToTarget > landingDist.Value * 2f && destinationPosErrAmt > landingDist.Value / 5f)
            {
                navAgent.SetDestination(targetPos);
            }
            else if (distToTarget > landingDist.Value && destinationPosErrAmt > landingDist.Value / 10f)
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
