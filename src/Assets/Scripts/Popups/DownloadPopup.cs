/*
 * Instantiates the "DownloadPopup" prefab, takes a new dialog id from the inherited lastIDGiven
 * counter and records the popup as lastCreatedPopup. The public downloadPercentText field is never
 * written in this class.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DownloadPopup : TankGamePopup {
    public static DownloadPopup lastCreatedPopup;
    public Text downloadPercentText;

    private int id;

    public static DownloadPopup Create() {
        var popup = Instantiate( Resources.Load<GameObject>("DownloadPopup")).GetComponent<DownloadPopup>();

        popup.Setup(true, null, null);
        lastCreatedPopup = popup;
        
        return popup;
    }

    public override int GetDialogID() {
        return id;
    }

    protected void Setup(bool autoDismiss, Action<ServerPopup> btn1callback, Action<ServerPopup> btn2callback) {
        id = ++lastIDGiven;
    }
}
