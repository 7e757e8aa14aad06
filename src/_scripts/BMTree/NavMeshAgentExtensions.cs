using UnityEngine.AI;

public static class NavMeshAgentExtensions
{
    /// True once the agent has no path left or is within its stopping distance of its destination.
    public static bool HasReachedDestination(this NavMeshAgent agent)
    {
        return agent.remainingDistance <= agent.stoppingDistance && agent.velocity.sqrMagnitude == 0f;
    }
}
