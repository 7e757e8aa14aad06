/*
 * Passes each tank that enters its trigger to the tank's teleport handling, then raises
 * onPlayerEntered with that tank.
 */
using UnityEngine;

public class EntityTeleToCheckpointZone : GameEntity 
{
    protected override void Awake ()
    {
        base.Awake();
        
        // Only logs a missing or non-trigger collider; the zone stays active.
        if (GetComponent<Collider>() == null || !GetComponent<Collider>().isTrigger)
        {
            Debug.LogError ("EntityTeleToCheckpointZone requires a trigger collider to be attached.");
        }
    }

    void OnTriggerEnter (Collider col)
    {
        if (col.tag == "Player")
        {
            // Colliders tagged Player must carry a ColliderAgentReference; only Tank agents go on
            // to the handler and event.
            Agent playerEntity = col.GetComponent<ColliderAgentReference>().agent;
            
            if (playerEntity.agentType == AgentType.Tank)
            {
                AgentTank playerTank = (AgentTank)playerEntity;
                
                playerTank.OnEnteredTeleportationZone(this);

                if (onPlayerEntered != null)
                {
                    onPlayerEntered(this, new EntityEventArgs(this, EFEvent.Other, playerTank)); 
                }
            }
        }
    }

    #region Events
    public event EntityEvent onPlayerEntered;// (GameEntity entity, EFEvent type)
    #endregion
}
