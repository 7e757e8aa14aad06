// How a stage ended.
public enum StageResult
{
	/// <summary>
	/// Its ToString is sent as the OnStageEnd event's data; only win sets the record's isVictory.
	/// </summary>
	win,
	tank_dead,
	timeout
}
