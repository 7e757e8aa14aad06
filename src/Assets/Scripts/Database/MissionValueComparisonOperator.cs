public enum MissionValueComparisonOperator
{
}
