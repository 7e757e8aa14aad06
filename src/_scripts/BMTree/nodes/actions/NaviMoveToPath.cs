/*
 * Behaviour tree action that follows the nearest waypoint path using a NavMesh-based navMove on
 * the parent object. It feeds the agent's actual velocity into the animator and stays Running
 * while the mover runs.
 */
using UnityEngine;
using BehaviourMachine;
using BehaviourMachine.Project;
using UnityEngine.AI;
using SWS;

namespace BehaviourMachine.Project
{
    [NodeInfo (category = "*Project/Actions/", icon="Transform", description="近くのWaypointPathを探して移動します")]
    public class NaviMoveToPath : PathActionBase {

        [Tooltip("Blackboardのspeedと掛け合わせる")]
        public float speed;

        SWS.navMove move;
        private float fixSpeed;

        private Animator animator;
        private NavMeshAgent agent;

        public override void Reset () {
            speed = 1.0f;
        }

        /// <summary>
        /// The navMove and NavMeshAgent are read from the parent, and the Animator from self's
        /// children.
        /// </summary>
        public override void Awake () {
            move = self.transform.parent.GetComponent<SWS.navMove>();
            animator = self.GetComponentInChildren<Animator>();
            agent = self.transform.parent.GetComponent<NavMeshAgent>();
        }

        public override void Start()
        {
            base.Start ();

            var speedVar = blackboard.GetFloatVar ("speed");
            fixSpeed = speedVar != null ? speed * speedVar.Value : speed;

            var pathManager = NearPathManager ();
            var nearWaypointIndex = NearWaypointIndex (pathManager);

            if (nearWaypointIndex < pathManager.GetWaypointCount())
            {
                // As in MoveToPath, the path runs backwards when the last waypoint is nearer. Here
                // startPoint and moveToPath are fixed values.
                move.reverse = nearWaypointIndex != 0;
                move.startPoint = 1;
                move.moveToPath = true;
                move.SetPath (pathManager);
                move.ChangeSpeed (fixSpeed);
            }
            else
            {
                move.Stop();
            }
        }

        public override void End()
        {
            if (animator) animator.SetFloat ("accel", 0);
            move.Stop();
        }

        public override Status Update () {

            if (animator)
            {
                // The distance from the origin is the magnitude of the velocity.
                float velocity = Vector3.Distance (new Vector3 (0, 0, 0), agent.velocity);
                // accel is the velocity ratio scaled by speed: a velocity of 2 with agent.speed 4
                // and speed 1 gives 0.5.
                animator.SetFloat ("accel", velocity / agent.speed * speed);
            }

            if (move.IsRunning())
            {
                return Status.Running;
            }

            return Status.Success;
        }


    }

}
