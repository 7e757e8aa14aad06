/*
 * Connects one scene object to one of the static entity events on EntityEvents, chosen by sfEvent,
 * and runs its actions when a raised event passes its filters. SubscribeToEvents and
 * UnsubscribeEvents both switch on sfEvent to add or remove the same EventHandler. The two
 * switches must be kept in step when an event type is added. sfEvent must not change between the
 * two calls, or the handler stays attached to the old event. Each raised event goes through
 * EntityEvents.ApplyEventFilters with this responder's filterMethods and filterValues before
 * DoActions sees it.
 */
using UnityEngine;

public class EntityEventResponder_Global : StageEventResponder
{
	/// <summary>
	/// Chooses the single static event this responder listens to; it is read only when subscribing
	/// and unsubscribing.
	/// </summary>
	public EFEvent sfEvent;

	private EntityEventArgs empty_args;

    protected override void SubscribeToEvents() {
        switch (sfEvent)
        {
            case EFEvent.OnSkillUsed: EntityEvents.OnSkillUsed += EventHandler; break;
            case EFEvent.OnDesignTimeEntityAwake: EntityEvents.OnDesignTimeEntityAwake += EventHandler; break;
            case EFEvent.OnRuntimeEntityInstantiated: EntityEvents.OnRuntimeEntityInstantiated += EventHandler; break;
            case EFEvent.OnEntityDestroyed: EntityEvents.OnEntityDestroyed += EventHandler; break;
            case EFEvent.OnEntityWillDestroy: EntityEvents.OnEntityWillDestroy += EventHandler; break;
            case EFEvent.OnCaptureInsect: EntityEvents.OnCaptureInsect += EventHandler; break;
            case EFEvent.OnDamage: EntityEvents.OnDamage += EventHandler; break;
            case EFEvent.OnDamageReducedTo: EntityEvents.OnDamageReducedTo += EventHandler; break;
            case EFEvent.OnDamageReflected: EntityEvents.OnDamageReflected += EventHandler; break;
            case EFEvent.OnDamageAmplifiedTo: EntityEvents.OnDamageAmplifiedTo += EventHandler; break;

            // An event type without a case here is never subscribed, so the responder stays
            // silent; the error log makes that visible.
            default: Debug.LogError("Subscribe to global message type "+sfEvent+" needs to be implemented in EntityEventResponder_Global"); break;
        }      
    }


    protected override void UnsubscribeEvents() {
        // There is no default case here: an event type that was never subscribed has nothing to
        // remove.
        switch (sfEvent)
        {
            case EFEvent.OnSkillUsed: EntityEvents.OnSkillUsed -= EventHandler; break;
            case EFEvent.OnDesignTimeEntityAwake: EntityEvents.OnDesignTimeEntityAwake -= EventHandler; break;
            case EFEvent.OnRuntimeEntityInstantiated: EntityEvents.OnRuntimeEntityInstantiated -= EventHandler; break;
            case EFEvent.OnEntityDestroyed: EntityEvents.OnEntityDestroyed -= EventHandler; break;
            case EFEvent.OnEntityWillDestroy: EntityEvents.OnEntityWillDestroy -= EventHandler; break;
            case EFEvent.OnCaptureInsect: EntityEvents.OnCaptureInsect -= EventHandler; break;
            case EFEvent.OnDamage: EntityEvents.OnDamage -= EventHandler; break;
            case EFEvent.OnDamageReducedTo: EntityEvents.OnDamageReducedTo -= EventHandler; break;
            case EFEvent.OnDamageReflected: EntityEvents.OnDamageReflected -= EventHandler; break;
            case EFEvent.OnDamageAmplifiedTo: EntityEvents.OnDamageAmplifiedTo -= EventHandler; break;
        }
    }

    /// <summary>
    /// The sender is ignored; the event data alone decides, and it is passed by reference through
    /// the filters into DoActions.
    /// </summary>
    private void EventHandler(GameEntity sender, EntityEventArgs data)
    {
		if (EntityEvents.ApplyEventFilters(ref data, filterMethods, filterValues)) {
			DoActions(ref data);
		}
    }

}
