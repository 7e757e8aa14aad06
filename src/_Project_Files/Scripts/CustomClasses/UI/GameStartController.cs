using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;

public class GameStartController : NavigationPage
{
    [SerializeField]
    [Header("Event related panel")]
    GameObject eventInfoPanel; // Visible only if there is a running event
    [SerializeField]
    RawImage eventBannerImage;
    [SerializeField]
    Text eventParticipationInfoLbl;

    [Header("Boost items")]
    [SerializeField]
    Button buyDartsBtn;
    [SerializeField]
    Toggle participateBtn;
    [SerializeField]
    Toggle dontParticipateBtn;
    [SerializeField]
    Button startStageBtn;

    [Header("Boost items")]
    [SerializeField]
    BoostItemDisplay boostPrefab = null;
    [SerializeField]
    ListReusabeObjects<BoostItemDisplay> boostDisplayInstances;
    [SerializeField]
    GridLayoutGroup boostGrid = null;

    public System.Action<StageData, DifficultyLevel, BoostItemData[]> OnNextButtonTapped;

    UISound uiSound;

    protected override void Awake()
    {
        base.Awake();

        buyDartsBtn.onClick.AddListener(OnBuyDartsBtnTap);
        startStageBtn.onClick.AddListener(OnStartStageBtnTap);

        boostDisplayInstances = new ListReusabeObjects<BoostItemDisplay>(100, CreateBoostDisplay, RetireBoostDisplay);
    }

    BoostItemDisplay CreateBoostDisplay()
    {
        var newBoostDispGO = Instantiate(boostPrefab.gameObject, boostGrid.transform);
        var retBoostCont = newBoostDispGO.GetComponent<BoostItemDisplay>();
        retBoostCont.gameObject.SetActive(true);
        return retBoostCont;
    }

    void RetireBoostDisplay(BoostItemDisplay boostDisp)
    {
        boostDisp.ClearDisplay();
        boostDisp.transform.SetParent(this.transform);
        boostDisp.gameObject.SetActive(false);
    }

    void Start()
    {
        if (FindObjectOfType<UISound>() != null)
        {
            uiSound = FindObjectOfType<UISound>();
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }
    }

    int SortSortableVirtualGood(SortableVirtualGood a, SortableVirtualGood b)
    {
        return a.sortIx.CompareTo(b.sortIx);
    }

    void UpdateGamesparksDisplays()
    {
        new ListVirtualGoodsRequest()
         .SetTags(new List<string>() { "BOOSTER" })
         .Send((resp) => {

             // BE SURE - we are still on game start page
             if (FindObjectOfType<GameStartController>() != null)
             {

                 var newSortableGoodList = new List<SortableVirtualGood>();
                 foreach (var virtGood in resp.VirtualGoods)
                 {
                     // skip disabled virt goods
                     if (virtGood.Disabled.GetValueOrDefault(false) == true)
                     {
                         continue;
                     }

                     var newSortableVG = new SortableVirtualGood();
                     newSortableVG.virtualGood = virtGood;

                     // default sort 
                     var psetData = virtGood.PropertySet.GetGSData("dispIx");
                     newSortableVG.sortIx = psetData.GetInt("dispIx").GetValueOrDefault(0);

                     newSortableGoodList.Add(newSortableVG);
                 }

                 newSortableGoodList.Sort(SortSortableVirtualGood);

                 boostDisplayInstances.RetireAllObjects();

                 // regenerate display with new values
                 for (int i = 0; i < newSortableGoodList.Count; i++)
                 {
                     // fetch or create display from one list
                     var boostDisp = boostDisplayInstances.NewReusableObject();
                     boostDisp.transform.SetParent(boostGrid.transform);
                     boostDisp.gameObject.SetActive(true);
                     // update with other list

                     boostDisp.UpdateDisplay(newSortableGoodList[i].virtualGood);


                     if (GameManager.instance.lastBoostIxsSelected != null)
                     {
                         if (GameManager.instance.lastBoostIxsSelected.Contains(i))
                         {
                             boostDisp.SetToggleOn();
                         }
                     }
                 }
             }

         }, (resp) => { //error

             if (FindObjectOfType<GameStartController>() != null)
             {
                 DialogPopup.Create(Language.Get("Error", LocalizationSheet.CommonStrings),
                     Language.Get("CouldntGetTheVirtualGoods"), "OK", true);
             }
		 });
    }

    protected override void NavigateToSelf()
    {
        MenusManager.instance.DisplayPage(this.gameObject);

        boostDisplayInstances.RetireAllObjects();
        UpdateGamesparksDisplays();

        eventInfoPanel.SetActive(GameManager.instance.runningPromoEventIds.Count > 0);
        // if there is an running event
        if (GameManager.instance.runningPromoEventIds.Count > 0)
        {
            // get last running event Id and use it
            var lastRunningEventIx = GameManager.instance.runningPromoEventIds.Count - 1;
            var promoEvent = PromoEventsDatabase.instance.GetPromoEvent(GameManager.instance.runningPromoEventIds[lastRunningEventIx]);
            eventParticipationInfoLbl.text = string.Format(Language.Get("GameStartEventInfo2", LocalizationSheet.MenuUnity),
                Language.Get(promoEvent.id, LocalizationSheet.Event));
            eventBannerImage.texture = promoEvent.bannerPregameTexture;
        }
    }

    void OnBuyDartsBtnTap()
    {
        // show popup with purchase bullet packs
        PurchaseDartPacksPopup.Create(null, true);

        if (FindObjectOfType<UISound>() != null)
        {
            FindObjectOfType<UISound>().PlaySound(UISFX.ScreenChange);
        }
        else
        {
            Debug.LogError("UISound not found.\n");
        }
    }

    void OnStartStageBtnTap()
    {
        // if we already moved beyond Area selection - because no areas loaded properly - then eject
        if (HomeController.lastUISelectedAreaIX > -1)
        {
            if (OnNextButtonTapped != null)
            {
                var curAppropStage = GetAppropriateStageForAreaAndDifficulty();
                // need to collect all boosts
                OnNextButtonTapped(curAppropStage, HomeController.lastUISelectedDifficulty, GetSelectedBoosts());
            }

            if (FindObjectOfType<UISound>() != null)
            {
                FindObjectOfType<UISound>().PlaySound(UISFX.ButtonPress);
            }
            else
            {
                Debug.LogError("UISound not found.\n");
            }
        }
        else
        {
            // ALERT - proper UI navigation has faltered
            if (FindObjectOfType<UISound>() != null)
            {
                FindObjectOfType<UISound>().PlaySound(UISFX.ScreenChange); // play back
            }
            else
            {
                Debug.LogError("UISound not found.\n");
            }
        }
    }

    public int GetSelectedBoostsTotalCoinCost()
    {
        var retCost = 0;
        for (int i = 0; i < boostDisplayInstances.ActiveObjectsCount; i++)
        {
            var boostDisp = boostDisplayInstances.GetActiveObjectAtIndex(i);
            if (boostDisp.IsOn() && (boostDisp.playerHasATicket == false))
            {
                retCost += boostDisp.coinCost;
            }
        }

        return retCost;
    }

    public BoostItemData[] GetSelectedBoosts()
    {
        var retBoostsSelected = 0;
        // count how many were selected first
        for (int i = 0; i < boostDisplayInstances.ActiveObjectsCount; i++)
        {
            var boostDisp = boostDisplayInstances.GetActiveObjectAtIndex(i);
            if (boostDisp.IsOn())
            {
                retBoostsSelected++;
            }
        }

        var retBoostDataArray = new BoostItemData[retBoostsSelected];


        // remember the indexes of the selected boosts for UI purposes only
        GameManager.instance.lastBoostIxsSelected = new int[retBoostsSelected];
        // fill in the array
        retBoostsSelected = 0;
        for (int i = 0; i < boostDisplayInstances.ActiveObjectsCount; i++)
        {
            var boostDisp = boostDisplayInstances.GetActiveObjectAtIndex(i);
            if (boostDisp.IsOn())
            {
                // save what ix was selected
                GameManager.instance.lastBoostIxsSelected[retBoostsSelected] = i;
                // store data needed to sync booster
                retBoostDataArray[retBoostsSelected] = new BoostItemData
                {
                    boostType = boostDisp.boostType,
                    boostVal = boostDisp.boostValue,
                    shortCode = boostDisp.boostShortCode
                };
                retBoostsSelected++;
            }
        }

        return retBoostDataArray;
    }

    StageData GetAppropriateStageForAreaAndDifficulty()
    {
        // get area first
        var targetArea = HomeController.lastUISelectedAreaIX;
        var targetDifficulty = HomeController.lastUISelectedDifficulty;

        // default is that we find a any mode stage in the area
        StageData stageForArea = null;

        // if there is an active mission, see if is in this area
        if (GameManager.instance.activeMissionConfigData != null)
        {
            // if there is a special stage to load for mission, see if we can load it, but it CAN be missing / null and we go with the normal stage
            var missSpecStages = GameManager.instance.activeMissionConfigData.loadSpecialStage;
            if (missSpecStages != null)
            {
                if (missSpecStages.Length > 0)
                {
                    for (int stageIx = 0; stageIx < missSpecStages.Length; stageIx++)
                    {
                        // see if this stage can be used for this area and mode

                        // get the name and find the stage in our holder
                        var specMissionStage = StagesDatabase.instance.GetStage(missSpecStages[stageIx]);

                        if (specMissionStage == null)
                        {
                            continue;
                        }

                        if (specMissionStage.mapAreaIx != targetArea) // if the mission specified stage is NOT in the targeted area, we need not care about it
                        {
                            continue;
                        }

                        // 1) check if it is matching mode
                        if (specMissionStage.forDifficulty == targetDifficulty)
                        {
                            // found mission specialized stage, that is in the correct area - this is good to go
                            return specMissionStage;
                        }
                        else if (specMissionStage.forDifficulty == DifficultyLevel.Undefined)
                        {
                            // found mission specialized stage, that is in the correct area, but unspecified mode , we can go with it, till we find a specifically designed stage
                            stageForArea = specMissionStage;
                        }
                    }
                    if (stageForArea != null) // found explicitly defined stage for mission in this area, so we use it
                    {
                        return stageForArea;
                    }
                }
            }
        }

        var stagesOfArea = StagesDatabase.instance.GetStagesByAreaIx(targetArea);
        for (int i = 0; i < stagesOfArea.Length; i++)
        {
            var cStage = stagesOfArea[i];
            if (cStage == null)
            {
                continue;
            }
            // skip stage if its just for missions
            if ((cStage.mapAreaIx != targetArea) || (cStage.forMissionOnly == true))
            {
                continue;
            }

            // if mode matches, return that stage
            if (cStage.forDifficulty == targetDifficulty)
            {
                return cStage;
            }
            // if mode is unspecified, use this as fallback
            if (cStage.forDifficulty == DifficultyLevel.Undefined)
            {
                stageForArea = cStage;
            }
        }

        return stageForArea;
    }
}
