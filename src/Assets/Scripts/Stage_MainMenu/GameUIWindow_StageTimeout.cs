using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// GameUIWindow_StageTimeout.
/// </summary>
public class GameUIWindow_StageTimeout : GameUIWindow
{
	private bool hasFinished = false;

	private SFEvent onFinishNotificationType = SFEvent.OnGameOverQuit;

	private HUDElements senderInfo = HUDElements.StageTimeoutWindow;

	/// <summary>
	/// Gets a value indicating whether this <see cref="GameUIWindow_StageTimeout"/> pause game.
	/// </summary>
	/// <value><c>true</c> if pause game; otherwise, <c>false</c>.</value>
	public override bool pauseGame { get { return true; } }

	/// <summary>
	/// Does the window's operations. Must call Begin () and may call Finish () everywhere it needs to.
	/// </summary>
	/// <returns>The coroutine enumerator.</returns>
	protected override IEnumerator Do ()
	{
		Begin ();

		// Send an event to notify any interested parties.
		StageEvents.BroadcastStageEvent(SFEvent.OnUIShown, this, HUDElements.StageTimeoutWindow.ToString());


		yield break;
	}

	/// <summary>
	/// Finishes the window's execution. The window must finish only once and within its Do ().
	/// </summary>
	public override void Finish()
	{  
		// Continue with the window finish.
		base.Finish ();
	}

	/// <summary>
	/// Called when the user touches the repeat button.
	/// </summary>
	public void RepeatBtnTap()
	{
		hasFinished = false;
        
        //show loading animation

        ServerPopup popup = ServerPopup.Create (true, delegate(ServerPopup obj) {
            hasFinished = true;

        });

        GameSparksManager.EndInGameSession(GameManager.instance.ingameSessionID, GameManager.instance.activeStageData, Stage.instance.FinalPlayerRecord, delegate(string playerDataJson) {
			PlayerData.Instance.LoadFromJson (playerDataJson, true);
			OnOnFinishProcessToRepeatCompleted ();
		},delegate(string errorString) {
			DialogPopup.Create(errorString);
		}, 0);
    }

	/// <summary>
	/// Raises the event that is triggered when the user clicks in repeat level. Callback.
	/// </summary>
	void OnOnFinishProcessToRepeatCompleted()
	{
		// Prevent external participants from triggering this process more than once.
		if (hasFinished)
		{
			return;
		}
		
		// Continue with the window finishing.
		Finish ();

		// Send a message to notify any interested parties that the user finished operating to repeat the level.
		StageEvents.BroadcastStageEvent(onFinishNotificationType, this, senderInfo.ToString());

        //prevent the updating of the explorer panel
        GameManager.instance.LoadStage (null, DifficultyLevel.Undefined, null);

		hasFinished = true;
	}

	/// <summary>
	/// Called when the user touches the finished button.
	/// </summary>
	public void FinishedBtnTap()
	{
		
        //show loading animation
        ServerPopup popup = ServerPopup.Create (true, delegate(ServerPopup obj) {
            OnFinishProcessCompleted ();
        });

        GameSparksManager.EndInGameSession(GameManager.instance.ingameSessionID, GameManager.instance.activeStageData, Stage.instance.FinalPlayerRecord, delegate(string playerDataJson) {
			PlayerData.Instance.LoadFromJson (playerDataJson, true);
			OnFinishProcessCompleted ();
		},delegate(string errorString) {
			DialogPopup.Create(errorString);
		}, 0);
		
	}

	/// <summary>
	/// Raises the event that is triggered when the window finishes. Callback.
	/// </summary>
	void OnFinishProcessCompleted()
	{
		// Prevent external participants from triggering this process more than once.
		if (hasFinished)
		{
			return;
		}
		
		// Continue with the window finishing.
		Finish ();

		// Send a message to notify any interested parties that the user finished through one way or another.
		StageEvents.BroadcastStageEvent(onFinishNotificationType, this, senderInfo.ToString());

		// The user abandons the level, return to the main menu.
		GameManager.instance.ReturnToMainMenu();

		hasFinished = true;
	}




}
