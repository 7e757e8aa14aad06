// A property of a mission: whether a value reaches its target.
public class MissionProperty
{
	public MissionPropertySetupData setupDat;
	public int currentValue;

	public int GetCurrentValue()
	{
		return currentValue;
	}

	/// (value [COMPARE OP] target value) makes the property active.
	public static bool WouldValueMakePropertyActive(MissionPropertySetupData prop, int value)
	{
		switch (prop.valueCompareOp)
		{
			case MissionValueComparisonOperator.Equal: return value == prop.targetValue;
			case MissionValueComparisonOperator.LessOrEqual: return value <= prop.targetValue;
			default: return value >= prop.targetValue;
		}
	}
}
