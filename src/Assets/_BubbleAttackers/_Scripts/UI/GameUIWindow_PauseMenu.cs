/*
 * Pause window that keeps the game paused while shown. On opening it broadcasts a UI-shown stage
 * event and destroys the cheat menu object. Continue only finishes the window, while Menu finishes
 * it and then returns to the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GameUIWindow_PauseMenu : GameUIWindow {
	public GameObject cheatMenu;

	SFEvent onFinishNotificationType = SFEvent.OnGameOverQuit;

	HUDElements senderInfo = HUDElements.StageTimeoutWindow;

	public override bool pauseGame {
		get { return true; }
	}

	protected override IEnumerator Do() {
		Begin();

		StageEvents.BroadcastStageEvent(SFEvent.OnUIShown, this, HUDElements.StageTimeoutWindow.ToString());
        Destroy(cheatMenu);
        yield break;
	}

	public void ContinueBtnTap() {
		this.Finish();
	}

	public void MenuBtnTap() {
		this.Finish();
		GameManager.instance.ReturnToMainMenu();
	}
}
