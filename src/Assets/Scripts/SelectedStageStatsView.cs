/*
 * Shows a selected stage's title, description and thumbnail with a row of difficulty toggles, and
 * under the chosen difficulty its best score and up to three stars. Awake pairs each toggle with
 * its display panel, wires toggles 0 to 4 to Easy through Hell, and clones the star prefabs into
 * each panel. UpdateDisplay and toggle taps both end in UpdateHighscoreDisplay, which sets the
 * toggles itself and so suppresses their change events while it runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectedStageStatsView : MonoBehaviour {

	[SerializeField] private Toggle[] difficultyToggles;

	[SerializeField] private GameObject[] difficultyDisps;

	[SerializeField] private Text stageTitle;

	[SerializeField] private Text stageDetails;

	[SerializeField] private RawImage stageThumbnail;

	[SerializeField] private GameObject starOnPrefab;
	[SerializeField] private GameObject starOffPrefab;

	struct SelectedStageStatsView_DiffDisp {
		public Toggle toggle;
		public GameObject display;

		public Transform starsOnGrid;
		public Transform starsOffGrid;

		public Text score;
	}

	private SelectedStageStatsView_DiffDisp[] _diffBtnsStructAry;
	private HomeController _stageSelectCtrl;
	private StageData _stageData;
	private int _areaIx;

	/// <summary>
	/// Set while UpdateHighscoreDisplay assigns toggle.isOn, because that assignment raises
	/// onValueChanged. Without it, the change would be reported back to HomeController as a
	/// difficulty change and the view would redraw recursively.
	/// </summary>
	private bool _ignoreToggleChanges = false;

	private const int numStars = 3;

	void SelectDifficulty(DifficultyLevel dff) {
		if (_ignoreToggleChanges) { return; }
		FindObjectOfType<HomeController>().OnDifficultyChanged(dff);
		UpdateHighscoreDisplay(_areaIx, dff);
	}

	void Awake() {
		// The prefabs stay in the scene as hidden templates; only the clones made below are
		// activated.
		starOnPrefab.SetActive(false);
		starOffPrefab.SetActive(false);
		_stageSelectCtrl = GetComponentInParent<HomeController>();
		// difficultyToggles needs at least as many entries as difficultyDisps, and the listener
		// lines need at least five. Each display needs children named StarsOn, StarsOff and
		// ScoreText.
		_diffBtnsStructAry = new SelectedStageStatsView_DiffDisp[difficultyDisps.Length];
		for (int i = 0; i < difficultyDisps.Length; i++) {
			_diffBtnsStructAry[i].toggle = difficultyToggles[i].GetComponentInChildren<Toggle>();
			_diffBtnsStructAry[i].display = difficultyDisps[i];
			_diffBtnsStructAry[i].starsOnGrid = difficultyDisps[i].transform.Find("StarsOn");
			_diffBtnsStructAry[i].starsOffGrid = difficultyDisps[i].transform.Find("StarsOff");
			_diffBtnsStructAry[i].score = difficultyDisps[i].transform.Find("ScoreText").GetComponent<Text>();
		}
		_diffBtnsStructAry[0].toggle.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) SelectDifficulty(DifficultyLevel.Easy); });
		_diffBtnsStructAry[1].toggle.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) SelectDifficulty(DifficultyLevel.Normal); });
		_diffBtnsStructAry[2].toggle.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) SelectDifficulty(DifficultyLevel.Hard); });
		_diffBtnsStructAry[3].toggle.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) SelectDifficulty(DifficultyLevel.Cruel); });
		_diffBtnsStructAry[4].toggle.onValueChanged.AddListener(delegate (bool isOn) { if (isOn) SelectDifficulty(DifficultyLevel.Hell); });

		// Instantiate stars
		for (int i = 0; i < _diffBtnsStructAry.Length; i++) {
			for (int j = 0; j < numStars; j++) {
				Instantiate(starOnPrefab, _diffBtnsStructAry[i].starsOnGrid, false).SetActive(true);
				Instantiate(starOffPrefab, _diffBtnsStructAry[i].starsOffGrid, false).SetActive(true);
			}
		}
	}

	public void UpdateDisplay(StageData standardStage, int areaIx, Texture2D thumbTexture, DifficultyLevel diff) {
		if (thumbTexture != null && stageThumbnail != null) {
			stageThumbnail.texture = thumbTexture;
		}
		if (stageDetails != null) {
			stageDetails.text = standardStage.GetLocalizedStageDescription();
		}
		if (stageTitle != null) {
			stageTitle.text = standardStage.GetLocalizedStageName();
		}

		_areaIx = areaIx;
		_stageData = standardStage;

		UpdateHighscoreDisplay(areaIx, diff);
	}

	/// <summary>
	/// A toggle is usable when its index is at most the highest unlocked difficulty, and the enum's
	/// integer value serves as the toggle index. For example, if 2 is unlocked and diff is 1,
	/// toggles 0 to 2 are interactable, and only toggle 1 is on with its panel shown.
	/// </summary>
	private void UpdateHighscoreDisplay(int areaIx, DifficultyLevel diff) {
		_ignoreToggleChanges = true;
		PersonalHighscore[] highscores = PlayerData.Instance.GetHighscores(areaIx);
		DifficultyLevel unlockedDiff = PlayerData.Instance.GetMaxDifficultyUnlocked(areaIx);
		// make sure we have the correct number of PersonalHighscore objects to match the number of buttons
		if (highscores.Length == _diffBtnsStructAry.Length) {
			for (int i = 0; i < _diffBtnsStructAry.Length; i++) {
				bool enableThisButton = i <= (int)unlockedDiff;
				_diffBtnsStructAry[i].toggle.interactable = enableThisButton;
				_diffBtnsStructAry[i].toggle.isOn = enableThisButton && (int)diff == i;
				_diffBtnsStructAry[i].display.SetActive(enableThisButton && (int)diff == i);
				// A difficulty with no record shows dashes and three empty stars.
				if (highscores[i] == null) {
					_diffBtnsStructAry[i].score.text = "-------";
					for (int j = 0; j < numStars; j++) {
						_diffBtnsStructAry[i].starsOffGrid.GetChild(j).GetComponent<Graphic>().enabled = true;
						_diffBtnsStructAry[i].starsOnGrid.GetChild(j).GetComponent<Graphic>().enabled = false;
					}
				} else {
					PersonalHighscore hscore = highscores[i];
					_diffBtnsStructAry[i].score.text = hscore.score.ToString();
					// With 2 stars, filled children 0 and 1 and empty child 2 are shown.
					for (int j = 0; j < numStars; j++) {
						_diffBtnsStructAry[i].starsOffGrid.GetChild(j).GetComponent<Graphic>().enabled = j >= hscore.stars;
						_diffBtnsStructAry[i].starsOnGrid.GetChild(j).GetComponent<Graphic>().enabled = j < hscore.stars;
					}
				}
			}
		} else {
			// well this should never happen
		}
		_ignoreToggleChanges = false;
	}
}
