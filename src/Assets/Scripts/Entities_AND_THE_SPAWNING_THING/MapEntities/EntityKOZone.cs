using UnityEngine;

public class EntityKOZone : GameEntity 
{
    #region Monobehaviour callbacks
    void OnTriggerEnter(Collider other)
    {
        // Given a collision, we have to check if the thing was sent from an Agent
        if (!on) { return; }

        Agent playerObject = other.GetComponent<Agent>();
        if (playerObject == null && other.attachedRigidbody != null)
        {
            playerObject = other.attachedRigidbody.GetComponent<Agent>();
        }

        if (playerObject is AgentTank)
        {
            AgentTank tankObj = (AgentTank)playerObject;
            tankObj.OnEnteredKOZone(this);
        }
    }
    #endregion
}
