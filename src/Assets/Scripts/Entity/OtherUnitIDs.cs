// The unit IDs of units that have no entry of their own in the unit settings.
public enum OtherUnitIDs
{
	/// <summary>
	/// unknown is 0, the default of an unset field.
	/// </summary>
	unknown,
	NPC,
	Building,
	Nest
}
