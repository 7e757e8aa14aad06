/*
 * Lists purchasable premium-currency products and starts a store purchase when a row is tapped.
 * Create instantiates the "PremiumCurrencyPopup" prefab, and Setup stores the close callback, id
 * and autoDismiss before requesting the sorted goods through the base class. OnGotSortedGoods
 * receives that list. It first caches a display price per store product id, then builds one
 * CurrencyPopupRow per good, and UpdateRow fills each row from the good's "data" properties and
 * the price cache. Tapping a row passes its product id to InAppPurchaseManager, and any failure is
 * shown in a DialogPopup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Responses;

/// <summary>
/// Holder component on each row instance that ties its UI parts to the good it shows. UpdateRow
/// fills it, and the row's button hands it to Purchase.
/// </summary>
public class CurrencyPopupRow : MonoBehaviour {
    public Button btn;
    public RawImage icon;
    public Text nameTxt;
    public Text costTxt;
    public string gameSparksShortCode;
    public string productID;
    public int costVal;
    public int rewardVal;
}

public class PremiumCurrencyPopup : TankGameCurrencyPopup {
    
    /// <summary>
    /// Cached localized pricing for store products
    /// </summary>
    private static Dictionary<string, string> localizedPricing = null;

    // General
    [SerializeField] private GameObject rowPrefab;
    [SerializeField] private GridLayoutGroup grid;
    private int id;
    private GameObject[] rows;

    /// <summary>
    /// Tag list handed to the base class for the goods request; here it contains only "IAP".
    /// </summary>
    protected override string[] GoodsReqTags {
        get {
            return new string[] { "IAP" };
        }
    }

    public static PremiumCurrencyPopup Create(Action<TankGameCurrencyPopup> closeBtnCallback, bool autoDismiss) {
        var popup = Instantiate( Resources.Load<GameObject>("PremiumCurrencyPopup") ).GetComponent<PremiumCurrencyPopup>();

        popup.Setup(closeBtnCallback, autoDismiss);
        TankGameCurrencyPopup.lastCreatedPopup = popup;
        return popup;
    }

    public override int GetDialogID() {
        return id;
    }

    protected void Setup(Action<TankGameCurrencyPopup> btnCallback, bool autoDismiss) {
        btnCloseCallback = btnCallback;
        id = ++lastIDGiven;
        this.autoDismiss = autoDismiss;
        GetSortedVirtualGoods();
    }

    protected override void OnError() {
        base.OnError();
    }

    public void OnLegalButton1Tap() {
        // Opens the first legal notice in a scrolling dialog with localized title, content and an
        // OK button.
        LongContentDialogPopup.Create(Language.Get("IAPLegalText1Title", LocalizationSheet.MenuUnity),
            Language.Get("IAPLegalText1Content", LocalizationSheet.MenuUnity),
            Language.Get("Ok", LocalizationSheet.CommonStrings));
    }

    public void OnLegalButton2Tap() {
        LongContentDialogPopup.Create(Language.Get("IAPLegalText2Title", LocalizationSheet.MenuUnity),
            Language.Get("IAPLegalText2Content", LocalizationSheet.MenuUnity),
            Language.Get("Ok", LocalizationSheet.CommonStrings));
    }

    protected override void OnGotSortedGoods(List<SortableVirtualGood> sortList) {

        // Static, so cached prices outlive each popup instance. It is created on first use and
        // afterwards only added to or overwritten per productId.
        if (localizedPricing == null) {
            localizedPricing = new Dictionary<string, string>();
        }
        
        // cache prices
        foreach (var item in InAppPurchaseManager.AvailableProductList) {
            double result;

            // Invariant-culture parsing with NumberStyles.Number accepts "1,200" or "0.99" but
            // rejects text containing a currency symbol. Such text is kept as-is, while a plain
            // number gets the symbol for currencyCode prepended, e.g. symbol + "0.99".
            if (!Double.TryParse(item.price, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out result)) { // The win store version returns a string with currency formatting included
                localizedPricing[item.productId] = item.price;
            }
            else {  // The google play version returns a number and the playerIAP.currencyCode field has the corresponding currency code
                localizedPricing[item.productId] = CurrencyStringConverter.GetSymbolByISOCurrency(item.currencyCode) + item.price;
            }
        }

        // One row per sorted good, in list order, each activated explicitly after instantiation
        // under the grid.
        rows = new GameObject[sortList.Count];
        for (int i = 0; i < sortList.Count; i++) {
            var newRow = Instantiate(rowPrefab, grid.transform);
            rows[i] = newRow;
            rows[i].gameObject.SetActive(true);
            UpdateRow(rows[i].GetComponent<CurrencyPopupRow>(), sortList[i].virtualGood);
        }
    }

    /// <summary>
    /// Reads the good's "data" property set. The icon is loaded from Resources only when an icon
    /// path is given and no bundle path is set.
    /// </summary>
    private void UpdateRow(CurrencyPopupRow row, ListVirtualGoodsResponse._VirtualGood good) {
        GameSparks.Core.GSData storeMetaData = good.PropertySet.GetGSData("data");
        string iconPath = good.PropertySet.GetGSData("data").GetString("icon");
        string iconBundlePath = good.PropertySet.GetGSData("data").GetString("bundle");

        if (!String.IsNullOrEmpty(iconPath)) {
            if (String.IsNullOrEmpty(iconBundlePath)) {
                Texture2D icon = Resources.Load<Texture2D>(iconPath);
                row.icon.texture = icon;
            }
            else {
                Debug.LogError("Asset bundle loading not yet implemented in PremiumCurrencyPopup");
            }
        }

        row.gameSparksShortCode = good.ShortCode;
        row.productID = good.GooglePlayProductId;
        row.nameTxt.text = (good.Description);

        // A product id missing from the price cache, for example one absent from
        // AvailableProductList, leaves the cost text empty instead of throwing.
        if (localizedPricing != null && localizedPricing.ContainsKey(row.productID)) {
            row.costTxt.text = localizedPricing[row.productID];
        }
        else {
            row.costTxt.text = String.Empty;
        }

        // The lambda captures this row, so each button buys its own product.
        row.btn.onClick.AddListener(() => {
            OnRowButtonClick(row);
        });
    }

    private void OnRowButtonClick(CurrencyPopupRow row) {
        Purchase(row);
    }

    private void Purchase(CurrencyPopupRow row) {
        // Success needs no action here; on failure the localized error string is shown in a
        // body-only DialogPopup.
        InAppPurchaseManager.PurchaseProduct(row.productID, () => { }, localizedErrorString => {
            DialogPopup.Create(localizedErrorString);
        });
    }
}
