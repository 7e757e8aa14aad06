/*
 * Drives the multiplayer page, its lobby and a started match through clicks and "peer" commands
 * that act as a second device on the in-process Photon server, then checks sign-in state, room
 * properties, lobby rows, the stage's player configs and what the peer received. The constructor
 * and Dispose both call PhotonServer.Reset, so every test starts and ends with the server reset.
 * Peer runs the bare "peer" command, whose output lists the peer's callbacks, RPCs, instantiations
 * and view updates. StartMatchWithBob sets up the started two-player match that the later match
 * tests build on. The last two tests check plain calculations: rank from rating and leaderboard
 * position, and version comparison.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The multiplayer jobs, run as the program runs them: a returning player opens the multiplayer page from home, signs in to the
// Photon stand-in, matches or creates a room, and a peer (the host's second device) joins it and plays the stage with them.
public class MultiplayerTests : GameTest
{
	public MultiplayerTests()
	{
		// Reset comes before the menu is entered, so signing in there meets a freshly reset
		// server.
		PhotonServer.Reset();
		EnterMenuAsReturningPlayer();
	}

	public override void Dispose()
	{
		PhotonServer.Reset();
		base.Dispose();
	}

	static string Do(params string[] commands)
	{
		var output = new StringWriter();
		foreach (string command in commands)
			Assert.True(Player.Command(command, output));
		// Five steps let the Photon callbacks and page changes from the clicks run before the
		// screen is read.
		Engine.Run(5);
		Assert.DoesNotContain("No active object", output.ToString());
		return output + Player.Show();
	}

	static bool Shown(string name) => GameObject.Find("Canvas/Menus/" + name) != null;
	/// <summary>
	/// Reads the lobby rows' labels in child order, so the arrays below check join order as well as
	/// membership.
	/// </summary>
	static string[] Members() => GameObject.Find("Canvas/Menus/multiplayerLobby/listParent").GetComponentsInChildren<LobbyMemberListRow>().Select(r => r.label.text).ToArray();
	static string Peer() => Do("peer");

	[Fact]
	public void TheMultiplayerPageSignsInWithTheTankAndSkillsAndBackCancels()
	{
		Do("click multiplayerBtn");
		Assert.True(Shown("multiplayer"));
		Assert.True(NetworkInterface.instance.IsSignedIn);
		Assert.Equal("Alice", GameObject.Find("Canvas/Menus/multiplayer/myName").GetComponent<Text>().text);
		// Signing in publishes the local tank config as the "tank" custom property; backBtn signs
		// out and leaves the properties empty.
		Assert.Equal(PlayerData.Instance.TankConfig, PhotonNetwork.player.CustomProperties["tank"]);

		Do("click backBtn");
		Assert.False(NetworkInterface.instance.IsSignedIn);
		Assert.Empty(PhotonNetwork.player.CustomProperties);
		Assert.False(Shown("multiplayer"));
		Assert.True(Shown("home"));

		// The header's Back goes back through the page too.
		Do("click multiplayerBtn", "click BackButton");
		Assert.False(NetworkInterface.instance.IsSignedIn);
		Assert.False(Shown("multiplayer"));
	}

	[Fact]
	public void ASignInThatCannotReachTheServerAnswersTheCauseAndASecondOneWorks()
	{
		PhotonServer.reachable = false;
		string error = null;
		// With the server unreachable, the callback receives the disconnect cause's name and the
		// player stays signed out.
		NetworkInterface.instance.SignIn(e => error = e);
		Engine.Run(3);
		Assert.Equal(DisconnectCause.ExceptionOnConnect.ToString(), error);
		Assert.False(NetworkInterface.instance.IsSignedIn);

		// Signing in again once the server is reachable works.
		PhotonServer.reachable = true;
		NetworkInterface.instance.SignIn(e => error = e);
		Engine.Run(3);
		// Once reachable again, the callback is given null and the sign-in holds.
		Assert.Null(error);
		Assert.True(NetworkInterface.instance.IsSignedIn);
	}

	[Fact]
	public void QuickMatchWithNoOpenRoomSaysSoAndWithOneJoinsIt()
	{
		// With no open room, quick match shows the SmartMatchFail text; Button1 dismisses it
		// before the peer creates a room for the second try.
		Assert.Contains("\"" + Language.Get("SmartMatchFail", "SelectStageUI") + "\"", Do("click multiplayerBtn", "click smartMatchBtn"));
		Assert.False(PhotonNetwork.inRoom);

		Do("click Button1", "peer create Bob stage_area1 Tank_Type61", "click smartMatchBtn");
		Assert.Equal("Bob", PhotonNetwork.room.Name);
		Assert.Null(UnityEngine.Object.FindObjectOfType<DialogPopup>());
		// The peer's output records the local player connecting to its room.
		Assert.Contains("OnPhotonPlayerConnected Alice", Peer());
	}

	[Fact]
	public void ACreatedRoomListsItsMembersAsTheyJoinAndLeaveAndLeavingClosesIt()
	{
		Do("click multiplayerBtn", "click createGameBtn");
		Assert.True(Shown("multiplayerLobby/startGameButton"));
		Assert.Equal("Alice", PhotonNetwork.room.Name);
		// The room's sID property is the id of the first stage listed for the last selected area.
		Assert.Equal(StagesDatabase.instance.stages.First(s => s.mapAreaIx == HomeController.lastUISelectedAreaIX).id, PhotonNetwork.room.CustomProperties["sID"]);
		Assert.Equal(new[] { "Alice" }, Members());

		Do("peer join Bob Tank_Type61");
		Assert.Equal(new[] { "Alice", "Bob" }, Members());
		Do("peer leave");
		Assert.Equal(new[] { "Alice" }, Members());

		// Cancel leaves the room, and with the creator gone the server holds no room at all.
		Do("click cancelBtn");
		Assert.False(PhotonNetwork.inRoom);
		Assert.Empty(PhotonServer.rooms);
		Assert.False(Shown("multiplayerLobby"));
		Assert.True(Shown("multiplayer"));
	}

	[Fact]
	public void AFullOrStartedRoomTakesNoOneElse()
	{
		Do("click multiplayerBtn", "click createGameBtn", "peer join Bob", "peer join Carol", "peer join Dave", "peer join Erin");
		// The creator and three peers fill the room at four, so the fourth peer's random join
		// fails.
		Assert.Equal(4, PhotonNetwork.room.PlayerCount);
		Assert.Contains("OnPhotonRandomJoinFailed", Peer());

		// After the start the count stays at four and a further join fails too.
		Do("click startGameButton", "peer join Frank");
		Assert.Equal(4, PhotonNetwork.room.PlayerCount);
		Assert.Contains("OnPhotonRandomJoinFailed", Peer());
	}

	/// Alice's room with Bob in it, started by Alice, with the stage loaded on both sides.
	void StartMatchWithBob()
	{
		Do("click multiplayerBtn", "click createGameBtn", "peer join Bob Tank_Type61");
		Do("click startGameButton");
		// Waits until the local actor has a main agent, which means the stage has loaded here.
		Assert.True(Engine.RunUntil(() => Stage.instance != null && Stage.instance.localHumanActor != null && Stage.instance.localHumanActor.mainAgent != null), Player.Show() + string.Join("\n", Engine.errors));
	}

	[Fact]
	public void TheMasterStartsTheMatchEveryoneLoadsTheStageWithTheirOwnTanksAndTellsTheOthers()
	{
		bool peersReady = false;
		// Subscribed before the match, so the flag shows that only the peer's ready command raises
		// the event.
		NetworkInterface.instance.OnPeerGamesReady += () => peersReady = true;
		StartMatchWithBob();
		StagePlayerConfigs[] configs = GameManager.instance.activeStagePlayerConfig;
		Assert.True(GameManager.instance.multiplayerMode);
		Assert.False(PhotonNetwork.room.IsOpen);
		// The master's configs put itself first as localHuman, the peer second as remoteHuman,
		// then a networkLocal entry; the first two carry each side's tank.
		Assert.Equal(new[] { ActorType.localHuman, ActorType.remoteHuman, ActorType.networkLocal }, configs.Select(c => c.actorType));
		Assert.Equal(new[] { PlayerData.Instance.TankConfig, "Tank_Type61" }, configs.Take(2).Select(c => c.tankConfig));
		Assert.Equal(PhotonNetwork.room.CustomProperties["sID"], GameManager.instance.activeStageData.id);
		// The peer receives the start RPC with arguments 1 and 2, the stage-loaded RPC, and the
		// remote player object under view id 1001.
		Assert.Contains("RPC RPC_StartGame 1 2", Peer());
		Assert.Contains("RPC RPC_stageLoaded", Peer());
		Assert.Contains("Instantiate prefabs/RemotePlayer 1001", Peer());

		Assert.False(peersReady);
		Do("peer ready");
		Assert.True(peersReady);
	}

	[Fact]
	public void AClientThatJoinedReadsEachPlayersTankByTheirIdNotByItsOwnListOrder()
	{
		// Here the peer creates and starts the room, so the local player joined second, and the
		// configs put the peer's remoteHuman first and networkRemote last.
		Do("peer create Bob stage_area1 Tank_Type61", "click multiplayerBtn", "click smartMatchBtn", "peer start");
		Assert.True(Engine.RunUntil(() => Stage.instance != null));
		StagePlayerConfigs[] configs = GameManager.instance.activeStagePlayerConfig;
		Assert.Equal(new[] { ActorType.remoteHuman, ActorType.localHuman, ActorType.networkRemote }, configs.Select(c => c.actorType));
		Assert.Equal(new[] { "Tank_Type61", PlayerData.Instance.TankConfig }, configs.Take(2).Select(c => c.tankConfig));
	}

	[Fact]
	public void ThePeersActorAndTankFollowItSmoothly()
	{
		StartMatchWithBob();
		Do("peer ready");
		Actor remote = Stage.instance.Actors[1];
		Assert.IsType<ActorHumanRemote>(remote);
		AgentTank tank = (AgentTank)remote.mainAgent;
		Assert.Equal("Tank_Type61", remote.tankConfig);
		// The peer's tank is kinematic, so physics here does not move it.
		Assert.True(tank.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<AgentTank>().Length); // Alice's tank and Bob's, which Alice's client does not spawn again
		Vector3 start = tank.transform.position;

		Player.Command("peer move 20 10", new StringWriter());
		Engine.Run(2);
		Vector3 between = tank.transform.position;
		// Two steps after a move to x 20, z 10 the tank is only partway there, so updates are
		// blended over steps rather than applied at once.
		Assert.True(between.x > start.x && between.x < 20f, between.ToString());
		Engine.Run(30);
		// Thirty more steps bring it within 0.01 of the target, with its hp still 1000.
		Assert.True(Vector3.Distance(new Vector3(20f, 0f, 10f), tank.transform.position) < 0.01f, tank.transform.position.ToString());
		Assert.Equal(1000f, tank.hp);
		// and this client's tank goes to the peer the same way
		Agent mine = Stage.instance.localHumanActor.mainAgent;
		// The local tank's local position reaches the peer under its own view id.
		Assert.Contains("View " + mine.photonView.viewID + ": " + mine.transform.localPosition, Peer());
	}

	[Fact]
	public void ThePeersTankKilledHereGoesAfterItsDeath()
	{
		StartMatchWithBob();
		Do("peer ready");
		AgentTank tank = (AgentTank)Stage.instance.Actors[1].mainAgent;
		// Damage equal to the peer's tank hp, dealt here, must destroy it within 300 steps; a
		// destroyed Unity object compares equal to null.
		Stage.instance.localHumanActor.mainAgent.SendDamage(tank, "default_missiles0", tank.hp);
		Assert.True(Engine.RunUntil(() => tank == null, 300), string.Join("\n", Engine.errors));
	}

	[Fact]
	public void RatingAndLeaderboardPositionGiveTheMilitaryRank()
	{
		// At rating 2000, position 1 is GrandGeneral and position 2 ColonelGeneral; the other
		// pairs pin the edges at positions 100/301 and 10000/10001 and at ratings 1100/1099.
		Assert.Equal(MilitaryRankingEnum.GrandGeneral, Ranking.FromRatingToRank(2000, 1));
		Assert.Equal(MilitaryRankingEnum.ColonelGeneral, Ranking.FromRatingToRank(2000, 2));
		Assert.Equal(MilitaryRankingEnum.LieutenantGeneral, Ranking.FromRatingToRank(1700, 100));
		Assert.Equal(MilitaryRankingEnum.SeniorColonel, Ranking.FromRatingToRank(1700, 301));
		Assert.Equal(MilitaryRankingEnum.Major, Ranking.FromRatingToRank(1500, 10000));
		Assert.Equal(MilitaryRankingEnum.Captain, Ranking.FromRatingToRank(1500, 10001));
		Assert.Equal(MilitaryRankingEnum.Private, Ranking.FromRatingToRank(1100, 1));
		Assert.Equal(MilitaryRankingEnum.Nobody, Ranking.FromRatingToRank(1099, 1));
	}

	[Fact]
	public void TheServerStatusGateComparesEachVersionPartAsANumber()
	{
		// Each part compares as a number, so a server at 1.0.10 outdates 1.0.9 while 1.2.0 does
		// not outdate 1.10.0; equal versions and an empty server version are not outdated.
		Assert.True(new ServerStatus { gameVersion = "1.0.10" }.IsOutdated("1.0.9"));
		Assert.False(new ServerStatus { gameVersion = "1.2.0" }.IsOutdated("1.10.0"));
		Assert.False(new ServerStatus { gameVersion = "1.0.0" }.IsOutdated("1.0.0"));
		Assert.False(new ServerStatus { gameVersion = "" }.IsOutdated("1.0.0"));
		Assert.False(new ServerStatus { gameVersion = "2.0" }.IsOutdated("1.0.0"));
	}
}
