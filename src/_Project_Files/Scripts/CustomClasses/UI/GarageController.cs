/*
 * Garage page: shows the player's tank with its name, description and radar stats, lets the player
 * step through tank buttons whose GameObject names are tank ids, and manages three skill slots.
 * NavigateToSelf loads the saved tank id and selects the matching button. Every selection goes
 * through ChangeTarget, which stores the id and saves to the server. Each skill button opens a
 * MenusManager popup whose callback stores the chosen group ID, refreshes that button and saves.
 * OnStartDown switches to single-player and passes the game start page's stage, difficulty and
 * boosts on to LoadStage.
 */
using UnityEngine;
using UnityEngine.UI;

public class GarageController : NavigationPage
{
	public Button[] targetButtons;
	public GarageTankPreviewController previewController;

	[SerializeField]
	RadarGraph radarGraph = null;

	[SerializeField]
	[Header("Skill buttons")]
	Button attackSkillButton;
	[SerializeField]
	Button defenseSkillButton;
	[SerializeField]
	Button utilitySkillButton;

	[SerializeField]
	Text tankName;
	[SerializeField]
	Text tankDesc;

	GarageCamera cameraObject;
	/// <summary>
	/// Null until a button is selected. GetButtonIx then returns -1, which the left and right
	/// handlers rely on.
	/// </summary>
	Button currentTarget;
	[System.NonSerialized]
	TankBasicData currentTank;

	// Use this for initialization
	void Start ()
	{
		cameraObject = FindObjectOfType<GarageCamera>();
		Canvas parentCanvas = FindObjectOfType<Canvas>();

		if (previewController == null)
		{
			previewController = FindObjectOfType<GarageTankPreviewController>();
		}
		if (radarGraph == null)
		{
			radarGraph = gameObject.GetComponentInChildren<RadarGraph>(true);
		}

		// Listeners are added in Start, so the skill buttons don't react before this object's
		// first frame.
		attackSkillButton.onClick.AddListener(OnAttackSkillButtonTap);
		defenseSkillButton.onClick.AddListener(OnDefenseSkillButtonTap);
		utilitySkillButton.onClick.AddListener(OnUtilitySkillButtonTap);
	}

	protected override void NavigateToSelf()
	{
		MenusManager.instance.DisplayPage(this.gameObject);

		// get tank of player by gamesparks id
		var tankId = PlayerData.Instance.TankConfig;
		// An empty id, or one not in the tank dictionary, falls back to a fixed default id.
		if (string.IsNullOrEmpty(tankId) || (!UnitSettingsDatabase.instance.tanks_dict.ContainsKey(tankId)))
		{
			tankId = "Tank_Type10";
		}
		currentTank = UnitSettingsDatabase.instance.GetTank(tankId);

		// The view is drawn here as well because ChangeTarget returns early when no button is
		// named after the tank id.
		DrawStatusView(currentTank);
		//update selection
		ChangeTarget(GetButtonForTankID(currentTank.id));

		// update skill display
		OnAttackSkillChanged(PlayerData.Instance.GetAttackSkill());
		OnDefenseSkillChanged(PlayerData.Instance.GetDefenseSkill());
		OnUtilitySkillChanged(PlayerData.Instance.GetUtilitySkill());
	}

	void OnAttackSkillButtonTap()
	{
		FindObjectOfType<MenusManager>().PopupChangeSkill(SkillCategoryType.offensive, OnAttackSkillChanged);
	}

	void OnDefenseSkillButtonTap()
	{
		FindObjectOfType<MenusManager>().PopupChangeSkill(SkillCategoryType.defensive, OnDefenseSkillChanged);
	}

	void OnUtilitySkillButtonTap()
	{
		FindObjectOfType<MenusManager>().PopupChangeSkill(SkillCategoryType.utility, OnUtilitySkillChanged);
	}

	void OnAttackSkillChanged(SkillData newSkill)
	{
		if (newSkill != null)
		{
			PlayerData.Instance.AttackSkillGrp = newSkill.groupID;
		}
		UpdateSkillDisplay(attackSkillButton.transform, newSkill);
		PlayerData.Instance.SaveToServer();
	}

	void OnDefenseSkillChanged(SkillData newSkill)
	{
		if (newSkill != null)
		{
			PlayerData.Instance.DefenseSkillGrp = newSkill.groupID;
		}
		UpdateSkillDisplay(defenseSkillButton.transform, newSkill);
		PlayerData.Instance.SaveToServer();
	}

	void OnUtilitySkillChanged(SkillData newSkill)
	{
		if (newSkill != null)
		{
			PlayerData.Instance.UtilitySkillGrp = newSkill.groupID;
		}
		UpdateSkillDisplay(utilitySkillButton.transform, newSkill);
		PlayerData.Instance.SaveToServer();
	}

	void UpdateSkillDisplay(Transform dispParent, SkillData skill)
	{
		// All four children must exist under dispParent with these exact names, since each Find
		// result is used without a check.
		var skillIcon = dispParent.Find("icon_skill").GetComponent<RawImage>();
		var insectIcon = dispParent.Find("icon_insect").GetComponent<RawImage>();
		var skillDetail = dispParent.Find("skill_detail").GetComponent<Text>();
		var skillLevels = dispParent.Find("skill_levels").GetComponent<Text>();

		// A null skill or null group hides the icons and the levels text and shows a fixed "NO
		// SKILL" label.
		if ((skill == null) || (skill.group == null)) // sometimes skill data not yet ready to use ?
		{
			skillIcon.gameObject.SetActive(false);
			insectIcon.gameObject.SetActive(false);
			skillLevels.gameObject.SetActive(false);
			skillDetail.text = "NO SKILL";
		}
		else
		{
			skillIcon.gameObject.SetActive(true);
			insectIcon.gameObject.SetActive(true);
			skillLevels.gameObject.SetActive(true);

			var insectLevel = PlayerData.Instance.GetInsectLevel(skill.group.insectID);
			skillIcon.texture = Resources.Load<Texture2D>("skill_icons/" + skill.group.id);
			insectIcon.texture = Resources.Load<Texture2D>("Museum/" + skill.group.insectID);
			skillDetail.text = skill.group.LocalizedDescription;
			skillLevels.text = "Skill: " + skill.GetHumanReadableLevel() + "/" + skill.group.levelsCount + "\n" +
				"Insect: " + (int)insectLevel + "/" + Constants.maxInsectLevel;
		}
	}

	/// <summary>
	/// Matches on the button's GameObject name and returns the first hit, or null when none
	/// matches.
	/// </summary>
	Button GetButtonForTankID(string tankID)
	{
		for (int i = 0; i < targetButtons.Length; i++)
		{
			if (targetButtons[i].name == tankID)
			{
				return targetButtons[i];
			}
		}
		return null;
	}

	int GetButtonIx(Button btn)
	{
		for (int i = 0; i < targetButtons.Length; i++)
		{
			if (targetButtons[i] == btn)
			{
				return i;
			}
		}
		return -1;
	}

	public void ChangeTargetLeft()
	{
		int currentIx = GetButtonIx(currentTarget);

		// This also covers -1, when there is no selection, so stepping left then does nothing.
		if (currentIx <= 0)
		{
			return;
		}

		ChangeTarget(targetButtons[currentIx - 1]);
	}

	public void ChangeTargetRight()
	{
		int currentIx = GetButtonIx(currentTarget);

		// With 3 buttons, index 2 stops here. With no selection, index -1 passes the check and the
		// target moves to index 0.
		if (currentIx >= targetButtons.Length - 1)
		{
			return;
		}

		ChangeTarget(targetButtons[currentIx + 1]);
	}

	public void ChangeTarget(Button sender)
	{
		if (sender == null)
		{
			return;
		}

		currentTarget = sender;
		sender.Select();

		// The button's GameObject name is used as the tank id, both here and for the preview.
		currentTank = UnitSettingsDatabase.instance.GetTank(sender.name);

		PlayerData.Instance.TankConfig = currentTank.id;
		PlayerData.Instance.SaveToServer();

		previewController.SelectTank(sender.name);

		DrawStatusView(currentTank);

		if (FindObjectOfType<UISound>() != null)
		{
			FindObjectOfType<UISound>().PlaySound(UISFX.ButtonPress);
		}
		else
		{
			Debug.Log("UISound not found.\n");
		}
	}

	void DrawStatusView(TankBasicData tankData)
	{

		tankName.text = tankData.GetLocalizedName();
		tankDesc.text = tankData.GetLocalizedDescription();
		tankDesc.lineSpacing = 0.7f;
		// The four radar categories use a fixed order: power, weight, speed, hp. categoryValues
		// needs at least four entries.
		radarGraph.categoryValues[0] = tankData.power_graph;
		radarGraph.categoryValues[1] = tankData.weight_graph;
		radarGraph.categoryValues[2] = tankData.speed_graph;
		radarGraph.categoryValues[3] = tankData.hp_graph;
	}

    public void OnStartDown()
    {
		GameManager.instance.multiplayerMode = false;
		// The callback receives the stage, difficulty and selected boosts from the game start
		// page's next button.
		MenusManager.instance.NavigateToGameStart((a, b, c) => {
			GameManager.instance.LoadStage(a, b, c);
		});
    }
}
