/*
 * Exercises the menu scene's popups, overlay pages and shops against the fake backend, web
 * servers, app store and ads. EnterMenu is the shared entry: it registers a player, saves the
 * tutorial as done, and restarts. It can then edit the saved JSON on the server account and run a
 * hook before StartButton loads the menu. Account, Saved and Edit read and rewrite that one
 * account's playerData string, so tests can seed data before login and check what the game wrote
 * back. Do and Shown read the text dump, while Find reaches components directly when their state
 * is not in the dump.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AppStores;
using GameSparks.Api.Messages;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The menu's entry popups, overlay pages and shop, run as the program runs them: the host's menu scene and typed commands.
public class MenuPopupsTests : GameTest
{
	/// <summary>
	/// Products added to the static AppStore list would carry into later tests, so they are cleared
	/// before the base teardown.
	/// </summary>
	public override void Dispose()
	{
		AppStore.products.Clear();
		base.Dispose();
	}

	static string Do(params string[] commands)
	{
		var output = new StringWriter();
		foreach (string command in commands)
			Player.Command(command, output);
		Engine.Run(5);
		// Carriage returns are removed so expectations spanning several lines can use a bare
		// newline.
		return (output + Player.Show()).Replace("\r", "");
	}

	/// A player who has done the tutorial, with their saved data on the server changed as given, starts and reaches the menu.
	void EnterMenu(Action<JObject> data = null, Action beforeMenu = null)
	{
		// First session: a new game that only has to reach the Prologue request. The tutorial flag
		// is then saved so the second session goes to the menu.
		Start();
		Do("click StartButton", "click Button1", "type Input Alice", "click Button1");
		Assert.True(Engine.RunUntil(() => Engine.sceneRequests.Contains("Prologue")));
		PlayerData.Instance.DoneTutorial = true;
		PlayerData.Instance.SaveToServer();
		Engine.Run(5);
		Start();
		// The edit comes after the restart but before StartButton, when saved data is loaded from
		// the server, so the menu sees the changed data.
		if (data != null) Edit(data);
		beforeMenu?.Invoke();
		Do("click StartButton");
		// Twenty further frames let the menu's entry popups appear before any test reads the
		// screen.
		Assert.True(Engine.RunUntil(() => Engine.sceneRequests.Contains("menu")), Player.Show());
		Engine.Run(20);
	}

	static GameSparksServer.Account Account
	{
		// Single throws unless exactly one account has this display name, so accounts added by
		// tests must use other display names.
		get { return GameSparksServer.state.accounts.Values.Single(a => a.displayName == "Alice"); }
	}

	static JObject Saved
	{
		// Each read parses anew, so changes made to a returned object are lost unless written back
		// through Edit.
		get { return JObject.Parse(Account.playerData); }
	}

	/// <summary>
	/// Parses the whole saved JSON, applies the change and writes the full string back onto the
	/// account.
	/// </summary>
	static void Edit(Action<JObject> change)
	{
		JObject saved = Saved;
		change(saved);
		Account.playerData = saved.ToString();
	}

	static T Find<T>(string name) where T : Component
	{
		// Searches inactive children too and returns the first component with that exact name. It
		// throws if there is none.
		return Engine.RootObjects().SelectMany(r => r.GetComponentsInChildren<T>(true)).First(c => c.name == name);
	}

	static int Shown(string name, string screen)
	{
		// Counts lines whose trimmed text starts with the name, so a prefix also counts longer
		// names; for example, loginBonus also matches loginBonusEvent lines.
		return screen.Split('\n').Count(line => line.TrimStart().StartsWith(name));
	}

	/// The first login of a day after the second day of the regular login bonus, while the spring event (with its own bonus) runs.
	static void NewDay(JObject data)
	{
		data["LastDayLogin"] = "2020-01-01";
		data["LoginBonus"]["achievedOrder"] = 1;
		// Running spring_event adds its own bonus calendar after the regular one.
		GameSparksServer.state.runningPromoEventIds.Add("spring_event");
	}

	[Fact]
	public void EnteringTheMenuShowsTheLevelUpRewardsTheRankChangeTheLoginBonusesAndTheNewsOnce()
	{
		// The level-up reward is stored in PlayerPrefs as a JSON array of JSON strings, and a
		// rank-change message reaches the listener before the menu opens, so both are waiting on
		// entry.
		EnterMenu(NewDay, () =>
		{
			PlayerPrefs.SetString("LevelUpReward", "[\"{\\\"level\\\":2,\\\"goods\\\":[{\\\"shortCode\\\":\\\"DART\\\",\\\"quantity\\\":5}]}\"]");
			NewHighScoreMessage.Listener(new NewHighScoreMessage
			{
				LeaderboardShortCode = Constants.EventLeaderboardShortcode("spring_event", "Tank_Type10"),
				RankDetails = new NewHighScoreMessage._LeaderboardRankDetails { GlobalFrom = 5, GlobalTo = 2 },
			});
		});
		// The steps below fix the order: the level-up reward, then the rank change, the regular
		// login bonus, the event bonus, and last the news.
		string screen = Do();
		Assert.Contains("levelTxt \"Level 2!\"", screen);
		Assert.Contains("Name \"Dart\"\n      Amount \"x5\"", screen);
		Assert.DoesNotContain("Rank changed", screen);
		screen = Do("click Button1");
		// GlobalFrom 5 and GlobalTo 2 render as now #2, was #5.
		Assert.Contains("\"Spring Event: your Type 10 is now #2 (was #5).\"", screen);
		Assert.Equal(0, Shown("loginBonus", screen));
		screen = Do("click Button1");
		Assert.Equal(1, Shown("loginBonus", screen));
		screen = Do("click closeBtn");
		Assert.Equal(1, Shown("loginBonusEvent", screen));
		Assert.Equal(0, Shown("NewsPopup", screen));
		screen = Do("click closeBtn");
		Assert.Equal(0, Shown("loginBonusEvent", screen));
		Assert.Contains("Title \"Spring event\"\n        Excerpt \"Ants & hornets in the garden\"", screen);

		// Back at the title and into the menu again the same day: nothing is left to show.
		Do("click closeBtn", "click constantBtnHamburger", "click backToTitleBtn");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("StartButton")));
		Do("click StartButton");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("[scene menu]")));
		screen = Do();
		Assert.Equal(0, Shown("NewsPopup", screen) + Shown("LevelUpPopup", screen) + Shown("DialogPopup", screen) + Shown("loginBonus", screen));
		// The rank change is cleared once shown, so re-entering the menu does not bring it back.
		Assert.Null(GameSparksManager.RankChangeDetail);
	}

	[Fact]
	public void TheFirstLoginOfADayAwardsTheNextLoginBonusDaysWhichTheCalendarStampsAndTheEventCalendarShowsOnlyItsOwnDays()
	{
		EnterMenu(NewDay);
		// Cells are gathered including inactive ones so all seven days can be checked, stamped or
		// not.
		LoginBonusCell[] days = Find<LoginBonusController>("loginBonus").GetComponentsInChildren<LoginBonusCell>(true);
		string screen = Do();
		Assert.Contains("itemNameText \"Continue ticket\"", screen);
		Assert.Contains("Darts\n      txt \"x10\"", screen);
		// The awarded continue ticket lands in the inventory as one CONTINUE.
		Assert.Equal(1, PlayerData.Instance.GetInventory()["CONTINUE"]);
		Assert.Equal(3, Shown("dayNoText \"", screen));
		Assert.Equal(new[] { true, true, false, false, false, false, false }, days.Select(d => d.transform.Find("stampObj").gameObject.activeSelf));
		Assert.True(Find<LoginBonusController>("loginBonus").transform.Find("stampObj").gameObject.activeSelf);

		screen = Do("click closeBtn");
		LoginBonusController events = Find<LoginBonusController>("loginBonusEvent");
		// Here the event cells themselves are on or off, rather than their stamps, and the event
		// calendar's own stamp stays off.
		Assert.Equal(new[] { true, true, false, false, false, false, false }, events.GetComponentsInChildren<LoginBonusCell>(true).Select(d => d.gameObject.activeSelf));
		Assert.Contains("quantityText \"10\"", screen);
		Assert.False(events.transform.Find("stampObj").gameObject.activeSelf);
	}

	/// <summary>
	/// Four presents: DART 5, CONTINUE 1, DART 2 and INSECTEXP 1. Single quotes parse because
	/// Newtonsoft's JArray.Parse accepts them.
	/// </summary>
	const string Inbox = "[{'id':1,'giftCode':'DART','amount':5,'message':'Welcome','expiredDate':'2030-01-31'},"
		+ "{'id':2,'giftCode':'CONTINUE','amount':1,'message':'Sorry','expiredDate':'2030-01-31'},"
		+ "{'id':3,'giftCode':'DART','amount':2,'message':'Thanks','expiredDate':'2030-01-31'},"
		+ "{'id':4,'giftCode':'INSECTEXP','amount':1,'message':'Level up','expiredDate':'2030-01-31'}]";

	[Fact]
	public void APresentAcceptedAloneOrWithAllTheOthersReachesThePlayersDataAndTheBadgeCountFalls()
	{
		EnterMenu(data => data["Inbox"] = JArray.Parse(Inbox));
		// The present badge shows the inbox size once the entry popup is closed.
		Assert.Contains("presentCountText \"4\"", Do("click closeBtn"));
		string screen = Do("click constantBtnPresentBox");
		Assert.Equal(4, Shown("AcceptButton", screen));
		Assert.Contains("dateText \"Expires 1/31/2030\"", screen);
		Assert.Contains("descriptionText \"Welcome\"", screen);

		// The first AcceptButton takes the DART 5 present, so darts become 5 both locally and in
		// the saved inventory, and one badge shows 3.
		Do("click AcceptButton");
		Assert.True(Engine.RunUntil(() => PlayerData.Instance.GetInbox().Count == 3));
		Assert.Equal(5, (long)Saved["Inventory"]["DART"]);
		Assert.Equal(5, PlayerData.Instance.GetDartCount());
		screen = Do();
		Assert.Contains("presentCountText \"3\"", screen);
		Assert.Equal(1, Shown("presentCountText", screen));

		// All but the insect tickets, which ask for an insect each.
		Do("click AcceptAllButton");
		// Accept-all takes DART 2 and CONTINUE 1, so darts go from 5 to 7 and only the INSECTEXP
		// ticket remains.
		Assert.True(Engine.RunUntil(() => PlayerData.Instance.GetInbox().Count == 1));
		Assert.Equal(7, (long)Saved["Inventory"]["DART"]);
		Assert.Equal(1, (long)Saved["Inventory"]["CONTINUE"]);
		Assert.Equal("INSECTEXP", (string)Saved["Inbox"].Single()["giftCode"]);
		screen = Do();
		Assert.Contains("presentCountText \"1\"", screen);
		Assert.Equal(1, Shown("AcceptButton", screen));
		Assert.Contains("descriptionText \"Level up\"", screen);
	}

	[Fact]
	public void AnInsectEXPTicketOpensTheChangeSkillPopupWithTheInsectsThatCanLevelUpAndGoesToTheChosenOne()
	{
		EnterMenu(data =>
		{
			data["Inbox"] = JArray.Parse("[{'id':4,'giftCode':'INSECTEXP','amount':1,'message':'Level up','expiredDate':'2030-01-31'},"
				+ "{'id':5,'giftCode':'INSECTSKILL','amount':5,'message':'Skill up','expiredDate':'2030-01-31'}]");
			data["Insect"] = JArray.Parse("[{'id':'0001','level':3,'skillLevel':1},{'id':'0003','level':50,'skillLevel':1}]");
		});
		// Accepting INSECTEXP opens the skill-change list. Insect 0003 is already at 50, the cap
		// shown below, so only 0001 is offered.
		Do("click closeBtn", "click constantBtnPresentBox", "click AcceptButton");
		ChangeSkillCell[] cells = Engine.RootObjects().SelectMany(r => r.GetComponentsInChildren<ChangeSkillCell>()).ToArray();
		Assert.Equal(new[] { "0001" }, cells.Select(c => c.skillGroup.insectID));

		Player.Click(cells[0].gameObject);
		Do("click increaseThisSkillEXPBtn");
		Assert.True(Engine.RunUntil(() => PlayerData.Instance.GetInbox().Count == 1));
		// The chosen insect 0001 goes from level 3 to 4.
		Assert.Contains("\"Insect Lv 4/50\"", Do());
		// The skill ticket's 5 levels stop at the skill's 3.
		Do("click closeBtn", "click AcceptButton");
		Player.Click(Engine.RootObjects().SelectMany(r => r.GetComponentsInChildren<ChangeSkillCell>()).First().gameObject);
		Do("click increaseThisSkillEXPBtn");
		Assert.True(Engine.RunUntil(() => PlayerData.Instance.GetInbox().Count == 0));
		Assert.Empty(Saved["Inbox"]);
		// Both tickets are gone from the saved inbox, and insect 0001 is saved at level 4 with
		// skill level 3.
		Assert.Equal(new[] { 4.0, 3.0 }, new[] { (double)Saved["Insect"][0]["level"], (double)Saved["Insect"][0]["skillLevel"] });
		Assert.Contains("\"Skill Lv 3/3\"", Do());
	}

	[Fact]
	public void EachSkillIsOfferedInTheGarageByNameOnceItsInsectIsCaptured()
	{
		// Every enemy in the shipped unit database is saved as a captured insect at level 1.
		JToken enemies = JObject.Parse(Resources.Load<TextAsset>("DB/UnitSettingsDatabase").text)["enemies"];
		EnterMenu(data => data["Insect"] = new JArray(enemies.Select(e => new JObject { ["id"] = e["id"], ["level"] = 1, ["skillLevel"] = 1 })));
		Do("click closeBtn", "click constantBtnGarage");
		// Each skill category opens the changeSkill page, its lines are collected, and the page is
		// closed by path before the next. Empty names are dropped and repeated lines merged.
		string[] offered = new[] { "attackSkillButton", "defenseSkillButton", "utilitySkillButton" }
			.SelectMany(button => { string screen = Do("click " + button); Do("click Canvas/Menus/changeSkill/closeBtn"); return screen.Split('\n'); })
			.Where(line => line.Contains("nameTxt \"") && !line.Contains("nameTxt \"\"")).Distinct().ToArray();
		Assert.Equal(enemies.Count(), offered.Length); // every skill but the defaults and the insects' own, under its name
		Assert.DoesNotContain(offered, line => line.Contains("_name"));
	}

	[Fact]
	public void TheEmblemGalleryShowsEachOfThePlayersEmblemsFromItsBundle()
	{
		EnterMenu(data => data["EmblemList"] = new JArray("EMBLEM_star"));
		Do("click closeBtn", "click constantBtnEmblem");
		// Extra frames let the emblem image load from its bundle; after that the image is enabled
		// and the loading indicator hidden.
		Engine.Run(20);
		EmblemListCell cell = Find<EmblemController>("emblem").GetComponentsInChildren<EmblemListCell>().Single();
		Assert.Equal("EMBLEM_star", cell.image.texture.name);
		Assert.True(cell.image.enabled);
		Assert.False(cell.loadingGO.activeSelf);
	}

	[Fact]
	public void TheInsectCollectionOpensTheDetailOfACapturedInsectOnly()
	{
		EnterMenu();
		Do("click closeBtn", "click constantBtnHamburger", "click collectionsBtn");
		CollectionCell[] cells = Find<CollectionPopup>("insectCollection").GetComponentsInChildren<CollectionCell>();
		// The collection holds one cell per database enemy, compared after sorting so cell order
		// does not matter.
		Assert.Equal(UnitSettingsDatabase.instance.enemies.Select(e => e.id).OrderBy(id => id), cells.Select(c => c.enemyData.id).OrderBy(id => id));
		// Only the first cell is white and the rest black, and below only that first cell opens a
		// detail view.
		Assert.Equal(new[] { Color.white }.Concat(Enumerable.Repeat(Color.black, cells.Length - 1)), cells.Select(c => c.transform.Find("thumbnailImage").GetComponent<Image>().color));

		Player.Click(cells[1].gameObject);
		Assert.Equal(0, Shown("detailView", Do()));
		Player.Click(cells[0].gameObject);
		string screen = Do();
		Assert.Contains("insectName \"Ant\"", screen);
		Assert.Contains("insectSkillDetail \"Fires much faster for a while.\"", screen);
		Assert.Contains("insectOtherDetail \"Weak alone, dangerous in numbers.\"", screen);
		screen = Do("click ImageButton");
		Assert.Equal(1, Shown("imageView", screen));
		// Detail, list and close buttons step back out until the collection page is gone.
		Assert.Equal(0, Shown("insectCollection", Do("click DetailButton", "click ListButton", "click CloseButton")));
	}

	[Fact]
	public void TheCreditsOpenFromTheSideMenuAndClose()
	{
		EnterMenu();
		Assert.Equal(1, Shown("credits", Do("click closeBtn", "click constantBtnHamburger", "click creditsBtn")));
		Assert.Equal(0, Shown("credits", Do("click closeBtn")));
	}

	[Fact]
	public void ThePromoEventsListTheRunningAndPastEventsAndAnEventsLeaderboardsWithThePlayersRank()
	{
		// Two events run, and the edit hook seeds one event leaderboard with another account
		// scoring 20 above the player's 10.
		GameSparksServer.state.runningPromoEventIds.AddRange(new[] { "spring_event", "winter_event" });
		EnterMenu(data =>
		{
			GameSparksServer.state.accounts["bob"] = new GameSparksServer.Account { userId = "bob", userName = "bob", displayName = "Bob" };
			GameSparksServer.state.leaderboards[Constants.EventLeaderboardShortcode("spring_event", "Tank_Type10")] = new System.Collections.Generic.Dictionary<string, long> { { "bob", 20 }, { Account.userId, 10 } };
		});
		string screen = Do("click closeBtn", "click constantBtnHamburger", "click promoEventsBtn");
		// The list opens on current events; the other event's start date appears only once the
		// past-events toggle is on.
		Assert.Contains("startDateText \"Starts 4/1/2024\"", screen);
		Assert.DoesNotContain("Starts 12/1/2023", screen);
		Assert.Contains("startDateText \"Starts 12/1/2023\"", Do("toggle PastEvents on"));
		Do("toggle CurrentEvents on", "click LeaderboardButton");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("rankingByTankParentObj")));
		screen = Do();
		// The player's rank with each tank that has a leaderboard in the event.
		Assert.Contains("Text \"Type 10  #2\"", screen);
		Assert.DoesNotContain("Type 61", screen);
		// Opening the row shows the full ranking in score order, 20 before 10, and hides the
		// per-tank list.
		screen = Do("click RankingRow(Clone)");
		Assert.Contains("Text \"1. Bob\"", screen);
		Assert.Contains("Text \"2. Alice\"", screen);
		Assert.Equal(0, Shown("rankingByTankParentObj", screen));
		// Each CloseButton steps back one level: the ranking, then the leaderboard list, then the
		// event list, then the page itself.
		Assert.Equal(1, Shown("rankingByTankParentObj", Do("click CloseButton")));
		Assert.Equal(1, Shown("eventListParentObj", Do("click CloseButton")));
		Assert.Equal(0, Shown("promoEvents", Do("click CloseButton")));
	}

	[Fact]
	public void TheSideMenuSendsPromoCodesAsTheBackendAnswersAndOpensTheSettingsTheNewsAndTheTitle()
	{
		GameSparksServer.state.promoCodes.Add("spring2026");
		EnterMenu();
		// The code is registered in lowercase and typed in upper case, so acceptance means the
		// match ignores case; the next, unregistered code is refused.
		Do("click closeBtn", "click constantBtnHamburger", "click promoCodeBtn", "type Input SPRING2026", "click Button1");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("Promo code accepted")));
		Do("click Button1", "click constantBtnHamburger", "click promoCodeBtn", "type Input spring2025", "click Button1");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("Promo code refused")));
		Assert.Contains("\"This promo code is not valid.\"", Do());

		// Button1 first closes the refusal dialog before the settings open.
		Assert.Equal(1, Shown("settings", Do("click Button1", "click constantBtnHamburger", "click optionsBtn")));
		string screen = Do("click constantBtnHamburger", "click newsBtn", "click rowPrefab(Clone)");
		Assert.Contains("bodyTxt \"Capture the spring insects for a new emblem.\"", screen);
		// backBtn leaves the article and returns to the list of two news rows.
		Assert.Equal(2, Shown("rowPrefab", Do("click backBtn")));
		Assert.Equal(0, Shown("NewsPopup", Do("click closeBtn")));

		Do("click constantBtnHamburger", "click backToTitleBtn");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("[scene LoginGUI]")));
	}

	[Fact]
	public void ThePremiumStoreListsItsGoodsAtTheStoresPricesAndAnUnpaidPurchaseGivesNothing()
	{
		// The store gives premium_100 a price and currency code, which the shop shows with the yen
		// sign.
		AppStore.products.Add(new StoreProduct { productId = "premium_100", price = "120", currencyCode = "JPY" });
		EnterMenu();
		Do("click closeBtn", "click Canvas/Header/Premium/plusButton");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("nameTxt \"100 gems\"")));
		Assert.Contains("costTxt \"¥120\"", Do());
		// The purchase completes no payment here, so a failure dialog appears and neither the
		// local nor the saved gem count moves.
		Do("click btn");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("\"The purchase could not be completed.\"")));
		Assert.Equal(0, PlayerData.Instance.PremiumCurrency);
		Assert.Equal(0, (int)Saved["PremiumCurrency"]);
		Assert.Contains("\"Specified commercial transactions\"", Do("click Button1", "click LegalButton1"));
	}

	static void Buy(string opener, string result)
	{
		Do(opener);
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("costTxt")));
		Do("click btn");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains(result)), Player.Show());
		Do("click Button1", "click CloseButton");
	}

	[Fact]
	public void PremiumCurrencyBuysCoinsAndStaminaAndCoinsBuyDartsEachRefusedWhenThePlayerHasTooLittle()
	{
		// From 15 gems, coins cost 10 gems for 1000 coins, leaving 5, which is too few for a
		// second purchase. Stamina then takes the last 5 gems and leaves stamina at 10.
		EnterMenu(data => data["PremiumCurrency"] = 15);
		Do("click closeBtn");
		const string Coins = "Canvas/Header/Coins/plusButton", Stamina = "Canvas/Header/Stamina/plusButton", Success = "Thank you for your purchase.";
		Buy("click " + Coins, Success);
		Assert.Equal(new[] { 1000, 5 }, new[] { PlayerData.Instance.Coins, PlayerData.Instance.PremiumCurrency });
		Assert.Equal(new[] { 1000, 5 }, new[] { (int)Saved["Coins"], (int)Saved["PremiumCurrency"] });
		Buy("click " + Coins, "You do not have enough gems.");

		Buy("click " + Stamina, Success);
		Assert.Equal(new[] { 10, 0 }, new[] { PlayerData.Instance.Stamina, PlayerData.Instance.PremiumCurrency });
		Assert.Equal(new[] { 10, 0 }, new[] { (int)Saved["Stamina"], (int)Saved["PremiumCurrency"] });
		Buy("click " + Stamina, "You do not have enough gems.");

		Do("click constantBtnGameStart");
		// Each dart purchase costs 500 coins for 10 darts: two purchases take the coins from 1000
		// to 0 and darts from 0 to 20, and a third is refused.
		Buy("click buyDartsBtn", Success);
		Buy("click buyDartsBtn", Success);
		Assert.Equal(0, PlayerData.Instance.Coins);
		Assert.Equal(20, PlayerData.Instance.GetDartCount());
		Assert.Equal(new[] { 0, 20 }, new[] { (int)Saved["Coins"], (int)Saved["Inventory"]["DART"] });
		Buy("click buyDartsBtn", "You do not have enough bolts.");
		Assert.Equal(20, PlayerData.Instance.GetDartCount());
	}

	[Fact]
	public void TheBackendRefusesAnExchangeTheSavedBalanceCannotPayAndNothingChanges()
	{
		// The saved balance is 5 gems but the local value is raised to 50, so the exchange goes
		// out and the backend refuses it. Local coins and gems stay at 0 and 50, and the saved 5
		// stays.
		EnterMenu(data => data["PremiumCurrency"] = 5);
		PlayerData.Instance.PremiumCurrency = 50;
		Do("click closeBtn");
		Buy("click Canvas/Header/Coins/plusButton", "The purchase failed.");
		Assert.Equal(new[] { 0, 50 }, new[] { PlayerData.Instance.Coins, PlayerData.Instance.PremiumCurrency });
		Assert.Equal(5, (int)Saved["PremiumCurrency"]);
	}

	[Fact]
	public void ARewardedAdGivesStaminaOnlyWhenWatchedAndThenCoolsDown()
	{
		EnterMenu();
		// With no ad result set, the first view gives no stamina, shows no dialog and starts no
		// cooldown.
		const string View = "click Canvas/Header/Stamina/viewAdButton";
		string screen = Do("click closeBtn", View);
		Engine.Run(20);
		Assert.Equal(0, Shown("DialogPopup", Player.Show()));
		Assert.Equal(5, PlayerData.Instance.Stamina);
		Assert.False(Find<Transform>("adCoolingDownObj").gameObject.activeSelf);

		// A finished ad shows a dialog, but stamina only rises from 5 to 6 when Button1 closes it.
		// The cooldown then shows 30:00, or 29:59 if a second has passed.
		Advertisement.nextResult = ShowResult.Finished;
		Do(View);
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("\"You received stamina.\"")));
		Assert.Equal(5, PlayerData.Instance.Stamina);
		screen = Do("click Button1");
		Assert.Equal(6, PlayerData.Instance.Stamina);
		Assert.Equal(6, (int)Saved["Stamina"]);
		Assert.True(Find<Transform>("adCoolingDownObj").gameObject.activeSelf);
		Assert.Matches("adCoolingDownText \"(30:00|29:59)\"", screen);
	}

	[Fact]
	public void TheNewsShowTheSitesErrorWithARetryThatLoadsThemOnceTheSiteAnswers()
	{
		// The news handler is taken out before the menu opens so the first load gets a 404, then
		// restored so the retry lists two rows.
		string url = "http://localhost/news";
		Func<string> site = null;
		EnterMenu(beforeMenu: () =>
		{
			site = UnityEngine.Networking.UnityWebRequest.servers[url];
			UnityEngine.Networking.UnityWebRequest.servers.Remove(url);
		});
		string screen = Do();
		Assert.Contains("errorText \"HTTP/1.1 404 Not Found\"", screen);
		Assert.Equal(0, Shown("rowPrefab", screen));
		UnityEngine.Networking.UnityWebRequest.servers[url] = site;
		screen = Do("click retryButton");
		Assert.Equal(2, Shown("rowPrefab", screen));
		Assert.DoesNotContain("errorText", screen);
	}

	[Fact]
	public void AFirstRankInAnEventIsShownAsAchievedOnEnteringTheMenu()
	{
		// A message with GlobalTo alone and no GlobalFrom is shown as a new rank (#3) rather than
		// a change, and the event news follows after Button1.
		EnterMenu(beforeMenu: () => NewHighScoreMessage.Listener(new NewHighScoreMessage
		{
			LeaderboardShortCode = Constants.EventLeaderboardShortcode("spring_event", "Tank_Type10"),
			RankDetails = new NewHighScoreMessage._LeaderboardRankDetails { GlobalTo = 3 },
		}));
		string screen = Do();
		Assert.Contains("Header \"Ranked!\"", screen);
		Assert.Contains("\"Spring Event: your Type 10 is ranked #3.\"", screen);
		Assert.Contains("Title \"Spring event\"", Do("click Button1"));
	}
}
