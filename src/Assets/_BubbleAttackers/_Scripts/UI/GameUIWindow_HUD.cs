/*
 * Drives the in-game heads-up display: it routes joystick, skill-button and ammo-toggle input to
 * the local player's tank, and mirrors that tank's state back onto the screen. Awake subscribes to
 * entity and stage events, and OnDestroy unsubscribes them. Each frame, Update polls the tank for
 * skill icons, cooldowns, health, control loss and mission progress. Event handlers and the
 * low-health check all send short messages through DisplayInterstitial, which shares one panel and
 * a counter so only the newest message hides it. Nothing is polled until a spawn event has set
 * localPlayerTank.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using DG.Tweening;


public class GameUIWindow_HUD : GameUIWindow
{
	#region Variables
	// PUBLIC

	[Header("Joystick")]
	public Joystick joystick;

	[SerializeField]
	private Slider joystickCooldown;


	// EDITOR SETTABLES

	[SerializeField]
	[Header("Health UI")]
	private Text playerDamageText;

	[SerializeField]
	private Slider playerDamageSlider;


	[SerializeField]
	[Header("Skills UI")]
	private Button attackSkillBtn;

	[SerializeField]
	private Button defenseSkillBtn;

	[SerializeField]
	private Button utilitySkillBtn;

	[SerializeField]
	private RawImage attackSkillIcon;

	[SerializeField]
	private RawImage defenseSkillIcon;

	[SerializeField]
	private RawImage utilitySkillIcon;

	[SerializeField]
	private Slider attackSkillSlider;

	[SerializeField]
	private Slider defenseSkillSlider;

	[SerializeField]
	private Slider utilitySkillSlider;


	[SerializeField]
	[Header("Ammunition UI")]
	private Toggle ammoToggle;
    
	[Header("Interstitial UI")]
	[SerializeField]
	private GameObject interstitial;
    [SerializeField]
    private GameObject displayDamage;
    [SerializeField]
	private Text interstitialText;
	[SerializeField]
	private RawImage insectIcon;
	[SerializeField]
	private RawImage skillIcon;



	// PRIVATE

	private Agent localPlayerTank;
	/// <summary>
	/// Holds the last attack, defense and utility skills drawn, in that order. Update compares
	/// against these references, so icons are reloaded only when a skill changes.
	/// </summary>
	private Skill[] curTanksSkills = new Skill[3];
	private Texture2D cachedDefaultMissileIcon;
	/// <summary>
	/// Starts at -1, which no rounded health percentage can equal, so the first frame always writes
	/// the text.
	/// </summary>
	private int _lastPlayerDamagePSeen = -1;

	/// <summary>
	/// Set when the low-health message fires; it stays set until health climbs back to half.
	/// </summary>
	private bool warned = false;

	private bool missionComplete = false;
	private int comboBonus = 0;
	/// <summary>
	/// Counts every interstitial started; each coroutine compares its own number to this to learn
	/// whether a newer message has replaced it.
	/// </summary>
	private int interstitialsShown = 0;

	ITargettable nest;

	Mission _mission;

	EnemyData spawnedInsectData;
	SkillGroupData skillGroup;

	/// <summary>
	/// Static because the static UpdateCooldownSlider plays sounds through it; Awake assigns it.
	/// </summary>
	static UISound sound;

	private const float ControlLossDuration = 3f;
	#endregion



	#region Implementation

	/// <summary>
	/// Returning false keeps the game running while the HUD is shown.
	/// </summary>
	public override bool pauseGame {
		get { return false; }
	}

	protected override IEnumerator Do() {

		Begin();
		yield break;
	}


	public override void Finish() {
		base.Finish();
	}



	protected override void Awake() {
		base.Awake();

		// Both OnEntitySpawned and OnRuntimeEntityInstantiated are attached to this same event:
		// one tracks the player's tank, the other watches for rare insects.
		EntityEvents.OnRuntimeEntityInstantiated += OnEntitySpawned;
		joystick.OnDoubleTap += OnJoystickDoubleTap;
		ammoToggle.onValueChanged.AddListener(AmmoSelectionChanged);

		attackSkillBtn.onClick.AddListener(AttackSkillTap);
		defenseSkillBtn.onClick.AddListener(DefenseSkillTap);
		utilitySkillBtn.onClick.AddListener(UtilitySkillTap);

		// hide cooldowns and show skiicons as unoccupied
		attackSkillIcon.gameObject.SetActive(false);
		defenseSkillIcon.gameObject.SetActive(false);
		utilitySkillIcon.gameObject.SetActive(false);
		attackSkillSlider.gameObject.SetActive(false);
		defenseSkillSlider.gameObject.SetActive(false);
		utilitySkillSlider.gameObject.SetActive(false);
        // If no UISound exists, sound stays null and the cooldown-finished sounds in
        // UpdateCooldownSlider cannot play.
        if (FindObjectOfType<UISound>() != null) sound = FindObjectOfType<UISound>();
        else Debug.LogError("UISound not found.\n");

        EntityEvents.OnDesignTimeEntityAwake += OnRuntimeEntityInstantiated;
        EntityEvents.OnRuntimeEntityInstantiated += OnRuntimeEntityInstantiated;
        EntityEvents.OnCaptureInsect += OnCaptureInsect;

        StageEvents.OnStageTimerStarted += OnStageStarted;
        StageEvents.OnLocalKillComboEnd += OnLocalKillComboEnd;
        EntityEvents.OnEntityDestroyed += OnEntityDestroyed;
        StageEvents.OnStageStarted += OnFlyByStarted;

        EntityEvents.OnDamage += OnDamage;

        missionComplete = false;
        warned = false;

        skillIcon.gameObject.SetActive(false);
        insectIcon.gameObject.SetActive(false);
	}

    /// <summary>
    /// Shows a floating damage number only for hits dealt by the local player's main agent that are
    /// worth at least 1. The number is parented to the receiver and raised 2, 3 or 4 units for
    /// small, normal or large insects, and 4 for anything else.
    /// </summary>
    private void OnDamage(GameEntity sender, EntityEventArgs data)
    {
        if(data.senderGUID == Stage.instance.localHumanActor.mainAgent.GUID)
        {
            if (data.floatParam >= 1)
            {
                GameEntity receiver = GameEntity.EntityWithGUID(data.eventReceiverGUID);
                float heightOffset = 2f;
                if (receiver is AgentInsect)
                {
                    InsectSizes scale = ((AgentInsect)receiver).InsectSize;
                    if (scale == InsectSizes.Small) heightOffset = 2f;
                    if (scale == InsectSizes.Normal) heightOffset = 3f;
                    if (scale == InsectSizes.Large) heightOffset = 4f;
                }
                else heightOffset = 4f;

                Instantiate(displayDamage, receiver.transform).GetComponent<DamageView>().Configure(data.floatParam, heightOffset);
            }
        }
    }


    private void OnDestroy() {
		EntityEvents.OnRuntimeEntityInstantiated -= OnEntitySpawned;
		joystick.OnDoubleTap -= OnJoystickDoubleTap;
		EntityEvents.OnDesignTimeEntityAwake -= OnRuntimeEntityInstantiated;
		EntityEvents.OnRuntimeEntityInstantiated -= OnRuntimeEntityInstantiated;
		EntityEvents.OnCaptureInsect -= OnCaptureInsect;

		StageEvents.OnStageTimerStarted -= OnStageStarted;
		StageEvents.OnLocalKillComboEnd -= OnLocalKillComboEnd;
		EntityEvents.OnEntityDestroyed -= OnEntityDestroyed;
		StageEvents.OnStageStarted -= OnFlyByStarted;
        EntityEvents.OnDamage -= OnDamage;
    }

	/// <summary>
	/// Records the local player's agent when it spawns and shows the health widgets. The agent is
	/// cast to AgentTank, so the local player's agent must be one.
	/// </summary>
	void OnEntitySpawned(object sender, EntityEventArgs data) {
		if(sender is Agent)
        {
            if(((Agent)sender).owner == Stage.instance.localHumanActor)
            {
				localPlayerTank = (Agent)sender;

				if(playerDamageSlider != null) {
					playerDamageSlider.gameObject.SetActive(true);
				}
				if(playerDamageText != null) {
					playerDamageText.gameObject.SetActive(true);
				}

				AgentTank agent = (AgentTank)sender;

				this.cachedDefaultMissileIcon = Resources.Load<Texture2D>("skill_icons/" + agent.GetDefaultMissileSkill().SkillGroupID);
            }
        }
	}

	/// <summary>
	/// Once the pause window closes, the HUD is shown again only while the stage is still active.
	/// </summary>
	public void OnMenusBtnTap() {
		GameUI.instance.pauseWindow.ShowWindow(() => {
			if(Stage.instance.StageActive) {
				this.ShowWindow();
			}
		});
	}
	
	private void OnJoystickDoubleTap() {
		((AgentTank)Stage.instance.localHumanActor.mainAgent).Spin180();
	}



	/// <summary>
	/// Taps are ignored before the tank exists, when the slot is empty, or while the skill is still
	/// cooling down. The defense and utility handlers below follow the same rule.
	/// </summary>
	public void AttackSkillTap() {
		if(localPlayerTank == null) {
			return;
		}
		
		
		AgentTank tank = ((AgentTank)localPlayerTank);
		Skill skill = tank.AttackSkill();
		
		if(skill == null || skill.cooldownRemaining > 0) {
			return;
		}
		
		tank.UseAttackSkill();
	}

	public void DefenseSkillTap() {
		if(localPlayerTank == null) {
			return;
		}
		
		
		AgentTank tank = ((AgentTank)localPlayerTank);
		Skill skill = tank.DefenseSkill();
		
		if(skill == null || skill.cooldownRemaining > 0) {
			return;
		}
		
		tank.UseDefenseSkill();
	}

	public void UtilitySkillTap() {
		if(localPlayerTank == null) {
			return;
		}
		
		
		AgentTank tank = ((AgentTank)localPlayerTank);
		Skill skill = tank.UtilitySkill();
		
		if(skill == null || skill.cooldownRemaining > 0) {
			return;
		}

		tank.UseUtilitySkill();
	}

	public void ZoomUnZoomMiniMap()
    {
		if (localPlayerTank == null)
		{
			return;
		}
		if (Stage.instance == null)
			return;
		// Flips the zoom between 4 and 2; any value other than 4 becomes 4.
		if (Stage.instance.mapZoom != 4) { Stage.instance.mapZoom = 4; }
		else { Stage.instance.mapZoom = 2; }
	}
	/// <summary>
	/// Before darts are switched on outside the tutorial, checks what is left: inventory count
	/// minus darts already used this stage. A missing "DART" entry counts as 0 used. For example,
	/// 10 owned and 10 consumed gives 0, so the toggle is reset and an error sound plays.
	/// </summary>
	public void AmmoSelectionChanged(bool selected) {
		
		if(localPlayerTank != null) {
			if(selected && !Stage.instance.isTutorial) {
				long alreadyConsumed = 0;
				
				
				Stage.instance.FinalPlayerRecord.consumedItems.TryGetValue("DART", out alreadyConsumed);
				
				long curInvDartVal = PlayerData.Instance.GetDartCount() - alreadyConsumed;
				
				if(curInvDartVal <= 0) {
					ammoToggle.isOn = false;
					FindObjectOfType<UISound>().PlaySound(UISFX.BackButtonPress);
					return;
				}
			}

            


			((AgentTank)localPlayerTank).ToggleDartsOrDefault(selected);
		}
	}

	/// <summary>
	/// Caches the skill for slot ix and loads its icon from skill_icons by skill group id; a null
	/// skill hides the icon.
	/// </summary>
	private void UpdateSkillIcon(int ix, Skill skill, RawImage icon) {
		this.curTanksSkills[ix] = skill;

		if(skill != null) {
			icon.gameObject.SetActive(true);
			icon.texture = Resources.Load<Texture2D>("skill_icons/" + skill.SkillGroupID);
		} else {
			icon.gameObject.SetActive(false);
		}
	}

	private void Update() {
		if(localPlayerTank != null) {
			AgentTank localPlayerAgent = (AgentTank) localPlayerTank;

			//Update skill icons if they changed
			if(localPlayerAgent.AttackSkill() != curTanksSkills[0]) {
				UpdateSkillIcon(0, localPlayerAgent.AttackSkill(), attackSkillIcon);
			}
			if(localPlayerAgent.DefenseSkill() != curTanksSkills[1]) {
				UpdateSkillIcon(1, localPlayerAgent.DefenseSkill(), defenseSkillIcon);
			}
			if(localPlayerAgent.UtilitySkill() != curTanksSkills[2]) {
				UpdateSkillIcon(2, localPlayerAgent.UtilitySkill(), utilitySkillIcon);
			}

			// Setting isOn raises onValueChanged when the value differs, so AmmoSelectionChanged
			// also runs with the tank's current state.
			ammoToggle.isOn = localPlayerAgent.IsUsingDarts();

			float pHP = localPlayerTank.hp / localPlayerTank.maxHP;

			if(playerDamageSlider != null) {
				playerDamageSlider.value = pHP;
			}

			if(playerDamageText != null) {
				int newPercentage = Mathf.RoundToInt(pHP * 100.0f);
				if(_lastPlayerDamagePSeen != newPercentage) {
					_lastPlayerDamagePSeen = newPercentage;
					
					playerDamageText.text = newPercentage.ToString() + "%";
				}
			}

			if(localPlayerAgent.ControlLossCooldownRemaining > 0) {
				if(joystick.gameObject.activeSelf) {
					joystick.gameObject.SetActive(false);
				}
				if(!joystickCooldown.gameObject.activeSelf) {
					joystickCooldown.gameObject.SetActive(true);
				}

				// Fills as control returns. For example, 1.5 of 3 seconds remaining gives 0.5.
				joystickCooldown.value = 1.0f - (localPlayerAgent.ControlLossCooldownRemaining / localPlayerAgent.ControlLossCooldownTotal);
			} else {
				if(!joystick.gameObject.activeSelf) {
					joystick.gameObject.SetActive(true);
				}
				if(joystickCooldown.gameObject.activeSelf) {
					joystickCooldown.gameObject.SetActive(false);
				}
			}

			
			//Low health warning
			if(pHP <= 0.25f && !warned) {
				warned = true;
				OnHPCritical();
			}
			if(pHP >= 0.5f && warned) {
				warned = false;
			}


			//Mission Progress
			if(_mission != null && !missionComplete) {
				CheckIfMissionIsClear();
			}

			// This value is read here but not used later in the method.
			SkillTapToFire tapToFireSkill = localPlayerAgent.CurrentTapToFireWpn;

			if(attackSkillSlider != null) {
				UpdateCooldownSlider(attackSkillSlider, localPlayerAgent.AttackSkill());
			}

			if(defenseSkillSlider != null) {
				UpdateCooldownSlider(defenseSkillSlider, localPlayerAgent.DefenseSkill());
			}

			if(utilitySkillSlider != null) {
				UpdateCooldownSlider(utilitySkillSlider, localPlayerAgent.UtilitySkill());
			}
		}
	}

	/// <summary>
	/// The slider is visible only while a cooldown runs. The frame it is found active with nothing
	/// left is the moment the cooldown ends, so the category's ready sound plays once there and the
	/// slider is hidden.
	/// </summary>
	public static void UpdateCooldownSlider(Slider slider, Skill skill) {
		if(skill == null) {
			if(slider.gameObject.activeSelf) {
				slider.gameObject.SetActive(false);
			}
			
			return;
		}
		
		float t = skill.cooldownPercentRemaining;
		
		
		if(t > 0) {
			if(!slider.gameObject.activeSelf) {
				slider.gameObject.SetActive(true);
			}
			
			slider.value = t;
		} else {
			if(slider.gameObject.activeSelf) {
				if(skill.GetSkillType() == SkillCategoryType.offensive)
				{
                    sound.PlaySound(UISFX.AttackCoolDownDone);
					Debug.Log("PLaying offensive\n");
                }
				else if (skill.GetSkillType() == SkillCategoryType.defensive)
				{
                    sound.PlaySound(UISFX.DefenseCoolDownDone);
                }
				else
				{
                    sound.PlaySound(UISFX.UtilityCoolDownDone);
                }
				slider.gameObject.SetActive(false);
			}
		}
	}



	/// <summary>
	/// Caches the mission so Update can begin checking progress, then announces the start.
	/// </summary>
	void OnStageStarted(object sender, string data)
    {
		_mission = Stage.instance.mission;

		StartCoroutine(DisplayInterstitial("Game Start!", 2));
	}

	/// <summary>
	/// The panel is switched off and on so a new message restarts it. Example: message A gets
	/// number 1; a second later message B gets 2. When A's wait ends, 1 ≠ 2, so A exits and leaves
	/// B on screen.
	/// </summary>
	IEnumerator DisplayInterstitial(string text, float time)
    {
        int shown = ++interstitialsShown;
        interstitial.SetActive(false);
        interstitial.SetActive(true);
		interstitialText.text = text;
		yield return new WaitForSeconds(time);
		if (shown != interstitialsShown) // a newer message shows now
			yield break;
		interstitial.SetActive(false);
		if(insectIcon.gameObject == enabled)
			insectIcon.gameObject.SetActive(false);
		if (skillIcon.gameObject == enabled)
			skillIcon.gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows the captured insect's skill name along with the insect and skill icons for 5 seconds.
	/// It stops if the receiver is not targettable or its enemy or skill-group data cannot be
	/// found.
	/// </summary>
	void OnCaptureInsect(GameEntity sender, EntityEventArgs data)
	{
		GameEntity entity = GameEntity.EntityWithGUID(data.eventReceiverGUID);
		if (entity == null || !(entity is ITargettable))
		{
			return;
		}

		string id = ((ITargettable)entity).GetUnitID();

		EnemyData enemy = UnitSettingsDatabase.instance.GetEnemy(id);
		SkillGroupData insectSkillGroup = UnitSettingsDatabase.instance.GetSkillGroupByInsectID(id);
		if (enemy == null || insectSkillGroup == null)
		{
			Debug.LogError("Error in OnCaptureInsect, could not get enemy data and/or skill group data!");
			return;
		}

		StartCoroutine(DisplayInterstitial(
			string.Format(Language.Get("IntInsectCapture", LocalizationSheet.InGameGUI), insectSkillGroup.LocalizedName)
			,5));
		insectIcon.gameObject.SetActive(true);
		skillIcon.gameObject.SetActive(true);
		skillIcon.texture = Resources.Load<Texture2D>("skill_icons/" + insectSkillGroup.id);

		if(skillIcon.texture == null) {
			Debug.LogError("couldnt find icon for " + insectSkillGroup.id);
		}

		insectIcon.texture = Resources.Load<Texture2D>("Museum/" + enemy.id);;

		if(insectIcon.texture == null) {
			Debug.LogError("couldnt find icon for " + enemy.id);
		}
	}

	void OnHPCritical()
	{
		StartCoroutine(DisplayInterstitial(
			string.Format(Language.Get("IntHPCritical", LocalizationSheet.InGameGUI))
			,2));
	}
	/// <summary>
	/// Uses the first four characters of the insect's name as its enemy id, so a shorter name makes
	/// Substring throw. Insects whose rarity is Rare or higher trigger a message.
	/// </summary>
	void OnRuntimeEntityInstantiated(GameEntity sender, EntityEventArgs data)
	{
		if(sender is AgentInsect)
        {

			spawnedInsectData = UnitSettingsDatabase.instance.GetEnemy(sender.name.Substring(0, 4));
			if (spawnedInsectData != null && spawnedInsectData.rarity >= (int)InsectRarity.Rare)
			{
				OnRareInsect();
			}
		}
	}

	void OnRareInsect()
	{
		StartCoroutine(DisplayInterstitial(
				string.Format(Language.Get("IntRareInsect", LocalizationSheet.InGameGUI))
				, 2));
	}



	/// <summary>
	/// Only progress-bar properties are checked; other display types never lead to the
	/// mission-clear message.
	/// </summary>
	void CheckIfMissionIsClear()
	{
		for (int i = 0; i < _mission.properties.Length; i++)
		{
			MissionProperty property = _mission.properties[i];

			if (property.setupDat.displayType == MissionPropertyDisplayType.progressbar)
			{
				UpdateProgress(i);
			}
		}
	}

	void UpdateProgress(int propIx)
	{
		// Clamped ratio of current to target value; for example, 30 of 50 gives 0.6, and 60 of 50
		// gives 1.
		float progress = Mathf.Clamp01((float)_mission.properties[propIx].GetCurrentValue() / (float)_mission.properties[propIx].setupDat.targetValue);

		// Clear is announced once, and only when this property is full and every progress-bar
		// property has met its target.
		if( progress == 1f && !missionComplete && System.Array.TrueForAll(_mission.properties, p => p.setupDat.displayType != MissionPropertyDisplayType.progressbar || p.GetCurrentValue() >= p.setupDat.targetValue))
        {
			missionComplete = true;
			StartCoroutine(DisplayInterstitial(
						string.Format(Language.Get("IntMissionClear", LocalizationSheet.InGameGUI))
						, 2));

		}

	}

	void OnLocalKillComboEnd(object sender, string data)
    {
		// If the text does not parse, comboBonus becomes 0 and no message is shown.
		int.TryParse(data, out comboBonus);

		if(comboBonus > 0)
        {
			StartCoroutine(DisplayInterstitial(
						string.Format(Language.Get("IntComboEnded", LocalizationSheet.InGameGUI), comboBonus)
						, 2));
		}	
    }

	void OnEntityDestroyed(GameEntity sender, EntityEventArgs data)
    {
		if(sender is EntityStructureNest)
        {
			nest = sender as ITargettable;
			// Score and coin values are formatted with no decimals, so 12.6 shows as 13.
			StartCoroutine(DisplayInterstitial(
						string.Format(Language.Get("IntNestKill", LocalizationSheet.InGameGUI), string.Format("{0:0}", nest.GetScoreValue()), string.Format("{0:0}", nest.GetCoinValue()))
						, 2));
		}
    }

	void OnFlyByStarted(object sender, string eventData)
	{
		// A difficulty with no case here, or a stage time of 0, leaves this at 0 and no message is
		// shown.
		int threeStarTime = 0;
		DifficultyLevel diff = GameManager.instance.activeDifficultyLevel;
		if (diff == DifficultyLevel.Easy)
			threeStarTime = Stage.instance.StageData.easy3Star;
		if (diff == DifficultyLevel.Normal)
			threeStarTime = Stage.instance.StageData.normal3Star;
		if (diff == DifficultyLevel.Hard)
			threeStarTime = Stage.instance.StageData.hard3Star;
		if (diff == DifficultyLevel.Cruel)
			threeStarTime = Stage.instance.StageData.cruel3Star;
		if (diff == DifficultyLevel.Hell)
			threeStarTime = Stage.instance.StageData.hell3Star;

		if(threeStarTime > 0)
		{
			System.TimeSpan t = System.TimeSpan.FromSeconds(threeStarTime);
			// Formats as minutes and seconds; for example, 95 seconds gives "01:35".
			// TimeSpan.Minutes leaves out whole hours.
			string formatTime = string.Format("{0:D2}:{1:D2}", t.Minutes, t.Seconds);
			StartCoroutine(DisplayInterstitial(string.Format(Language.Get("IntThreeStarTime", LocalizationSheet.InGameGUI), formatTime), 4));
		}
	}
	#endregion
}
