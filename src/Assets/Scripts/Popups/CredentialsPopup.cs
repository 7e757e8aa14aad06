/*
 * Shows a two-button prompt with two input fields, built from the "CredentialsPopup" resource
 * prefab. Create fills the texts and callbacks through Setup and records the popup in the static
 * lastCreatedPopup. A tap passes the popup to that button's callback, which can read both fields
 * through GetUserInput1 and GetUserInput2, and then destroys the popup if autoDismiss is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CredentialsPopup : TankGamePopup {

    [SerializeField] private Text headerTxt;
    [SerializeField] private Text bodyTxt;
    [SerializeField] private Text btn1Txt;
    [SerializeField] private Text btn2Txt;
    [SerializeField] private InputField inputField1;
    [SerializeField] private InputField inputField2;

    private Action<CredentialsPopup> btn1, btn2;
    private int id;
    public bool autoDismiss;
    public static CredentialsPopup lastCreatedPopup;

    
    public static CredentialsPopup Create(string header, string body, string button1, string button2, bool autoDismiss, Action<CredentialsPopup> btn1callback, Action<CredentialsPopup> btn2callback) {
        var popup = Instantiate( Resources.Load<GameObject>("CredentialsPopup") ).GetComponent<CredentialsPopup>();
        popup.Setup(header, body, button1, button2, autoDismiss, btn1callback, btn2callback);
        lastCreatedPopup = popup;
        return popup;
    }

    public override int GetDialogID() {
        return id;
    }

    public string GetUserInput1() {
        return inputField1.text;
    }

    public string GetUserInput2() {
        return inputField2.text;
    }

    private void Setup(string header, string body, string button1, string button2, bool autoDismiss, Action<CredentialsPopup> btn1callback, Action<CredentialsPopup> btn2callback) {
        headerTxt.text = header;
        bodyTxt.text = body;
        btn1Txt.text = button1;
        btn2Txt.text = button2;
        btn1 = btn1callback;
        btn2 = btn2callback;
        // Pre-increments the inherited lastIDGiven, so each popup set up after another gets a
        // higher id.
        id = ++lastIDGiven;
        this.autoDismiss = autoDismiss;
    }

    public void OnButton1Tap() {
        if(btn1 != null) {
            btn1(this);
        }

        // The callback has already run, so it could read the fields before Destroy, which Unity
        // carries out at the end of the frame.
        if(autoDismiss) {
            Destroy(gameObject);
            // Clears the static only when it still points here, so a newer popup created meanwhile
            // stays recorded.
            if(this == lastCreatedPopup) {
                lastCreatedPopup = null;
            }
        }
    }

    public void OnButton2Tap() {
        if(btn2 != null) {
            btn2(this);
        }

        if(autoDismiss) {
            Destroy(gameObject);
            if(this == lastCreatedPopup) {
                lastCreatedPopup = null;
            }
        }
    }
}
