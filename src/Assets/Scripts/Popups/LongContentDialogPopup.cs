/*
 * Opens the "LongContentDialogPopup" prefab through the inherited Setup, using two static Create
 * methods marked new. The one-button overload passes null for the second button and its callback,
 * and records the popup as lastCreatedPopup. The two-button overload returns the popup typed as
 * DialogPopup and does not touch lastCreatedPopup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LongContentDialogPopup : DialogPopup {

    public static new LongContentDialogPopup Create(string header, string body, string button1 = "OK", bool autoDismiss = true, Action<DialogPopup> btn1callback = null) {
        var popup = Instantiate( Resources.Load<GameObject>("LongContentDialogPopup") ).GetComponent<LongContentDialogPopup>();

        popup.Setup(header, body, button1, null, autoDismiss, btn1callback, null);
        lastCreatedPopup = popup;

        return popup;
    }

    public static new DialogPopup Create(string header, string body, string button1, string button2, bool autoDismiss = true, Action<DialogPopup> btn1callback = null, Action<DialogPopup> btn2callback = null) {
        var popup = Instantiate(Resources.Load<GameObject>("LongContentDialogPopup")).GetComponent<LongContentDialogPopup>();
        popup.Setup(header, body, button1, button2, autoDismiss, btn1callback, btn2callback);

        return popup;
    }
}
