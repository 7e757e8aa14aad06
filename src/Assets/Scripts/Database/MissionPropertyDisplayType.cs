/// <summary>
/// The two ways a mission property is displayed: bar or toggle.
/// </summary>
public enum MissionPropertyDisplayType
{
	progressbar,
	toggle
}
