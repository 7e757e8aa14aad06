/*
 * Sends the parent's NavMeshAgent to a random nav-mesh point around a center. It runs until the
 * agent arrives, stops or is disabled, or until a random 3 to 8 second timeout passes. Start
 * chooses the point, speed, stopping distance, a random height and the timeout. Update scales the
 * animator's accel by velocity and adjusts baseOffset, rising toward the chosen height for flying
 * units or sinking to zero for hopping ones. End clears the path and zeroes accel.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Actions/")]
    public partial class Bug_Wander : ActionNode
    {
        [Tooltip("What to wander around as a center point")]
        public Vector3Var wander_center;
        public FloatVar speed_xz;
        public FloatVar speed_y;
        public FloatVar range_xz;
        public FloatVar range_y;

        const float wanderMinDuration = 3f;
        const float wanderMaxDuration = 8f;
        public bool isFlyingUnit;
        public bool isHoppingUnit;

        private float baseOffset_target = 0f;
        Animator animator;
        NavMeshAgent navAgent;

        private float _timeoutTime = 0f;
        private Vector3 _dest;

        public override void Reset()
        {
            wander_center = new ConcreteVector3Var();
            speed_xz = new ConcreteFloatVar();
            speed_y = new ConcreteFloatVar();
            range_xz = new ConcreteFloatVar();
            range_y = new ConcreteFloatVar();
        }

        public override void Awake()
        {
            AgentInsect thisAgent = self.transform.parent.GetComponent<AgentInsect>();
            animator = thisAgent.GetModelAnimator();
            navAgent = self.transform.parent.GetComponent<NavMeshAgent>();
        }

        public override void Start()
        {
            Vector3 point = wander_center.Value;
            // A zero center counts as unset and falls back to this node's own position.
            if (point == Vector3.zero)
            {
                point = self.transform.position;
            }
            const int retryCount = 100;
            int tryCount = retryCount;
            Vector3 dest = point;
            // Takes up to 100 random samples inside a circle of radius range_xz; if none lands
            // within range_xz of the nav mesh, the destination stays at the center point.
            while (tryCount-- > 0)
            {
                Vector2 randCircle = Random.insideUnitCircle*range_xz; 
                Vector3 circlePoint = point + new Vector3(randCircle.x, 0f, randCircle.y);

                NavMeshHit hit;
                if (UnityEngine.AI.NavMesh.SamplePosition(circlePoint, out hit, range_xz, NavMesh.AllAreas))
                {
                    dest = hit.position;
                    break;
                }
            }
            _dest = dest;

            if (navAgent)
            {
                navAgent.speed = speed_xz.Value;
            }
            if (animator)
            {
                animator.SetFloat("accel", 1f);
            }

            // 最後の位置に着いたら止まるように
            navAgent.stoppingDistance = navAgent.radius * 1.05f;

            navAgent.SetDestination(_dest);
            // Random.value lies in 0..1, so the flying height target falls between 0 and range_y.
            baseOffset_target = Random.value*range_y;

            _timeoutTime = Time.time + Random.Range(wanderMinDuration, wanderMaxDuration);
        }

        public override void End()
        {
            if (navAgent.enabled) navAgent.ResetPath();
            if (animator)
            {
                animator.SetFloat("accel", 0f);
            }
        }

        public override Status Update()
        {
            if (Time.time > _timeoutTime
                || navAgent.enabled == false || navAgent.isStopped
                || navAgent.HasReachedDestination())
            {
                return Status.Success;
            }

            if (animator)
            {
                animator.SetFloat("accel", navAgent.velocity.magnitude / navAgent.speed);
            }

            if (isFlyingUnit)
            {
                // Climbs or descends by at most speed_y per second toward the chosen height.
                navAgent.baseOffset = Mathf.MoveTowards(navAgent.baseOffset, baseOffset_target, Time.deltaTime * speed_y.Value);
            }
            else if (isHoppingUnit)
            {
                if (navAgent.baseOffset != 0f)
                {
                    float baseOffsetNext = Mathf.MoveTowards(navAgent.baseOffset, 0f, Time.deltaTime * speed_y.Value);
                    // Snapping to exactly zero makes the nonzero check skip further work and
                    // clears the flying flag once on landing. With baseOffset 0.3, speed_y 2 and
                    // 0.02 s ticks, the unit lands after 8 ticks.
                    if (Mathf.Approximately(baseOffsetNext, 0f))
                    {
                        baseOffsetNext = 0f;
                        animator.SetBool("flying", false);
                    }

                    navAgent.baseOffset = baseOffsetNext;
                }
            }

            return Status.Running;
        }
    }
}
