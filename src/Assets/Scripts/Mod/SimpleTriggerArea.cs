/*
 * Raises enter, stay and exit events for agents touching this object's trigger collider, limited
 * to agents whose type is listed or which appear in the explicit list. Each handler returns early
 * when its event has no subscribers. It then looks for an Agent on the collider itself and falls
 * back to the collider's attached rigidbody.
 */
using UnityEngine;

public class SimpleTriggerArea : MonoBehaviour {

	public delegate void SimpleTriggerAreaEvent(Agent agent);
	
	public Agent[] enabledForAgents;
	/// <summary>
	/// By default only tank agents trigger.
	/// </summary>
	public AgentType[] enabledForAgentTypes = new AgentType[]{AgentType.Tank};
	
	public event SimpleTriggerAreaEvent onAgentStay;
	public event SimpleTriggerAreaEvent onAgentEnter;
	public event SimpleTriggerAreaEvent onAgentExit;

	/// <summary>
	/// Only logs when no trigger collider is found; the component keeps running.
	/// </summary>
	private void Start() {
		if(GetComponent<Collider>() == null || !GetComponent<Collider>().isTrigger) {
			Debug.LogError("Error: Objects with the script 'SimpleTriggerArea' require a trigger collider to be attached.");
		}
	}

	/// <summary>
	/// Null never passes; a type match is checked before the explicit agent list, and either one is
	/// enough.
	/// </summary>
	bool AgentCanTrigger(Agent a)
	{
		if(a == null) return false;
		foreach(AgentType t in enabledForAgentTypes) 
		{
			if(a.agentType == t) return true;
		}
		foreach(Agent t in enabledForAgents) 
		{
			if(t == a) return true;
		}
		return false;
	}

	public void OnTriggerEnter(Collider other)
	{
        if (!enabled) {
            return;
        }
		if(onAgentEnter == null) {
			return;
		}
		Agent agent = other.GetComponent<Agent>();
		if(agent == null && other.attachedRigidbody != null)  {
			agent = other.attachedRigidbody.GetComponent<Agent>();
		}
		if(!AgentCanTrigger(agent)) return;
		onAgentEnter(agent);
	}
	public void OnTriggerExit(Collider other)
	{
        if (!enabled) {
            return;
        }
		if(onAgentExit == null) {
			return;
		}
		Agent agent = other.GetComponent<Agent>();
		if(agent == null && other.attachedRigidbody != null) {
			agent = other.attachedRigidbody.GetComponent<Agent>();
		}
		if(!AgentCanTrigger(agent)) return;
		onAgentExit(agent);
	}
	public void OnTriggerStay(Collider other)
	{
        if (!enabled) {
            return;
        }
		if(onAgentStay == null) {
			return;
		}
		Agent agent = other.GetComponent<Agent>();
		if(agent == null && other.attachedRigidbody != null) {
			agent = other.attachedRigidbody.GetComponent<Agent>();
		}
		if(!AgentCanTrigger(agent)) return;
		onAgentStay(agent);
	}
}
