/*
 * Chooses between two child branches by whether an enemy tank is near the parent agent. When an
 * enemy is stored, the first child is ticked; otherwise the second is ticked, and the composite
 * returns that child's status. The found enemy is kept in storeGameObject and searched for again
 * only when it is missing or has moved beyond 66% of the radius, so a target inside that margin is
 * kept without a new search.
 */
using UnityEngine;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Composite/", icon = "Selector", description = "If there is an enemy close by, ticks+returns the first child. If not, ticks+returns the 2nd.")]
    public class Bug_EnemyNearbySwitch : CompositeNode
    {
        private Agent center;

        // how detectingly close to detect
        [VariableInfo(tooltip = "The radius of the sphere")]
        public FloatVar radius;
        [Tooltip("Filter to detect Colliders only on certain layers")]
        public LayerMask layers;
        [VariableInfo(canBeConstant = false, requiredField = false, nullLabel = "Don't Store", tooltip = "Store the game object inside the sphere")]
        public GameObjectVar storeGameObject;

        [System.NonSerialized]
        private Transform m_CenterTransform;

        public override void Awake()
        {
            center = self.transform.parent.GetComponent<Agent>();
        }

        /// <summary>
        /// Reset creates fresh empty variables and a layer mask of zero, which selects no layers.
        /// </summary>
        public override void Reset()
        {
            radius = new ConcreteFloatVar();
            layers = 0;
            storeGameObject = new ConcreteGameObjectVar();
        }

        public override Status Update()
        {
            m_CenterTransform = center.transform;

            if (m_CenterTransform == null || radius.isNone) { return Status.Error; }

            ITargettable currentEnemy = null;
            // For example, with radius 30 a stored enemy up to 19.8 away is kept. Beyond that, a
            // full-circle search within 30 runs, and its result, or null, replaces the stored
            // object.
            if (storeGameObject.Value == null
                || Vector3.Distance(storeGameObject.Value.transform.position, center.transform.position) > (radius*0.66f))
            {
                currentEnemy = Agent.GetClosestTargetInSight(m_CenterTransform, Vector3.up, 360f, radius.Value, Vector3.up, layers.value, center.owner, false, TargettableType.Tank);
                if (currentEnemy == null)
                {
                    storeGameObject.Value = null;
                }
                else
                {
                    storeGameObject.Value = currentEnemy.gameObject;
                }
            }

            if (storeGameObject.Value != null)
            {
                // When the chosen child does not exist, the branch counts as Success.
                if (this.children.Length > 0)
                {
                    var child = this.children[0];
                    child.OnTick();
                    return child.status;
                }

                return Status.Success;
            }
            else
            {
                if (this.children.Length > 1)
                {
                    var child = this.children[1];
                    child.OnTick();
                    return child.status;
                }

                return Status.Success;
            }
        }
    }
}
