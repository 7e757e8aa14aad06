/*
 * Condition that succeeds while the attacker stored in attacking_enemy is moving, judged by its
 * Rigidbody's velocity.
 */
using UnityEngine;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Condition/")]
    public class Bug_IsAttackingEnemyMoving : ConditionNode
    {
        public GameObjectVar attacking_enemy;

        public override void Reset()
        {
            base.Reset();
            if (attacking_enemy == null) attacking_enemy = blackboard.GetGameObjectVar("attacking_enemy", true);
        }

        public override Status Update()
        {
            if (attacking_enemy == null) return Status.Error;
            if (attacking_enemy.Value == null) return Status.Failure;

            Rigidbody attackingEnemyRB = attacking_enemy.Value.GetComponent<Rigidbody>();
            // A squared speed above 0.01 means a speed above 0.1 units per second.
            if (attackingEnemyRB.velocity.sqrMagnitude > 0.01f)
            {
                return Status.Success;
            }

            return Status.Failure;
        }
    }
}
