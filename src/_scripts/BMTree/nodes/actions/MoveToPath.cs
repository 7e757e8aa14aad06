/*
 * Behaviour tree action that drives a splineMove component on the parent object along the nearest
 * waypoint path found by PathActionBase. It stays Running until that movement stops. Start must
 * call base.Start first so the path list exists, and then picks the path, the travel direction and
 * the speeds. End sets the animator's accel parameter to zero and halts the mover.
 */
using UnityEngine;
using BehaviourMachine;
using BehaviourMachine.Project;

namespace BehaviourMachine.Project
{
    [NodeInfo (category = "*Project/Actions/", icon="Transform", description="近くのWaypointPathを探して移動します")]
    public class MoveToPath : PathActionBase {

        [Tooltip("Blackboardのspeedと掛け合わせる")]
        public float speed;
        public float rotationSpeed;

        public int startPoint;
        public bool moveToPath;
        public bool lookAtNextPoint;

        private SWS.splineMove move;
        private float fixSpeed;

        private Animator animator;

        /// <summary>
        /// Default inspector values for a new node.
        /// </summary>
        public override void Reset () {
            startPoint = 1;
            rotationSpeed = 360.0f;
            speed = 1.0f;
            moveToPath = true;
            lookAtNextPoint = true;
        }

        public override void Awake () {
            move = self.transform.parent.GetComponent<SWS.splineMove>();
            animator = self.GetComponentInChildren<Animator>();
        }

        public override void Start()
        {
            base.Start ();

            // The animator gets the raw speed, not the blackboard-scaled fixSpeed.
            if (animator) animator.SetFloat ("accel", speed);

            var speedVar = blackboard.GetFloatVar ("speed");
            // Example: speed 1.5 with a blackboard speed of 4 gives a fixSpeed of 6. Without a
            // speed var, the node's own speed is used as is.
            fixSpeed = speedVar != null ? speed * speedVar.Value : speed;

            var pathManager = NearPathManager ();
            var nearWaypointIndex = NearWaypointIndex (pathManager);

            // NearWaypointIndex returns 0 or the last index, so this test fails only for a path
            // with no waypoints. In that case the mover is stopped instead.
            if (nearWaypointIndex < pathManager.GetWaypointCount())
            {
                move.speed = fixSpeed;
                move.rotationSpeed = rotationSpeed;
                // Starting closer to the last waypoint makes the mover run the path backwards.
                move.reverse = nearWaypointIndex != 0;
                move.startPoint = startPoint;
                move.moveToPath = moveToPath;
                move.lookAtNextWaypoint = lookAtNextPoint;
                move.SetPath (pathManager);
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

            if (move.IsRunning())
            {
                return Status.Running;
            }

            return Status.Success;
        }


	}

}
