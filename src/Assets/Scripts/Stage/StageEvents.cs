// The stage's flow events (started, timer started, ended, the local tank died, continued...), for the HUD and windows to follow.
public static class StageEvents
{
	/// <summary>
	/// Handlers receive the broadcaster and an optional data string.
	/// </summary>
	public delegate void StageEvent(object sender, string eventData);

	public static event StageEvent OnStageStarted;
	public static event StageEvent OnStageTimerStarted;
	public static event StageEvent OnStageEnd;
	public static event StageEvent OnLocalTankDied;
	public static event StageEvent OnLocalKillComboEnd;
	public static event StageEvent OnGameOverCont;

	/// <summary>
	/// Raises only the event whose name matches the SFEvent; OnUIShown and OnGameOverQuit have no
	/// case here, so broadcasting them calls nothing.
	/// </summary>
	public static void BroadcastStageEvent(SFEvent eventType, object sender, string eventData)
	{
		switch (eventType)
		{
			// The null check skips the call when no handler is subscribed.
			case SFEvent.OnStageStarted: if (OnStageStarted != null) OnStageStarted(sender, eventData); break;
			case SFEvent.OnStageTimerStarted: if (OnStageTimerStarted != null) OnStageTimerStarted(sender, eventData); break;
			case SFEvent.OnStageEnd: if (OnStageEnd != null) OnStageEnd(sender, eventData); break;
			case SFEvent.OnLocalTankDied: if (OnLocalTankDied != null) OnLocalTankDied(sender, eventData); break;
			case SFEvent.OnLocalKillComboEnd: if (OnLocalKillComboEnd != null) OnLocalKillComboEnd(sender, eventData); break;
			case SFEvent.OnGameOverCont: if (OnGameOverCont != null) OnGameOverCont(sender, eventData); break;
		}
	}

	/// <summary>
	/// Clears the subscribers of all six events at once; any listener still needed must subscribe
	/// again after this call.
	/// </summary>
	public static void ResetListenerCache()
	{
		OnStageStarted = null;
		OnStageTimerStarted = null;
		OnStageEnd = null;
		OnLocalTankDied = null;
		OnLocalKillComboEnd = null;
		OnGameOverCont = null;
	}
}
