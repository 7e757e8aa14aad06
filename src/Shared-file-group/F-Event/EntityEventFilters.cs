// Tests one filter of a responder against an event. The code names no filter kind besides the group markers,
// which EntityEvents.ApplyEventFilters handles itself, so no filter passes here.
public static class EntityEventFilters
{
	public static bool Filter(EntityEventFilterType filterType, EntityEventArgs args, string value)
	{
		switch (filterType)
		{
			default:
				return false;
		}
	}
}
