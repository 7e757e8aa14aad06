public enum MissionPropertyType
{
}
