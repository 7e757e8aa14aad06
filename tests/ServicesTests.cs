/*
 * Drives the game's services end to end through the GameTest host. Each test boots the game with
 * Start, taps through screens with Player commands, advances the engine, and then checks the
 * effects on shared static fakes: the download list, crash reports, server state and PlayerPrefs.
 * The constructor empties the download and crash-report lists. Dispose puts back the stall, the
 * two added bundle sizes, maintenance mode and reachability. Do, NewGame, RunUntilScene and
 * Essential wrap the command sequences and server setup that the tests repeat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using E7.Introloop;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The services, run as the program runs them: asset bundles, news, chat bubbles, crash log, sync manager and music, from the host's scenes.
public class ServicesTests : GameTest
{
	/// <summary>
	/// Clears both recorded lists before each test. Their contents are asserted as exact sequences,
	/// such as one "base" download or a single crash report, so leftover entries from an earlier
	/// test would break those checks.
	/// </summary>
	public ServicesTests()
	{
		UnityWebRequest.downloads.Clear();
		CustomDBServer.crashReports.Clear();
	}

	/// <summary>
	/// Undoes what the tests below change: a pending stall, the event_spring and emblems sizes of
	/// 3000000 bytes, maintenance mode and offline reachability. The base class's own teardown runs
	/// last.
	/// </summary>
	public override void Dispose()
	{
		UnityWebRequest.stallNext = 0;
		AssetBundle.sizes.Remove("event_spring");
		AssetBundle.sizes.Remove("emblems");
		CustomDBServer.isMaintenancing = false;
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		base.Dispose();
	}

	/// <summary>
	/// Sends each command to Player in order, all writing into one StringWriter, then runs five
	/// engine steps so their effects land. The result is the command output followed by
	/// Player.Show()'s display, with carriage returns removed so assertions can use plain \n.
	/// Called with no commands, as in the sync test, it only advances five steps and returns the
	/// current display.
	/// </summary>
	static string Do(params string[] commands)
	{
		var output = new StringWriter();
		foreach (string command in commands)
			Player.Command(command, output);
		Engine.Run(5);
		return (output + Player.Show()).Replace("\r", "");
	}

	/// <summary>
	/// Starts the game and sends the new-player taps. Tests that must change the fakes between boot
	/// and the taps call Start and NewGameTaps separately instead.
	/// </summary>
	void NewGame()
	{
		Start();
		Do(NewGameTaps);
	}

	/// <summary>
	/// The taps of a new player: start, confirm, type a name, confirm again.
	/// </summary>
	static readonly string[] NewGameTaps = { "click StartButton", "click Button1", "type Input Alice", "click Button1" };

	/// <summary>
	/// Waits up to the given number of frames (3000 by default) for the scene to be requested. On
	/// failure, the message carries the current display and the engine's recorded errors.
	/// </summary>
	static void RunUntilScene(string scene, int frames = 3000)
	{
		Assert.True(Engine.RunUntil(() => Engine.sceneRequests.Contains(scene), frames), Player.Show() + string.Join("\n", Engine.errors));
	}

	/// <summary>
	/// Marks a bundle as essential and replaces the server's version list with that bundle's single
	/// entry, whose short code is the name prefixed with android_. For Essential("base", 2) the
	/// entry is {"shortCode":"android_base","version":2}. Because a new array is assigned, only the
	/// last call's bundle has a version.
	/// </summary>
	static void Essential(string bundle, int version)
	{
		GameSparksServer.state.essentialBundles.Add(bundle);
		GameSparksServer.state.assetBundleVersions = new[] { "{\"shortCode\":\"android_" + bundle + "\",\"version\":" + version + "}" };
	}

	// --- Asset bundles ---

	[Fact]
	public void ALargeEssentialBundleAsksFirstThenDownloadsWithItsProgressShown()
	{
		Essential("base", 2);
		NewGame();
		// The 3.00 MB question appears while the download list is still empty, so the size is
		// asked before anything is fetched. Button1 accepts.
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("3.00 MB")), Player.Show());
		Assert.Empty(UnityWebRequest.downloads);
		Do("click Button1");
		// Fifty steps into the download, the popup's percent text is neither the start value nor
		// the end value.
		Engine.Run(50);
		string percent = GameObject.Find("DownloadPopup(Clone)/Percent").GetComponent<UnityEngine.UI.Text>().text;
		Assert.NotEqual("0%", percent);
		Assert.NotEqual("100%", percent);
		RunUntilScene("Prologue");
		Assert.Equal(new[] { "base" }, UnityWebRequest.downloads);
		// The stored version, keyed by bundle_version plus the bundle name, is the server's
		// version once the download completes.
		Assert.Equal(2, PlayerPrefs.GetInt("bundle_versionbase"));
	}

	[Fact]
	public void AnEssentialDownloadRefusedGoesOnAndIsAskedForAgainAtTheNextStart()
	{
		Essential("base", 2);
		NewGame();
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("3.00 MB")), Player.Show());
		// Button2 declines. The prologue is still reached, the next start asks the same question,
		// and nothing is downloaded.
		Do("click Button2");
		RunUntilScene("Prologue");
		Start();
		Do("click StartButton");
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("3.00 MB")), Player.Show());
		Assert.Empty(UnityWebRequest.downloads);
	}

	[Fact]
	public void AFailedDownloadIsRetriedAndKeepsTheBundlesVersion()
	{
		Essential("base", 2);
		Start();
		// A 500000-byte size with stallNext = 1 makes the first download stall; the 8000-frame
		// limit leaves room for its timeout.
		AssetBundle.sizes["base"] = 500000;
		UnityWebRequest.stallNext = 1;
		Do(NewGameTaps);
		// The first download hangs until its 120 s are up; the retry gets it.
		RunUntilScene("Prologue", 8000);
		// Two "base" entries show the retry fetched the bundle again, and the stored version is
		// still 2 after the retry.
		Assert.Equal(new[] { "base", "base" }, UnityWebRequest.downloads);
		Assert.Equal(2, PlayerPrefs.GetInt("bundle_versionbase"));
	}

	[Fact]
	public void ADownloadRefusedWhenAskedAgainAfterATimeoutTellsItsCaller()
	{
		// A running promo event makes the login load its event bundle, sized at 3000000 bytes so
		// that the size question is shown.
		GameSparksServer.state.runningPromoEventIds.Add("spring_event");
		AssetBundle.sizes["event_spring"] = 3000000;
		Start();
		UnityWebRequest.stallNext = 1;
		Do(NewGameTaps);
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("3.00 MB")), Player.Show());
		Do("click Button1");
		// The download hangs until its 120 s are up; the retry asks again, and the login's banner load hears of the refusal.
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogPopup>() != null, 8000), Player.Show());
		// Declining the repeated question lets the login go on to the prologue even though the
		// banner load failed.
		Do("click Button2");
		RunUntilScene("Prologue");
	}

	[Fact]
	public void ABundleCachedInTheSameVersionIsNotDownloadedAgain()
	{
		GameSparksServer.state.runningPromoEventIds.Add("spring_event");
		GameSparksServer.state.assetBundleVersions = new[] { "{\"shortCode\":\"android_event_spring\",\"version\":3}" };
		// The first run downloads version 3 once. The second start and the event missions reached
		// from the menu find it cached.
		NewGame();
		RunUntilScene("Prologue");
		Start();
		Do("click StartButton");
		RunUntilScene("menu");
		// The menu's event missions load the bundle in the server's version, which is cached.
		Engine.Run(20);
		Do("click closeBtn", "click selectMissionBtn", "click Button1");
		Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<EventMissionPage>() != null));
		Assert.Equal(new[] { "event_spring" }, UnityWebRequest.downloads);
		Assert.Equal(3, PlayerPrefs.GetInt("bundle_versionevent_spring"));

		// Raising the server's version to 4 makes the next start fetch the bundle again, which
		// adds a second download entry.
		GameSparksServer.state.assetBundleVersions = new[] { "{\"shortCode\":\"android_event_spring\",\"version\":4}" };
		Start();
		Do("click StartButton");
		RunUntilScene("menu");
		Assert.Equal(new[] { "event_spring", "event_spring" }, UnityWebRequest.downloads);
	}

	[Fact]
	public void ARefusedDownloadIsNotMadeAndLaterLoadsStillRun()
	{
		GameSparksServer.state.runningPromoEventIds.Add("spring_event");
		AssetBundle.sizes["event_spring"] = 3000000;
		NewGame();
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("3.00 MB")), Player.Show());
		Do("click Button2");
		RunUntilScene("Prologue");
		// The refused download leaves the list empty, yet the game reaches the prologue.
		Assert.Empty(UnityWebRequest.downloads);

		// A load that has no answer for a refusal (the emblem gallery's) leaves nothing running for the next load.
		AssetBundle.sizes["emblems"] = 3000000;
		AssetBundle.sizes.Remove("event_spring");
		bool loaded = false;
		AssetBundleManager.LoadAssetBundle("emblems", bundle => { });
		Assert.True(Engine.RunUntil(() => Player.Show().Contains("3.00 MB")), Player.Show());
		Do("click Button2");
		// This load completes within 100 frames and is the only download, so the refused emblem
		// load left no question pending and no load running.
		AssetBundleManager.LoadAssetBundle("event_spring", bundle => loaded = bundle != null);
		Assert.True(Engine.RunUntil(() => loaded, 100));
		Assert.Equal(new[] { "event_spring" }, UnityWebRequest.downloads);
	}

	[Fact]
	public void ARunningEventsBannersAndThePromoEventsEmblemsComeFromTheirBundles()
	{
		GameSparksServer.state.runningPromoEventIds.Add("spring_event");
		NewGame();
		RunUntilScene("Prologue");
		// Saving DoneTutorial to the server before restarting lets the next start reach the menu.
		PlayerData.Instance.DoneTutorial = true;
		PlayerData.Instance.SaveToServer();
		Engine.Run(5);
		Start();
		Do("click StartButton");
		RunUntilScene("menu");
		Engine.Run(20);
		Do("click closeBtn", "click constantBtnHamburger", "click promoEventsBtn");
		// The fake textures are named after the event id plus the language code, and after the
		// emblem id with a .png suffix.
		Assert.Equal("banner_spring_event_en", UnityEngine.Object.FindObjectOfType<PromoEventCell>().GetComponentInChildren<UnityEngine.UI.RawImage>().texture.name);
		Assert.Equal("emblem_EMBLEM_star.png", UnityEngine.Object.FindObjectOfType<PromoEventsController>().GetEmblemTexture("EMBLEM_star").name);
	}

	// --- News, chat bubbles ---

	[Fact]
	public void TheNewsAreReadSortedIntoTheirCategoriesAndTheUnseenCountPerTabFollowsWhatWasRead()
	{
		Start();
		// The ticker joins the news titles, each followed by " | ". With no last-seen time stored,
		// the unseen counts per tab are 2, 1 and 1.
		Assert.Equal("Spring event | Maintenance | Welcome | Winter event | ", NewsDataManager.GetNewsTickerString());
		NewsItem[] news = NewsDataManager.GetAllNewsItems();
		// Counts the items of one category that IsNew(false) reports as new. Categories 1 to 3 are
		// the three tabs.
		Func<int, int> unseen = tab => news.Count(item => (int)item.category == tab && item.IsNew(false));
		Assert.Equal(new[] { 2, 1, 1 }, new[] { unseen(1), unseen(2), unseen(3) });

		// The first tab was read on March 1st: only what came after is unseen.
		PlayerPrefs.SetString("LastNewsSeenInTab1", new DateTime(2026, 3, 1).ToBinary().ToString());
		Assert.Equal(new[] { 1, 1, 1 }, new[] { unseen(1), unseen(2), unseen(3) });
	}

	[Fact]
	public void OnlyTheChatBubbleTextsValidTodayAreKeptInThePlayersLanguage()
	{
		Start();
		RandomChatBubbleItem[] items = RandomChatBubbleItemListManager.instance.GetAllItems();
		// Only two fake items pass the day and language filter, and GetRandomItem picks from that
		// same filtered list.
		Assert.Equal(new[] { "Go for it!", "Word of the day" }, items.Select(item => item.localizedTxt));
		Assert.Contains(RandomChatBubbleItemListManager.instance.GetRandomItem(), items);
	}

	// --- Crash log, sync manager ---

	[Fact]
	public void ACrashReportIsSentWithThePlayersTokenAndTheAnswerHandled()
	{
		Start();
		SyncManager.instance.authToken = "token-of-alice";
		var answers = new List<CustomDBResponse>();
		// The callback records the response on success and null on failure, so answers shows which
		// calls succeeded.
		CustomDB.Instance.LogSomethingToServer("2026-12-11 03:00", "NullReferenceException", (ok, response) => answers.Add(ok ? response : null));
		Engine.Run(2);
		Dictionary<string, string> report = CustomDBServer.crashReports.Single();
		// The report's six fields hold the auth token, the given time and text, the platform, the
		// language code and the app version.
		Assert.Equal(new[] { "token-of-alice", "2026-12-11 03:00", "NullReferenceException", "android", "EN", SyncManager.appVersion },
			new[] { "auth_token", "crash_time", "crash_text", "platform", "lang", "ver" }.Select(field => report[field]));
		Assert.Equal("1", answers.Single().return_value);

		// Offline, the callback gets ok = false, recorded as null, and nothing reaches the server,
		// so the report count stays at one.
		Application.internetReachability = NetworkReachability.NotReachable;
		CustomDB.Instance.LogSomethingToServer("2026-12-11 03:01", "Again", (ok, response) => answers.Add(ok ? response : null));
		Engine.Run(2);
		Assert.Null(answers.Last());
		Assert.Single(CustomDBServer.crashReports);
	}

	[Fact]
	public void SyncManagerChecksTheConnectionAndAnswersWithItsStatus()
	{
		Start();
		var answers = new List<RFMConnectStatus>();
		SyncManager.instance.CheckInternetConnection(answers.Add);
		// Maintenance is turned on after the first check was called but before the engine runs.
		// The first answer is still success, so that check does not see the later flag.
		CustomDBServer.isMaintenancing = true;
		Engine.Run(2);
		SyncManager.instance.CheckInternetConnection(answers.Add);
		Engine.Run(2);
		Assert.Contains("LoadingWindow \"" + Language.Get("ServerMaintenanceMsg", "CommonStrings") + "\"", Do());
		// After 75 more steps the maintenance window has closed without any tap.
		Engine.Run(75);
		Assert.DoesNotContain("LoadingWindow", Do());
		Application.internetReachability = NetworkReachability.NotReachable;
		SyncManager.instance.CheckInternetConnection(answers.Add);
		Engine.Run(2);
		Assert.Equal(new[] { RFMConnectStatus.success, RFMConnectStatus.maintenance, RFMConnectStatus.notReachable }, answers);
	}

	[Fact]
	public void TheLoadingWindowsMessageIsOnACanvasInAFont()
	{
		Start();
		CustomDBServer.isMaintenancing = true;
		SyncManager.instance.CheckInternetConnection(status => { });
		Engine.Run(2);
		Assert.Equal(Language.Get("ServerMaintenanceMsg", "CommonStrings"), LoadingWindow.instance.text.text);
		// A UI Text needs a canvas and a font to be drawn, so both are checked along with the
		// message.
		Assert.NotNull(LoadingWindow.instance.text.canvas);
		Assert.NotNull(LoadingWindow.instance.text.font);
	}

	[Fact]
	public void ASyncIsNotStartedAgainWhileOneRuns()
	{
		Start();
		var answers = new List<bool>();
		SyncManager.instance.SyncAll(answers.Add);
		SyncManager.instance.SyncDatabasesOnly(answers.Add);
		Engine.Run(2);
		// SyncDatabasesOnly, called while SyncAll runs, gives no answer, so only one true arrives.
		// Once that sync has finished, a new one runs and answers.
		Assert.Equal(new[] { true }, answers);
		SyncManager.instance.SyncDatabasesOnly(answers.Add);
		Engine.Run(2);
		Assert.Equal(new[] { true, true }, answers);
	}

	// --- Music ---

	[Fact]
	public void MusicManagerLoopsAndCrossFadesItsListByNameAndIsMutedByThePlayersSetting()
	{
		Start();
		// This single AudioSource is what the manager plays through, so its clip, loop and volume
		// show what is heard.
		AudioSource source = MusicManager.instance.audioSource;
		Assert.False(source.mute);
		MusicManager.Loop("MenuTheme");
		Engine.Run(20);
		Assert.Equal(("MenuTheme", true, 1f), (source.clip.name, source.loop, source.volume));

		// The next loop fades the playing one out first, then comes in.
		MusicManager.Loop("BossBattle");
		Engine.Run(5);
		// Five steps into the switch, the old clip is still playing at reduced volume. Thirty
		// steps later, the new clip is at full volume.
		Assert.Equal("MenuTheme", source.clip.name);
		Assert.True(source.volume < 1f);
		Engine.Run(30);
		Assert.Equal(("BossBattle", 1f), (source.clip.name, source.volume));

		// A one-shot plays once, then the loop goes on from where it was.
		MusicManager.OneShot("MissionClear", true);
		Assert.True(Engine.RunUntil(() => source.clip.name == "MissionClear", 50));
		Assert.False(source.loop);
		Assert.True(Engine.RunUntil(() => source.clip.name == "BossBattle", 300));
		// The loop resumes past 0.2 s instead of at zero, so its place was kept during the
		// one-shot.
		Assert.True(source.time > 0.2f);

		// With BGMusic saved as 0, the change notification mutes at once, and a fresh Start reads
		// the saved value and starts muted.
		PlayerPrefs.SetInt("BGMusic", 0);
		PlayerPrefs.Save();
		MusicManager.instance.OnMusicPreferencesChanged();
		Assert.True(source.mute);
		Start();
		Assert.True(MusicManager.instance.audioSource.mute);
	}

	[Fact]
	public void MusicControllerPlaysTheSongsTheScenesAskFor()
	{
		Start();
		// The title screen's song plays through the Introloop player; after the tutorial is saved
		// as done, the next start's menu plays MenuTheme.
		Assert.Equal("MainTheme", IntroloopPlayer.Instance.playing.name);
		Do(NewGameTaps);
		RunUntilScene("Prologue");
		PlayerData.Instance.DoneTutorial = true;
		PlayerData.Instance.SaveToServer();
		Engine.Run(5);
		Start();
		Do("click StartButton");
		Assert.True(Engine.RunUntil(() => IntroloopPlayer.Instance.playing.name == "MenuTheme"), Player.Show());
		MusicController music = UnityEngine.Object.FindObjectOfType<MusicController>();
		// Jingles play on the controller's own JingleSource.
		music.PlayJingle(Jingle.MissionClear);
		Assert.Equal(("MissionClear", true), (music.JingleSource.clip.name, music.JingleSource.isPlaying));
	}
}
