/*
 * Drives the stage's UI through the commands a player uses (clicks, toggles and joystick moves),
 * after loading stage_area1 from the prologue. The tests check the HUD's texts, the current
 * window, Time.timeScale and the saved player data. Several tests end the stage with
 * Stage.StageEnded and then wait until the finished button shows and no ServerPopup remains; only
 * after that point are saved values compared. Texts are found by path under GameUI/SafeArea.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The stage's HUD and windows, run through the host's stage scene as a player would: the HUD follows the stage, the
// joystick drives and turns the tank, pause, the respawn dialog, the timeout window and the results screen.
public class HudTests : GameTest
{
	public override void Dispose()
	{
		// Pause and the respawn dialog set timeScale to 0. Engine state is shared between tests,
		// so it is reset here before the base cleanup runs.
		Time.timeScale = 1f;
		base.Dispose();
	}

	/// From the prologue, the first area's stage at normal difficulty, as the game start page loads it.
	void StartInStage(params BoostItemData[] boosts)
	{
		StartInPrologue();
		// Loads the stage as the start page does, with the given boosts, and waits for the Stage01
		// scene, its Stage and the tank; two more frames let the HUD update.
		GameManager.instance.LoadStage(StagesDatabase.instance.GetStage("stage_area1"), DifficultyLevel.Normal, boosts);
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "Stage01" && Stage.instance != null && Tank != null), string.Join("\n", Engine.errors));
		Engine.Run(2);
	}

	static string Text(string path) => Player.Find("GameUI/SafeArea/" + path).GetComponent<Text>().text;
	/// <summary>
	/// GetComponentsInChildren skips inactive objects by default, so Shown is true only for an
	/// active object with that name under GameUI.
	/// </summary>
	static bool Shown(string name) => GameUI.instance.transform.GetComponentsInChildren<Transform>().Any(t => t.name == name);
	static GameUIWindow_StageClear Results => GameUI.instance.stageClearWindowManager;

	// --- HUD ---

	[Fact]
	public void TheHudFollowsTheStageHealthSkillsCooldownsCoinsComboDamageNumbersAndMessages()
	{
		StartInStage();
		Assert.Equal("Game Start!", Text("hud/interstitial/interstitialText"));
		// The health text is the remaining share of maxHP: a quarter lost shows 75%, then another
		// half lost shows 25%, a level that also brings the critical message.
		Assert.Equal("100%", Text("hud/playerDamageText"));
		Tank.Damage(null, "test", Tank.maxHP / 4f);
		Engine.Run(1);
		Assert.Equal("75%", Text("hud/playerDamageText"));
		Tank.Damage(null, "test", Tank.maxHP / 2f);
		Engine.Run(1);
		Assert.Equal("25%", Text("hud/playerDamageText"));
		Assert.Equal("Health critical!", Text("hud/interstitial/interstitialText"));

		// a skill button uses its skill, whose cooldown then shows and refuses the button until it ends
		Tank.ReplaceSkills("boost0", "", "");
		Engine.Run(1);
		Assert.True(Shown("attackSkillIcon"));
		// The first click starts the cooldown. The second click, a frame later, must not restart
		// it, so the remaining time must be lower than the value read before.
		Command("click attackSkillBtn");
		Skill skill = Tank.AttackSkill();
		Assert.True(skill.cooldownRemaining > 0f);
		Engine.Run(1);
		Assert.True(Shown("attackSkillSlider"));
		float cooldown = skill.cooldownRemaining;
		Command("click attackSkillBtn");
		Assert.True(skill.cooldownRemaining < cooldown); // not used again
		// Waiting out the full cooldown must hide the slider again.
		RunSeconds(skill.cooldown);
		Assert.False(Shown("attackSkillSlider"));

		// the tank's hit shows its damage over the target; the nest's fall counts its coins and shows its message
		EntityStructureNest nest = Player.Find("Nest").GetComponent<EntityStructureNest>();
		Player.Find("OnNestDestroyed").SetActive(false); // the stage goes on after its nest here
		// 12.7 damage is shown as 12 over the nest: the fraction is dropped, not rounded up to 13.
		Tank.SendDamage(nest, "default_missiles0", 12.7f);
		Assert.Equal("12", nest.transform.Find("displayDamage(Clone)/Text").GetComponent<Text>().text);
		Tank.SendDamage(nest, "default_missiles0", nest.maxHP / 2f);
		Engine.Run(1);
		Assert.True(nest.hp < nest.maxHP / 2f);
		// The world health bar shows hp / maxHP × 100 rounded to an integer; for example, 480 of
		// 1000 shows 48%.
		Assert.Equal(Mathf.RoundToInt(nest.hp / nest.maxHP * 100f) + "%", nest.transform.Find("HealthBar/damageText").GetComponent<Text>().text); // its world health bar
		Tank.SendDamage(nest, "default_missiles0", nest.hp);
		// The nest's fall must show its message, award coins that match the HUD's coin text, and
		// start a combo of 1. After killComboTimeout plus 0.1 s the combo is back to 0, while the
		// highest combo stays 1.
		Assert.True(Engine.RunUntil(() => Shown("interstitial") && Text("hud/interstitial/interstitialText").StartsWith("Nest destroyed!")));
		Assert.True(Stage.instance.GetCoins() > 0);
		Assert.Equal(Stage.instance.GetCoins().ToString(), Text("hud/Coins/txt"));
		Assert.True(Stage.instance.FinalPlayerRecord.score > 0f);
		Assert.Equal(1, Stage.instance.GetPlayerKillCombo());
		RunSeconds(Constants.killComboTimeout + 0.1f);
		Assert.Equal(0, Stage.instance.GetPlayerKillCombo());
		Assert.Equal(1, Stage.instance.GetHighestPlayerKillCombo());
		Assert.Equal("Combo x1!", Text("hud/interstitial/interstitialText"));
	}

	[Fact]
	public void TheDartsToggleIsRefusedWithNoDartsLeftOutsideTheTutorial()
	{
		StartInStage();
		// With the DART entry removed, toggling darts on is refused and the toggle is turned back
		// off.
		PlayerData.Instance.GetInventory().Remove("DART");
		Command("toggle GameUI/SafeArea/hud/ammoToggle on");
		Engine.Run(1);
		Assert.False(Tank.IsUsingDarts());
		Assert.False(Player.Find("GameUI/SafeArea/hud/ammoToggle").GetComponent<Toggle>().isOn);

		PlayerData.Instance.GetInventory()["DART"] = 3;
		Command("toggle GameUI/SafeArea/hud/ammoToggle on");
		Engine.Run(1);
		Assert.True(Tank.IsUsingDarts());
		Stage.instance.OnLocalPlayerDartFired();
		Engine.Run(1);
		Assert.Equal("x2", Text("hud/Darts/txt")); // the darts left
	}

	[Fact]
	public void TheJoystickDrivesTheTankAndItsDoubleTapTurnsItAbout()
	{
		StartInStage();
		Vector3 start = Tank.transform.position;
		Command("joystick 0 1");
		// The joystick command sets the CrossPlatformInput Vertical axis, read back as 1 and then
		// 0 when released.
		Assert.Equal(1f, UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical"));
		RunSeconds(1f);
		Command("joystick 0 0");
		Assert.Equal(0f, UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical"));
		Assert.True(Vector3.Distance(start, Tank.transform.position) > 1f);

		float heading = Tank.transform.eulerAngles.y;
		// Two taps in a row turn the tank about: a second later the heading differs by 180° at
		// whole degrees.
		Command("joystick tap");
		Command("joystick tap");
		RunSeconds(1f);
		Assert.Equal(180f, Mathf.Abs(Mathf.DeltaAngle(heading, Tank.transform.eulerAngles.y)), 0);
	}

	[Fact]
	public void DuringAMoltTheHiddenJoystickIsRefusedAndTheTankStaysPut()
	{
		StartInStage();
		Tank.ReplaceSkills("molt0", "", "");
		Engine.Run(1);
		// The molt shows the joystick cooldown cover. The joystick command then answers that there
		// is none, and the tank's position is exactly unchanged after a second.
		Command("click attackSkillBtn");
		Engine.Run(1);
		Assert.True(Shown("joystickCooldown"));
		var output = new StringWriter();
		Player.Command("joystick 0 1", output);
		Assert.Equal("No joystick on the screen.", output.ToString().Trim());
		Vector3 start = Tank.transform.position;
		RunSeconds(1f);
		Assert.Equal(start, Tank.transform.position);
	}

	// --- Pause ---

	[Fact]
	public void PauseStopsTheStagesTimeAndContinueResumesItAndQuitGoesBackToTheMenu()
	{
		StartInStage();
		// The pause window sets timeScale to 0, so ten frames must leave Time.time unchanged;
		// continuing sets it back to 1.
		Command("click menusBtn");
		Assert.Equal(0f, Time.timeScale);
		Assert.Same(GameUI.instance.pauseWindow, GameUI.instance.currentWindow);
		Assert.False(Shown("hud"));
		float time = Time.time;
		Engine.Run(10);
		Assert.Equal(time, Time.time);

		Command("click continueBtn");
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Shown("hud"));

		Command("click menusBtn");
		// From the pause window, the menu button loads the menu scene.
		Command("click menuBtn");
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "menu"));
		Assert.Equal(1f, Time.timeScale); // the menu's clock runs
	}

	// --- Respawn ---

	[Fact]
	public void ContinuingWithPremiumCurrencyBringsTheTankBack()
	{
		StartInStage();
		// The single backend account's saved JSON and the local PlayerData are both set to 15, so
		// the continue's cost is taken from matching balances on each side.
		GameSparksServer.Account account = GameSparksServer.state.accounts.Values.Single();
		JObject saved = JObject.Parse(account.playerData);
		saved["PremiumCurrency"] = 15;
		account.playerData = saved.ToString();
		PlayerData.Instance.PremiumCurrency = 15;
		// Damage far above maxHP brings hp to 0 and opens the respawn dialog with the stage
		// paused.
		Tank.Damage(null, "test", 100000f);
		Engine.Run(2);
		Assert.Same(GameUI.instance.respawnDialogWindowManager, GameUI.instance.currentWindow);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, Tank.hp);

		Command("click respawnBtn");
		Assert.Equal(Tank.maxHP, Tank.hp);
		Assert.Equal(5, PlayerData.Instance.PremiumCurrency); // the continue costs 10
		Assert.Equal(1, Stage.instance.FinalPlayerRecord.continueTimes);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Shown("hud"));
		Assert.True(Stage.instance.StageActive);

		// a second death after a continue ends the stage
		Tank.Damage(null, "test", 100000f);
		Engine.Run(2);
		Assert.False(Stage.instance.StageActive);
		Assert.Equal(StageResult.tank_dead, Stage.instance.stageResult);
		Assert.True(Engine.RunUntil(() => Shown("finishedBtn") && UnityEngine.Object.FindObjectOfType<ServerPopup>() == null));
		Assert.Equal(5, PlayerData.Instance.PremiumCurrency); // the backend took it too
	}

	[Fact]
	public void TooLittleCurrencyToContinueIsRefusedAndGivingUpEndsTheStage()
	{
		StartInStage();
		// 9 is below the continue's cost, so the store panel shows, and clicking respawn opens a
		// dialog while hp, currency and the current window stay as they were.
		PlayerData.Instance.PremiumCurrency = 9;
		Tank.Damage(null, "test", 100000f);
		Engine.Run(2);
		Assert.True(Shown("iapDisplayParent")); // the store is offered

		Command("click respawnBtn");
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<DialogPopup>());
		Assert.Equal(0f, Tank.hp);
		Assert.Equal(9, PlayerData.Instance.PremiumCurrency);
		Assert.Same(GameUI.instance.respawnDialogWindowManager, GameUI.instance.currentWindow);

		// Button1 closes that dialog. finishedBtn then ends the stage as tank_dead and makes the
		// results window current.
		Command("click Button1");
		Command("click finishedBtn");
		Assert.False(Stage.instance.StageActive);
		Assert.Equal(StageResult.tank_dead, Stage.instance.stageResult);
		Assert.Same(Results, GameUI.instance.currentWindow);
	}

	// --- Timeout ---

	[Fact]
	public void WhenTheTimeRunsOutTheTimeoutWindowRepeatsTheStageOrLeaves()
	{
		StartInStage();
		// The time limit is cut to 2 s; 2.1 s later the result must be timeout, shown in the
		// timeout window.
		Stage.instance.timeLimitTimer.SetNewTimerDuration(2f);
		RunSeconds(2.1f);
		Assert.Equal(StageResult.timeout, Stage.instance.stageResult);
		Assert.Same(GameUI.instance.stageTimeoutWindow, GameUI.instance.currentWindow);
		string session = GameManager.instance.ingameSessionID;
		Stage stage = Stage.instance;

		// Repeat reloads the stage. The wait requires a new session id and a different Stage
		// instance with a tank, and the test then expects Stage01 with time running.
		Command("click repeatBtn");
		Assert.True(Engine.RunUntil(() => GameManager.instance.ingameSessionID != session && Stage.instance != null && Stage.instance != stage && Tank != null));
		Assert.Equal("Stage01", Engine.activeScene);
		Assert.Equal(1f, Time.timeScale);

		Stage.instance.timeLimitTimer.SetNewTimerDuration(1f);
		RunSeconds(1.1f);
		// The timeout window's finished button is addressed by its full path and must lead back to
		// the menu.
		Command("click GameUI/SafeArea/stageTimeoutWindow/finishedBtn");
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "menu"));
	}

	// --- Stage clear ---

	[Fact]
	public void StageClearSendsTheRecordToTheBackendSavesItAndShowsTheResults()
	{
		StartInStage();
		int coins = PlayerData.Instance.Coins;
		long darts = PlayerData.Instance.GetDartCount();
		// One dart fired in the stage must be taken off the saved dart count after the clear.
		Stage.instance.OnLocalPlayerDartFired();
		EntityStructureNest nest = Player.Find("Nest").GetComponent<EntityStructureNest>();
		Tank.SendDamage(nest, "default_missiles0", nest.hp);
		// The record is held before the stage ends, so its values can be compared afterwards with
		// what was saved and shown.
		StagePlayerRecord record = Stage.instance.FinalPlayerRecord;
		Assert.True(Engine.RunUntil(() => !Stage.instance.StageActive)); // the nest's responder clears the stage
		Assert.True(record.isVictory);
		Assert.Equal(3, record.stars); // within the normal difficulty's three-star time
		Assert.True(Shown("stageClearInterstitial"));
		Assert.True(Engine.RunUntil(() => Shown("finishedBtn") && UnityEngine.Object.FindObjectOfType<ServerPopup>() == null));

		// Saved coins must grow by exactly the record's coins.
		Assert.Equal(coins + record.coins, PlayerData.Instance.Coins);
		Assert.Equal(darts - 1, PlayerData.Instance.GetDartCount()); // the dart it used
		// The EXP and bolts lines are the localized formats filled with baseExpPerPlay and the
		// record's coins.
		Assert.Equal(string.Format(Language.Get("StageClearExp", LocalizationSheet.InGameGUI), Constants.baseExpPerPlay), Results.expEarned.text);
		Assert.Equal(string.Format(Language.Get("StageClearBolts", LocalizationSheet.InGameGUI), record.coins), Results.boltsEarned.text);
		Assert.Equal("1", Results.statHighestCombo.text);
		Assert.Equal("3star", Results.starsAnim.playingState);

		Command("click GameUI/SafeArea/stageClearWindowManager/mainWindowParent/finishedBtn");
		Assert.True(Engine.RunUntil(() => Engine.activeScene == "menu"));
		// The saved highscore is the record's score rounded to an integer.
		Assert.Equal(Mathf.RoundToInt(record.score), PlayerData.Instance.GetHighscoreForAreaAndDifficulty(1, DifficultyLevel.Normal).score);
		Engine.Run(5);
		// Five frames after reaching the menu, area 1's star count must show 3.
		Assert.Equal("3", Player.Find("Canvas/Menus/home/mapContentTransform/Area1/starCount").GetComponent<Text>().text);
	}

	[Fact]
	public void TheBoostsAndTheLevelBonusCountAtEachKillAndTheResultsShowTheirLines()
	{
		// An EXP boost of 1.5 and a flat 100-coin boost are passed in; the score boost starts at 1
		// plus the bonus for 0 EXP.
		StartInStage(new BoostItemData { boostType = BoostType.EXPPercentBoost, boostVal = 1.5f }, new BoostItemData { boostType = BoostType.CoinsFlatBoost, boostVal = 100f });
		Assert.Equal(1f + Constants.GetScoreBonusFromExp(0), Stage.instance.ScorePercentBoost);
		EntityStructureNest nest = Player.Find("Nest").GetComponent<EntityStructureNest>();
		Tank.SendDamage(nest, "default_missiles0", nest.hp);
		Stage.instance.StageEnded(StageResult.win);
		// 75 EXP with the 1.5 boost traces to 50 base EXP × 1.5, and the boost's line below shows
		// the difference of 25.
		Assert.Equal(75, Stage.instance.FinalPlayerRecord.exp);
		// Coins are the nest's value plus the flat 100, which the coins boost line shows as 100.
		Assert.Equal(nest.GetCoinValue() + 100, Stage.instance.FinalPlayerRecord.coins);
		Assert.True(Engine.RunUntil(() => Shown("finishedBtn") && UnityEngine.Object.FindObjectOfType<ServerPopup>() == null));
		string boosted = Language.Get("StageClearScoreBoosted", LocalizationSheet.InGameGUI);
		Assert.Equal(new[] { string.Format(boosted, 25), string.Format(boosted, 100) }, new[] { Results.expDetailFromBoosts, Results.coinsDetailFromBoosts }.Select(line => line.GetComponentInChildren<Text>(true).text));
		Assert.True(Results.scoreDetailFromLv.activeSelf);
		Assert.Equal("Score bonus 1.0 %", Results.rightPlayerRow.GetComponentInChildren<ClearScreenLevelView>().Bonus.text); // as the skill rows
	}

	[Fact]
	public void TheSavedHighscoreIsTheScoreTheResultsShow()
	{
		StartInStage();
		// A score of 523.6 must be shown as 524 and saved as 524, so the results screen and the
		// saved highscore round it the same way.
		Stage.instance.FinalPlayerRecord.score = 523.6f;
		Stage.instance.StageEnded(StageResult.win);
		Assert.True(Engine.RunUntil(() => Shown("finishedBtn") && UnityEngine.Object.FindObjectOfType<ServerPopup>() == null));
		Assert.Equal("Score: 524", Results.scoreEarned.text);
		Assert.Equal(524, PlayerData.Instance.GetHighscoreForAreaAndDifficulty(1, DifficultyLevel.Normal).score);
	}

	[Fact]
	public void EXPThatCrossesALevelRaisesTheSavedLevelAndTheMenuShowsItsRewards()
	{
		StartInStage();
		long darts = PlayerData.Instance.GetDartCount();
		// Level and EXP are compared as one array, so a failure shows both values.
		Stage.instance.FinalPlayerRecord.exp = 450; // what nine kills earn
		Stage.instance.StageEnded(StageResult.win);
		Assert.True(Engine.RunUntil(() => Shown("finishedBtn") && UnityEngine.Object.FindObjectOfType<ServerPopup>() == null));
		Assert.Equal(new[] { 2, 450 }, new[] { PlayerData.Instance.Level, PlayerData.Instance.Exp });
		Assert.Equal(darts + 5, PlayerData.Instance.GetDartCount()); // level 2's reward
		Command("click GameUI/SafeArea/stageClearWindowManager/mainWindowParent/finishedBtn");
		// Leaving the results after a level gain must open a LevelUpPopup.
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelUpPopup>() != null));
	}

	[Fact]
	public void AnInsectCapturedInTheStageJoinsTheCollection()
	{
		StartInStage();
		// After the clear, the captured kind must appear in the collection at level 1.
		Stage.instance.FinalPlayerRecord.insectTypesCaptured.Add("0002"); // what a dart's capture of a grasshopper adds
		Stage.instance.StageEnded(StageResult.win);
		Assert.True(Engine.RunUntil(() => Shown("finishedBtn") && UnityEngine.Object.FindObjectOfType<ServerPopup>() == null));
		Assert.Equal(1d, PlayerData.Instance.GetInsectLevel("0002"));
	}

	[Fact]
	public void AStageDuringAnEventMovesThePlayerUpItsLeaderboardAndTheNextMenuShowsTheRankChange()
	{
		// The event is marked as running on the backend before the stage starts, so the stage is
		// played during it.
		GameSparksServer.state.runningPromoEventIds.Add("spring_event");
		StartInStage();
		string board = Constants.EventLeaderboardShortcode("spring_event", "Tank_Type10");
		// The board is seeded with another entry at 100 and the player at 10, so a score of 150
		// moves the player from #2 to #1.
		GameSparksServer.state.leaderboards[board] = new Dictionary<string, long> { { "bob", 100 }, { GameSparksManager.GetCurrentUserID(), 10 } };
		Stage.instance.FinalPlayerRecord.score = 150;
		Stage.instance.StageEnded(StageResult.win);
		Assert.True(Engine.RunUntil(() => GameSparksManager.RankChangeDetail != null));
		Assert.Equal(board, GameSparksManager.RankChangeLeaderboardShortCode);
		Command("click GameUI/SafeArea/stageClearWindowManager/mainWindowParent/finishedBtn");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("\"Spring Event: your Type 10 is now #1 (was #2).\"")));
	}

	[Fact]
	public void TheTutorialsClearSkipsTheBackend()
	{
		// The prologue's clear must show the results with no server popup and mark the tutorial
		// done. Saved coins must stay as they were, even though the record held 50.
		StartInPrologue();
		int coins = PlayerData.Instance.Coins;
		Stage.instance.FinalPlayerRecord.coins = 50;
		Stage.instance.StageEnded(StageResult.win);
		Assert.True(Engine.RunUntil(() => Shown("finishedBtn")));
		Assert.Null(UnityEngine.Object.FindObjectOfType<ServerPopup>());
		Assert.True(PlayerData.Instance.DoneTutorial);
		Assert.Equal(coins, PlayerData.Instance.Coins); // nothing came back from the server
		Assert.False(Results.scoreDetailFromBoosts.activeSelf); // no bonus lines in the tutorial
	}
}
