/// <summary>
/// InsectsCaptured counts capture events; InsectsKilled counts insects' destroy events only.
/// </summary>
public enum MissionPropertyType
{
	InsectsKilled,
	InsectsCaptured
}
