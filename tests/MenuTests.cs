/*
 * Drives the main menu through text commands and taps on its buttons, then checks which pages
 * under Canvas/Menus are active, what the screen dump shows, and what player data, prefs, the game
 * manager and the server's saved account hold afterwards. xUnit builds a new instance for every
 * test, so each one starts from the constructor's returning-player menu. Do sends commands,
 * advances five engine steps and returns the command output joined with the screen text, so one
 * string holds both for the assertions. Several tests edit the server account's saved JSON and the
 * local PlayerData together before a stage, so both sides agree on coins, stamina or inventory.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The main menu's jobs, run as the program runs them: a returning player logs in to the host's "menu" scene and taps.
public class MenuTests : GameTest
{
	public MenuTests()
	{
		EnterMenuAsReturningPlayer();
	}

	/// <summary>
	/// Runs each command in order and fails the test if one is not accepted, then advances five
	/// steps so the clicks take effect before the screen is read.
	/// </summary>
	static string Do(params string[] commands)
	{
		var output = new StringWriter();
		foreach (string command in commands)
			Assert.True(Player.Command(command, output));
		Engine.Run(5);
		// A true return alone would not show that a command's target was not active, so the output
		// text is checked for that phrase as well.
		Assert.DoesNotContain("No active object", output.ToString());
		// The writer's text is concatenated with the screen dump, so Do() with no commands just
		// returns the screen after five steps.
		return output + Player.Show();
	}

	/// <summary>
	/// GameObject.Find returns only active objects, so a page that exists but is hidden counts as
	/// not shown.
	/// </summary>
	static bool Shown(string name) => GameObject.Find("Canvas/Menus/" + name) != null;

	/// <summary>
	/// Clicks the component's own object, for cells reached through a lookup instead of a path.
	/// </summary>
	static void Tap(Component c) { Player.Click(c.gameObject); Engine.Run(5); }

	[Fact]
	public void TheConstantButtonsOpenTheirPagesOverlaysOpenOverThemAndBackReturns()
	{
		Assert.True(Shown("home"));
		Do("click constantBtnGarage");
		Assert.True(Shown("garage"));
		Assert.False(Shown("home"));
		Do("click constantBtnGameStart");
		Assert.True(Shown("gameStart"));
		Assert.False(Shown("garage"));

		// The difficulty overlay opens on top of home, so both pages are active at once, and
		// closeBtn removes only the overlay.
		Do("click constantBtnHome", "click selectDifficultyBtn");
		Assert.True(Shown("home") && Shown("difficultySelect"));
		Do("click closeBtn");
		Assert.False(Shown("difficultySelect"));

		// Once the overlay is closed, two Backs land on gameStart and a third on garage, so Back
		// walks the visited pages in reverse.
		Do("click BackButton", "click BackButton");
		Assert.True(Shown("gameStart"));
		Do("click BackButton");
		Assert.True(Shown("garage"));
	}

	[Fact]
	public void BackAfterAStageGoesOnlyThroughThePagesOfTheMenuThatIsOpen()
	{
		// Reaches the stage through garage and game start, leaving those pages in the menu's
		// history from before the stage.
		Do("click Canvas/Menus/home/mapContentTransform/Area1/toggle", "click constantBtnGarage", "click constantBtnGameStart", "click startStageBtn");
		Assert.True(Engine.RunUntil(() => Tank != null));
		Do("click menusBtn", "click menuBtn");
		Assert.True(Engine.RunUntil(() => MenusManager.instance != null && Shown("home")));
		// Errors logged while the stage ran or the scene switched are cleared, so the count below
		// covers only the Back clicks.
		Engine.errors.Clear();
		// With a single garage page opened since returning, two Backs must stop at home and not
		// walk into pages opened before the stage.
		Do("click constantBtnGarage", "click BackButton", "click BackButton");
		Assert.True(Shown("home"));
		Assert.False(Shown("garage"));
		Assert.True(Engine.errors.Count == 0, string.Join("\n", Engine.errors));
	}

	[Fact]
	public void AnExceptionFromAClickIsPrintedAndTheProgramGoesOn()
	{
		// Adds a throwing listener to the garage button; Single requires exactly one recorded
		// error, and the next click must still open its page.
		GameObject.Find("Canvas/Menus/constantBtnGarage").GetComponent<Button>().onClick.AddListener(() => throw new InvalidOperationException("broken"));
		Do("click constantBtnGarage");
		Assert.Contains("broken", Engine.errors.Single());
		Do("click constantBtnGameStart");
		Assert.True(Shown("gameStart"));
	}

	[Fact]
	public void HomeShowsEachAreaWithThePlayersStarsAndRotatesTheTips()
	{
		string screen = Do();
		Assert.Contains("label \"Training Ground\"", screen);
		Assert.Contains("label \"Forest\"", screen);
		Assert.Contains("stageTitle \"Training Ground\"", screen);

		Text tip = GameObject.Find("Canvas/Menus/home/Tips/txt").GetComponent<Text>();
		// Samples the tip text eight times, 1100 steps apart, and needs at least two distinct
		// texts; the joined samples explain a failure.
		string[] seen = Enumerable.Range(0, 8).Select(i => { Engine.Run(1100); return tip.text; }).Distinct().ToArray();
		Assert.True(seen.Length > 1, string.Join(" | ", seen));
	}

	[Fact]
	public void HomeShowsTheFirstAreaWhenTheSavedOneIsNoLongerListed()
	{
		PlayerPrefs.SetInt("LastUISelectedAreaIX", 99); // saved before the stage list changed
		PlayerPrefs.Save();
		// Start restarts the program, so the menu reads the out-of-range area index 99 from prefs;
		// StartButton then enters the menu again.
		Start();
		Do("click StartButton");
		Assert.True(Engine.RunUntil(() => MenusManager.instance != null));
		// The title must fall back to the first area, and no error may be logged on the way.
		Assert.Contains("stageTitle \"Training Ground\"", Do("frames 20"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void GameStartRefusesBoostsBeyondThePlayersBoltsAndStartsTheChosenStage()
	{
		Do("click Canvas/Menus/home/mapContentTransform/Area1/toggle", "click constantBtnGameStart");
		Engine.Run(10);
		BoostItemDisplay[] boosts = UnityEngine.Object.FindObjectsOfType<BoostItemDisplay>();
		// The first area offers exactly two boosts.
		Assert.Equal(2, boosts.Length);

		Player.Toggle(boosts[0].GetComponentInChildren<Toggle>().gameObject, true);
		Engine.Run(5);
		// With no bolts the toggle turns itself back off, and a popup body shows the localized
		// shortage text; Button1 then dismisses it.
		Assert.False(boosts[0].IsOn());
		Assert.Contains("Body \"" + Language.Get("NotEnoughCoinsForBoost", LocalizationSheet.MenuUnity) + "\"", Do());
		Do("click Button1");

		// 250 bolts cover the boost costing 200, which must be the only active boost when the
		// first area's stage starts on Easy.
		PlayerData.Instance.AddCoins(250);
		Player.Toggle(boosts.Single(b => b.coinCost == 200).GetComponentInChildren<Toggle>().gameObject, true);
		Do("click startStageBtn");
		Assert.Equal("stage_area1", GameManager.instance.activeStageData.id);
		Assert.Equal(DifficultyLevel.Easy, GameManager.instance.activeDifficultyLevel);
		Assert.Equal("BOOST_COINS", Assert.Single(GameManager.instance.activeBoosts).shortCode);
	}

	[Fact]
	public void ThePathOfTheSecondBoostChoosesTheExpBoost()
	{
		PlayerData.Instance.AddCoins(300);
		Do("click Canvas/Menus/home/mapContentTransform/Area1/toggle", "click constantBtnGameStart");
		// The "#2" in the path picks the second BoostItem(Clone) under the grid; with 300 bolts
		// its toggle stays on.
		Do("toggle Canvas/Menus/gameStart/boostGrid/BoostItem(Clone)#2/toggle on", "click startStageBtn");
		Assert.Equal("BOOST_EXP", Assert.Single(GameManager.instance.activeBoosts).shortCode);
	}

	[Fact]
	public void AStageCostsItsBoostsPriceAndOneStaminaOnTheServerAndTooLittleIsRefused()
	{
		// Sets the single account's saved data to 1 stamina and 250 coins with restoring starting
		// now, and gives the local data the same 250 coins.
		GameSparksServer.Account account = GameSparksServer.state.accounts.Values.Single();
		JObject saved = JObject.Parse(account.playerData);
		saved["Stamina"] = 1;
		saved["staminaStartRestoringTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		saved["Coins"] = 250;
		account.playerData = saved.ToString();
		PlayerData.Instance.AddCoins(250);
		Do("click Canvas/Menus/home/mapContentTransform/Area1/toggle", "click constantBtnGameStart");
		Player.Toggle(UnityEngine.Object.FindObjectsOfType<BoostItemDisplay>().Single(b => b.coinCost == 200).GetComponentInChildren<Toggle>().gameObject, true);
		Do("click startStageBtn");
		Assert.True(Engine.RunUntil(() => Stage.instance != null));
		// 250 less the 200 boost leaves 50 coins, and the one stamina is spent, leaving 0.
		Assert.Equal(new[] { 50, 0 }, new[] { PlayerData.Instance.Coins, PlayerData.Instance.Stamina });

		Command("click menusBtn");
		Command("click menuBtn");
		Assert.True(Engine.RunUntil(() => MenusManager.instance != null));
		// Back in the menu with 0 stamina, the start is refused with this popup body.
		Assert.Contains("Body \"Not enough stamina.\"", Do("click constantBtnGameStart", "click startStageBtn"));
	}

	[Fact]
	public void TheServerCountsTheStaminaRestoredSinceItsSavedPeriodStartBeforeAStageTakesOne()
	{
		GameSparksServer.Account account = GameSparksServer.state.accounts.Values.Single();
		JObject saved = JObject.Parse(account.playerData);
		saved["Stamina"] = 0;
		// Saved stamina is 0 with its restore period started 3600 seconds ago; a saved 4 after the
		// stage means the value was 5 before the stage took one.
		saved["staminaStartRestoringTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600;
		account.playerData = saved.ToString();
		Do("click Canvas/Menus/home/mapContentTransform/Area1/toggle", "click constantBtnGameStart", "click startStageBtn");
		Assert.True(Engine.RunUntil(() => Stage.instance != null));
		Assert.Equal(4, (int)JObject.Parse(account.playerData)["Stamina"]);
	}

	[Fact]
	public void ABoostHeldAsATicketTakesTheTicketAndNoBolts()
	{
		GameSparksServer.Account account = GameSparksServer.state.accounts.Values.Single();
		JObject saved = JObject.Parse(account.playerData);
		saved["Inventory"] = new JObject { ["BOOST_COINS"] = 1 };
		account.playerData = saved.ToString();
		// One BOOST_COINS ticket is held both on the server and locally, so the 200-cost boost
		// turns on with no coins.
		PlayerData.Instance.GetInventory()["BOOST_COINS"] = 1L;
		Do("click Canvas/Menus/home/mapContentTransform/Area1/toggle", "click constantBtnGameStart");
		Player.Toggle(UnityEngine.Object.FindObjectsOfType<BoostItemDisplay>().Single(b => b.coinCost == 200).GetComponentInChildren<Toggle>().gameObject, true);
		Do("click startStageBtn");
		Assert.True(Engine.RunUntil(() => Stage.instance != null));
		saved = JObject.Parse(account.playerData);
		// After the stage the saved coins and the ticket count must both be 0.
		Assert.Equal(new[] { 0, 0 }, new[] { (int)saved["Coins"], (int)saved["Inventory"]["BOOST_COINS"] });
	}

	[Fact]
	public void TheGarageSavesTheChosenTankAndEquipsASkillThroughTheChangeSkillPopup()
	{
		// Clicking a tank's cell saves it as TankConfig at once and the page shows its localized
		// name.
		Do("click constantBtnGarage", "click Tank_Type61");
		Assert.Equal("Tank_Type61", PlayerData.Instance.TankConfig);
		Assert.Contains("tankName \"" + UnitSettingsDatabase.instance.GetTank("Tank_Type61").GetLocalizedName() + "\"", Do());

		Do("click attackSkillButton");
		Assert.True(Shown("changeSkill"));
		// The first cell must be of the offensive category, matching the attack slot the popup was
		// opened from.
		ChangeSkillCell cell = UnityEngine.Object.FindObjectsOfType<ChangeSkillCell>().First();
		Assert.Equal(SkillCategoryType.offensive, cell.skillGroup.skillCategory);
		Tap(cell);
		Do("click selectThisSkillBtn");
		Assert.False(Shown("changeSkill"));
		Assert.Equal(cell.skillGroup.id, PlayerData.Instance.AttackSkillGrp);
	}

	[Fact]
	public void MissionsListTheGroupsAndChainsAndTheChosenMissionBecomesActive()
	{
		Do("click selectMissionBtn");
		Assert.True(Shown("missions"));
		MissionChainSelectRow row = UnityEngine.Object.FindObjectsOfType<MissionChainSelectRow>().First();
		Assert.NotEqual("", row.currentMissionName.text);
		Player.Toggle(row.toggle.gameObject, true);
		Engine.Run(5);
		// Toggling a chain row hands its active mission object itself to the game manager and
		// stores its id in prefs.
		Assert.Same(row.activeMission, GameManager.instance.activeMissionConfigData);
		Assert.Equal(row.activeMission.id, PlayerPrefs.GetString("ActiveMissionID"));
	}

	[Fact]
	public void AChainWithEveryMissionCompletedShowsEachOneChecked()
	{
		// MissionResults is set through reflection with non-public binding flags, replacing the
		// list with both beginner missions cleared before the missions page is built.
		typeof(PlayerDataBase).GetProperty("MissionResults", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(PlayerData.Instance,
			new[] { "m_beginner_1", "m_beginner_2" }.Select(id => new MissionResults { id = id, isClear = true }).ToList());
		Do("click selectMissionBtn");
		MissionChainSelectRow row = UnityEngine.Object.FindObjectsOfType<MissionChainSelectRow>().Single(r => r.chainIx == 0);
		// With both of chain 0's missions cleared, the row's active mission is the last one, and
		// every button shows its check mark.
		Assert.Equal("m_beginner_2", row.activeMission.id);
		Assert.All(row.GetComponentsInChildren<MissionSelectListBtn>(), b => Assert.True(b.checkMark.gameObject.activeSelf));
	}

	[Fact]
	public void ARunningEventsMissionsAreShownFromItsBundleWithTheFirstNotCompletedOneActive()
	{
		// Marks an event as running before the missions page opens; the twenty extra steps give
		// the event page time to appear.
		GameManager.instance.runningPromoEventIds.Add("spring_event");
		Do("click selectMissionBtn", "click Button1");
		Engine.Run(20);
		Assert.True(Shown("eventMissions"));
		EventMissionPage page = UnityEngine.Object.FindObjectOfType<EventMissionPage>();
		Assert.True(page != null, Player.Show() + string.Join("\n", Engine.errors));
		Assert.Equal(MissionsDatabase.instance.GetMission("m_event_1").LocalizedName, page.missionName.text);
		Assert.Equal("m_event_1", GameManager.instance.activeMissionConfigData.id);
	}

	[Fact]
	public void DifficultySelectOffersTheUnlockedLevelsAndHandsBackTheChosenOne()
	{
		Do("click selectDifficultyBtn");
		// One toggle per difficulty other than Undefined, in enum order; the loop compares each
		// index with the unlocked level's number, so toggles up to and including it must be
		// interactable and the rest not.
		Toggle[] toggles = Enum.GetNames(typeof(DifficultyLevel)).Where(n => n != "Undefined").Select(n => GameObject.Find("Canvas/Menus/difficultySelect/" + n).GetComponent<Toggle>()).ToArray();
		DifficultyLevel unlocked = PlayerData.Instance.GetMaxDifficultyUnlocked(HomeController.lastUISelectedAreaIX);
		for (int d = 0; d < toggles.Length; d++)
			Assert.Equal(d <= (int)unlocked, toggles[d].interactable);
		Do("click acceptBtn");
		// Accepting saves the chosen level in prefs; if nothing at Easy or above is unlocked, Easy
		// is expected instead.
		Assert.Equal(unlocked >= DifficultyLevel.Easy ? HomeController.lastUISelectedDifficulty : DifficultyLevel.Easy, (DifficultyLevel)PlayerPrefs.GetInt("LastUISelectedDifficulty"));
	}

	[Fact]
	public void TheCountersFollowThePlayersValues()
	{
		// Carriage returns are removed so the indented multi-line matches hold with either line
		// ending.
		string screen = Do().Replace("\r", "");
		Assert.Contains("Nickname\n      txt \"Alice\"", screen);
		Assert.Contains("Stamina\n", screen);
		PlayerData.Instance.AddCoins(120);
		PlayerData.Instance.AddPremiumCurrency(7);
		screen = Do().Replace("\r", "");
		// Adding 120 coins and 7 premium must show exactly those numbers, so both counters begin
		// at 0 for this player.
		Assert.Contains("Coins\n      txt \"120\"", screen);
		Assert.Contains("Premium\n      txt \"7\"", screen);
	}

	[Fact]
	public void StaminaRefillsOneAPeriodUpToTheMaximumAndTheNextPeriodStartsWhereThatOneEnded()
	{
		long now = UnixTimeConverter.ToUnixTime(DateTime.UtcNow);
		PlayerData.Instance.Stamina = 1;
		// One stamina with its period started two periods and 5 seconds ago: two are restored,
		// giving 3, and the start moves forward by exactly two periods to now - 5, keeping the 5
		// seconds already run.
		PlayerData.Instance.StaminaStartRestoringTime = now - 2 * Constants.staminaRestoreTime - 5;
		Engine.Run(1);
		Assert.Equal(3, PlayerData.Instance.Stamina);
		Assert.Equal(now - 5, PlayerData.Instance.StaminaStartRestoringTime);

		// Ten periods overdue stops at maxStamina instead of adding ten.
		PlayerData.Instance.StaminaStartRestoringTime = now - 10 * Constants.staminaRestoreTime;
		Engine.Run(1);
		Assert.Equal(Constants.maxStamina, PlayerData.Instance.Stamina);
	}
}
