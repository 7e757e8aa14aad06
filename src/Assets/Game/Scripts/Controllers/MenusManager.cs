/*
 * Runs the main menu scene: it wires the fixed navigation buttons to page controllers and opens
 * pages and popups through each controller's Navigate call, after setting that controller's
 * callbacks and fields. DisplayPage and DisplayPopupPage turn on only the given object within
 * their cached lists and turn off the rest. On Start it plays the menu song, opens Home, hides
 * every overlay, then runs a chain of entry popups: level-up rewards, rank change, the regular
 * login bonus, login bonus events, and finally news. Each step takes an OnClosed callback and
 * calls it only once its own popups have closed, so the steps run strictly in that order. A static
 * instance is set in Awake or found on demand.
 */
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Messages;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MenusManager : MonoBehaviour
{
	/// <summary>
	/// Found in Start; every navigation and popup method plays its screen-change sound through this
	/// field, so those methods expect Start to have run first.
	/// </summary>
	private UISound uiSound;

	[Header("Constant buttons")]
	public Button constantBtnGameStart;
	public Button constantBtnHome;
	public Button constantBtnGarage;
	public Button constantBtnEmblem;
	public Button constantBtnPresentBox;
	public Button constantBtnHamburger;

	[Header("Normal pages")]
	public EmblemController emblem;
	public HomeController home;
	public GameStartController gameStart;
	public GarageController garage;
	public PresentBoxController presentBox;

	public GameObject presentBoxBadge;
	public Text presentBoxBadgeNumber;

	[Header("Overlay Pages ('popups' to reuse NOT delete+recreate")]
	public SettingsController settings;
	public CreditsController credits;
	public ChangeSkillController changeSkill;
	public MissionsController missions;
	public EventMissionsController eventMissions;
	public DifficultySelectController difficultySelect;
	public LoginBonusController loginBonus;
	public LoginBonusController loginBonusEvent;
	public CollectionPopup insectCollection;
	public PromoEventsController promoEvents;
	public OffCanvasPanelController offCanvasPanel;

    private GameObject[] _allPages = null;
    /// <summary>
    /// Built from the normal page controllers on first access and cached; DisplayPage only ever
    /// toggles the objects in this list.
    /// </summary>
    private GameObject[] allPages
    {
        get
        {
            if (_allPages == null)
            {
                _allPages = new GameObject[]
                {
                    home.gameObject,
                    gameStart.gameObject,
					garage.gameObject,
                    presentBox.gameObject,
					emblem.gameObject
                };
            }
            return _allPages;
        }
    }

    private GameObject[] _overlayPages = null;
    /// <summary>
    /// Cached the same way from the overlay controllers; HideAllPopup and DisplayPopupPage toggle
    /// only these objects.
    /// </summary>
    private GameObject[] overlayPages
    {
        get
        {
            if (_overlayPages == null)
            {
                _overlayPages = new GameObject[]
                {
                    settings.gameObject,
					credits.gameObject,
					changeSkill.gameObject,
					missions.gameObject,
					eventMissions.gameObject,
					difficultySelect.gameObject,
                    loginBonus.gameObject,
                    loginBonusEvent.gameObject,
                    insectCollection.gameObject,
                    offCanvasPanel.gameObject,
                    promoEvents.gameObject
                };
            }
            return _overlayPages;
        }
    }

    /// <summary>
    /// stores the start menu manager instance. 
    /// will be set automatically on awake() once the game object with the start menu manager script is instantiated
    /// </summary>
    private static MenusManager _instance;
    /// <summary>
    /// Returns the instance Awake stored, or searches the scene when none is stored, including
    /// after OnDestroy has cleared it.
    /// </summary>
    public static MenusManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MenusManager>();
            }
            return _instance;
        }
    }

    void Awake()
    {
        // A second manager only logs an error, and _instance keeps pointing at the first one.
        if (_instance != null && _instance != this)
        {
            Debug.LogError("Error in MenusManager.cs");
        }
        else
        {
            _instance = this;
        }
        NavigationPage.ClearHistory();

        // The Audio scene is added only when no MusicController exists yet, so coming back to the
        // menu does not load a second copy.
        if (FindObjectOfType<MusicController>() == null)
        {
            SceneManager.LoadScene("Audio", LoadSceneMode.Additive);
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void Start()
    {
        // If no UISound is in the scene, uiSound stays unassigned and only the error is logged.
        if (FindObjectOfType<UISound>() != null)
        {
            uiSound = FindObjectOfType<UISound>();
        }
        else
        {
            UnityEngine.Debug.LogError("No UISound found.\n");
        }

        if (FindObjectOfType<MusicController>() != null)
        {
            FindObjectOfType<MusicController>().PlaySong(Song.MenuTheme);
        }
        else
        {
            UnityEngine.Debug.LogError("No MusicController found.\n");
        }

        constantBtnGameStart.onClick.AddListener(() =>
        {
            NavigateToGameStart();
        });

        constantBtnHome.onClick.AddListener(() =>
        {
            NavigateToHome();
        });

        constantBtnGarage.onClick.AddListener(() =>
        {
            NavigateToGarage();
        });

        constantBtnEmblem.onClick.AddListener(() =>
        {
            NavigateToEmblem();
        });

        constantBtnPresentBox.onClick.AddListener(() =>
        {
            NavigateToPresentBox();
        });

        constantBtnHamburger.onClick.AddListener(() =>
        {
            PopUpOffCanvasPanel();
        });

        // Home is shown and every overlay hidden before the entry popup chain starts.
        NavigateToHome();
        DisplayPopupPage(null);
        CheckMainMenuEnterPopups();
    }

    /// <summary>
    /// Each check runs inside the previous one's callback; for example, closing the last level-up
    /// popup starts the rank check, and its dialog's close starts the login bonus check.
    /// </summary>
    public void CheckMainMenuEnterPopups()
    {
        CheckPlayerLevelUpReward(() =>
        {
            CheckRankChange(() =>
            {
				CheckToShowLoginBonus(() =>
				{
					// hasShowNews is static, so news is shown at most once even when the menu
					// scene loads again during the same run.
					if(!hasShowNews)
					{
						NewsPopup.Create((obj) => { });
						hasShowNews = true;
					}
				});
            });
        });
    }

    #region Tile Navigation

    public void NavigateToGameStart()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        // Both overloads overwrite OnNextButtonTapped, so whichever call came last decides what
        // the next button does; this one loads a single-player stage.
        gameStart.OnNextButtonTapped = LoadSinglePlayerStage;
        gameStart.Navigate();
    }

    public void NavigateToGameStart(System.Action<StageData, DifficultyLevel, BoostItemData[]> onGameStarted)
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        gameStart.OnNextButtonTapped = onGameStarted;
        gameStart.Navigate();
    }

    public void NavigateToGarage()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        garage.Navigate();
    }

    public void NavigateToHome()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        home.Navigate();
    }

    public void NavigateToEmblem()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        emblem.Navigate();
    }

    public void NavigateToPresentBox()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        presentBox.Navigate();
    }

    #endregion Tile Naviation

    #region Popups

    public void PopupChangeSkill(SkillCategoryType skillCategory, System.Action<SkillData> onSkillSelected)
    {
        PopupChangeSkill(skillCategory, ChangeSkillController.SkillProcessModeEnum.CHANGE_SKILL, onSkillSelected);
    }
    public void PopupChangeSkill(SkillCategoryType skillCategory, ChangeSkillController.SkillProcessModeEnum processMode, System.Action<SkillData> onSkillSelected)
    {
        // The category is stored on the controller before delegating; the overload without a
        // category keeps whatever category was set last.
        changeSkill.skillCategory = skillCategory;
        PopupChangeSkill(processMode, onSkillSelected);
	}
    public void PopupChangeSkill(ChangeSkillController.SkillProcessModeEnum processMode, System.Action<SkillData> onSkillSelected)
    {
        uiSound.PlaySound(UISFX.ScreenChange);

        changeSkill.OnOKButtonTapped -= onSkillSelected;  // unbind first in case was once bound from another object
        // Plain assignment replaces every handler still attached to the event, not just this one.
        changeSkill.OnOKButtonTapped = onSkillSelected;

        changeSkill.SwitchProcessMode(processMode);
        changeSkill.Navigate();
    }

	public void PopupLoginBonus(int achievedOrder,  System.Action onLoginBonusClosed)
	{
		uiSound.PlaySound(UISFX.ScreenChange);
        loginBonus.OnOKButtonTapped = onLoginBonusClosed;
        // The regular login bonus always uses group "D", while the event version takes its group
        // from the event data.
        loginBonus.groupId = "D";
        loginBonus.achievedOrder = achievedOrder;
        loginBonus.Navigate();
	}

	public void PopupLoginBonusEvent(PlayerLoginBonusEventData playerLoginBonusEventData, System.Action onLoginBonusClosed)
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        loginBonusEvent.OnOKButtonTapped = onLoginBonusClosed;
        loginBonusEvent.groupId = playerLoginBonusEventData.groupId;
        // OnEventShow runs before the popup opens, ahead of the re-check that
        // CheckToShowNextLoginBonusEvent does when this popup closes.
        PlayerData.Instance.GetPlayerLoginBonusData().OnEventShow();
        loginBonusEvent.Navigate();
    }

    public void PopupDifficulty(System.Action<DifficultyLevel> onDifficultyChosen)
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        difficultySelect.onDifficultyChosen = onDifficultyChosen;
        difficultySelect.Navigate();
    }

    public void PopUpMissions()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        missions.Navigate();
    }

    public void PopUpEventMissions(string eventMissionGroupID)
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        eventMissions.SetMissionGroupID(eventMissionGroupID);
        eventMissions.Navigate();
    }

    public void PopupCredits()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        credits.Navigate();
    }

    public void PopupSettings()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        settings.Navigate();
    }

    public void PopUpInsectCollection()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        insectCollection.Navigate();
    }

    public void PopUpOffCanvasPanel()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        offCanvasPanel.Navigate();
    }

    public void PopUpPromoEvents()
    {
        uiSound.PlaySound(UISFX.ScreenChange);
        promoEvents.Navigate();
    }

    #endregion Popups

    /// <summary>
    /// Turns off every overlay, with no exceptions, unlike DisplayPopupPage, which keeps one on.
    /// </summary>
    public void HideAllPopup()
    {
        foreach (GameObject go in overlayPages)
        {
            go.SetActive(false);
        }
    }
    
    public void DisplayPage(GameObject page)
    {
        // Passing null, or an object not in the list, turns every normal page off.
        foreach (GameObject go in allPages)
        {
            go.SetActive(go == page);
        }
    }

    public void DisplayPopupPage(GameObject overlayPage)
    {
        // Passing null, as Start does, turns every overlay off.
        foreach (GameObject go in overlayPages)
        {
            go.SetActive(go == overlayPage);
        }
    }

    private void LoadSinglePlayerStage(StageData d, DifficultyLevel difficulty, BoostItemData[] useBoosts)
    {
        GameManager.instance.LoadStage(d, difficulty, useBoosts);
    }

	public void NavigateToPreLaunchAfterStageSelect(StageData selectedStage)
	{

	}

    #region check enter popups    

    private static bool hasShowNews = false;

    /// <summary>
    /// The regular login bonus, when due, is shown first; event bonuses follow in both branches.
    /// </summary>
    private void CheckToShowLoginBonus(System.Action OnClosed)
    {
		PlayerLoginBonusData playerLoginBonusData = PlayerData.Instance.GetPlayerLoginBonusData();
		if (playerLoginBonusData.HasRegularLoginBonusReward)
		{
			PopupLoginBonus(playerLoginBonusData.achievedOrder, () =>
			{
				CheckToShowNextLoginBonusEvent(playerLoginBonusData, OnClosed);
			});
		}
		else
		{
			CheckToShowNextLoginBonusEvent(playerLoginBonusData, OnClosed);
		}
    }

	/// <summary>
	/// Calls itself again after each event popup closes, so OnClosed runs only once
	/// HasBonusEventToShow reports false.
	/// </summary>
	private void CheckToShowNextLoginBonusEvent(PlayerLoginBonusData playerLoginBonusData, System.Action OnClosed)
    {
		if (playerLoginBonusData.HasBonusEventToShow)
		{
			PopupLoginBonusEvent(playerLoginBonusData.GetFirstUnShownEvent(), () => CheckToShowNextLoginBonusEvent(playerLoginBonusData, OnClosed));
			return;
		}
		OnClosed.Invoke();
    }

    private void CheckPlayerLevelUpReward(System.Action OnClosed)
    {
        // The reward is stored as a JSON list of JSON strings; for example, a list of two strings
        // becomes two LevelUpRewardData popups, shown in order.
        string levelupRewardStr = PlayerPrefs.GetString("LevelUpReward");
        if(string.IsNullOrEmpty(levelupRewardStr))
        {
            OnClosed.Invoke();
        }
        else
        {
            // The key is removed before the popups open, so a later menu load will not show the
            // same rewards again.
            PlayerPrefs.DeleteKey("LevelUpReward");
            var playerLevelupRewardJsons = JsonMapper.ToObject<List<string>>(levelupRewardStr);
            List<LevelUpRewardData> playerLevelupRewards = playerLevelupRewardJsons.Select((json) => JsonMapper.ToObject<LevelUpRewardData>(json)).ToList();
            ShowPlayerLevelUpReward(playerLevelupRewards, 0, OnClosed);
        }
    }

    /// <summary>
    /// Shows one reward and recurses from its close callback; with three rewards, indexes 0, 1 and
    /// 2 are shown and then OnClosed runs. The list must have at least one entry.
    /// </summary>
    private void ShowPlayerLevelUpReward(List<LevelUpRewardData> levelUpRewards, int showingIndex, System.Action OnClosed)
    {
        LevelUpPopup.Create(levelUpRewards[showingIndex], (obj) =>
        {
            if(showingIndex < levelUpRewards.Count - 1)
            {
                ShowPlayerLevelUpReward(levelUpRewards, showingIndex + 1, OnClosed);
            }
            else
            {
                OnClosed.Invoke();
            }
        });
    }

    private void ShowRankAchievedTheFirstTimes(string leaderboardShortCode, NewHighScoreMessage._LeaderboardRankDetails rankChangeDetail, System.Action OnClosed)
    {
        // Falls back to "Tank_Type10" when the player's TankConfig matches no tank.
        TankBasicData tankData = UnitSettingsDatabase.instance.GetTank(PlayerData.Instance.TankConfig);
        if(tankData == null)
        {
            tankData = UnitSettingsDatabase.instance.GetTank("Tank_Type10");
        }

		string eventNameLocalized = Language.Get(Constants.ExtractEventNameFromLeaderboardShortcode(leaderboardShortCode), LocalizationSheet.Event);
        // Used when there is no previous rank (GlobalFrom is null); only the new rank GlobalTo
        // goes into the text. The change is marked seen only once the dialog closes, and the chain
        // continues after that.
        DialogPopup.Create(Language.Get("RankingAchievedHeader"), string.Format(Language.Get("RankingAchievedBody"), eventNameLocalized, tankData.GetLocalizedName(), rankChangeDetail.GlobalTo.Value), Language.Get("Ok"), true, (obj) => 
		{
			GameSparksManager.MarkRankchangeSeen();
            OnClosed.Invoke();
        });
    }

    private void ShowRankChange(string leaderboardShortCode, NewHighScoreMessage._LeaderboardRankDetails rankChangeDetail, System.Action OnClosed)
    {
        TankBasicData tankData = UnitSettingsDatabase.instance.GetTank(PlayerData.Instance.TankConfig);
        if (tankData == null)
        {
            tankData = UnitSettingsDatabase.instance.GetTank("Tank_Type10");
        }

		string eventNameLocalized = Language.Get(Constants.ExtractEventNameFromLeaderboardShortcode(leaderboardShortCode), LocalizationSheet.Event);
        // Same as the first-rank dialog, but the text also gets the previous rank, GlobalFrom, as
        // its fourth argument.
        DialogPopup.Create(Language.Get("RankingChangedHeader"), string.Format(Language.Get("RankingChangedBody"), eventNameLocalized, tankData.GetLocalizedName(), rankChangeDetail.GlobalTo.Value, rankChangeDetail.GlobalFrom.Value), Language.Get("Ok"), true, (obj) =>
        {
            GameSparksManager.MarkRankchangeSeen();
            OnClosed.Invoke();
        });
    }

    /// <summary>
    /// With no pending rank change the chain goes straight on; otherwise GlobalFrom decides between
    /// the first-rank dialog and the rank-changed dialog.
    /// </summary>
    private void CheckRankChange(System.Action OnClosed)
    {
        if(GameSparksManager.RankChangeDetail != null)
        {
            if ( ! GameSparksManager.RankChangeDetail.GlobalFrom.HasValue )
            {
                ShowRankAchievedTheFirstTimes(GameSparksManager.RankChangeLeaderboardShortCode, GameSparksManager.RankChangeDetail, OnClosed);
            }
            else
            {
                ShowRankChange(GameSparksManager.RankChangeLeaderboardShortCode, GameSparksManager.RankChangeDetail, OnClosed);
            }
        }
        else
        {
            OnClosed.Invoke();
        }
    }

    #endregion
}
