/*
 * Shows an event's missions as pages loaded from an asset bundle, marking each mission as
 * complete, current or incomplete and letting the player page through them. SetMissionGroupID must
 * run first: it picks the mission group and the running promo event whose missionGroupID matches.
 * NavigateToSelf then builds a check-mark pool, opens the popup and starts the DoLoadPages
 * coroutine. The bundle callback instantiates the ordered pages and a current-mission marker, and
 * FillAllPages walks the single chain across those pages, moving onGoingMissionIndex past each
 * completed mission. UpdateOnGoingMission then publishes the active mission to GameManager,
 * chooses the page to show and fills its description, and OnDisable destroys everything built from
 * the bundle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using System;

/// <summary>
/// The current runtime implementation assumes the grouping id has only one chain, e.g. the number
/// of missions is same as the indexes (0 ~ N-1).
/// </summary>
public class EventMissionsController : NavigationPage
{
    [SerializeField] Button closeBtn;
    [SerializeField] Button prevBtn;
    [SerializeField] Button nextBtn;
    [SerializeField] Transform pagesParent;
    [SerializeField] GameObject missionCompleteCheckMarkSample;
    
    /// <summary>
    /// Marker placed on the ongoing mission's button; when the bundle has no pointer prefab it is
    /// an empty object, so the later SetActive and position calls still have a target.
    /// </summary>
    GameObject onGoingMissionMark;
    UISound _sound;
    /// <summary>
    /// Pooled check marks, used for completed missions whose button has no child named "complete".
    /// </summary>
    ListReusabeObjects<GameObject> checkMarkInstances;
    MissionGroupingData _groupingData;
    PromoEventData _runningEvent;
    List<GameObject> _pageInstances;
    /// <summary>
    /// Set by the bundle callback even when the bundle or its asset is null, so the wait loop in
    /// DoLoadPages can stop.
    /// </summary>
    bool isPagesLoaded;

    /// <summary>
    /// Index into _pageInstances of the page currently shown.
    /// </summary>
    int currentPageIndex;
    /// <summary>
    /// Page that holds the ongoing mission, or -1 once the event is finished.
    /// </summary>
    int pageWithOnGoingMission;
    /// <summary>
    /// Chain index one past the last completed mission met while filling, or -1 when that runs past
    /// the end of the chain.
    /// </summary>
    int onGoingMissionIndex;

    protected override void Awake()
    {
        base.Awake();
        
        closeBtn.onClick.AddListener(() =>
        {
            MenusManager.instance.DisplayPopupPage(null);
        });

        InitNextAndPrevButtons();
    }

    /// <summary>
    /// Pool factory; marks are created under this controller so spare ones stay parented here.
    /// </summary>
    GameObject CreateCheckMark()
    {
        return Instantiate(missionCompleteCheckMarkSample, transform);
    }

    /// <summary>
    /// Pool retire callback: moves the object back under this controller and hides it, skipping
    /// null entries.
    /// </summary>
    void RetireReusable(GameObject obj)
    {
        if(obj == null)
        {
            return;
        }
        
        obj.transform.SetParent(this.transform);
        obj.SetActive(false);
    }

    /// <summary>
    /// Looks up the group, then keeps the first running promo event tied to that group; if none
    /// matches, _runningEvent keeps whatever value it already had.
    /// </summary>
    public void SetMissionGroupID(string id)
    {
        _groupingData = MissionsDatabase.instance.GetGroup(id);
        List<PromoEventData> runningEvents = PromoEventsDatabase.instance.GetPromoEvents(GameManager.instance.runningPromoEventIds);
        
        for(int i = 0; i < runningEvents.Count; i++)
        {
            if(runningEvents[i].missionGroupID == _groupingData.id)
            {
                _runningEvent = runningEvents[i];
                break;
            }
        }
    }

    /// <summary>
    /// Both guards log and return without opening the page, so SetMissionGroupID has to be called
    /// beforehand.
    /// </summary>
    protected override void NavigateToSelf()
    {
        if(_groupingData == null)
        {
            Debug.LogError("Call SetMissionGroupID before navigating to the EventMissionController (groupingData null)");
            return;
        }
        
        if(_runningEvent == null)
        {
            Debug.LogError("Call SetMissionGroupID before navigating to the EventMissionController (eventData null)");
            return;
        }
        
        // A new pool is built on every navigation rather than once in Awake.
        checkMarkInstances = new ListReusabeObjects<GameObject>(50, CreateCheckMark, RetireReusable);
        _sound = FindObjectOfType<UISound>();
        MenusManager.instance.DisplayPopupPage(gameObject);
        
        // Started by name, so StopCoroutine("DoLoadPages") can stop it.
        StartCoroutine("DoLoadPages");
    }

    /// <summary>
    /// Shows a server popup, requests the event bundle, then polls once per frame until a page
    /// exists, the load callback has finished or the player refuses. It gives up after 60 unscaled
    /// seconds, which keep counting even when Time.timeScale is 0.
    /// </summary>
    IEnumerator DoLoadPages()
    {
        // The list is reused between openings, so old entries are dropped before the new load.
        if(_pageInstances != null)
        {
            _pageInstances.Clear();
        }
        else
        {
            _pageInstances = new List<GameObject>();
        }
        
        isPagesLoaded = false;
        onGoingMissionIndex = 0;
        currentPageIndex = 0;
        
        // Set by the refusal callback so the loop stops waiting and the empty-bundle error below
        // is skipped.
        bool userRefused = false;
        // Load bundle
        ServerPopup.Create(true, OnServerPopupCancel);
        // On success the callback fills _pageInstances; on refusal the callback closes the popup
        // and the page itself.
        AssetBundleManager.LoadAssetBundle(_runningEvent.bundle, 
            LoadPageObjectsFromDownloadedBundle,
            () =>
            {
                OnUserRefuseToDownloadBundle();
                userRefused = true;
            });
        
        float timeoutTime = Time.unscaledTime + 60;          // 60 seconds of total timeout time
        
        while(_pageInstances.Count == 0 && !isPagesLoaded && !userRefused)
        {
            if(Time.unscaledTime >= timeoutTime)
            {
                Destroy(ServerPopup.lastCreatedPopup.gameObject);
                MenusManager.instance.DisplayPopupPage(null);
                ShowNoDataPopup("timeout");
                yield break;
            }
            
            yield return null;
        }
        
        Destroy(ServerPopup.lastCreatedPopup.gameObject);
        
        // A load that produced no pages, such as a bundle without the "mission_pages" asset,
        // reports a data error and closes the page.
        if(_pageInstances.Count == 0 && !userRefused)
        {
            Debug.LogError("Bundle doesn't have any page");
            ShowNoDataPopup("DataError");
            MenusManager.instance.DisplayPopupPage(null);
            yield break;
        }
        
        FillAllPages();
    }
    
    void OnUserRefuseToDownloadBundle()
    {
        Destroy(ServerPopup.lastCreatedPopup.gameObject);
        MenusManager.instance.DisplayPopupPage(null);
    }
    
    /// <summary>
    /// Bundle load callback. It instantiates every non-null entry of orderedPages under pagesParent
    /// in order, so the list index is the page index, and then creates the marker. A null bundle or
    /// a missing asset adds nothing, but isPagesLoaded is still set.
    /// </summary>
    void LoadPageObjectsFromDownloadedBundle(AssetBundle assetBundle)
    {
        if(assetBundle != null)
        {
            GameObject allPagesObj = assetBundle.LoadAsset<GameObject>("mission_pages");
            
            if(allPagesObj != null)
            {
                EventMissionPages allPages = allPagesObj.GetComponent<EventMissionPages>();
                
                for(int i = 0; i < allPages.orderedPages.Length; i++)
                {
                    GameObject pageObj = allPages.orderedPages[i];
                    
                    if(pageObj != null)
                    {
                        _pageInstances.Add(Instantiate(pageObj, pagesParent));
                    }
                }

                if(allPages.curMissionPointerPrefab != null)
                {
                    onGoingMissionMark = Instantiate(allPages.curMissionPointerPrefab, pagesParent);
                }
                else
                {
                    // Give us a blank game object we can set as inactive.
                    onGoingMissionMark = new GameObject("EmptyMissionMark");
                    onGoingMissionMark.transform.SetParent(pagesParent);
                }
            }
        }
        isPagesLoaded = true;
    }
    
    /// <summary>
    /// reasonKey is a Language key whose text becomes the dialog message.
    /// </summary>
    void ShowNoDataPopup(string reasonKey = "timeout")
    {
        DialogPopup.Create(Language.Get(reasonKey));
    }

    /// <summary>
    /// Retires old check marks, then fills the pages in order, giving each page the slice of the
    /// chain that starts where the previous page's buttons ended. For example, with 4 buttons per
    /// page and missions 0–5 completed: page 0 leaves the index at 4, which is outside 0–3, so the
    /// page becomes 1. Page 1 moves the index to 6, which is inside 4–7, so it stays page 1.
    /// </summary>
    void FillAllPages()
    {
        // Only chain 0 is ever read; a different chain count is logged, but filling continues.
        if(_groupingData.missionChains.Length != 1)
        {
            Debug.LogError("Group data for event missions must contain only 1 chain.");
        }

        checkMarkInstances.RetireAllObjects();
        int curStartingIndex = 0;

        for(int i = 0; i < _pageInstances.Count; i++)
        {
            EventMissionPage missionPage = _pageInstances[i].GetComponentInChildren<EventMissionPage>();
            FillEachPageFunction(curStartingIndex, missionPage);

            // Now that we've iterated to the next page, if onGoingMissionIndex is greater than the missionID range of the current page, move it forward on the current page
            if(onGoingMissionIndex >= curStartingIndex)
            {
                // If it's in the range, set the page.
                if(onGoingMissionIndex < curStartingIndex + missionPage.orderedMissionButtons.Length)                
                {
                    pageWithOnGoingMission = i;
                }
                else
                {
                    // If not, it's on the next page.
                    pageWithOnGoingMission = i + 1;
                }
            }

            curStartingIndex += missionPage.orderedMissionButtons.Length;
        }

        // If we've iterated through all the missions without finding the page with the current mission, we've completed the event.
        // Hide the mission marker, set ongoing mission and page with on going mission to -1.

        UpdateOnGoingMission();
    }

    /// <summary>
    /// A negative index means every mission is done: the marker is hidden and the page is set to
    /// -1, which Mathf.Max turns into page 0. Otherwise the ongoing mission becomes GameManager's
    /// active mission, and its page is shown.
    /// </summary>
    void UpdateOnGoingMission()
    {
        if(onGoingMissionIndex >= 0)
        {
            onGoingMissionMark.SetActive(true);
        }
        else
        {
            onGoingMissionMark.SetActive(false);
            pageWithOnGoingMission = -1;
        }

        // Null when the event is finished, which clears the active mission in GameManager.
        MissionConfigData missionData = onGoingMissionIndex >= 0 ? MissionsDatabase.instance.GetMission(_groupingData.missionChains[0].mission[onGoingMissionIndex]) : null;
        GameManager.instance.SetActiveMissionConfigData(missionData);

        currentPageIndex = Mathf.Max(pageWithOnGoingMission, 0);
        ShowCurrentMissionPage();

        // Fills the shown page's description for the ongoing mission as though it had been tapped,
        // button sound included.
        OnMissionSelected(missionData);
    }

    /// <summary>
    /// Fills buttons for missions from pageStartMission up to this page's button count, clipped to
    /// the chain length. For example, a 10-mission chain with 4-button pages fills only missions 8
    /// and 9 on the third page. Afterwards the event counts as finished once completions have
    /// pushed the index past the last mission; with all 10 done it reaches 10 and becomes -1.
    /// </summary>
    void FillEachPageFunction(int pageStartMission, EventMissionPage missionPageScript)
    {
        int pageEndMission = pageStartMission + missionPageScript.orderedMissionButtons.Length;

        // The minimum function is necessary for cases where the missions count is not an exact multiple of 4.
        for(int i = pageStartMission; i < Mathf.Min(pageEndMission, _groupingData.missionChains[0].mission.Length); i++)
        {
            FillMissionFunction(pageStartMission, missionPageScript, i);
        }

        if(onGoingMissionIndex >= _groupingData.missionChains[0].mission.Length)
        {
            onGoingMissionIndex = -1;
        }
    }

    /// <summary>
    /// The button slot is the mission's offset within its page. onGoingMissionIndex is compared
    /// before it advances, so a mission is drawn as current only when it directly follows the
    /// completed ones met so far. For example, after missions 0 and 1 complete, index 2 is compared
    /// against 2.
    /// </summary>
    void FillMissionFunction(int pageStartMission, EventMissionPage missionPageScript, int missionIndex)
    {
        string missionID = _groupingData.missionChains[0].mission[missionIndex];
        MissionConfigData missionData = MissionsDatabase.instance.GetMission(missionID);

        Transform missionButtonTransform = missionPageScript.orderedMissionButtons[missionIndex - pageStartMission];

        missionButtonTransform.GetComponent<Button>().onClick.AddListener( () =>
        {
            OnMissionSelected(missionData);
        });

        bool haveCompletedMission = PlayerData.Instance.HaveCompletedMission(missionData);
        FillMissionStatusIndicator(haveCompletedMission, onGoingMissionIndex == missionIndex, missionButtonTransform);

        // If we've completed the mission, then set onGoingMissionIndex to the next one itereated upon. We'll change it back if the next one is unavailable.
        if(haveCompletedMission)
        {
            onGoingMissionIndex = missionIndex + 1;
        }
    }

    /// <summary>
    /// Finds children by lowercased name prefix ("complete", "incomplete", "current") and turns on
    /// only the state that applies; completed takes precedence over ongoing. "incomplete" does not
    /// start with "complete", so the two checks don't collide. Missing children are skipped.
    /// </summary>
    void FillMissionStatusIndicator(bool haveCompletedMission, bool isOnGoingMission, Transform missionButtonTransform)
    {
        GameObject completeObj = null;
        GameObject incompleteObj = null;
        GameObject curMissionObj = null;

        // When several children share a prefix, the last one found is used.
        for(int i = 0; i < missionButtonTransform.childCount; i++)
        {
            string objName = missionButtonTransform.GetChild(i).name.ToLower();
            
            if(objName.StartsWith("complete"))
            {
                completeObj = missionButtonTransform.GetChild(i).gameObject;
            }
            else if(objName.StartsWith("incomplete"))
            {
                incompleteObj = missionButtonTransform.GetChild(i).gameObject;
            }
            else if(objName.StartsWith("current"))
            {
                curMissionObj = missionButtonTransform.GetChild(i).gameObject;
            }
        }

        if(haveCompletedMission)
        {
            if(curMissionObj != null)
            {
                curMissionObj.SetActive(false);
            }

            if(incompleteObj != null)
            {
                incompleteObj.SetActive(false);
            }

            if(completeObj != null)
            {
                completeObj.SetActive(true);
            }
            else
            {
                // Use a check instead of the regular complete button.
                GameObject checkMark = checkMarkInstances.NewReusableObject();
                checkMark.SetActive(true);
                checkMark.transform.SetParent(missionButtonTransform);
                checkMark.transform.localPosition = Vector3.zero;
                checkMark.transform.localScale = Vector3.one;
            }
        }
        else if(isOnGoingMission)
        {
            if(curMissionObj != null)
            {
                curMissionObj.SetActive(true);
            }

            if(incompleteObj != null)
            {
                incompleteObj.SetActive(curMissionObj == null);     // If there is no curMissionObj, set the incompleteObj to take its place.
            }

            if(completeObj != null)
            {
                completeObj.SetActive(false);
            }

            Debug.Log(onGoingMissionMark + ", " + missionButtonTransform);
            // The marker follows the ongoing mission's button in world space.
            onGoingMissionMark.transform.position = missionButtonTransform.position;
            
        }
        else
        {
            // Incomplete
            if(curMissionObj != null)
            {
                curMissionObj.SetActive(false);
            }

            if(incompleteObj != null)
            {
                incompleteObj.SetActive(true);
            }

            if(completeObj != null)
            {
                completeObj.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Activates only the page at currentPageIndex and then refreshes the prev and next buttons;
    /// the marker is shown only on the ongoing mission's page.
    /// </summary>
    void ShowCurrentMissionPage()
    {
        for(int i = 0; i < _pageInstances.Count; i++)
        {
            _pageInstances[i].SetActive(i == currentPageIndex);
        }

        // If we're manually navigating to an earlier page, this is the first time we've seen this page.
        // Clear it out. We want to be prevent possibly revealing the MissionID. We don't want to allow it to mess with actual event flow.
        if(currentPageIndex != pageWithOnGoingMission)
        {
            EventMissionPage curMissionPage = _pageInstances[currentPageIndex].GetComponentInChildren<EventMissionPage>();
            curMissionPage.description.text = string.Empty;
            curMissionPage.missionName.text = string.Empty;
            curMissionPage.missionStatus.text = string.Empty;
            onGoingMissionMark.SetActive(false);
        }
        else
        {
            onGoingMissionMark.SetActive(true);
        }

        UpdateNextAndPrevButtons();
    }

    /// <summary>
    /// Keeps the index in range by relying on UpdateNextAndPrevButtons, which hides prev on page 0
    /// and next on the last page.
    /// </summary>
    void ChangePage(bool isNext)
    {
        if(isNext)
        {
            currentPageIndex++;
        }
        else
        {
            currentPageIndex--;
        }

        ShowCurrentMissionPage();
    }
    
    /// <summary>
    /// Clearing listeners before adding leaves each button with a single page-change handler.
    /// </summary>
    void InitNextAndPrevButtons()
    {
        nextBtn.onClick.RemoveAllListeners();
        nextBtn.onClick.AddListener(() =>
        {
            ChangePage(true);
        });

        prevBtn.onClick.RemoveAllListeners();
        prevBtn.onClick.AddListener(() =>
        {
            ChangePage(false);
        });
    }
    
    /// <summary>
    /// For example, with 3 pages: page 1 shows both buttons, and page 2 shows only prev.
    /// </summary>
    void UpdateNextAndPrevButtons()
    {
        nextBtn.gameObject.SetActive(currentPageIndex < _pageInstances.Count - 1);
        prevBtn.gameObject.SetActive(currentPageIndex > 0);
    }
    
    /// <summary>
    /// Cancelling the server popup closes this page.
    /// </summary>
    void OnServerPopupCancel(ServerPopup popup)
    {
        MenusManager.instance.DisplayPopupPage(null);
    }

    /// <summary>
    /// Finds the mission's position in chain 0 by id and passes it, together with
    /// onGoingMissionIndex, to the shown page's description. A null mission only plays the sound;
    /// _sound is the one found in NavigateToSelf.
    /// </summary>
    void OnMissionSelected(MissionConfigData missionData)
    {
        _sound.PlaySound(UISFX.ButtonPress);
        if(missionData != null)
        {
            for(int i = 0; i < _groupingData.missionChains[0].mission.Length; i++)
            {
                if(_groupingData.missionChains[0].mission[i] == missionData.id)
                {
                    _pageInstances[currentPageIndex].GetComponentInChildren<EventMissionPage>().UpdateDescription(missionData, i, this.onGoingMissionIndex);
                }
            }
        }
    }
    
    /// <summary>
    /// Destroys the bundle pages and the marker so the next NavigateToSelf rebuilds them from a
    /// fresh load.
    /// </summary>
    private void OnDisable()
    {
        for(int i = 0; i < _pageInstances.Count; i++)
        {
            Destroy(_pageInstances[i]);
        }
        
        _pageInstances.Clear();

        if(onGoingMissionMark != null)
        {
            Destroy(onGoingMissionMark);
            onGoingMissionMark = null;
        }
    }
}
