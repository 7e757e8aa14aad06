/*
 * Behaviour tree action that moves self in a straight line toward the target object at fixSpeed
 * while turning to face it. Once the target is within one frame's step, self snaps onto it and the
 * node succeeds.
 */
using UnityEngine;
using BehaviourMachine;
using BehaviourMachine.Project;


namespace BehaviourMachine.Project
{
	[NodeInfo (category = "*Project/Actions/", icon="Transform", description="近くのWaypointPathを探して移動します")]
    public class MoveToPoint : ActionNode {

        public GameObjectVar target;

        [Tooltip("Blackboardのspeedと掛け合わせる")]
        public float speed;
        /// <summary>
        /// Turn rate in degrees per second. The field is private, so it stays at 360.
        /// </summary>
        private float rotationSpeed = 360.0f;
        private float fixSpeed;

        private Animator animator;

        public override void Reset () {
            speed = 1.0f;
            rotationSpeed = 360.0f;
            target = new ConcreteGameObjectVar();
        }

        public override void Awake () {
            animator = self.GetComponentInChildren<Animator>();
        }

        public override void Start()
        {
            var speedVar = blackboard.GetFloatVar ("speed");
            fixSpeed = speedVar != null ? speed * speedVar.Value : speed;

            // As in MoveToPath, the animator receives the unscaled speed.
            if (animator) animator.SetFloat ("accel", speed);
        }

        public override void End()
        {
            if (animator) animator.SetFloat ("accel", 0);
        }

        public override Status Update () {

            if(target == null)
            {
                return Status.Error;
            }

            var distance = Vector3.Distance (self.transform.position, target.transform.position);
            // Example: a fixSpeed of 6 at deltaTime 0.02 gives a step of 0.12 units and a turn of
            // 7.2 degrees.
            var motionDistance = fixSpeed * Time.deltaTime;

            // With fixSpeed 0 the step is 0, so this test never passes and the node stays Running.
            if(distance < motionDistance)
            {
                self.transform.position = target.transform.position;
                return Status.Success;
            }

            var dir = Quaternion.LookRotation (target.transform.position - self.transform.position);

            self.transform.position = Vector3.MoveTowards(self.transform.position, target.transform.position, motionDistance);
            self.transform.rotation = Quaternion.RotateTowards(self.transform.rotation, dir, rotationSpeed * Time.deltaTime);

            return Status.Running;
        }


	}

}
