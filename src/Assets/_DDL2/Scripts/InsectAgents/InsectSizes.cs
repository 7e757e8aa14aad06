/// <summary>
/// The sizes an insect can take; Unchanged is zero, so it is the default value.
/// </summary>
public enum InsectSizes
{
	Unchanged,
	Small,
	Normal,
	Large,
	Swarmer
}
