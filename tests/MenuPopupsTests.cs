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
public class MenuPopupsTests : IDisposable
{
	readonly string root = Path.Combine(Path.GetTempPath(), "untanked-tests-" + Guid.NewGuid().ToString("N"));

	public MenuPopupsTests()
	{
		GameSparksServer.Reset();
	}

	public void Dispose()
	{
		GameSparksServer.Reset();
		AppStore.products.Clear();
		Directory.Delete(root, true);
	}

	/// A start of the program; what a new process would not keep is dropped.
	void Start()
	{
		foreach (Type type in new[] { typeof(StagesDatabase), typeof(UnitSettingsDatabase), typeof(LevelsDatabase), typeof(VirtualGoodDatabase), typeof(PromoEventsDatabase) })
			type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(PlayerData).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(MenusManager).GetField("hasShowNews", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		typeof(NewPresentIndicator).GetField("presentCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
		Player.Start(Path.Combine(root, "A"));
		Engine.Run(5);
	}

	static string Do(params string[] commands)
	{
		var output = new StringWriter();
		foreach (string command in commands)
			Player.Command(command, output);
		Engine.Run(5);
		return (output + Player.Show()).Replace("\r", "");
	}

	/// A player who has done the tutorial, with their saved data on the server changed as given, starts and reaches the menu.
	void EnterMenu(Action<JObject> data = null, Action beforeMenu = null)
	{
		Start();
		Do("click StartButton", "click Button1", "type Input Alice", "click Button1");
		Assert.True(Engine.RunUntil(() => Engine.sceneRequests.Contains("Prologue")));
		PlayerData.Instance.DoneTutorial = true;
		PlayerData.Instance.SaveToServer();
		Engine.Run(5);
		Start();
		if (data != null) Edit(data);
		beforeMenu?.Invoke();
		Do("click StartButton");
		Assert.True(Engine.RunUntil(() => Engine.sceneRequests.Contains("menu")), Player.Show());
		Engine.Run(20);
	}

	static GameSparksServer.Account Account
	{
		get { return GameSparksServer.state.accounts.Values.Single(a => a.displayName == "Alice"); }
	}

	static JObject Saved
	{
		get { return JObject.Parse(Account.playerData); }
	}

	static void Edit(Action<JObject> change)
	{
		JObject saved = Saved;
		change(saved);
		Account.playerData = saved.ToString();
	}

	static T Find<T>(string name) where T : Component
	{
		return Engine.RootObjects().SelectMany(r => r.GetComponentsInChildren<T>(true)).First(c => c.name == name);
	}

	static int Shown(string name, string screen)
	{
		return screen.Split('\n').Count(line => line.TrimStart().StartsWith(name));
	}

	const string Bonuses = "{\"achievedOrder\":2,\"hasAwardedGroupIds\":[\"D\"],\"loginBonusEvents\":[{\"id\":\"spring_login\"}]}";

	[Fact]
	public void EnteringTheMenuShowsTheLevelUpRewardsTheRankChangeTheLoginBonusesAndTheNewsOnce()
	{
		EnterMenu(data => data["LoginBonus"] = JObject.Parse(Bonuses), () =>
		{
			PlayerPrefs.SetString("LevelUpReward", "[\"{\\\"level\\\":2,\\\"goods\\\":[{\\\"shortCode\\\":\\\"DART\\\",\\\"quantity\\\":5}]}\"]");
			NewHighScoreMessage.Listener(new NewHighScoreMessage
			{
				LeaderboardShortCode = Constants.EventLeaderboardShortcode("spring_event", "Tank_Type10"),
				RankDetails = new NewHighScoreMessage._LeaderboardRankDetails { GlobalFrom = 5, GlobalTo = 2 },
			});
		});
		string screen = Do();
		Assert.Contains("levelTxt \"Level 2!\"", screen);
		Assert.Contains("Name \"Dart\"\n      Amount \"x5\"", screen);
		Assert.DoesNotContain("Rank changed", screen);
		screen = Do("click Button1");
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

		// Back at the title and into the menu again, on a day with no bonus: nothing is left to show.
		Do("click closeBtn", "click constantBtnHamburger", "click backToTitleBtn");
		Edit(data => data["LoginBonus"] = JObject.Parse("{\"achievedOrder\":2,\"hasAwardedGroupIds\":[],\"loginBonusEvents\":[]}"));
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("StartButton")));
		Do("click StartButton");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("[scene menu]")));
		screen = Do();
		Assert.Equal(0, Shown("NewsPopup", screen) + Shown("LevelUpPopup", screen) + Shown("DialogPopup", screen) + Shown("loginBonus", screen));
		Assert.Null(GameSparksManager.RankChangeDetail);
	}
}
