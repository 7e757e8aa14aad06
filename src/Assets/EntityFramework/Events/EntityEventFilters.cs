// Tests one filter of a responder against an event (the group markers are EntityEvents.ApplyEventFilters' own): SenderGUID
// passes the events of the entity with that GUID, such as a stage's nest.
public static class EntityEventFilters
{
	public static bool Filter(EntityEventFilterType filterType, EntityEventArgs args, string value)
	{
		switch (filterType)
		{
			case EntityEventFilterType.SenderGUID:
				return args.senderGUID == value;
			default:
				return false;
		}
	}
}
