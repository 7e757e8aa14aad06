/*
 * Inverts the result of the first child only, ticking it once per Update; any other children are
 * never run.
 */
using UnityEngine;

namespace BehaviourMachine.Project
{
    [NodeInfo(category = "*Project/Composite/", icon = "Selector", description = "Get the opposite result of its child")]
    public class IsNot : CompositeNode
    {
        public override Status Update()
        {
            if (children == null || children.Length == 0)
                return Status.Failure;

            ActionNode child = children[0];
            child.OnTick();
            switch (child.status)
            {
                case Status.Success:
                    return Status.Failure;
                case Status.Failure:
                    return Status.Success;
                // Running, Error and any other status give Failure, as a missing child does.
                default:
                    return Status.Failure;
            }
        }
    }
}
