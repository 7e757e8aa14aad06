/*
 * One row in the stage list for the area set by areaIx. It shows that area's standard stage name,
 * description and star total, and reports taps through a callback. Setup runs lazily on the first
 * use of StandardStage or UpdateDisplay.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class StageSelectListRow : MonoBehaviour {
	[Tooltip("Set in inspector")]
	public int areaIx;

	// ui stuff
	public Text label;
	public Text desc;
	public RawImage image;
	public Toggle toggle;
	public Image starOff;
	public Image starOn;
	public Text starCount;

	StageData _standardStage;

	Action<StageSelectListRow> onButtonTapCallback;

	StageData[] possibleStages;

	bool initialized = false;

	public StageData StandardStage {
		get {
			if (!initialized) { Initialize(); }
			return _standardStage;
		}
	}

	/// <summary>
	/// Joins the parent's ToggleGroup so that one row is on at a time, and takes the area's first
	/// stage shown in stage select with no set difficulty. If none matches, the standard stage
	/// stays null.
	/// </summary>
	void Initialize() {
		initialized = true;
		toggle.group = GetComponentInParent<ToggleGroup>();
		toggle.onValueChanged.AddListener(OnTap);
		possibleStages = StagesDatabase.instance.GetStagesByAreaIx(areaIx);
		for (int i = 0; i < possibleStages.Length; i++) {
			if (possibleStages[i].showInStageSelect && possibleStages[i].forDifficulty == DifficultyLevel.Undefined) {
				_standardStage = possibleStages[i];
				break;
			}
		}
	}

	void OnTap(bool onValue) {
		// these toggle calls are weird, there's one for the toggle going off and one for it going on
		if (onValue == true) {
			if (onButtonTapCallback != null) {
				onButtonTapCallback.Invoke(this);
			}
		}
	}

	public void UpdateDisplay(Action<StageSelectListRow> onClickCallback) {
		if (!initialized) {
			Initialize();
		}
		onButtonTapCallback = onClickCallback;
		// update display
		if (desc != null) {
			desc.text = _standardStage.GetLocalizedStageDescription();
		}
		if (label != null) {
			label.text = _standardStage.GetLocalizedStageName();
		}
		// Stars are summed over all difficulties, with null records counting 0, so 3, 2 and none
		// give 5. Any total above zero shows the filled star.
		if ((starOn != null && starOff != null) || starCount != null) {
			PersonalHighscore[] highscores = PlayerData.Instance.GetHighscores(areaIx);
			int totalStars = 0;
			for (int i = 0; i < highscores.Length; i++) {
				totalStars += highscores[i] == null ? 0 : highscores[i].stars;
			}
			if (starCount != null) {
				starCount.text = totalStars.ToString();
			}
			if (starOn != null && starOff != null) {
				starOn.gameObject.SetActive(totalStars > 0);
				starOff.gameObject.SetActive(totalStars == 0);
			}
		}
	}
}
