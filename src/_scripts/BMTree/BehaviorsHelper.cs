using UnityEngine;

namespace BehaviourMachine.Project
{
    public static class BehaviorsHelper
    {
        /// Fails for a camouflaged tank, which the insects cannot see; any other target (or none) passes.
        public static Status CheckCamouflagedTarget(AgentTank tank)
        {
            if (tank != null && tank.isCamouflaged)
            {
                return Status.Failure;
            }
            return Status.Success;
        }
    }
}
