/*
 * Moves a bug quickly away from its target by retuning the NavMeshAgent on the parent object and
 * steering it a short step each tick. Start saves the agent's speed, stopping distance, rotation
 * settings and ground orienter state, then applies slide values. Update picks a new destination
 * each tick through UpdateDestination and ShouldSteerAwayFromEnemyPath. OnDisable puts back each
 * saved setting that still holds its slide value, then stops the agent where it is.
 */
using UnityEngine;
using UnityEngine.AI;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Actions/", icon = "Transform", description = "Bug slide very fast to a safer position")]
    public class Bug_SlideToSaferPosition : ActionNode
    {
        AgentInsect thisAgent;
        public GameObjectVar target;
        public FloatVar jumpSpeed;

        NavMeshAgent navAgent;
        float oldNavAgentSpeed;
        /// <summary>
        /// If Start found no NavMeshAgent, these initial values are the ones OnDisable restores.
        /// </summary>
        float oldStoppingDistance = 8f;
        float oldAngularSpeed = 120f;
        float slideStoppingDistance = 0.1f;

        public bool isBackingUpDirectly;
        bool isNavAgentUpdatingRotation = true;
        bool isNavOrienterEnabled = true;

        public override void Reset()
        {
            if (jumpSpeed == null)
            {
                jumpSpeed = blackboard.GetFloatVar("jump_speed_xz", true);
            }
            // A zero slide speed falls back to five times the pursue speed, so a pursue speed of 4
            // gives 20. The result is stored in jumpSpeed.
            if (jumpSpeed.Value == 0f)
            {
                var pursueSpeedXZFV = blackboard.GetFloatVar("pursue_speed_xz", true);
                jumpSpeed.Value = pursueSpeedXZFV.Value * 5f;
            }

            if (target == null)
            {
                target = blackboard.GetGameObjectVar("tank_target", true);
            }
        }

        public override void Awake()
        {
            thisAgent = self.transform.parent.GetComponent<AgentInsect>();
            navAgent = self.transform.parent.GetComponent<NavMeshAgent>();
        }

        public override void Start()
        {
            if (navAgent)
            {
                oldNavAgentSpeed = navAgent.speed;
                oldStoppingDistance = navAgent.stoppingDistance;
                isNavAgentUpdatingRotation = navAgent.updateRotation;
                oldAngularSpeed = navAgent.angularSpeed;
                isNavOrienterEnabled = thisAgent.IsNavAgentGroundOrienterActive();

                navAgent.speed = jumpSpeed.Value;
                // Rotation updates and angular speed are turned off so the body keeps its current
                // facing while the agent moves it.
                navAgent.updateRotation = false;
                navAgent.stoppingDistance = slideStoppingDistance;
                navAgent.angularSpeed = 0f;

                thisAgent.ToggleNavAgentGroundOrienter(false);
            }
        }

        public override Status Update()
        {
            if (target == null || target.Value == null || !navAgent.enabled)
            {
                return Status.Error;
            }

            Vector3 targetPos = target.transform.position;

            UpdateDestination(targetPos);

            return Status.Success;
        }

        public override void OnDisable()
        {
            base.OnDisable();

            // Each setting is restored only while it still has its slide value, so a change made
            // elsewhere in the meantime is kept.
            if (navAgent.speed == jumpSpeed.Value)
            {
                navAgent.speed = oldNavAgentSpeed;
            }
            if (navAgent.stoppingDistance == slideStoppingDistance)
            {
                navAgent.stoppingDistance = oldStoppingDistance;
            }
            if (!navAgent.updateRotation) navAgent.updateRotation = isNavAgentUpdatingRotation;
            if (navAgent.angularSpeed == 0f) navAgent.angularSpeed = oldAngularSpeed;
            if (!thisAgent.IsNavAgentGroundOrienterActive()) thisAgent.ToggleNavAgentGroundOrienter(isNavOrienterEnabled);
            // Setting the destination to the agent's current simulated position ends the slide in
            // place.
            if (navAgent.enabled) navAgent.SetDestination(navAgent.nextPosition);
        }

        void UpdateDestination(Vector3 targetPos)
        {
            Vector3 directionVector = navAgent.transform.position - targetPos;

            Vector3 goalDirection;
            if (!isBackingUpDirectly && ShouldSteerAwayFromEnemyPath(navAgent.transform.position - targetPos, out goalDirection))
            {
                directionVector = goalDirection;
            }

            // The destination is one unit along the chosen direction, so the goal stays just ahead
            // of the bug for as long as Update runs.
            Ray ray = new Ray(navAgent.transform.position, directionVector);
            Vector3 directionPos = ray.GetPoint(1f);

            navAgent.SetDestination(directionPos);
        }

        /// <summary>
        /// Returns true with a sideways direction when the bug lies within 45 degrees of the
        /// target's forward or backward axis, which is the target's line of travel. The bug keeps
        /// to the side it is already on: an angle under 90 degrees from the target's right gives
        /// right, otherwise left.
        /// </summary>
        bool ShouldSteerAwayFromEnemyPath(Vector3 fromEnemyToUs, out Vector3 goalDirecton)
        {
            goalDirecton = Vector3.zero;

            if (Vector3.Angle(target.transform.forward, fromEnemyToUs) < 45f
                || Vector3.Angle(-target.transform.forward, fromEnemyToUs) < 45f)
            {
                if (Vector3.Angle(target.transform.right, fromEnemyToUs) < 90f)
                {
                    goalDirecton = target.transform.right;
                }
                else
                {
                    goalDirecton = -target.transform.right;
                }
                return true;
            }

            return false;
        }
    }
}
