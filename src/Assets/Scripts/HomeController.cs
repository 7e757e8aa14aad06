/*
 * Runs a stage-select home page made of a zoomable map of stage rows, a detail view for the
 * selected stage, and buttons for zoom, difficulty and missions. The static fields keep the last
 * chosen area index and difficulty. They are stored in PlayerPrefs, as are the map's position and
 * scale, which Awake restores and OnDisable saves. UpdateDisplay refreshes every row and picks a
 * default row, with a flag that makes OnStageRowTapped ignore calls made while it runs. Real taps
 * change the selection and lower the difficulty to the highest one the player has unlocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class HomeController : NavigationPage {
	[Header("Buttons")]
	[SerializeField] private Button zoomOutBtn;
	[SerializeField] private Button zoomInBtn;
	[SerializeField] private Button selectDifficultyBtn;
	[SerializeField] private Button selectMissionBtn;

	[Header("Map")]
	[SerializeField] private RectTransform mapContentTransform;

	[Header("List")]
	[SerializeField] private ToggleGroup listRowToggleGroup;

	[Header("Selected Stage details")]
	public SelectedStageStatsView selectedStageDetail;

	/// <summary>
	/// Undefined becomes Easy in UpdateDisplay, but Awake always overwrites it with a clamped saved
	/// value first.
	/// </summary>
	public static DifficultyLevel lastUISelectedDifficulty = DifficultyLevel.Undefined;
	/// <summary>
	/// A value of -1 means no area is chosen, so UpdateDisplay falls back to the first row.
	/// </summary>
	public static int lastUISelectedAreaIX = 0;

	UISound uiSound = null;

	/// <summary>
	/// Stays true for the whole of UpdateDisplay so that setting toggles from code is not handled
	/// as a player tap.
	/// </summary>
	bool _ignoreToggleChanges = false;

	protected override void Awake() {
		lastUISelectedAreaIX = PlayerPrefs.GetInt("LastUISelectedAreaIX", -1);
		int loadedDifficulty = PlayerPrefs.GetInt("LastUISelectedDifficulty", -1);
		// A missing key reads as -1 and is clamped to 0; a stored 7 would become 4.
		loadedDifficulty = Mathf.Clamp(loadedDifficulty, 0, 4);
		lastUISelectedDifficulty = (DifficultyLevel)loadedDifficulty;
		base.Awake();
		zoomOutBtn.onClick.AddListener(ZoomOut);
		zoomInBtn.onClick.AddListener(ZoomIn);
		selectDifficultyBtn.onClick.AddListener(() => MenusManager.instance.PopupDifficulty(OnPopupChangeDifficulty));
		selectMissionBtn.onClick.AddListener(OnSelectMissionBtnTap);

		Vector2 mapAnchor = mapContentTransform.anchoredPosition;
		Vector3 mapScale = mapContentTransform.localScale;
		// With no saved values the map starts at the origin with scale 1.
		mapAnchor.x = PlayerPrefs.GetFloat("AreaMapPosX", 0);
		mapAnchor.y = PlayerPrefs.GetFloat("AreaMapPosY", 0);
		mapContentTransform.anchoredPosition = mapAnchor;
		float scaleFactor = PlayerPrefs.GetFloat("AreaMapScale", 1f);
		mapScale.Set(scaleFactor, scaleFactor, scaleFactor);
		mapContentTransform.localScale = mapScale;
	}

	protected override void NavigateToSelf() {
		MenusManager.instance.DisplayPage(gameObject);
		UpdateDisplay();
	}

	void OnSelectMissionBtnTap() {
		// Only the first running event that has a mission group is offered. The dialog lets the
		// player choose between that event's missions and the normal missions.
		if (GameManager.instance.runningPromoEventIds.Count > 0) {
			string evnMissionGroupID = null;
			foreach (var evnId in GameManager.instance.runningPromoEventIds) {
				var evn = PromoEventsDatabase.instance.GetPromoEvent(evnId);
				if (!string.IsNullOrEmpty(evn.missionGroupID)) {
					evnMissionGroupID = evn.missionGroupID;
					break;
				}
			}
			if (!string.IsNullOrEmpty(evnMissionGroupID)) {
				DialogPopup.Create(Language.Get("EventOrNormalMissionsTitle", LocalizationSheet.MenuUnity),
					Language.Get("EventOrNormalMissionsMsg", LocalizationSheet.MenuUnity),
					Language.Get("EventOrNormalAnswer1", LocalizationSheet.MenuUnity),
					Language.Get("EventOrNormalAnswer2", LocalizationSheet.MenuUnity),
					true, p => MenusManager.instance.PopUpEventMissions(evnMissionGroupID), p => MenusManager.instance.PopUpMissions());
				return;
			}
		}
		MenusManager.instance.PopUpMissions();
	}

	public void OnDifficultyChanged(DifficultyLevel newDifficulty) {
		PlayerPrefs.SetInt("LastUISelectedDifficulty", (int)newDifficulty);
		PlayerPrefs.Save();
		lastUISelectedDifficulty = newDifficulty;
	}

	/// <summary>
	/// Unlike OnDifficultyChanged, this also redraws the detail view for the row whose areaIx
	/// matches the stored area. If several rows match, the last one wins.
	/// </summary>
	private void OnPopupChangeDifficulty(DifficultyLevel newDifficulty) {
		PlayerPrefs.SetInt("LastUISelectedDifficulty", (int)newDifficulty);
		PlayerPrefs.Save();
		lastUISelectedDifficulty = newDifficulty;
		StageSelectListRow tappedRow = null;
		StageSelectListRow[] rows = mapContentTransform.GetComponentsInChildren<StageSelectListRow>(true);
		for (int i = 0; i < rows.Length; i++) {
			if (lastUISelectedAreaIX == rows[i].areaIx) {
				tappedRow = rows[i];
			}
		}
		selectedStageDetail.UpdateDisplay(tappedRow.StandardStage, tappedRow.areaIx, (Texture2D)tappedRow.image.texture, lastUISelectedDifficulty);
	}

	void OnEnable() {
		PlayerData.Instance.OnDataReceivedFromServer += UpdateDisplay;
	}

	void OnDisable() {
		PlayerData.Instance.OnDataReceivedFromServer -= UpdateDisplay;

		// Only the x scale is saved, because zooming always changes all three axes by the same
		// amount.
		PlayerPrefs.SetFloat("AreaMapPosX", mapContentTransform.anchoredPosition.x);
		PlayerPrefs.SetFloat("AreaMapPosY", mapContentTransform.anchoredPosition.y);
		PlayerPrefs.SetFloat("AreaMapScale", mapContentTransform.localScale.x);
		PlayerPrefs.Save();
	}

	void Start() {
		if (FindObjectOfType<UISound>() != null) {
			uiSound = FindObjectOfType<UISound>();
		} else {
			Debug.LogError("UISound not found.\n");
		}
	}

	void ZoomOut() {
		// The check runs before each 0.1 step, so the scale can end up past its limit. From 0.5,
		// ZoomOut gives 0.4; from 1.0, ZoomIn gives 1.1 because 1 > 1 is false.
		if (mapContentTransform.localScale.x < .5f) {
			return;
		}
		mapContentTransform.localScale -= Vector3.one * .1f;
	}
	void ZoomIn() {
		if (mapContentTransform.localScale.x > 1) {
			return;
		}
		mapContentTransform.localScale += Vector3.one * .1f;
	}

	void UpdateDisplay() {
		_ignoreToggleChanges = true;
		StageSelectListRow defaultStageRow = null;
		StageSelectListRow[] rows = mapContentTransform.GetComponentsInChildren<StageSelectListRow>(true);
		// A saved area that matches no row is reset, so a stale PlayerPrefs value still produces a
		// selection.
		if (System.Array.Find(rows, r => r.areaIx == lastUISelectedAreaIX) == null) {
			lastUISelectedAreaIX = -1;
		}
		for (int i = 0; i < rows.Length; i++) {
			rows[i].UpdateDisplay(OnStageRowTapped);
			if (lastUISelectedAreaIX == -1) {
				defaultStageRow = rows[i];
				rows[i].toggle.isOn = true;
				// Storing the first row's mapAreaIx means later rows are matched by the areaIx
				// comparison below and are not chosen as well.
				lastUISelectedAreaIX = rows[i].StandardStage.mapAreaIx;
			} else if (lastUISelectedAreaIX == rows[i].areaIx) {
				defaultStageRow = rows[i];
				rows[i].toggle.isOn = true;
			}
		}
		// This makes sure the detail view never receives Undefined.
		if (lastUISelectedDifficulty == DifficultyLevel.Undefined) {
			lastUISelectedDifficulty = DifficultyLevel.Easy;
		}
		selectedStageDetail.gameObject.SetActive(true);
		selectedStageDetail.UpdateDisplay(defaultStageRow.StandardStage, defaultStageRow.areaIx, (Texture2D)defaultStageRow.image.texture, lastUISelectedDifficulty);
		_ignoreToggleChanges = false;
	}

	private void OnStageRowTapped(StageSelectListRow row) {
		if (_ignoreToggleChanges) {
			return;
		}
		uiSound.PlaySound(UISFX.ButtonPress);
		// The tutorial stage does not change the selection. Instead it asks whether to replay, and
		// only the second answer's callback loads the Prologue scene, replacing the current one.
		if (row.StandardStage.id == "tutorial_stage0") {
			DialogPopup.Create(Language.Get("ReplayTutorialTitle", LocalizationSheet.SelectStageUI),
				Language.Get("ReplayTutorialMessage", LocalizationSheet.SelectStageUI),
				Language.Get("No", LocalizationSheet.CommonStrings),
				Language.Get("Yes", LocalizationSheet.CommonStrings),
				true, null, p => { SceneManager.LoadScene("Prologue", LoadSceneMode.Single); });
		}else {
			lastUISelectedAreaIX = row.StandardStage.mapAreaIx;
			PlayerPrefs.SetInt("LastUISelectedAreaIX", lastUISelectedAreaIX);
			PlayerPrefs.Save();
			DifficultyLevel maxDiffLvlUnlocked = PlayerData.Instance.GetMaxDifficultyUnlocked(lastUISelectedAreaIX);
			// This lowers the remembered difficulty to the highest level unlocked for the new
			// area; for example, Hard drops to Easy if only Easy is unlocked.
			if (lastUISelectedDifficulty > maxDiffLvlUnlocked) {
				lastUISelectedDifficulty = maxDiffLvlUnlocked;
				PlayerPrefs.SetInt("LastUISelectedDifficulty", (int)lastUISelectedDifficulty);
				PlayerPrefs.Save();
			}
			if (selectedStageDetail != null) {
				selectedStageDetail.gameObject.SetActive(true);
				selectedStageDetail.UpdateDisplay(row.StandardStage, row.areaIx, (Texture2D)row.image.texture, lastUISelectedDifficulty);
			}
		}
	}

	/// <summary>
	/// Hides the detail view without changing the stored selection.
	/// </summary>
	void Clear() {
		if (selectedStageDetail != null) {
			selectedStageDetail.gameObject.SetActive(false);
		}
	}
}
