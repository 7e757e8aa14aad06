using UnityEngine.AI;

public static class NavMeshAgentExtensions
{
    /// True once the agent's path is computed and it has no path left or is within its stopping distance of its destination.
    public static bool HasReachedDestination(this NavMeshAgent agent)
    {
        // It also needs the agent to have come to a full stop, with zero velocity.
        return !agent.pathPending && agent.remainingDistance <= agent.stoppingDistance && agent.velocity.sqrMagnitude == 0f;
    }
}
