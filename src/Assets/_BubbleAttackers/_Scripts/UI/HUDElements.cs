// The stage's windows, named as the sender of the UI events they broadcast.
public enum HUDElements
{
	StageClearWindow,
	StageTimeoutWindow,
	GameOverWindow
}
