/*
 * Game-over dialog that offers a continue and keeps the game paused while open. On showing, it
 * broadcasts itself and picks a panel. If the player holds continue tickets, it shows the ticket
 * count. Otherwise it shows the Currency2Cost of the CONTINUE virtual good, and the purchase panel
 * appears only when PremiumCurrency is below that cost. A respawn tap is gated by
 * PlayerData.CanUseContinue: success records the continue, sets playerWillRespawn and finishes,
 * while failure shows a popup and leaves the dialog open. Quitting clears the flag and finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Responses;


public class GameUIWindow_RespawnDialog : GameUIWindow {
	[SerializeField]
	private GameObject iapDisplayParent;

	[Header("When user has tickets:")]
	[SerializeField]
	private GameObject contTicketDisplayParent;

	[SerializeField]
	private Text ticketCountText;

	[Header("When user has no tickets:")]
	[SerializeField]
	private GameObject goldBoltCostDisplayParent;

	[SerializeField]
	private Text goldBoltCostText;

	[SerializeField]
	private GameObject goldBoltPurchaseDisplayParent;

	[System.NonSerialized]
	public bool playerWillRespawn = false;

	bool hasFinished = false;

	HUDElements senderInfo = HUDElements.GameOverWindow;


	public override bool pauseGame {
		get { return true; }
	}

	protected override IEnumerator Do() {
		Begin();

		StageEvents.BroadcastStageEvent(SFEvent.OnUIShown, this, this.senderInfo.ToString());

		long continueTickets = PlayerData.Instance.GetContinueTicketCount();
		// With any tickets, for example 2, only the ticket panel is shown, and the IAP and cost
		// panels are hidden.
		if(continueTickets > 0) {
			iapDisplayParent.SetActive(false);
			goldBoltCostDisplayParent.SetActive(false);
			contTicketDisplayParent.SetActive(true);

			ticketCountText.text = string.Format(Language.Get("ContTicketCountFormat", LocalizationSheet.InGameGUI), continueTickets.ToString());
		} else {
            GameSparks.Api.Responses.ListVirtualGoodsResponse._VirtualGood contVirtGood = VirtualGoodDatabase.instance.GetVirtualGood("CONTINUE");

            // If no CONTINUE good is found, no panel is changed. A missing cost counts as 0, so 50
            // premium currency against a cost of 80 shows the IAP panel, and a cost of 0 never
            // shows it.
            if (contVirtGood != null) {
                iapDisplayParent.SetActive(PlayerData.Instance.PremiumCurrency < contVirtGood.Currency2Cost.GetValueOrDefault());
                goldBoltCostDisplayParent.SetActive(true);
                contTicketDisplayParent.SetActive(false);

                goldBoltCostText.text = string.Format(Language.Get("ContCostFormat", LocalizationSheet.InGameGUI), contVirtGood.Currency2Cost.GetValueOrDefault().ToString());
            }
		}

		yield break;
	}

	public override void Finish() {

        base.Finish();
	}


	public void RespawnBtnTap() {
		if(PlayerData.Instance.CanUseContinue()) {
			StageEvents.BroadcastStageEvent(SFEvent.OnGameOverCont, this, senderInfo.ToString());
			PlayerData.Instance.OnPlayerUsedContinue();
			playerWillRespawn = true;
			base.Finish();
		} else {
			DialogPopup.Create(
				Language.Get("CantBuyContinueTitle", LocalizationSheet.InGameGUI),
				Language.Get("CantBuyContinueMsg", LocalizationSheet.InGameGUI),
				Language.Get("Ok", LocalizationSheet.CommonStrings),
				true
				);
		}
	}

	public void FinishedBtnTap() {
		StageEvents.BroadcastStageEvent(SFEvent.OnGameOverQuit, this, senderInfo.ToString());
		playerWillRespawn = false;
		base.Finish();
	}

	public void RepeatBtnTap() {
		//Initially was to reload the level but resulted in issues, beware
	}
}
