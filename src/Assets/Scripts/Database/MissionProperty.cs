// A property of a mission: counts, while the stage runs, the entity events of its type that pass its filters,
// and whether the value reaches its target.
public class MissionProperty
{
	public MissionPropertySetupData setupDat;
	public int currentValue;

	private bool wasActive;

	public MissionProperty(MissionPropertySetupData setupDat, int startValue)
	{
		this.setupDat = setupDat;
		currentValue = startValue;
		switch (setupDat.propertyType)
		{
			case MissionPropertyType.InsectsCaptured: EntityEvents.OnCaptureInsect += OnEntityEvent; break;
			default: EntityEvents.OnEntityWillDestroy += OnEntityEvent; break;
		}
		CheckActive();
	}

	public int GetCurrentValue()
	{
		return currentValue;
	}

	/// A property checked every update stays active once it was; the others are judged by their value at the end.
	public bool IsActive()
	{
		return wasActive || WouldValueMakePropertyActive(setupDat, currentValue);
	}

	void OnEntityEvent(GameEntity sender, EntityEventArgs data)
	{
		if (Stage.instance == null || !Stage.instance.StageActive)
			return;
		if (setupDat.propertyType == MissionPropertyType.InsectsKilled && !(sender is AgentInsect))
			return;
		if (!EntityEvents.ApplyEventFilters(ref data, setupDat.filterMethods, setupDat.filterValues))
			return;

		currentValue++;
		CheckActive();
	}

	void CheckActive()
	{
		if (setupDat.checkActiveEveryUpdate && WouldValueMakePropertyActive(setupDat, currentValue))
			wasActive = true;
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
