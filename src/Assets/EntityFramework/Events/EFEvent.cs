// The kinds of entity events: Other for an entity's own events, the rest broadcast through EntityEvents.
public enum EFEvent
{
	Other,
	OnSkillUsed,
	OnDesignTimeEntityAwake,
	OnRuntimeEntityInstantiated,
	OnEntityDestroyed,
	OnEntityWillDestroy,
	OnCaptureInsect,
	OnDamage,
	OnDamageReducedTo,
	OnDamageReflected,
	OnDamageAmplifiedTo
}
