using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// What the game's tests share: a data folder of their own and a fresh backend, a start of the program as a new process makes
// it, the ways into the prologue and into the menu, and the player's tank in a stage.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// One root per test; each device name passed to Start is a subfolder of it.
	/// </summary>
	protected readonly string root = Path.Combine(Path.GetTempPath(), "untanked-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		// The backend's state is static and is cleared on both ends, so no account outlives its
		// test.
		GameSparksServer.Reset();
	}

	public virtual void Dispose()
	{
		GameSparksServer.Reset();
		Directory.Delete(root, true);
	}

	/// A start of the program on the device (data folder) of this name; what a new process would not keep is dropped.
	protected void Start(string device = "A")
	{
		// These fields are reached by name through reflection. A renamed field makes GetField
		// return null, and the SetValue call then throws.
		foreach (Type type in new[] { typeof(StagesDatabase), typeof(UnitSettingsDatabase), typeof(LevelsDatabase), typeof(VirtualGoodDatabase), typeof(PromoEventsDatabase) })
			type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(PlayerData).GetField("_singleton", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(MenusManager).GetField("hasShowNews", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		typeof(NewPresentIndicator).GetField("presentCount", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
		GameEntity.ResetEntityReferenceCache();
		EntityEvents.ResetListenerCache();
		Agent.ResetAgentReferenceCache();
		Player.Start(Path.Combine(root, device));
		// A few frames let the title scene start before any command is typed.
		Engine.Run(5);
	}

	protected static void Command(string line) => Player.Command(line, new StringWriter());

	/// <summary>
	/// Rounding up means the run never stops short of the time asked.
	/// </summary>
	protected static void RunSeconds(float seconds) => Engine.Run(Mathf.CeilToInt(seconds / Engine.FrameStep));

	/// <summary>
	/// Null while the stage has no local human actor, so RunUntil conditions can poll it safely.
	/// </summary>
	protected static AgentTank Tank => Stage.instance.localHumanActor == null ? null : (AgentTank)Stage.instance.localHumanActor.mainAgent;

	static void Taps(params string[] commands)
	{
		// Unlike Command, every tap here must be accepted by the player or the test fails.
		foreach (string command in commands)
			Assert.True(Player.Command(command, new StringWriter()));
		Engine.Run(5);
	}

	/// A new player on a fresh device registers and is sent into the prologue; runs until the player's tank (and what else is
	/// asked) is there.
	protected void StartInPrologue(Func<bool> andThen = null)
	{
		// A new folder name means no saved login, so this is always a new player.
		Start(Guid.NewGuid().ToString("N"));
		Taps("click StartButton", "click Button1", "type Input Alice", "click Button1");
		Assert.True(Engine.RunUntil(() => Stage.instance != null && Tank != null && (andThen == null || andThen())), Player.Show() + string.Join("\n", Engine.errors));
		Engine.Run(2);
	}

	/// A player who has done the tutorial starts again and reaches the menu, with the news closed.
	protected void EnterMenuAsReturningPlayer()
	{
		Start();
		Taps("click StartButton", "click Button1", "type Input Alice", "click Button1");
		Assert.True(Engine.RunUntil(() => Engine.sceneRequests.Contains("Prologue")));
		// The tutorial flag is saved to the backend and the program restarts on the same device,
		// so the next start takes the returning player's path.
		PlayerData.Instance.DoneTutorial = true;
		PlayerData.Instance.SaveToServer();
		Engine.Run(5);
		Start();
		Taps("click StartButton");
		Assert.True(Engine.RunUntil(() => MenusManager.instance != null), Player.Show() + string.Join("\n", Engine.errors));
		Engine.Run(20);
		// The news popup would otherwise sit over the menu and catch the clicks that follow.
		foreach (NewsPopup news in UnityEngine.Object.FindObjectsOfType<NewsPopup>()) UnityEngine.Object.Destroy(news.gameObject);
		Engine.Run(1);
	}
}
