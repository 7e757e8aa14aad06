/*
 * Instantiates the "ServerPopup" prefab with one callback, takes a new id from the inherited
 * counter and records the popup as lastCreatedPopup. A tap on the button runs the callback and, if
 * autoDismiss is set, destroys the popup and clears lastCreatedPopup only while it still points
 * here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ServerPopup : TankGamePopup {

    private Action<ServerPopup> btn1, btn2;
    private int id;
    public bool autoDismiss;
    public static ServerPopup lastCreatedPopup;

    public static ServerPopup Create(bool autoDismiss, Action<ServerPopup> btn1callback) {
        var popup = Instantiate( Resources.Load<GameObject>("ServerPopup") ).GetComponent<ServerPopup>();

        popup.Setup(autoDismiss, btn1callback, null);
        lastCreatedPopup = popup;

        return popup;
    }

    public override int GetDialogID() {
        return id;
    }

    protected void Setup(bool autoDismiss, Action<ServerPopup> btn1callback, Action<ServerPopup> btn2callback) {
        btn1 = btn1callback;
        id = ++lastIDGiven;
        this.autoDismiss = autoDismiss;
    }

    public void OnButton1Tap() {
        if(btn1 != null) {
            btn1(this);
        }

        if(autoDismiss) {
            Destroy(gameObject);
            if(this == lastCreatedPopup) {
                lastCreatedPopup = null;
            }
        }
    }
}
