/*
 * Shows a two-button prompt with one text field, loaded from the "InputPopup" resource prefab.
 * Create runs Setup to fill the texts, store both callbacks and take an id, then records the popup
 * as lastCreatedPopup. Each button passes the popup to its callback, so the entered text is read
 * through GetUserInput, and destroys it if autoDismiss is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InputPopup : TankGamePopup {

    [SerializeField] private Text headerTxt;
    [SerializeField] private Text bodyTxt;
    [SerializeField] private Text btn1Txt;
    [SerializeField] private Text btn2Txt;
    [SerializeField] private InputField inputField;

    private Action<InputPopup> btn1, btn2;
    private int id;
    public bool autoDismiss;
    public static InputPopup lastCreatedPopup;

    public static InputPopup Create(string header, string body, string button1, string button2, bool autoDismiss, Action<InputPopup> btn1callback, Action<InputPopup> btn2callback) {
        var popup = Instantiate( Resources.Load<GameObject>("InputPopup") ).GetComponent<InputPopup>();
        popup.Setup(header, body, button1, button2, autoDismiss, btn1callback, btn2callback);
        lastCreatedPopup = popup;
        return popup;
    }

    public override int GetDialogID() {
        return id;
    }

    public string GetUserInput() {
        return inputField.text;
    }

    private void Setup(string header, string body, string button1, string button2, bool autoDismiss, Action<InputPopup> btn1callback, Action<InputPopup> btn2callback) {
        headerTxt.text = header;
        bodyTxt.text = body;
        btn1Txt.text = button1;
        btn2Txt.text = button2;
        btn1 = btn1callback;
        btn2 = btn2callback;
        // Pre-increments the shared inherited counter, so later popups get higher ids.
        id = ++lastIDGiven;
        this.autoDismiss = autoDismiss;
    }

    public void OnButton1Tap() {
        if(btn1 != null) {
            btn1(this);
        }

        // The callback runs before Destroy, and Unity defers the destruction to the end of the
        // frame.
        if(autoDismiss) {
            Destroy(gameObject);
            // Only clears the static if no newer popup has replaced it.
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
