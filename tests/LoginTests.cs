/*
 * Drives the title scene end to end through the shared GameTest host. Each test starts the game,
 * sends typed commands through Player and steps Engine frames. It then checks the rendered screen,
 * the scenes Engine was asked to load, and PlayerData. Do is the common step: it runs the commands
 * into one writer, advances five frames so server replies and scene loads can land, then appends
 * the current screen dump. The fake server's state persists across Start calls within a test, so
 * later steps can see accounts and data that earlier steps saved.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using E7.Introloop;
using UnityEngine;
using Xunit;

// The title scene's jobs, run as the program runs them: the host's scenes and typed commands.
public class LoginTests : GameTest
{
	/// <summary>
	/// Commands run in order against the same writer, so text written by an early command stays in
	/// the returned string. Called with no commands, it only steps five frames and returns the
	/// screen.
	/// </summary>
	static string Do(params string[] commands)
	{
		var output = new StringWriter();
		foreach (string command in commands)
			Player.Command(command, output);
		Engine.Run(5);
		return output + Player.Show();
	}

	/// <summary>
	/// If RunUntil gives up without the scene being requested, the failure message carries the
	/// current screen and Engine's collected errors, so a stuck flow shows where it stopped.
	/// </summary>
	static void RunUntilScene(string scene)
	{
		Assert.True(Engine.RunUntil(() => Engine.sceneRequests.Contains(scene)), Player.Show() + string.Join("\n", Engine.errors));
	}

	/// <summary>
	/// Starts, confirms the first popup, types the nickname into Input and confirms again. It does
	/// not wait for any scene, so callers check the outcome themselves.
	/// </summary>
	static void NewGame(string nickname)
	{
		Do("click StartButton", "click Button1", "type Input " + nickname, "click Button1");
	}

	[Fact]
	public void TheTitleConnectsAndTheServerStatusStopsMaintenanceAndOutdatedClients()
	{
		Start();
		string screen = Do();
		// Carriage returns are stripped so the match holds whether or not the dump uses CRLF line
		// ends.
		Assert.Contains("StartButton [button]\n    Text \"New game\"", screen.Replace("\r", ""));
		Assert.True(GameSparksManager.IsGameSparkReady());
		Assert.Equal("MainTheme", IntroloopPlayer.Instance.playing.name);

		// With maintenance flagged, the new-game attempt must stop at the maintenance message
		// instead of registering.
		GameSparksServer.state.isMaintenancing = true;
		NewGame("Alice");
		Assert.Contains(Language.Get("ServerUnderMaintenance"), Do());

		GameSparksServer.state.isMaintenancing = false;
		// Button1 first dismisses the maintenance dialog; the server's version is then set to one
		// the client reports as outdated.
		GameSparksServer.state.gameVersion = "1.1.0";
		Do("click Button1");
		NewGame("Alice");
		Assert.Contains(Language.Get("GameVersionIsOutdated"), Do());
		Do("click Button1");
		// Confirming the outdated prompt opens the store page, and in neither case was the
		// Prologue scene requested.
		Assert.Equal("https://play.google.com/store/apps/details?id=jp.co.zenlara.PRJ006", Application.lastOpenedURL);
		Assert.DoesNotContain("Prologue", Engine.sceneRequests);
	}

	[Fact]
	public void ANewPlayerIsRegisteredWithAGeneratedNameAndGoesToThePrologue()
	{
		Start();
		NewGame("Alice");
		RunUntilScene("Prologue");
		// The generated name is eight characters drawn from lowercase letters and digits without
		// i, l, o or zero, followed by four lowercase hex digits.
		Assert.Matches("^[a-hjkmnp-z1-9]{8}[0-9a-f]{4}$", PlayerData.Instance.GamesparksUsername);
		Assert.Equal("Alice", PlayerData.Instance.NickName);
		// A newly registered player starts with exactly one captured insect.
		Assert.Equal(1, PlayerData.Instance.CapturedInsectCount());
		// One more frame turns the requested scene into the active one.
		Engine.Run(1);
		Assert.Equal("Prologue", Engine.activeScene);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void AWordListWithWindowsLineEndsAndAFinalNewlineRefusesItsWordsAndNoOthers()
	{
		// Resources.folder is pointed at a full copy under the test root, so the word list can be
		// replaced without touching shipped data; the finally block restores it even when an
		// assert fails.
		string shipped = Resources.folder;
		Resources.folder = Path.Combine(root, "Resources");
		try
		{
			foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file.Replace(shipped, Resources.folder)));
				File.Copy(file, file.Replace(shipped, Resources.folder));
			}
			// The list has two words separated by CRLF with a trailing CRLF. The test then
			// requires the first word to be refused and an unrelated nickname to pass, so neither
			// the line ends nor the final newline may turn into a word.
			File.WriteAllText(Path.Combine(Resources.folder, "NGWords.txt"), "idiot\r\nadmin\r\n");
			Start();
			NewGame("idiot");
			Assert.Contains(Language.Get("BadNickWordsMsg", "LoginScreen"), Do());
			Start("B");
			NewGame("Alice");
			RunUntilScene("Prologue");
		}
		finally { Resources.folder = shipped; }
	}

	[Fact]
	public void TwoFreshInstallsGetTheirOwnGeneratedNamesAndPasswords()
	{
		// Both installs start from the same seed. A generator drawing only on Unity's random state
		// would then repeat its credentials, and the asserts below require that they differ.
		UnityEngine.Random.InitState(1); // as a new process finds it, before the start
		Start("first");
		NewGame("Alice");
		RunUntilScene("Prologue");
		string user = PlayerData.Instance.GamesparksUsername, password = PlayerData.Instance.GamesparksPassword;
		UnityEngine.Random.InitState(1);
		Start("second");
		NewGame("Bob");
		RunUntilScene("Prologue");
		// Only the first eight characters are compared, the part before the four hex digits.
		Assert.NotEqual(user.Substring(0, 8), PlayerData.Instance.GamesparksUsername.Substring(0, 8));
		Assert.NotEqual(password, PlayerData.Instance.GamesparksPassword);
	}

	[Fact]
	public void AReturningPlayerGetsTheirSavedDataBackAndGoesToTheMenu()
	{
		Start();
		NewGame("Alice");
		RunUntilScene("Prologue");
		// The tutorial flag is saved to the server. After the restart the title already shows the
		// nickname, but DoneTutorial is false until StartButton loads the server copy.
		PlayerData.Instance.DoneTutorial = true;
		PlayerData.Instance.SaveToServer();
		Engine.Run(5);

		GameSparksServer.Reset();
		Start();
		Assert.Contains("Nickname \"Alice\"", Do());
		Assert.False(PlayerData.Instance.DoneTutorial);
		Do("click StartButton");
		RunUntilScene("menu");
		Assert.True(PlayerData.Instance.DoneTutorial);
	}

	[Fact]
	public void DataChangedOnTheServerIsDownloadedTheRestComesFromTheCacheOrTheShippedData()
	{
		// Without a LevelsVersion entry the served Levels collection must be ignored, so shipped
		// level_area2 stays and level_served never appears.
		GameSparksServer.state.dataVersion.Remove("LevelsVersion");
		GameSparksServer.state.collections["Levels"] = new[] { "{\"id\":\"level_served\"}" };
		Start();
		NewGame("Alice");
		RunUntilScene("Prologue");
		Assert.NotNull(LevelsDatabase.instance.GetLevel("level_area2"));
		Assert.Null(LevelsDatabase.instance.GetLevel("level_served"));

		// A new StagesVersion makes the served Stages replace the local ones, so shipped
		// stage_area1 is gone. Tanks has no version change, so its served entry is not downloaded
		// and the default tank remains.
		GameSparksServer.state.dataVersion["StagesVersion"] = 2;
		GameSparksServer.state.collections["Stages"] = new[] { "{\"id\":\"stage_new\",\"baseLevelID\":\"level_area1\",\"mapAreaIx\":1}" };
		GameSparksServer.state.collections["Tanks"] = new[] { "{\"id\":\"Tank_NotDownloaded\"}" };
		Start();
		Do("click StartButton");
		RunUntilScene("menu");
		Assert.NotNull(StagesDatabase.instance.GetStage("stage_new"));
		Assert.Null(StagesDatabase.instance.GetStage("stage_area1"));
		Assert.NotNull(UnitSettingsDatabase.instance.GetTank(Constants.defaultTankID));
		Assert.Null(UnitSettingsDatabase.instance.GetTank("Tank_NotDownloaded"));
	}

	[Fact]
	public void AnAccountMovesToANewDeviceWithItsCredentials()
	{
		Start("old");
		NewGame("Alice");
		RunUntilScene("Prologue");
		Start("old");
		// The credentials are read after a second Start on the same device, so they come from what
		// that install kept.
		string user = PlayerData.Instance.GamesparksUsername, password = PlayerData.Instance.GamesparksPassword;
		// The dialog text appears with a literal backslash-n between the two lines because the
		// screen dump prints text escaped.
		Assert.Contains("User name: " + user + "\\nPassword: " + password, Do("click DeviceTransferButton", "click Button1"));
		Assert.DoesNotContain("User name:", Do("click Button1"));
		// Dismissing the credentials leaves device-transfer mode off in PlayerPrefs.
		Assert.Equal(0, PlayerPrefs.GetInt(LoginController.IsInDeviceTransferingModeKey));
		Do("click DeviceTransferButton", "click Button1");

		Start("new");
		// A wrong password shows the localized error text. Button1 below dismisses it before the
		// retry with the real password, which reaches the menu with the old nickname.
		Assert.Contains("\"" + Language.Get("Wrong email or password") + "\"",
			Do("click DeviceTransferButton", "type UserName " + user, "type Password wrong", "click Button1"));
		Do("click Button1", "click DeviceTransferButton", "type UserName " + user, "type Password " + password, "click Button1");
		RunUntilScene("menu");
		Assert.Equal("Alice", PlayerData.Instance.NickName);
	}
}
