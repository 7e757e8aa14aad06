/*
 * Runs GameSparksManager's static calls against the in-process backend state in
 * GameSparksServer.state, then checks what the databases, Constants and popups hold afterwards.
 * Each test first starts device "A" through StartGame, and the tests restart the game between
 * steps to play a later launch or another device. Backend calls answer through callbacks, so each
 * helper and test waits with Engine.RunUntil before asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The rules the account rests on, through GameSparksManager's statics against the GameSparks stand-in's backend.
public class AccountTests : GameTest
{
	/// <summary>
	/// Constants.maxStamina is static, and one test changes it through the served constants, so
	/// each instance keeps the value it started with and Dispose puts it back for later tests.
	/// </summary>
	readonly int maxStamina = Constants.maxStamina;

	public AccountTests()
	{
		Scenes.Register();
		StartGame("A");
	}

	public override void Dispose()
	{
		Constants.maxStamina = maxStamina;
		base.Dispose();
	}

	/// A start of the game on the device (data folder) of this name, with the scene objects the backend's callbacks need.
	void StartGame(string device)
	{
		// The data folder is named for the device, so a restart under the same name is the same
		// device again, which the device-lock test relies on.
		Engine.Reset(Path.Combine(root, device));
		// Setting each database's private static _instance to null keeps a database loaded by an
		// earlier start from answering in this one.
		foreach (Type database in new[] { typeof(StagesDatabase), typeof(UnitSettingsDatabase), typeof(LevelsDatabase), typeof(VirtualGoodDatabase) })
			database.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Engine.BuildAwake(() =>
		{
			new GameObject("GameManager").AddComponent<GameManager>();
			new GameObject("AssetBundleManager").AddComponent<AssetBundleManager>();
			new GameObject("GameSparksManager").AddComponent<GameSparksManager>();
		});
		// One step gives the new manager objects a frame before any test calls them.
		Engine.Step();
	}

	static void Register(string user)
	{
		bool done = false;
		// The error callback throws, so a failed registration ends the test, and Assert.True on
		// RunUntil fails it when the success callback never runs.
		GameSparksManager.Register(user, "pw", "Nick", "EN", (u, p, json, nick) => done = true, error => throw new Exception(error));
		Assert.True(Engine.RunUntil(() => done));
	}

	static string Login(string user, out bool clearsLogin)
	{
		string result = null;
		bool clears = false;
		// Success records "OK". Failure records the error text and the flag saying whether the
		// saved login is to be cleared, which the caller gets through clearsLogin.
		GameSparksManager.Login(user, "pw", json => result = "OK", (error, clear) => { result = error; clears = clear; });
		Assert.True(Engine.RunUntil(() => result != null));
		clearsLogin = clears;
		return result;
	}

	[Fact]
	public void ChangedDataIsDownloadedUnchangedComesFromTheCacheAndTheRestFromTheShippedData()
	{
		GameSparksServer.state.collections["Tanks"] = new[] { "{\"id\":\"Tank_Served\",\"prefabName\":\"Tank_Type10\"}" };
		// With LevelsVersion removed, levels are never downloaded, so on the later login the
		// served level_NotDownloaded stays absent and the shipped level_area2 is present.
		GameSparksServer.state.dataVersion.Remove("LevelsVersion");
		Register("sync");
		Assert.NotNull(UnitSettingsDatabase.instance.GetTank("Tank_Served"));
		Assert.NotNull(StagesDatabase.instance.GetStage("stage_area1"));

		// Stages and constants change and their versions go up to 2. Tanks and levels change with
		// no version raised, so the login should fetch only the first two.
		GameSparksServer.state.collections["Stages"] = new[] { "{\"id\":\"stage_new\",\"baseLevelID\":\"level_area1\",\"mapAreaIx\":1}" };
		GameSparksServer.state.dataVersion["StagesVersion"] = 2;
		GameSparksServer.state.collections["Tanks"] = new[] { "{\"id\":\"Tank_NotDownloaded\"}" };
		GameSparksServer.state.collections["Levels"] = new[] { "{\"id\":\"level_NotDownloaded\"}" };
		GameSparksServer.state.constants["maxStamina"] = 7;
		GameSparksServer.state.dataVersion["ConstantVersion"] = 2;
		StartGame("A");
		Assert.Equal("OK", Login("sync", out _));

		// The downloaded stages replace the shipped ones, so stage_area1 is gone. Tank_Served
		// still comes from the first start's cache, and maxStamina is the served 7.
		Assert.NotNull(StagesDatabase.instance.GetStage("stage_new"));
		Assert.Null(StagesDatabase.instance.GetStage("stage_area1"));
		Assert.NotNull(UnitSettingsDatabase.instance.GetTank("Tank_Served"));
		Assert.Null(UnitSettingsDatabase.instance.GetTank("Tank_NotDownloaded"));
		Assert.NotNull(LevelsDatabase.instance.GetLevel("level_area2"));
		Assert.Null(LevelsDatabase.instance.GetLevel("level_NotDownloaded"));
		Assert.NotNull(VirtualGoodDatabase.instance.GetVirtualGood("CONTINUE"));
		Assert.Equal(7, Constants.maxStamina);
		Assert.True(Engine.errors.Count == 0, string.Join("\n", Engine.errors));
	}

	[Fact]
	public void ATakenNameFailsTheRegistrationAndClosesItsLoadingPopup()
	{
		Register("taken");
		string error = null;
		GameSparksManager.Register("taken", "pw", "Nick", "EN", (u, p, json, nick) => error = "OK", e => error = e);
		// The popup is taken while registration is pending. One more Step after the error lets it
		// close, and a closed popup compares equal to null.
		ServerPopup loading = ServerPopup.lastCreatedPopup;
		Assert.True(Engine.RunUntil(() => error != null));
		Engine.Step();
		Assert.Contains("TAKEN", error);
		Assert.True(loading == null);
	}

	[Fact]
	public void ConsumingMoreItemsThanThePlayerHoldsFails()
	{
		Register("consumer");
		string result = null;
		GameSparksManager.ConsumeItems(new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>("CONTINUE", 1) }, () => result = "OK", e => result = e);
		Assert.True(Engine.RunUntil(() => result != null));
		Assert.NotEqual("OK", result);
	}

	[Fact]
	public void AnAccountLogsInOnlyOnItsDeviceUntilItIsTransferred()
	{
		Register("owner");
		bool clears;

		StartGame("B");
		// Device B did not register this account, so the login is refused with the localized lock
		// message and the saved login is to be cleared.
		Assert.Equal(Language.Get("DeviceLockedToTransferOut", LocalizationSheet.LoginScreen), Login("owner", out clears));
		Assert.True(clears);

		StartGame("A");
		bool transferring = false;
		// Once A is marked as transferring, A itself is still refused, but its login is kept.
		// Device B may then log in.
		GameSparksManager.SetTransferingDevice(() => transferring = true, error => throw new Exception(error));
		Assert.True(Engine.RunUntil(() => transferring));
		StartGame("A");
		Assert.Equal(Language.Get("DeviceLockedToTransferOut", LocalizationSheet.LoginScreen), Login("owner", out clears));
		Assert.False(clears);

		StartGame("B");
		Assert.Equal("OK", Login("owner", out clears));

		StartGame("A");
		bool? transferred = null;
		// Back on A, the status check reports the transfer as active.
		GameSparksManager.CheckTransferingOutStatus(active => transferred = active);
		Assert.True(Engine.RunUntil(() => transferred != null));
		Assert.True(transferred);
		Assert.True(Engine.errors.Count == 0, string.Join("\n", Engine.errors));
	}
}
