/*
 * Builds the level-up screen from the "LevelUpPopup" resource prefab. Setup picks the score-bonus
 * message, shows the bonus percent and level, and clones one row per rewarded good. It also forces
 * autoDismiss on, so the single close button always runs the callback, destroys the popup and
 * plays a close sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelUpPopup : TankGamePopup {

    [SerializeField] private GameObject btnClose;
    [SerializeField] private Text scoreBonus;
    [SerializeField] private Text scoreBonusPercent;
    [SerializeField] private Text levelTxt;
    [SerializeField] private VerticalLayoutGroup rewardList;
    [SerializeField] private GameObject rewardRowPrefab;

    private Action<LevelUpPopup> btn1;
    private int id;
    public bool autoDismiss;
    public static LevelUpPopup lastCreatedPopup;

    
    public static LevelUpPopup Create(LevelUpRewardData rewardData, Action<LevelUpPopup> onPopupClosed) {
        var popup = Instantiate( Resources.Load<GameObject>("LevelUpPopup") ).GetComponent<LevelUpPopup>();
        popup.Setup(rewardData, onPopupClosed);
        lastCreatedPopup = popup;
        return popup;
    }

    public override int GetDialogID() {
        return id;
    }

    protected void Setup(LevelUpRewardData rewardData, Action<LevelUpPopup> onPopupClosed) {
        btn1 = onPopupClosed;
        // Rows are cloned from this template, so they start inactive and the template itself stays
        // hidden.
        rewardRowPrefab.SetActive(false);

        // Show different message depending on if this is a new scoreBonus level or not
        var oldBonus = Constants.GetScoreBonusFromExp(Constants.GetTotalExpStartOfLevel(rewardData.level - 1));
        var newBonus = Constants.GetScoreBonusFromExp(Constants.GetTotalExpStartOfLevel(rewardData.level));

        if(newBonus > oldBonus) {
            scoreBonus.text = Language.Get("LevelUpNewScoreBonusFormat", LocalizationSheet.CommonStrings);
        }
        else {
            scoreBonus.text = Language.Get("LevelUpScoreBonus", LocalizationSheet.CommonStrings);
        }

        // Scales a fractional bonus to a percent, e.g. 0.25 shows as "25%".
        scoreBonusPercent.text = (newBonus * 100) + "%";

        // Deleting 'old' rows is unnecessary as we will only show this screen on level up.

        // Set texts
        levelTxt.text = string.Format(Language.Get("LevelUpLevelFormat", LocalizationSheet.CommonStrings), rewardData.level);

        // Add reward rows
        for(int i = 0; i < rewardData.goods.Length; i++) {
            // Passing false for worldPositionStays keeps the row's local layout under the list.
            var newRow = Instantiate(rewardRowPrefab, rewardList.transform, false);
            Text rewardName = newRow.transform.Find("Name").GetComponent<Text>();
            Text rewardAmt = newRow.transform.Find("Amount").GetComponent<Text>();

            rewardName.text = VirtualGoodDatabase.instance.GetVirtualGood(rewardData.goods[i].shortCode).Name;
            rewardAmt.text = string.Format(Language.Get("LevelUpRewardAmtFormat", LocalizationSheet.CommonStrings), rewardData.goods[i].quantity.ToString());

            // Moves each new row just ahead of the last child: children [template, X] plus row1
            // become [template, row1, X], then row2 gives [template, row1, row2, X], so rows keep
            // reward order.
            newRow.transform.SetSiblingIndex(rewardList.transform.childCount - 2);
            newRow.gameObject.SetActive(true);
        }

        // Rebuilds the layout now, so the added rows are sized within this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());

        id = ++lastIDGiven;
        autoDismiss = true;
        
        if (FindObjectOfType<UISound>() != null)
        {
            FindObjectOfType<UISound>().PlaySound(UISFX.PopupWindowOpen);
        }else{
            Debug.Log("UISound not found.\n");
        }
        
    }

    public void OnButton1Tap() {
        if(btn1 != null) {
            btn1(this);
        }

        // Always true here, because Setup sets it.
        if(autoDismiss) {
            Destroy(gameObject);
            if(this == lastCreatedPopup) {
                lastCreatedPopup = null;
            }
            CloseSound();
        }
    }

    private void CloseSound() {
        if (FindObjectOfType<UISound>() != null)
        {
            FindObjectOfType<UISound>().PlaySound(UISFX.PopupWindowClose);
        }
        else
        {
            Debug.Log("UISound not found.\n");
        }
    }
}
