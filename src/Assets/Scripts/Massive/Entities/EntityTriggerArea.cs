/*
 * Turns collider contacts into agent events, one per Unity trigger callback. Each callback returns
 * early when the entity is off or has no subscriber. Otherwise it finds the Agent on the collider
 * or, failing that, on the collider's attached rigidbody. It runs that agent through
 * AgentCanTrigger before raising the event with the agent in the args.
 */
using UnityEngine;

// fires enter/stay/exit events for permitted agents, based on a trigger collider.
public class EntityTriggerArea : EntityTrigger {

    public Agent[] enabledForAgents;
    /// <summary>
    /// By default only tanks pass the type check; agents listed in enabledForAgents pass whatever
    /// their type.
    /// </summary>
    public AgentType[] enabledForAgentTypes = new AgentType[] { AgentType.Tank };
    public event EntityEvent onAgentStay;
    public event EntityEvent onAgentEnter;
    public event EntityEvent onAgentExit;

    #region monobehaviors + event callers
    protected override void Start() {
        base.Start();

        // Only logs an error; the component is not disabled.
        if ((GetComponent<Collider>() == null) || !GetComponent<Collider>().isTrigger) {
            Debug.LogError("Error: Objects with the script 'EntityTriggerArea' require a trigger collider to be attached.");
        }
    }

    /// <summary>
    /// Checks for a type match first, then for the agent in the explicit list; a null agent never
    /// triggers.
    /// </summary>
    bool AgentCanTrigger(Agent a) {
        if (a == null) {
            return false;
        }
        foreach (AgentType agentType in enabledForAgentTypes) {
            if (a.agentType == agentType) {
                return true;
            }
        }
        foreach (Agent triggerColliderAgent in enabledForAgents) {
            if (triggerColliderAgent == a) {
                return true;
            }
        }
        return false;
    }

    public void OnTriggerEnter(Collider other) {
        if (!on) {
            return;
        }
        // Returning before the lookup spares the GetComponent calls on contacts nobody listens
        // for.
        if (onAgentEnter == null) {
            return;
        }

        Agent agent = other.GetComponent<Agent>();
        // Fallback for colliders on child objects whose Agent component sits on the rigidbody's
        // object.
        if (agent == null && other.attachedRigidbody != null) {
            agent = other.attachedRigidbody.GetComponent<Agent>();
        }

        if (!AgentCanTrigger(agent)) {
            return;
        }
        onAgentEnter(this, new EntityEventArgs(
            this,
            EFEvent.Other,
            agent));
    }
    public void OnTriggerExit(Collider other) {
        if (!on) {
            return;
        }
        if (onAgentExit == null) {
            return;
        }

        Agent agent = other.GetComponent<Agent>();
        if (agent == null && other.attachedRigidbody != null) {
            agent = other.attachedRigidbody.GetComponent<Agent>();
        }

        if (!AgentCanTrigger(agent)) {
            return;
        }
        onAgentExit(this, new EntityEventArgs(
            this,
            EFEvent.Other,
            agent));
    }
/// <summary>
/// Unity calls this each physics step while the overlap lasts, so subscribers get repeated events
/// for the same agent.
/// </summary>
public void OnTriggerStay(Collider other) {
        if (!on) {
            return;
        }
        if (onAgentStay == null) {
            return;
        }

        Agent agent = other.GetComponent<Agent>();
        if (agent == null && other.attachedRigidbody != null) {
            agent = other.attachedRigidbody.GetComponent<Agent>();
        }

        if (!AgentCanTrigger(agent)) {
            return;
        }
        onAgentStay(this, new EntityEventArgs(
            this,
            EFEvent.Other,
            agent));
    }
    #endregion
}
