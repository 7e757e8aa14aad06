using UnityEngine;

using BehaviourMachine;
using BehaviourMachine.Internal;

namespace BehaviourMachine.Project
{
    /// <summary>
    /// Detect the nearest game object within the radius range (Uses Raycast) inside the layers specified.
    /// </summary>
	[NodeInfo(
		category = "*Project/Actions/",
		icon = "Transform"
	)]
	public class Bug_GetNearbyEnemy : ActionNode
    {
        /// <summary>
        /// The agent used as the center of the sphere.
        /// </summary>
        private Agent center;

        /// <summary>
        /// The radius of the sphere to detect nearby game objects.
        /// </summary>
        [VariableInfo(tooltip = "The radius of the sphere")]
	    public FloatVar radius;

        /// <summary>
        /// Collider filter (only detect collider object within the specified layers) [Required].
        /// </summary>
		[Tooltip("Filter to detect Colliders only on certain layers")]
		public LayerMask layers;

        /// <summary>
        /// The game object found, could be NULL if none.
        /// </summary>
        [VariableInfo(canBeConstant = false, requiredField = false, nullLabel = "Don't Store", tooltip = "Store the game object inside the sphere")]
	    public GameObjectVar storeGameObject;

        /// <summary>
        /// The beginning of the ray
        /// </summary>
        [System.NonSerialized] // Don't serialize this field (it won't be saved and Unity won't show it). 
        private Transform m_CenterTransform;



        public Bug_GetNearbyEnemy()
        {
        }



        public override void Awake()
        {
            // The Agent is looked up once on the parent of this machine's object, so the machine
            // must sit on a child of that agent.
            center = base.self.transform.parent.GetComponent<Agent>();
        }



        /// <summary>
        /// Used to create all the necessary variables and set their default value.
        /// </summary>
        public override void Reset()
        {
            radius = new ConcreteFloatVar();
            layers = 0;
            storeGameObject = new ConcreteGameObjectVar();
        }



        /// <summary>
        /// Executes the every tick.
        /// </summary>
        /// <returns>
        /// Indicates if the node succeeded, failed or is still running.
        /// </returns>
        public override Status Update()
        {
            m_CenterTransform = center.transform;

            // A missing radius reports Error, kept apart from the Failure used when no tank is
            // found.
            if (m_CenterTransform == null || radius.isNone)
            {
                return Status.Error;
            }

            ITargettable m_TargetOfChoice = null;

            // If I still have an old target that is still within 66% of the radius, keep that old target
            if (storeGameObject == null || storeGameObject.Value == null
            || Vector3.Distance(storeGameObject.Value.transform.position, center.transform.position) > (float)radius * 0.66f)
            {
                // A new search runs only with no stored target or one beyond 66% of the radius;
                // with radius 10, a target up to 6.6 units away is kept.
                m_TargetOfChoice = Agent.GetClosestTargetInSight(
                    m_CenterTransform,
                    Vector3.up, 360f, ((float)radius),
                    Vector3.up, layers.value,
                    center.owner, false, TargettableType.Tank);
            }
            else
            {
                // A kept target returns Success without checking its layer or sight again.
                return Status.Success;
            }

            if(m_TargetOfChoice == null)
            {
                if (storeGameObject != null)
                {
                    // The stored object is cleared on a miss so later nodes don't act on the
                    // previous target.
                    storeGameObject.Value = null;
                }
                return Status.Failure;
            }

            if (storeGameObject != null)
            {
                storeGameObject.Value = m_TargetOfChoice.gameObject;
            }
            return Status.Success;
        }
    }
}
