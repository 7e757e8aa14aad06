/*
 * Builds a modal message box from the "DialogPopup" prefab in Resources. Each Create overload
 * instantiates the prefab and passes everything to Setup, which fills the texts, stores the
 * callbacks, takes the next lastIDGiven value as its id and plays the open sound. A tap runs the
 * matching callback first. Then, if autoDismiss is set, it destroys the popup, clears
 * lastCreatedPopup if it still points here, and plays the close sound.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogPopup : TankGamePopup {

    [SerializeField] private GameObject btnGrp1;
    [SerializeField] private GameObject btnGrp2;
    [SerializeField] private Text headerTxt;
    [SerializeField] private Text bodyTxt;
    [SerializeField] private Text btn1aTxt;
    [SerializeField] private Text btn1bTxt;
    [SerializeField] private Text btn2Txt;

    /// <summary>
    /// Tap callbacks. Each receives this popup and may be null, in which case a tap does nothing
    /// beyond the autoDismiss handling.
    /// </summary>
    private Action<DialogPopup> btn1, btn2;
    private int id;
    public bool autoDismiss;
    /// <summary>
    /// Set by every Create and cleared by a tap handler only when the dismissed popup is still the
    /// latest one, so an older popup closing leaves the newer reference in place.
    /// </summary>
    public static DialogPopup lastCreatedPopup;

    public static DialogPopup Create(string body) {
        // Body-only form: no header and a single "OK" button with no callback that closes the
        // popup.
        return Create(null, body, "OK", true, null);
    }

    public static DialogPopup Create(string header, string body, string button1 = "OK", bool autoDismiss = true, Action<DialogPopup> btn1callback = null) {
        var popup = Instantiate( Resources.Load<GameObject>("DialogPopup") ).GetComponent<DialogPopup>();

        popup.Setup(header, body, button1, null, autoDismiss, btn1callback, null);
        lastCreatedPopup = popup;

        return popup;
    }

    public static DialogPopup Create(string header, string body, string button1, string button2, bool autoDismiss = true, Action<DialogPopup> btn1callback = null, Action<DialogPopup> btn2callback = null) {
        var popup = Instantiate(Resources.Load<GameObject>("DialogPopup")).GetComponent<DialogPopup>();
        popup.Setup(header, body, button1, button2, autoDismiss, btn1callback, btn2callback);
        lastCreatedPopup = popup;

        return popup;
    }

    public override int GetDialogID() {
        return id;
    }

    protected void Setup(string header, string body, string button1, string button2, bool autoDismiss, Action<DialogPopup> btn1callback, Action<DialogPopup> btn2callback) {
        headerTxt.text = header;
        bodyTxt.text = body;
        btn1aTxt.text = button1;
        btn1bTxt.text = button1;
        btn2Txt.text = button2;
        btn1 = btn1callback;
        btn2 = btn2callback;
        id = ++lastIDGiven;
        // A null or empty second label shows only group 1; any other label shows group 2. Button 1
        // appears in both groups, which is why both button-1 texts above get the same label.
        btnGrp1.SetActive(string.IsNullOrEmpty(button2));
        btnGrp2.SetActive(!string.IsNullOrEmpty(button2));
        this.autoDismiss = autoDismiss;

        
        if(FindObjectOfType<UISound>() != null) {
            FindObjectOfType<UISound>().PlaySound(UISFX.PopupWindowOpen);
        }
        else
        {
            Debug.Log("UISound not found.\n");
        }
    }

    public void OnButton1Tap() {
        if(btn1 != null) {
            btn1(this);
        }

        if(autoDismiss) {
            // Destroy takes effect at the end of the frame, so the statements after it still run
            // on this instance.
            Destroy(gameObject);
            if(this == lastCreatedPopup) {
                lastCreatedPopup = null;
            }
            CloseSound();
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
