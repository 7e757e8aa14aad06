// The kinds of stage-flow events that StageEvents broadcasts.
public enum SFEvent
{
	OnStageStarted,
	OnStageTimerStarted,
	OnStageEnd,
	OnLocalTankDied,
	OnLocalKillComboEnd,
	OnUIShown,
	OnGameOverCont,
	OnGameOverQuit
}
