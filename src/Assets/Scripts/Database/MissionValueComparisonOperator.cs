/// <summary>
/// GreaterOrEqual, 0, is also the fallback in WouldValueMakePropertyActive.
/// </summary>
public enum MissionValueComparisonOperator
{
	GreaterOrEqual,
	Equal,
	LessOrEqual
}
