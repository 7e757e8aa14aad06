/*
 * Popup for picking a difficulty for the stage of the last selected area. Awake caches each
 * button's children, wires toggles 0 to 4 to Easy through Hell, and gives every button three lit
 * and three unlit star clones. NavigateToSelf opens the popup and redraws it from HomeController's
 * static area and difficulty. Accept passes the chosen level to onDifficultyChosen, and accept and
 * close both clear that callback and the popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DifficultySelectController : NavigationPage
{
    /// <summary>
    /// Child references of one difficulty button, looked up once in Awake.
    /// </summary>
    private struct StageSelectDetailedView_DifficultyBtn
    {
        public Toggle button;
        public Transform starsOnGrid;
        public Transform starsOffGrid;
        public Text score;
    }

    [SerializeField]
    [Header("Buttons")]
    Button closeBtn;

    [SerializeField]
    Button acceptBtn;

    [SerializeField]
    [Header("Other References")]
    GameObject[] difficultyToggleBtns;

    [SerializeField]
    Text stageTitle;

    [SerializeField]
    Text stageDetails;

    [SerializeField]
    GameObject starOnPrefab;

    [SerializeField]
    GameObject starOffPrefab;

    StageSelectDetailedView_DifficultyBtn[] _diffBtnsStructAry;

    HomeController _stageSelectCtrl;

    DifficultyLevel _selectedDifficulty;

    const int numStars = 3;

    /// <summary>
    /// Cleared after accept or close, so it fires at most once per opening and must be assigned
    /// again before each one.
    /// </summary>
    public Action<DifficultyLevel> onDifficultyChosen;

    protected override void Awake()
    {
        closeBtn.onClick.AddListener(OnCloseBtnTap);
        acceptBtn.onClick.AddListener(OnAcceptBtnTap);

        // hide prefabs at runtime
        starOnPrefab.SetActive(false);
        starOffPrefab.SetActive(false);

        // cache reference from navigator
        _stageSelectCtrl = GetComponentInParent<HomeController>();

        // fill cached difficulty buttons UI
        _diffBtnsStructAry = new StageSelectDetailedView_DifficultyBtn[difficultyToggleBtns.Length];
        for(int i = 0; i < difficultyToggleBtns.Length; i++)
        {
            _diffBtnsStructAry[i].button = difficultyToggleBtns[i].GetComponentInChildren<Toggle>();
            // Results are stored unchecked, so each button needs a Toggle child and direct
            // children named StarsOn, StarsOff and Score.
            _diffBtnsStructAry[i].starsOnGrid = difficultyToggleBtns[i].transform.Find("StarsOn");
            _diffBtnsStructAry[i].starsOffGrid = difficultyToggleBtns[i].transform.Find("StarsOff");
            _diffBtnsStructAry[i].score = difficultyToggleBtns[i].transform.Find("Score").GetComponent<Text>();
        }

        // Hookup toggle button callbacks
		_diffBtnsStructAry[0].button.onValueChanged.AddListener( (bool isOn) => {
			// Only a toggle turning on records its level; indexes 0 to 4 are used directly, so at
			// least five buttons are required.
			if (isOn) {
                _selectedDifficulty = DifficultyLevel.Easy;
            }
		});
		_diffBtnsStructAry[1].button.onValueChanged.AddListener( (bool isOn) => {
			if (isOn) {
                _selectedDifficulty = DifficultyLevel.Normal;
            }
		});
		_diffBtnsStructAry[2].button.onValueChanged.AddListener( (bool isOn) => {
			if (isOn) {
                _selectedDifficulty = DifficultyLevel.Hard;
            }
		});
		_diffBtnsStructAry[3].button.onValueChanged.AddListener( (bool isOn) => {
			if (isOn) {
                _selectedDifficulty = DifficultyLevel.Cruel;
            }
		});
		_diffBtnsStructAry[4].button.onValueChanged.AddListener( (bool isOn) => {
			if (isOn) {
                _selectedDifficulty = DifficultyLevel.Hell;
            }
		});
        

        // fill stars for each difficulty
        for (int d = 0; d < _diffBtnsStructAry.Length; d++)
        {
            for (int i = 0; i < numStars; i++)
            {
                // Passing false keeps the clone's transform local to the grid; the clone is
                // activated because its prefab was deactivated.
                Instantiate(starOnPrefab, _diffBtnsStructAry[d].starsOnGrid, false).SetActive(true);
                Instantiate(starOffPrefab, _diffBtnsStructAry[d].starsOffGrid, false).SetActive(true);
            }
        }
    }

    protected override void NavigateToSelf()
    {
        MenusManager.instance.DisplayPopupPage(gameObject);
        _selectedDifficulty = HomeController.lastUISelectedDifficulty;
        UpdateDisplay(HomeController.lastUISelectedAreaIX, _selectedDifficulty);
    }

    void OnAcceptBtnTap()
    {
        if (onDifficultyChosen != null)
        {
            onDifficultyChosen(_selectedDifficulty);
        }
        onDifficultyChosen = null;
        MenusManager.instance.DisplayPopupPage(null);
    }

    void OnCloseBtnTap()
    {
        onDifficultyChosen = null;
        MenusManager.instance.DisplayPopupPage(null);
    }

    /// <summary>
    /// Displays information about the Stage for the given area ix.
    /// </summary>
    /// <param name="areaIx"></param>
    void UpdateDisplay(int areaIx, DifficultyLevel diff)
    {
        StageData stage = StagesDatabase.instance.GetStandardStageForAreaIx(areaIx);
        if (stageDetails != null)
        {
            stageDetails.text = stage.GetLocalizedStageDescription();
        }
        if (stageTitle != null)
        {
            stageTitle.text = stage.GetLocalizedStageName();
        }

        // display the progress of highest difficulty beaten
        PersonalHighscore[] highscores = PlayerData.Instance.GetHighscores(areaIx);
        DifficultyLevel maxUnlocked = PlayerData.Instance.GetMaxDifficultyUnlocked(areaIx);
        // Buttons refresh only with one highscore slot per button; otherwise they keep their
        // previous state.
        if (highscores.Length == _diffBtnsStructAry.Length)
        {
            for (int d = 0; d < _diffBtnsStructAry.Length; d++)
            {
                // Index d is compared with the max unlocked level's integer value. With 2, buttons
                // 0 to 2 are interactable, and only the one matching diff turns on; its listener
                // then writes _selectedDifficulty again.
                bool isAvailable = d <= (int)maxUnlocked;
                _diffBtnsStructAry[d].button.interactable = isAvailable;
                _diffBtnsStructAry[d].button.isOn = isAvailable && (int)diff == d;

                if (highscores[d] == null) {
                    _diffBtnsStructAry[d].score.text = "-------";
                    for (int i = 0; i < numStars; i++)
                    {
                        _diffBtnsStructAry[d].starsOffGrid.GetChild(i).GetComponent<Graphic>().enabled = true;
                        _diffBtnsStructAry[d].starsOnGrid.GetChild(i).GetComponent<Graphic>().enabled = false;
                    }
                }
                else
                {
                    PersonalHighscore h = highscores[d];
                    _diffBtnsStructAry[d].score.text = h.score.ToString();
                    for (int i = 0; i < numStars; i++)
                    {
                        // Example: h.stars = 2 lights stars 0 and 1 and leaves star 2 unlit.
                        _diffBtnsStructAry[d].starsOffGrid.GetChild(i).GetComponent<Graphic>().enabled = i >= h.stars;
                        _diffBtnsStructAry[d].starsOnGrid.GetChild(i).GetComponent<Graphic>().enabled = i < h.stars;
                    }
                }
            }
        }
    }
}
