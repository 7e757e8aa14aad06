using System.Collections;
using System.Collections.Generic;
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
	public class Bug_GetNearestEnemy : ActionNode
    {
        /// <summary>
        /// The game object found, could be NULL if none.
        /// </summary>
        [VariableInfo(canBeConstant = false, requiredField = false, nullLabel = "Don't Store", tooltip = "Store the game object inside the sphere")]
        public GameObjectVar target;


        public Bug_GetNearestEnemy()
        {
        }



        /// <summary>
        /// Used to create all the necessary variables and set their default value.
        /// </summary>
        public override void Reset()
        {
            target = new ConcreteGameObjectVar();
        }



        /// <summary>
        /// Executes the every tick.
        /// </summary>
        /// <returns>
        /// Indicates if the node succeeded, failed or is still running.
        /// </returns>
        public override Status Update()
        {
            ITargettable m_TargetOfChoice = null;
            // Starting at infinity lets the first living tank always win. Squared distances skip
            // the square root and keep the same order.
            float m_distOfChoice = float.PositiveInfinity;

            // Every tank on the stage is considered, with no radius or layer filter.
            IList<ITargettable> allTanks = Stage.instance.GetAllITargettables(TargettableType.Tank);

            foreach( ITargettable tank in allTanks )
            {
                // Tanks at 0 hp or below are skipped.
                if (tank.hp <= 0f)
                    continue;
                GameObject tankObject = tank.gameObject;
                float distToThisTank = Vector3.SqrMagnitude(tankObject.transform.position - self.transform.position);
                // Strict less-than keeps the earliest tank in list order on a tie.
                if(distToThisTank < m_distOfChoice)
                {
                    m_TargetOfChoice = tank;
                    m_distOfChoice = distToThisTank;
                }
            }

            if (m_TargetOfChoice != null)
            {
                target.Value = m_TargetOfChoice.gameObject;
                return Status.Success;
            }
            // Cleared on failure so later nodes don't act on the previous target.
            target.Value = null;
            return Status.Failure;
        }
    }
}
