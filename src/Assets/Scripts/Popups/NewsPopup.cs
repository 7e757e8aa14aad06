/*
 * Shows a news feed in a popup with four panels: loading, error, list and detail. ShowPanel keeps
 * exactly one of them visible. Create instantiates the "NewsPopup" prefab, and Setup wires the
 * close and back buttons and starts the DoLoadNews coroutine. That coroutine downloads a JSON
 * array from a localized URL, parses it with LitJson and adds one tappable row per entry to the
 * grid, or shows the error panel with a retry button. A row tap fills the detail panel, Back
 * returns to the list, and Close runs the callback and then destroys the popup when autoDismiss is
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using RestSharp.Contrib;
using LitJson;

public class NewsPopup : TankGamePopup {
    public static NewsPopup lastCreatedPopup;
    [SerializeField] private Button closeBtn;
    
    [SerializeField, Header("Loading panel")] private GameObject loadingGraphic;
    [Header("Error panel")]
    [SerializeField] private GameObject errorParentObject;
    [SerializeField] private Text errorText;
    [SerializeField] private Button retryButton;

    [SerializeField, Header("NewsList Panel")] private GameObject newsListParent;
    [SerializeField] private GridLayoutGroup grid;
    [SerializeField, Header("Must have 'Title' and 'Excerpt' GOs:")] private GameObject rowPrefab;

    [SerializeField, Header("Details Panel")] private GameObject detailedPostViewParent;
    [SerializeField] private Button backBtn;
    [SerializeField] private Text headerTxt;
    [SerializeField] private Text bodyTxt;

    private Action<NewsPopup> onCloseCallback;
    private int id;
    public bool autoDismiss;
    /// <summary>
    /// Set only after a successful download. DoLoadNews returns at once while it is true, so a
    /// second start cannot add the rows again.
    /// </summary>
    private bool newsLoaded;

    [Serializable]
    private class NewsEntryList {
        public int id;
        public string date;
        public string date_gmt;
        public string modified;
        public string modified_gmt;
        public string status;
        public string type;
        public NewsEntryListACF acf;
    }

    [Serializable]
    private class NewsEntryListACF {
        public string title_ja;
        public string title_en;
        public string content_ja;
        public string content_en;
        public string excerpt_ja;
        public string excerpt_en;
        public string date;
    }

    public static NewsPopup Create(Action<NewsPopup> onClosed) {
        var popup = Instantiate( Resources.Load<GameObject>("NewsPopup") ).GetComponent<NewsPopup>();

        popup.Setup(onClosed);
        lastCreatedPopup = popup;

        return popup;
    }

    public override int GetDialogID() {
        return id;
    }

    private void Setup(Action<NewsPopup> onClosed) {
        onCloseCallback = onClosed;

        id = ++lastIDGiven;
        closeBtn.onClick.AddListener(OnCloseButtonTap);
        backBtn.onClick.AddListener(OnBackButtonTap);
       
        // Loading starts as soon as the popup is set up; the list panel replaces the loading
        // graphic only after the request completes.
        StartCoroutine("DoLoadNews");

        autoDismiss = true;
    }

    /// <summary>
    /// Activates only the panel passed in and hides the other three; a null or unrelated argument
    /// hides all four.
    /// </summary>
    private void ShowPanel(GameObject panel) {
        errorParentObject.SetActive(panel == errorParentObject);
        loadingGraphic.SetActive(panel == loadingGraphic);
        newsListParent.SetActive(panel == newsListParent);
        detailedPostViewParent.SetActive(panel == detailedPostViewParent);
    }

    private IEnumerator DoLoadNews() {
        if(newsLoaded) {
            yield break;
        }

        ShowPanel(loadingGraphic);
        string url = string.Empty;
        // The request address is the "NewsURL" entry of the common strings sheet.
        url = Language.Get("NewsURL", LocalizationSheet.CommonStrings);
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();

        // On a network or HTTP failure, the error panel shows the request's error message and the
        // retry button is rearmed.
        if(www.isNetworkError || www.isHttpError) {
            ShowPanel(errorParentObject);
            errorText.text = www.error;
            www.Dispose();
            // Old listeners are removed first so that repeated failures don't stack handlers, each
            // of which would start its own load on a single tap.
            retryButton.onClick.RemoveAllListeners();
            retryButton.onClick.AddListener(() => { StartCoroutine("DoLoadNews"); return; });
        }
        else { // Success!
            newsLoaded = true;
            ShowPanel(newsListParent);
            // Expects the body to be a JSON array; an array of three entries yields three rows
            // under the grid.
            NewsEntryList[] newsEntries = JsonMapper.ToObject<NewsEntryList[]>(www.downloadHandler.text, false);
            www.Dispose();

            for (int i = 0; i < newsEntries.Length; i++) {
                var newRow = Instantiate(rowPrefab, grid.transform);
                newRow.SetActive(true);
                Text titleTxt = newRow.transform.Find("Title").GetComponent<Text>();
                Text excerptTxt = newRow.transform.Find("Excerpt").GetComponent<Text>();
                Button rowBtn = newRow.GetComponent<Button>();

                titleTxt.text = HttpUtility.HtmlDecode(titleTxt.text);
                excerptTxt.text = HttpUtility.HtmlDecode(excerptTxt.text);

                // A per-iteration local keeps each row's lambda bound to its own entry; capturing
                // i instead would give every lambda i == newsEntries.Length by the time of a tap.
                NewsEntryList entry = newsEntries[i];
                rowBtn.onClick.AddListener(() => { OnRowBtnTap(entry); return; });

                // Only LanguageCode.JA selects the _ja fields; every other language uses the _en
                // fields. HtmlDecode turns entities such as "&amp;" into "&".
                bool isJapanese = Language.CurrentLanguage() == LanguageCode.JA;
                titleTxt.text = HttpUtility.HtmlDecode(isJapanese ? newsEntries[i].acf.title_ja : newsEntries[i].acf.title_en);
                excerptTxt.text = HttpUtility.HtmlDecode(isJapanese ? newsEntries[i].acf.excerpt_ja : newsEntries[i].acf.excerpt_en);
            }
        }
    }

    /// <summary>
    /// Switches from the list to the detail panel and fills in the title and full content in the
    /// current language, HTML-decoded the same way as the rows.
    /// </summary>
    private void OnRowBtnTap(NewsEntryList newsEntry) {
        bool isJapanese = Language.CurrentLanguage() == LanguageCode.JA;
        newsListParent.SetActive(false);
        detailedPostViewParent.SetActive(true);
        headerTxt.text = isJapanese ? newsEntry.acf.title_ja : newsEntry.acf.title_en;
        bodyTxt.text = isJapanese ? newsEntry.acf.content_ja : newsEntry.acf.content_en;

        headerTxt.text = HttpUtility.HtmlDecode(headerTxt.text);
        bodyTxt.text = HttpUtility.HtmlDecode(bodyTxt.text);
    }

    private void OnBackButtonTap() {
        ShowPanel(newsListParent);
    }

    /// <summary>
    /// The callback runs before destruction, so it still sees a live popup.
    /// </summary>
    private void OnCloseButtonTap() {
        if(onCloseCallback != null) {
            onCloseCallback(this);
        }

        if(autoDismiss) {
            Destroy(gameObject);
            if(this == lastCreatedPopup) {
                lastCreatedPopup = null;
            }
        }
    }

    /// <summary>
    /// Removes listeners from the back button and from the button on every grid child. Each child
    /// is expected to carry a Button, as the rows built from rowPrefab do.
    /// </summary>
    private void OnDestroy() {
        backBtn.onClick.RemoveAllListeners();

        for(int i = 0; i < grid.transform.childCount; i++) {
            Transform child = grid.transform.GetChild(i);
            Button childBtn = child.GetComponent<Button>();
            childBtn.onClick.RemoveAllListeners();
        }
    }
}
