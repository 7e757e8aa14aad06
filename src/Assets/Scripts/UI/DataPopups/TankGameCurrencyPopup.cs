/*
 * Base class for popups that list GameSparks virtual goods. GetSortedVirtualGoods requests goods
 * matching the subclass's GoodsReqTags, skips any without a property set, sorts the rest by dispIx
 * and passes them to OnGotSortedGoods, or calls OnError on failure. A subclass must take its
 * dialog id before calling it, since responses are dropped unless that id is still the newest
 * given. OnCloseButtonTap plays a sound, runs the close callback and, with autoDismiss, destroys
 * the popup.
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

public class TankGameCurrencyPopup : TankGamePopup
{
    /// <summary>
    /// Set by the subclass Create methods; on auto-dismiss it is cleared only when it still points
    /// at the closing popup.
    /// </summary>
    public static TankGameCurrencyPopup lastCreatedPopup;
    protected System.Action<TankGameCurrencyPopup> btnCloseCallback;
    protected bool autoDismiss;

    protected virtual string[] GoodsReqTags
    {
        get { return new string[]{"IAP"}; }
    }

    protected virtual void OnGotSortedGoods(List<SortableVirtualGood> sortList)
    {
        
    }

    protected virtual void OnError()
    {
        
    }

    protected void GetSortedVirtualGoods()
    {
        ListVirtualGoodsRequest request = new ListVirtualGoodsRequest();
        request.SetTags(new List<string>(GoodsReqTags));

        request.Send((resp) => 
        {
            // A response is handled only when this popup's id is still the newest one given: if
            // this popup got id 4 and a later Setup took 5, the response is ignored.
            if (UnityEngine.Object.FindObjectOfType<TankGameCurrencyPopup>() != null && TankGamePopup.lastIDGiven == GetDialogID())
            {
                List<SortableVirtualGood> sortList = new List<SortableVirtualGood>();
                foreach (ListVirtualGoodsResponse._VirtualGood good in resp.VirtualGoods)
                {
                    SortableVirtualGood s;
                    s = new SortableVirtualGood();
                    s.virtualGood = good;
                    if (good.PropertySet == null)
                    {
                        Debug.LogError("Misconfigured virtual good on GS. It is missing a property set. ShortCode: " + good.ShortCode);
                        continue;
                    }
                    // A null dispIx becomes 0, which places that good before goods with positive
                    // indices.
                    s.sortIx = good.PropertySet.GetGSData("dispIx").GetInt("dispIx").GetValueOrDefault();
                    sortList.Add(s);
                }

                sortList.Sort((a, b) => a.sortIx.CompareTo(b.sortIx));

                OnGotSortedGoods(sortList);
            }
        }, (resp) => 
        {
            if (UnityEngine.Object.FindObjectOfType<TankGameCurrencyPopup>() != null && TankGamePopup.lastIDGiven == GetDialogID())
            {
                OnError();

                DialogPopup.Create("Couldn't get virtual goods.");
            }
        });
    }

    public void OnCloseButtonTap()
    {

        if (UnityEngine.Object.FindObjectOfType<UISound>() != null)
            {
                UnityEngine.Object.FindObjectOfType<UISound>().PlaySound(UISFX.BackButtonPress);
            }
            else
            {
                Debug.LogError("UISound not found.\n");
            }

        if (btnCloseCallback != null)
        {
            btnCloseCallback(this);
        }

        // Destroy takes effect at the end of the frame, so the comparison below still works;
        // clearing only on a match keeps any newer popup's reference intact.
        if (autoDismiss)
        {
            GameObject.Destroy(this.gameObject);

            if (this == TankGameCurrencyPopup.lastCreatedPopup)
            {
                TankGameCurrencyPopup.lastCreatedPopup = null;
            }
        }
    }
}
