/*
 * Behaviour tree action that stays Running while a legacy Animation component is playing, on self
 * by default.
 */
using UnityEngine;

namespace BehaviourMachine
{
    [NodeInfo(
        category = "Action/Animation/",
        icon = "Animation"
    )]
    public class WaitAnimation : ActionNode
    {
        [VariableInfo(requiredField = false, nullLabel = "Use Self", tooltip = "The game object that has an animation")]
        public GameObjectVar gameObject;

        public override void Reset()
        {
            gameObject = new ConcreteGameObjectVar(self);
        }

        public override Status Update()
        {
            // A missing object or Animation component counts as finished, so the node succeeds at
            // once.
            var anim = gameObject.Value ? gameObject.Value.GetComponent<Animation>() : null;

            if (anim && anim.isPlaying)
            {
                return Status.Running;
            }

            return Status.Success;
        }

    }
}
