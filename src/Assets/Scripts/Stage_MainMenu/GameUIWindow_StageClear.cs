/*
 * Runs the end-of-stage results window. It may first show a game-over or stage-clear interstitial.
 * It then stops the stage, snapshots the player's level, exp progress, insect collection and
 * per-skill insect bonuses into oldDat, and sends the stage record to the server. It polls each
 * frame until the success callback fires or the user aborts, then takes the same snapshot into
 * newDat. PopulateLeft, PopulateMid and PopulateRight build the three columns from those snapshots
 * and from the baseline/bonus splits made by the Calculate*Stats helpers. The tutorial stage skips
 * the server and fills both snapshots with fixed data instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class GameUIWindow_StageClear : GameUIWindow
{
  
    [Header("The main window parent GOs")]
    public GameObject gameOverInterstitial;
    public GameObject stageClearInterstitial;
    public GameObject mainWindowParent;

    [Header("Middle star animations")]
    public Animator starsAnim;
    /// <summary>
    /// Animator state names. PopulateMid plays one of these on starsAnim, picked by
    /// playerRecord.stars from 0 to 3.
    /// </summary>
    public string anim3star;
    public string anim2star;
    public string anim1star;
    public string anim0star;

    [Header("Left")]
    public VerticalLayoutGroup leftLayoutGroup;
    public Text scoreEarned;
    public Text expEarned;
    public Text boltsEarned;
    /// <summary>
    /// Instantiated once per distinct captured insect type, as a child of leftLayoutGroup, by
    /// PopulateLeft.
    /// </summary>
    public GameObject insectCapturedRowPrefab;
    /// <summary>
    /// These four detail rows are shown only when their matching bonus is above zero.
    /// </summary>
    public GameObject scoreDetailFromBoosts;
    public GameObject scoreDetailFromLv;
    public GameObject expDetailFromBoosts;
    public GameObject coinsDetailFromBoosts;

    [Header("Mid")]
    public VerticalLayoutGroup midLayoutGroup;
    public Text statTimeToClear;
    public Text statTotalScoreBonus;
    public Text statMissionName;
    public Text statMissionStatus;
    public Text statInsectsKilled;
    public Text statHighestCombo;
    public Text statHighestSingleDmg;
    public Text statMostUsedSkill;
    /// <summary>
    /// Row objects that PopulateMid hides.
    /// </summary>
    public GameObject insectskilled;
    public GameObject highestSingleDmg;
    public GameObject mostUsedSkill;

    [Header("Right")]
    public VerticalLayoutGroup rightLayoutGroup;
    /// <summary>
    /// Each right-hand row must hold a ClearScreenLevelView somewhere below it, because
    /// PopulateRight uses the found component without a null check.
    /// </summary>
    public GameObject rightPlayerRow;
    public GameObject rightSkill1Row;
    public GameObject rightSkill2Row;
    public GameObject rightSkill3Row;

    [Header("Static Labels")]
    public Text scoreModifiersLabel;
    public Text timeToClearLabel;
    public Text totalScoreBonusLabel;
    public Text missionNameLabel;
    public Text missionStatusLabel;
    public Text insectsKilledLabel;
    public Text highestComboLabel;
    public Text highestSingleDmgLabel;
    public Text mostUsedSkillLabel;
    public Text boostsEarnedLabel;
    public Text pageTitleLabel;

    /// <summary>
    /// Maps an insect type id to how many times it was captured this stage. Do counts repeats while
    /// building it, and SetFakeTutorialData sizes its fake insect array from its Count.
    /// </summary>
    private Dictionary<string, int> insectsCapturedDict;

    [Header("Interstitial display duration")]
    public float interstitialDuration = 5f;

    /// <summary>
    /// Resolved from the player's tank skill slots 0, 1 and 2. A slot stays null when empty, and
    /// the matching right-hand row then shows a blank display.
    /// </summary>
    private SkillData attackSkill;
    private SkillData defenseSkill;
    private SkillData utilitySkill;

    /// <summary>
    /// oldDat is filled before the server processes the stage and newDat after, so the right column
    /// can animate from one to the other.
    /// </summary>
    private DataThatChanges oldDat;
    private DataThatChanges newDat;

    /// <summary>
    /// Parts of the stage totals as split by the Calculate*Stats helpers. PopulateLeft only reads
    /// the bonus parts.
    /// </summary>
    private float scoreBaseline;
    private float scoreBonusThatWasFromBoosts;
    private float scoreBonusThatWasFromLevels;
    private float coinsBaseline;
    private float coinsBonusThatWasFromBoosts;
    private float expBaseline;
    private float expBonusThatWasFromBoosts;

    /// <summary>
    /// contactSuccessful is set by the server success callback and operationAborted by either
    /// popup's abort action. Do polls both once per frame.
    /// </summary>
    private bool contactSuccessful;
    private bool operationAborted;
    private bool amIDestroyed;

    /// <summary>
    /// Shared by every running AnimateSlider coroutine. The score ticker sound is started only when
    /// no slider is ticking. It is stopped only if, one frame after a slider clears the flag, no
    /// other slider has set it again.
    /// </summary>
    private static bool ticking; 

    /// <summary>
    /// Snapshot of progress values. Being a struct, its fields are assigned in place on the oldDat
    /// and newDat fields.
    /// </summary>
    struct DataThatChanges
    {
        /// <summary>
        /// skill1data through skill3data point at the insectData entry whose id matches that
        /// skill's group insectID. They stay null if no entry matches.
        /// </summary>
        public InsectCollected[] insectData;
        public InsectCollected skill1data;
        public InsectCollected skill2data;
        public InsectCollected skill3data;
        public int playerLevel;
        public double percentProgressToNextLevel;
        public float playerScoreBonus;
        public float skill1ScoreBonus;
        public float skill2ScoreBonus;
        public float skill3ScoreBonus;
    }

    /// <summary>
    /// The window pauses the game while shown.
    /// </summary>
    public override bool pauseGame { get { return true; } }

    /// <summary>
    /// Read on every access, so each use sees Stage.instance's current final record.
    /// </summary>
    StagePlayerRecord playerRecord { get { return Stage.instance.FinalPlayerRecord; } }

    protected override IEnumerator Do ()
    {
        Begin ();

        // Game over is shown only when the player continued at least once and still lost. A win
        // shows the stage-clear screen. A loss with no continues skips any interstitial and goes
        // straight to the results.
        if (playerRecord.continueTimes >= 1 && !playerRecord.isVictory) {
            gameOverInterstitial.SetActive (true);
            stageClearInterstitial.SetActive (false);
            mainWindowParent.SetActive (false);
            // Real-time wait, so the paused time scale does not stall it.
            yield return new WaitForSecondsRealtime (interstitialDuration);
        } else if (playerRecord.isVictory) {
            gameOverInterstitial.SetActive (false);
            stageClearInterstitial.SetActive (true);
            mainWindowParent.SetActive (false);
            yield return new WaitForSecondsRealtime (interstitialDuration);
        } else if (!playerRecord.isVictory) {
            //if its not an interstitial state
        } 
        //disable interstitial
        gameOverInterstitial.SetActive (false);
        // Whatever branch ran, both interstitials end hidden and the results panel is shown.
        stageClearInterstitial.SetActive (false);
        mainWindowParent.SetActive (true);

        // Turns off every enabled-in-hierarchy camera under the game camera controller, so only
        // the UI renders.
        Camera[] stageCameras = Stage.instance.gameCameraController.GetComponentsInChildren<Camera> ();

        for (int i = 0; i < stageCameras.Length; ++i) {
            stageCameras [i].enabled = false;
        }

        // Halts stage entities before the results are read and shown.
        Stage.StopAllEntitiesActivity ();

        StageEvents.BroadcastStageEvent (SFEvent.OnUIShown, this, HUDElements.StageClearWindow.ToString ());
   
        // The lookup runs twice, once to test and once to play. With no MusicController the window
        // carries on after logging.
        if (FindObjectOfType<MusicController> () != null) {
            FindObjectOfType<MusicController> ().PlaySong (Song.MenuTheme);
        } else {
            Debug.LogError ("No MusicController found.\n");
        }

        // The cast assumes the main agent is an AgentTank; anything else throws here.
        AgentTank playerTank = (AgentTank)Stage.instance.localHumanActor.mainAgent;

        // Slots 0 to 2 are read directly, so activeSkills must have at least three entries.
        attackSkill = playerTank.activeSkills [0] == null ? null : UnitSettingsDatabase.instance.GetSkill (playerTank.activeSkills [0].SkillDataID);
        defenseSkill = playerTank.activeSkills [1] == null ? null : UnitSettingsDatabase.instance.GetSkill (playerTank.activeSkills [1].SkillDataID);
        utilitySkill = playerTank.activeSkills [2] == null ? null : UnitSettingsDatabase.instance.GetSkill (playerTank.activeSkills [2].SkillDataID);

        //pull the player data before the server processes the score.
        oldDat.playerLevel = PlayerData.Instance.Level;
        oldDat.percentProgressToNextLevel = Constants.GetPercentProgressToNextLevel (PlayerData.Instance.Exp);
        oldDat.insectData = PlayerData.Instance.GetCloneOfInsectCollectionData ();
        oldDat.playerScoreBonus = Constants.GetScoreBonusFromExp (PlayerData.Instance.Exp);


        // Null collection entries are skipped. If two entries share a skill's insect id, the later
        // one wins.
        for (int i = 0; i < oldDat.insectData.Length; i++) {
            if (oldDat.insectData [i] == null) {
                continue;
            }
            if (attackSkill != null) {
                if (oldDat.insectData [i].id == attackSkill.group.insectID) {
                    oldDat.skill1data = oldDat.insectData [i];
                    oldDat.skill1ScoreBonus = oldDat.insectData [i].GetScoreBonus ();
                }
            }

            if (defenseSkill != null) {
                if (oldDat.insectData [i].id == defenseSkill.group.insectID) {
                    oldDat.skill2data = oldDat.insectData [i];
                    oldDat.skill2ScoreBonus = oldDat.insectData [i].GetScoreBonus ();
                }
            }

            if (utilitySkill != null) {
                if (oldDat.insectData [i].id == utilitySkill.group.insectID) {
                    oldDat.skill3data = oldDat.insectData [i];
                    oldDat.skill3ScoreBonus = oldDat.insectData [i].GetScoreBonus ();
                }
            }
        }

        //setup the player record data
        CalculateScoreStats (playerRecord.score, out scoreBaseline, out scoreBonusThatWasFromBoosts, out scoreBonusThatWasFromLevels);
        CalculateExpStats (playerRecord.exp, out expBaseline, out expBonusThatWasFromBoosts);
        CalculateCoinsStats (playerRecord.coins, out coinsBaseline, out coinsBonusThatWasFromBoosts);

        insectsCapturedDict = new Dictionary<string, int> ();

        // Example: captured ["ant","bee","ant"] yields ant → 2 and bee → 1.
        for (int i = 0; i < playerRecord.insectTypesCaptured.Count; i++) {
            
            if (insectsCapturedDict.ContainsKey (playerRecord.insectTypesCaptured [i])) {
                insectsCapturedDict [playerRecord.insectTypesCaptured [i]]++;
            } else {
                insectsCapturedDict.Add (playerRecord.insectTypesCaptured [i], 1);
            }
        }

        // The tutorial stage never reaches the server. The dictionary above must already be built,
        // because SetFakeTutorialData sizes its fake data from it.
        if (Stage.instance.StageData.id == "tutorial_stage0") {
            PlayerData.Instance.OnPlayerDidTutorial ();

            //since the server will not process the player score,
            //we will fake the new insect and player level data.
            SetFakeTutorialData ();
			PopulateLeft ();
			PopulateMid ();
			PopulateRight ();

            // Ends here, so the server wait and the newDat read below are skipped for the
            // tutorial.
            yield break;
        }

        //process player record
        {
            //show a loading indicator
            ServerPopup serverPopup = ServerPopup.Create (true, delegate(ServerPopup popup) {
                operationAborted = true;
            });

            // Starts the request; its callbacks may arrive in later frames.
            RetryCommunicationWithServer ();

            //show a spinner until there's a response from the server
            while (!contactSuccessful) {
                // Yields one frame before each check. An abort can come from this popup or from
                // the error dialog's Abort button, and sends the player to the main menu without
                // showing results.
                yield return null;

                if (operationAborted) {
                    GameObject.Destroy (serverPopup.gameObject);
                    // return to main menu
                    GameManager.instance.ReturnToMainMenu ();
                    yield break;
                }
            }

            // Reached only after a successful response.
            GameObject.Destroy (serverPopup.gameObject);
        }

        // Read after LoadFromJson replaced PlayerData with the server's data, so these values
        // include this stage's rewards.
        newDat.playerLevel = PlayerData.Instance.Level;
        newDat.percentProgressToNextLevel = Constants.GetPercentProgressToNextLevel (PlayerData.Instance.Exp);
        newDat.insectData = PlayerData.Instance.GetCloneOfInsectCollectionData ();
        newDat.playerScoreBonus = Constants.GetScoreBonusFromExp (PlayerData.Instance.Exp);

        // Same matching as the oldDat loop, run over the updated collection.
        for (int i = 0; i < newDat.insectData.Length; i++) {
            
            if (newDat.insectData [i] == null) {
                continue;
            }

            if (attackSkill != null) {

                if (newDat.insectData [i].id == attackSkill.group.insectID) {
                    newDat.skill1data = newDat.insectData [i];
                    newDat.skill1ScoreBonus = newDat.insectData [i].GetScoreBonus ();
                }
            }

            if (defenseSkill != null) {
                if (newDat.insectData [i].id == defenseSkill.group.insectID) {
                    newDat.skill2data = newDat.insectData [i];
                    newDat.skill2ScoreBonus = newDat.insectData [i].GetScoreBonus ();
                }
            }

            if (utilitySkill != null) {
                if (newDat.insectData [i].id == utilitySkill.group.insectID) {
                    newDat.skill3data = newDat.insectData [i];
                    newDat.skill3ScoreBonus = newDat.insectData [i].GetScoreBonus ();
                }
            }
        }   

		// Called only after both snapshots exist; PopulateRight compares old and new.
		PopulateLeft ();
		PopulateMid ();
		PopulateRight ();

    }

    //when carrying to new scene, ignore pending server callbacks
    void OnDestroy () {
        // Lets a server error callback that arrives after the window is gone return without
        // opening a dialog.
        amIDestroyed = true;
    }

    public override void Finish()
    {
      
        base.Finish();
    }

    public void FinishedBtnTap()
    {
        
        // Finishes the window, announces the quit, then loads the main menu, in that order.
        Finish();
        StageEvents.BroadcastStageEvent(SFEvent.OnGameOverQuit, this, HUDElements.StageClearWindow.ToString());
        GameManager.instance.ReturnToMainMenu();

    

        
    }

	/// <summary>
	/// The success callback loads the server's player JSON and releases the wait loop in Do. The
	/// error callback offers Abort, which sets operationAborted, or Retry, which calls this method
	/// again through Invoke by name with no delay. That means the string must match the method
	/// name.
	/// </summary>
	void RetryCommunicationWithServer() {

        GameSparksManager.EndInGameSession(GameManager.instance.ingameSessionID, Stage.instance.StageData, playerRecord, delegate(string playerDataJson) {  
            PlayerData.Instance.LoadFromJson (playerDataJson, true);
            contactSuccessful = true;
        }, delegate(string errorString) {

            // Skips the dialog when the window has already been destroyed.
            if (amIDestroyed) {
                return;
            }

            DialogPopup.Create(
				    Language.Get("Error", LocalizationSheet.CommonStrings),
                errorString,
				    Language.Get("Abort", LocalizationSheet.CommonStrings),
				    Language.Get("Retry", LocalizationSheet.CommonStrings),
                true,
                delegate (DialogPopup dlg) {
                    operationAborted = true;
                }, delegate (DialogPopup dlg) {
                    Invoke("RetryCommunicationWithServer", 0);
			    });
			    		
        }, 0);

	}

	private void PopulateLeft () {
		
        // Each localized string is used as a format with the stage total as {0}.
        scoreEarned.text = string.Format (Language.Get ("StageClearScore", LocalizationSheet.InGameGUI), playerRecord.score);
        expEarned.text = string.Format (Language.Get ("StageClearExp", LocalizationSheet.InGameGUI), playerRecord.exp);
        boltsEarned.text = string.Format (Language.Get ("StageClearBolts", LocalizationSheet.InGameGUI), playerRecord.coins);

        // The detail text is written even when the row is hidden. GetComponentInChildren(true)
        // also finds inactive children. The int cast truncates, so 12.7 shows as 12.
        scoreDetailFromLv.SetActive (scoreBonusThatWasFromLevels > 0f);
        scoreDetailFromLv.GetComponentInChildren<Text> (true).text = string.Format (Language.Get ("StageClearScoreFromLevel", LocalizationSheet.InGameGUI), (int)scoreBonusThatWasFromLevels);

        scoreDetailFromBoosts.SetActive (scoreBonusThatWasFromBoosts > 0f);
        scoreDetailFromBoosts.GetComponentInChildren<Text> (true).text = string.Format (Language.Get ("StageClearScoreBoosted", LocalizationSheet.InGameGUI), (int)scoreBonusThatWasFromBoosts);

        expDetailFromBoosts.SetActive (expBonusThatWasFromBoosts > 0f);
        // Exp and coins reuse the score "boosted" string key.
        expDetailFromBoosts.GetComponentInChildren<Text> (true).text = string.Format (Language.Get ("StageClearScoreBoosted", LocalizationSheet.InGameGUI), (int)expBonusThatWasFromBoosts);

        coinsDetailFromBoosts.SetActive (coinsBonusThatWasFromBoosts > 0f);
        coinsDetailFromBoosts.GetComponentInChildren<Text> (true).text = string.Format (Language.Get ("StageClearScoreBoosted", LocalizationSheet.InGameGUI), (int)coinsBonusThatWasFromBoosts);

        // One row per captured type, for example "<localized ant name> x 2". The icon is loaded
        // from Resources at Museum/<insect id>.
        foreach (KeyValuePair<string, int> pair in insectsCapturedDict) {
            GameObject row = Instantiate (insectCapturedRowPrefab, leftLayoutGroup.transform);

            row.GetComponentInChildren<Text> ().text = string.Format (Language.Get (pair.Key + "_name", LocalizationSheet.Insects) + " x " + pair.Value);
            row.GetComponentInChildren<Image> ().sprite = Resources.Load<Sprite> ("Museum/" + pair.Key);
        }
    }

    private void PopulateMid () {

        // A star count outside 0 to 3 leaves the animator's current state unchanged.
        switch (playerRecord.stars) {
        case 0:
            starsAnim.Play (anim0star);
            break;
        case 1:
            starsAnim.Play (anim1star);
            break;
        case 2:
            starsAnim.Play (anim2star);
            break;
        case 3:
            starsAnim.Play (anim3star);
            break;
        }

        float timeElapsed = Stage.instance.GetPlaytimeCountUp ().timeElapsed;

        // Format "{0:0}" rounds to whole seconds, for example 83.6 → "84".
        statTimeToClear.text = string.Format ("{0:0}", timeElapsed);
        // ScorePercentBoost is a multiplier, so subtracting 1 leaves the bonus fraction. P1
        // formats 1.25 as 25.0 percent.
        statTotalScoreBonus.text = string.Format ("{0:P1}", Stage.instance.ScorePercentBoost - 1);

        // With no mission on the record, both mission fields are cleared.
        if (playerRecord.mission != null) {
            MissionConfigData mission = MissionsDatabase.instance.GetMission (playerRecord.mission);

            statMissionName.text = mission.LocalizedName;

            if (playerRecord.missionCompleted) {
                statMissionStatus.text = string.Format (Language.Get ("StageClearComplete", LocalizationSheet.InGameGUI));
            } else {
                statMissionStatus.text = string.Format (Language.Get ("StageClearIncomplete", LocalizationSheet.InGameGUI));
            }
        } else {
            statMissionName.text = string.Empty;
            statMissionStatus.text = string.Empty;
        }

        // Of these four stats only highest combo gets a real value; the other three rows are
        // hidden.
        statInsectsKilled.text = "stat not setup yet";
        insectskilled.gameObject.SetActive (false);
        statHighestCombo.text = Stage.instance.GetHighestPlayerKillCombo ().ToString ();
        statHighestSingleDmg.text = "stat not setup yet";
        highestSingleDmg.gameObject.SetActive (false);
        statMostUsedSkill.text = "stat not setup yet";
        mostUsedSkill.gameObject.SetActive (false);

        //static labels
        scoreModifiersLabel.text = Language.Get ("StageClearScoreMods", LocalizationSheet.InGameGUI);
        // Static labels are localized here, after the values are set.
        timeToClearLabel.text = Language.Get ("StageClearTime", LocalizationSheet.InGameGUI);
        totalScoreBonusLabel.text = Language.Get ("StageClearTotalScoreBonus", LocalizationSheet.InGameGUI);
        missionNameLabel.text = Language.Get ("StageClearMission", LocalizationSheet.InGameGUI);
        missionStatusLabel.text = Language.Get ("StageClearMissionStatus", LocalizationSheet.InGameGUI);
        insectsKilledLabel.text = Language.Get ("StageClearInsectsKilled", LocalizationSheet.InGameGUI);
        highestComboLabel.text = Language.Get ("StageClearHighestCombo", LocalizationSheet.InGameGUI);
        highestSingleDmgLabel.text = Language.Get ("StageClearSingleDamage", LocalizationSheet.InGameGUI);
        mostUsedSkillLabel.text = Language.Get ("StageClearMostUsedSkill", LocalizationSheet.InGameGUI);
        boostsEarnedLabel.text = Language.Get ("StageClearEarnedBoosts", LocalizationSheet.InGameGUI);
        pageTitleLabel.text = Language.Get ("StageClearStageResult", LocalizationSheet.InGameGUI);
    }

    private void PopulateRight () {

        // Each row's ClearScreenLevelView holds the slider, label and text fields filled below.
        ClearScreenLevelView playerAnimElements = rightPlayerRow.GetComponentInChildren<ClearScreenLevelView> ();
        ClearScreenLevelView skill1AnimElements = rightSkill1Row.GetComponentInChildren<ClearScreenLevelView> ();
        ClearScreenLevelView skill2AnimElements = rightSkill2Row.GetComponentInChildren<ClearScreenLevelView> ();
        ClearScreenLevelView skill3AnimElements = rightSkill3Row.GetComponentInChildren<ClearScreenLevelView> ();

        playerAnimElements.XPAdded.text = string.Format (Language.Get ("StageClearSkillBonus", LocalizationSheet.InGameGUI), playerRecord.exp);
        playerAnimElements.Bonus.text = string.Format (Language.Get ("StageClearScoreBonus", LocalizationSheet.InGameGUI), oldDat.playerScoreBonus);
        // Animates the player level slider from the old progress to the new, spending one second
        // per level crossed.
        StartCoroutine (AnimateSlider (playerAnimElements.ScoreLevel, playerAnimElements.Score, Language.Get ("StageClearScoreBonusLevel", LocalizationSheet.InGameGUI), (float)oldDat.percentProgressToNextLevel, (float)newDat.percentProgressToNextLevel, 1, oldDat.playerLevel, newDat.playerLevel));

        if (attackSkill != null) {
            // Passes the old and new insect entries, which may be null when no collection entry
            // matched, plus the bonus from before the stage.
            skill1AnimElements.ConfigureSkillDisplay (attackSkill, oldDat.skill1data, newDat.skill1data, oldDat.skill1ScoreBonus);
        } else {
            skill1AnimElements.ConfigureBlankDisplay ();
        }

        if (defenseSkill != null) {
            skill2AnimElements.ConfigureSkillDisplay (defenseSkill, oldDat.skill2data, newDat.skill2data, oldDat.skill2ScoreBonus);
        } else {
            skill2AnimElements.ConfigureBlankDisplay ();
        }

        if (utilitySkill != null) {
            skill3AnimElements.ConfigureSkillDisplay (utilitySkill, oldDat.skill3data, newDat.skill3data, oldDat.skill3ScoreBonus);
        } else {
            skill3AnimElements.ConfigureBlankDisplay ();
        }
    }

    /// <summary>
    /// Builds level-1 entries for each captured insect type and copies new into old, so nothing
    /// shows as gained. It zeroes the boost splits and writes three stars and zero exp onto the
    /// player record.
    /// </summary>
    private void SetFakeTutorialData () {

        newDat.skill1ScoreBonus = 0;
        newDat.skill2ScoreBonus = 0;
        newDat.skill3ScoreBonus = 0;

        newDat.playerLevel = 1;
        newDat.playerScoreBonus = 0;
        newDat.percentProgressToNextLevel = 0;
        newDat.insectData = new InsectCollected[insectsCapturedDict.Count];
        int i = 0;
        foreach (KeyValuePair<string, int> pair in insectsCapturedDict) {
            newDat.insectData [i] = new InsectCollected ();
            newDat.insectData [i].id = pair.Key;
            newDat.insectData [i].level = 1;
            newDat.insectData [i].skillEXPTotal = 1;
            newDat.insectData [i].skillLevel = 1;
            newDat.insectData [i].EXPTotal = 1;
            i++;
        }
        // Copied once here and again at the end, because the skill scan below can replace the new
        // skill bonuses with GetScoreBonus results.
        oldDat.skill1ScoreBonus = newDat.skill1ScoreBonus;
        oldDat.skill2ScoreBonus = newDat.skill2ScoreBonus;
        oldDat.skill3ScoreBonus = newDat.skill3ScoreBonus;

        oldDat.playerLevel = newDat.playerLevel;
        oldDat.playerScoreBonus = newDat.playerScoreBonus;
        oldDat.percentProgressToNextLevel = newDat.percentProgressToNextLevel;
        // Both snapshots share the same array.
        oldDat.insectData = newDat.insectData;

        scoreBonusThatWasFromBoosts = 0;
        scoreBonusThatWasFromLevels = 0;
        expBonusThatWasFromBoosts = 0;
        coinsBonusThatWasFromBoosts = 0;

        playerRecord.stars = 3;
        playerRecord.exp = 0;

        // Same skill matching as in Do, run over the fake entries.
        for (int i2 = 0; i2 < newDat.insectData.Length; i2++) {
            if (newDat.insectData [i2] == null) {
                continue;
            }

            if (attackSkill != null) {
                if (newDat.insectData [i2].id == attackSkill.group.insectID) {
                    newDat.skill1data = newDat.insectData [i2];
                    newDat.skill1ScoreBonus = newDat.insectData [i2].GetScoreBonus ();
                }
            }

            if (defenseSkill != null) {
                if (newDat.insectData [i2].id == defenseSkill.group.insectID) {
                    newDat.skill2data = newDat.insectData [i2];
                    newDat.skill2ScoreBonus = newDat.insectData [i2].GetScoreBonus ();
                }
            }

            if (utilitySkill != null) {
                if (newDat.insectData [i2].id == utilitySkill.group.insectID) {
                    newDat.skill3data = newDat.insectData [i2];
                    newDat.skill3ScoreBonus = newDat.insectData [i2].GetScoreBonus ();
                }
            }
        }   

        // Brings old skill data in line with the scan, so the skill rows show no change.
        oldDat.skill1data = newDat.skill1data;
        oldDat.skill1ScoreBonus = newDat.skill1ScoreBonus;
        oldDat.skill2data = newDat.skill2data;
        oldDat.skill2ScoreBonus = newDat.skill2ScoreBonus;
        oldDat.skill3data = newDat.skill3data;
        oldDat.skill3ScoreBonus = newDat.skill3ScoreBonus;

    }

    /// <summary>
    /// Animates one pass of animDuration unscaled seconds per level. Example: levels 3 to 5 with
    /// start 0.4 and finish 0.2 fill 0.4→1, then 0→1, then 0→0.2, and the label shows each level
    /// after its pass. Equal levels do a single start→finish pass. If levelEnd is below levelStart,
    /// only the initial label is set.
    /// </summary>
    public static IEnumerator AnimateSlider (Slider slider, Text label, string labelFormatter, float startPercent, float finishPercent, float animDuration, int levelStart, int levelEnd) {

        label.text = string.Format (labelFormatter, levelStart.ToString ());

        for (int level = levelStart; level <= levelEnd; level++) {
            float elapsedTime = 0f;
            float lerp = 0f;

            while (elapsedTime < animDuration) {
                if (!ticking) {
                    FindObjectOfType<UISound> ().StartScoreTicker ();
                }
                ticking = true;
                elapsedTime += Time.unscaledDeltaTime;
                // Clamped so the last frame lands exactly on the target even when elapsedTime
                // overshoots.
                lerp = Mathf.Clamp01 (elapsedTime / animDuration);
                if (levelStart == levelEnd) {
                    slider.value = Mathf.Lerp (startPercent, finishPercent, lerp);
                    yield return null;
                } else if (level == levelStart) {
                    slider.value = Mathf.Lerp (startPercent, 1f, lerp);
                    yield return null;
                } else if (level < levelEnd) {
                    slider.value = Mathf.Lerp (0f, 1f, lerp);
                    yield return null;
                } else if (level == levelEnd) {
                    slider.value = Mathf.Lerp (0f, finishPercent, lerp);
                    yield return null;
                }
            }

            //after we assume it concluded
            //update the string
            label.text = string.Format (labelFormatter, level.ToString ());
            // Clears the shared flag and waits a frame; the ticker stops only if no other slider
            // set the flag again in that frame.
            ticking = false;
            yield return null;
            if (!ticking) {
                FindObjectOfType<UISound> ().StopScoreTicker ();
            }
        }
    }

    /// <summary>
    /// Divides out the stage's total score multiplier to get the baseline. Boosts are the flat
    /// points plus the extra from the percent boost, and the rest is credited to levels. Example:
    /// total 1500, ScorePercentBoost 1.5, flat 50, percent 1.2 gives baseline 1000, boosts 250 and
    /// levels 250.
    /// </summary>
    private static void CalculateScoreStats (float stageScoreTotal, out float scoreBaseline, out float scoreBonusThatWasFromBoosts, out float scoreBonusThatWasFromLevels) {
        BoostItemData[] boosts = Stage.instance.localHumanActor.boosts;
        float percentScoreBoost = 1;
        float flatScoreBoost = 0;
        if (boosts != null) {
            for (int i = 0; i < boosts.Length; i++) {
                // Each matching boost overwrites the previous one rather than adding to it, so the
                // last of each type counts.
                switch (boosts [i].boostType) {
                case BoostType.PointsFlatBoost:
                    flatScoreBoost = (int)boosts [i].boostVal;
                    break;
                case BoostType.PointsPercentBoost:
                    percentScoreBoost = boosts [i].boostVal;
                    break;
                }
            }
        }
        // A multiplier of zero would give an infinite or NaN baseline.
        scoreBaseline = stageScoreTotal / Stage.instance.ScorePercentBoost;
        scoreBonusThatWasFromBoosts = flatScoreBoost + (scoreBaseline * percentScoreBoost - scoreBaseline);
        scoreBonusThatWasFromLevels = stageScoreTotal - scoreBonusThatWasFromBoosts - scoreBaseline;
    }

    /// <summary>
    /// Same split as score, using XpPercentBoost, with no level share.
    /// </summary>
    private static void CalculateExpStats (float stageExpTotal, out float expBaseline, out float expBonusThatWasFromBoosts) {
        BoostItemData[] boosts = Stage.instance.localHumanActor.boosts;
        float percentExpBoost = 1;
        float flatExpBoost = 0;
        if (boosts != null) {
            for (int i = 0; i < boosts.Length; i++) {
                switch (boosts [i].boostType) {
                case BoostType.EXPFlatBoost:
                    flatExpBoost = (int)boosts [i].boostVal;
                    break;
                case BoostType.EXPPercentBoost:
                    percentExpBoost = boosts [i].boostVal;
                    break;
                }
            }
        }
        expBaseline = stageExpTotal / Stage.instance.XpPercentBoost;
        expBonusThatWasFromBoosts = flatExpBoost + (expBaseline * percentExpBoost - expBaseline);
    }

    /// <summary>
    /// The baseline is the total divided by the coins percent boost itself. Example: 600 coins with
    /// a 1.2 boost gives baseline 500, and a bonus of the flat amount plus 100.
    /// </summary>
    private static void CalculateCoinsStats (float stageCoinTotal, out float coinBaseline, out float coinBonusThatWasFromBoosts) {
        BoostItemData[] boosts = Stage.instance.localHumanActor.boosts;
        float percentCoinBoost = 1;
        float flatCoinBoost = 0;
        if (boosts != null) {
            for (int i = 0; i < boosts.Length; i++) {
                switch (boosts [i].boostType) {
                case BoostType.CoinsFlatBoost:
                    flatCoinBoost = (int)boosts [i].boostVal;
                    break;
                case BoostType.CoinsPercentBoost:
                    percentCoinBoost = boosts [i].boostVal;
                    break;
                }
            }
        }
        coinBaseline = stageCoinTotal / percentCoinBoost;
        coinBonusThatWasFromBoosts = flatCoinBoost + (coinBaseline * percentCoinBoost - coinBaseline);
    }
}
