/// <summary>
/// Declares no members; a variable of it defaults to 0.
/// </summary>
public enum MissionIconType
{
}
