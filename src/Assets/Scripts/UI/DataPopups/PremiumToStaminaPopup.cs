/*
 * Popup that lists stamina packs bought with premium currency through GameSparks. Create loads the
 * prefab from Resources, instantiates it, and Setup assigns a dialog id and starts fetching goods
 * tagged STAMINA_PACK, whose sorted list builds one row per good. Clicking a row checks the local
 * premium balance, sends a purchase request and opens a server popup, while waitingForResponse
 * holds the pending row and blocks further clicks. Both response handlers close the server popup
 * and clear the pending row, the success path also updating PlayerData, and either does nothing
 * once the wait has been cancelled.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using GameSparks;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using UnityEngine.UI;

using GameSparks.Core;

public class PremiumToStaminaPopup : TankGameCurrencyPopup
{
    [SerializeField] private GameObject rowPrefab;
    [SerializeField] private GridLayoutGroup grid;

    private int id;
    private GameObject[] rows;
    private CurrencyPopupRow waitingForResponse;

    /// <summary>
    /// Stores the close callback and autoDismiss on the popup and records it as lastCreatedPopup so
    /// other code can reach the newest currency popup.
    /// </summary>
    public static PremiumToStaminaPopup Create(System.Action<TankGameCurrencyPopup> closeBtnCallback, bool autoDismiss)
    {
        GameObject window = Resources.Load<GameObject>("PremiumToStaminaPopup");
        GameObject c = GameObject.Instantiate(window);
        PremiumToStaminaPopup panel = c.GetComponent<PremiumToStaminaPopup>();

        panel.Setup(closeBtnCallback, autoDismiss);
        TankGameCurrencyPopup.lastCreatedPopup = panel;

        return panel;
    }

    public override int GetDialogID()
    {
        return id;
    }


    protected override string[] GoodsReqTags
    {
        get{ return new string[]{"STAMINA_PACK"}; }
    }

    protected void Setup(System.Action<TankGameCurrencyPopup> btnCallback, bool autoDismiss)
    {
        this.btnCloseCallback = btnCallback;
        // The counter is shared by every TankGamePopup subclass and incremented before reading, so
        // each new popup gets the next id: two earlier popups mean this one gets 3.
        TankGamePopup.lastIDGiven += 1;
        id = TankGamePopup.lastIDGiven;
        this.autoDismiss = autoDismiss;

        GetSortedVirtualGoods();
    }

    protected override void OnError()
    {
        base.OnError();
    }

    protected override void OnGotSortedGoods(List<SortableVirtualGood> sortList)
    {
        // One row per good, instantiated under the grid in the order of the sorted list.
        rows = new GameObject[sortList.Count];

        for (int i = 0; i < sortList.Count; i++)
        {
            GameObject row = GameObject.Instantiate(rowPrefab, grid.transform);
            rows[i] = row;
            rows[i].gameObject.SetActive(true);
            UpdateRow(rows[i].GetComponent<CurrencyPopupRow>(), sortList[i].virtualGood);
        }
    }

    void UpdateRow(CurrencyPopupRow row, ListVirtualGoodsResponse._VirtualGood good)
    {
        GSData data = good.PropertySet.GetGSData("data");

        row.gameSparksShortCode = good.ShortCode;
        row.nameTxt.text = good.Description;
        // Currency2Cost is nullable, so a missing cost becomes 0 before the cast to int.
        row.costVal = (int)(good.Currency2Cost.GetValueOrDefault());
        row.rewardVal = 0;
        // Only the first bundled good's quantity counts as the reward; with no bundled goods
        // rewardVal stays 0.
        foreach (ListVirtualGoodsResponse._VirtualGood._BundledGood bundledGood in good.BundledGoods)
        {
            row.rewardVal = (int)bundledGood.Qty.GetValueOrDefault();
            break;
        }

        string messageString = Language.Get("PremiumToStaminaFormat", LocalizationSheet.MenuUnity);

        // The localized format receives the premium cost as its argument.
        row.costTxt.text = string.Format(messageString, good.Currency2Cost.GetValueOrDefault());

        // The lambda captures this row, so each button buys its own good.
        row.btn.onClick.AddListener(() => OnRowButtonClick(row));
    }

    void OnRowButtonClick(CurrencyPopupRow row)
    {
        // Only one purchase can be in flight; clicks during a pending request are ignored.
        if (waitingForResponse != null)
        {
            return;
        }

        // The balance is checked locally before contacting the server: 5 premium against a cost of
        // 10 shows the not-enough dialog and sends nothing.
        if (PlayerData.Instance.PremiumCurrency < row.costVal)
        {
            DialogPopup.Create(string.Empty, Language.Get("NotEnoughPremiumForStamina", LocalizationSheet.MenuUnity), "OK");
            return;
        }

        waitingForResponse = row;

        // Currency type 2 matches the Currency2Cost used for the row price, and each click buys
        // exactly one pack.
        new BuyVirtualGoodsRequest().SetShortCode(row.gameSparksShortCode).SetQuantity(1).SetCurrencyType(2).Send((response) => OnBuySuccess(response), (response) => OnBuyFailure(response));

        ServerPopup.Create(true, TryCancelPurchase);
    }

    /// <summary>
    /// Cancelling only forgets the pending row; a reply arriving afterwards hits the guard in the
    /// handlers and is dropped.
    /// </summary>
    private void TryCancelPurchase(ServerPopup serverpopup)
    {
        waitingForResponse = null; 
    }

    void OnBuySuccess(BuyVirtualGoodResponse response)
    {
        // Unity's object-to-bool conversion makes this true when no row is pending or the row has
        // been destroyed.
        if (!waitingForResponse)
        {
            return;
        }

        // Closes the server popup opened at click time, found through lastCreatedPopup.
        GameObject.Destroy(ServerPopup.lastCreatedPopup.gameObject);

        DialogPopup.Create(Language.Get("CurrencySuccess", LocalizationSheet.CommonStrings));
        // Premium and stamina change locally by the row's stored cost and reward, not by values
        // read from the response.
        PlayerData.Instance.SubtractPremiumCurrency(waitingForResponse.costVal);
        PlayerData.Instance.AddStamina(waitingForResponse.rewardVal);

        waitingForResponse = null;
    }

    void OnBuyFailure(BuyVirtualGoodResponse response)
    {
        if (!waitingForResponse)
        {
            return;
        }

        GameObject.Destroy(ServerPopup.lastCreatedPopup.gameObject);

        DialogPopup.Create(Language.Get("CurrencyFailure", LocalizationSheet.CommonStrings));
        waitingForResponse = null;
    }
}
