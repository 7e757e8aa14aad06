/*
 * Shows the player's gift inbox as a list of cells and lets the player accept gifts one at a time
 * or all at once through GameSparksManager. Each successful server call returns the new inbox,
 * which is stored in PlayerData and redrawn by FillData. FillData grows the cell list by cloning a
 * sample cell as needed. Gifts coded INSECTSKILL or INSECTEXP first open the skill-change popup so
 * the player picks an insect, and accept-all leaves them out. The loadingPopup field holds the
 * spinner of the latest request and is destroyed by whichever success or failure handler runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PresentBoxController : NavigationPage
{
    [SerializeField]
    private List<PresentBoxCell> cellList= default(List<PresentBoxCell>);
    [SerializeField]
    private PresentBoxCell  sampleCell	= default(PresentBoxCell);
    [SerializeField]
    private GameObject acceptAllButtonObj	= default(GameObject);
	[SerializeField]
	private GameObject boxIsEmptyLbl 	= default(GameObject);

	private ServerPopup loadingPopup;
	/// <summary>
	/// Gift codes that need an insect picked in AcceptGift, so accept-all skips them.
	/// </summary>
	private string[] accepAllExclusionGiftCode = new string[] {"INSECTSKILL", "INSECTEXP"};
    // ---------------------------------------

    // === Mandatory Navigation Methods ========================================
    protected override void NavigateToSelf()
    {
        MenusManager.instance.DisplayPage(gameObject);
        FillData(PlayerData.Instance.GetInbox());
    }
    // ---------------------------------------

    private void FillData(List<RuntimeItem> data)
    {
        // Cells are only added, never removed; with 5 cells and 3 items, cells 0 to 2 are filled
        // and cells 3 and 4 are hidden.
        EnsureCellList(data.Count);
        for (int i = 0; i < cellList.Count; i++)
        {
            if (data.Count <= i)
            {
                cellList[i].gameObject.SetActive(false);
            }
            else
            {
                cellList[i].gameObject.SetActive(true);
                cellList[i].UpdateDisplay(data[i], this);
            }
        }
        // The accept-all button and the empty label are set from the same count, so exactly one of
        // them shows.
        acceptAllButtonObj.SetActive(data.Count > 0);
		boxIsEmptyLbl.SetActive (data.Count == 0);
    }

    private void EnsureCellList(int dataCount)
    {
        while (cellList.Count < dataCount)
        {
            GameObject newCell = Instantiate(sampleCell.gameObject);
            // Each clone sits under the sample cell's parent with the sample's local scale,
            // rotation and position.
            newCell.transform.SetParent(sampleCell.transform.parent);
            newCell.transform.localScale = sampleCell.transform.localScale;
            newCell.transform.localRotation = sampleCell.transform.localRotation;
            newCell.transform.localPosition = sampleCell.transform.localPosition;
            cellList.Add(newCell.GetComponentInChildren<PresentBoxCell>());
        }
    }

	public void OnClickAcceptAllGifts()
    {
        // Setting button transfers to server pop up 
        acceptAllButtonObj.SetActive(false);
        List<int> allGiftIDs = new List<int>();
        List<RuntimeItem> inboxList = PlayerData.Instance.GetInbox();
        for (int i = 0; i < inboxList.Count; i++)
        {
			if (!accepAllExclusionGiftCode.Contains (inboxList [i].giftCode)) 
			{
				allGiftIDs.Add (inboxList [i].id);
			}
        }
        // If every gift is excluded, no request is sent and the button stays hidden until the next
        // FillData.
        if (allGiftIDs.Count > 0)
        {
            loadingPopup = ServerPopup.Create(true,null);
            GameSparksManager.AcceptGift(allGiftIDs,
                (List<RuntimeItem> newInbox) =>
                {
                        for(int i = 0; i < cellList.Count; i++)
                        {
                            cellList[i].AcceptButtonObj.SetActive(false);
                            // The server's returned inbox replaces the stored one before the list
                            // is redrawn from it.
                            PlayerData.Instance.SetInbox(newInbox);
                            FillData(PlayerData.Instance.GetInbox());
                        }
					if (loadingPopup != null) {
						Destroy (loadingPopup.gameObject);
					}
                }, OnAcceptGiftFailed, 0);
        }
    }

	public void AcceptGift(int id, string shortCode, Action<int> OnSuccess)
	{
		// OnSuccess receives 1 for insect tickets and Int32.MaxValue for any other gift.
		switch (shortCode) 
		{
		case "INSECTEXP":
			// The insect ticket is sent only after the player picks an insect in the skill-change
			// popup; its group's insectID is used.
			MenusManager.instance.PopupChangeSkill(ChangeSkillController.SkillProcessModeEnum.INCREASE_INSECT_EXP, obj => {
				AcceptInsectTicket(id, obj.group.insectID, ()=> OnSuccess(1));
			});
			break;
		case "INSECTSKILL":
			MenusManager.instance.PopupChangeSkill(ChangeSkillController.SkillProcessModeEnum.INCREASE_SKILL_LEVEL, obj => {
				AcceptInsectTicket(id, obj.group.insectID, ()=> OnSuccess(1));
			});
			break;
		default:
			// Overwrites loadingPopup, so only the spinner of the latest request is tracked.
			loadingPopup = ServerPopup.Create(true,null);
			GameSparksManager.AcceptGift(id, delegate(List<RuntimeItem> newInbox) { 
				if(OnSuccess != null) OnSuccess(Int32.MaxValue);
				PlayerData.Instance.SetInbox (newInbox);
				FillData (newInbox);
				if (loadingPopup != null) {
					Destroy (loadingPopup.gameObject);
				}
			}, OnAcceptGiftFailed, 0);
			break;
		}
	}

	private void AcceptInsectTicket(int id, string insectID, Action OnSuccess)
	{
		loadingPopup = ServerPopup.Create(true,null);
		// The chosen insect travels as a small JSON object alongside the gift id.
		string insectDetail = "{\"insectID\":\"" + insectID + "\"}";
		GameSparksManager.AcceptGift(id, insectDetail, delegate(List<RuntimeItem> newInbox) { 
			if(OnSuccess != null) OnSuccess();
			PlayerData.Instance.SetInbox (newInbox);
			FillData (newInbox);
			// Refreshes the skill-change popup that picked the insect so it shows the applied
			// ticket.
			MenusManager.instance.changeSkill.RefeshSelectedSkillData();
			if (loadingPopup != null) {
				Destroy (loadingPopup.gameObject);
			}
		}, OnAcceptGiftFailed, 0);
	}

    private void OnAcceptGiftSuccess(int id)
    {
        FillData(PlayerData.Instance.GetInbox());
    }

    private void OnAcceptGiftFailed(string errorString)
    {
		// The popup may already be gone, so it is checked before Destroy.
		if (loadingPopup != null) {
			Destroy(loadingPopup.gameObject);
		}
        // Every failed accept, single or all, ends with this error dialog.
        DialogPopup.Create(Language.Get("Error") + ": " + errorString);
    }
}
