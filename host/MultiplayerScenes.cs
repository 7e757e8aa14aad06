// The menu's multiplayer pages, as the scene "menu" would hold them (Build, before MenusManager is wired): the multiplayer page
// (quick match, create a room) opened from home's multiplayerBtn, and the lobby page with its member list and start button; the
// prefab of a peer's actor in a multiplayer stage (Register), which follows its owner through its view; and Peer, the typed
// command's second device, which sends to the Photon stand-in what its client sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;

public static class MultiplayerScenes
{
	public static void Register()
	{
		Engine.RegisterPrefab("prefabs/" + EntitySpawnAutoActor.remoteHuman, () =>
		{
			GameObject go = Scenes.Make(EntitySpawnAutoActor.remoteHuman, null);
			PhotonView view = go.AddComponent<PhotonView>();
			view.ObservedComponents.Add(go.AddComponent<ActorHumanRemote>());
			return go;
		});
	}

	public static void Build(MenusManager menus)
	{
		Transform m = menus.transform;
		MultiplayerFlow2Controller lobby = Scenes.Make("multiplayerLobby", m, ui: true).AddComponent<MultiplayerFlow2Controller>();
		Transform t = lobby.transform;
		GameObject start = Scenes.ButtonLabel("startGameButton", t, lobby.StartGame).transform.parent.gameObject;
		start.GetComponentInChildren<Text>().text = "Start";
		start.SetActive(false);
		Scenes.Set(lobby, "startGameButton", start);
		Scenes.ButtonLabel("cancelBtn", t, lobby.CancelCreateGame).text = "Leave";
		Scenes.Set(lobby, "listRowPrefab", Prefab("menu/LobbyMemberRow", () =>
		{
			LobbyMemberListRow row = Scenes.Make("LobbyMemberRow", null, ui: true).AddComponent<LobbyMemberListRow>();
			row.gameObject.AddComponent<Button>().onClick.AddListener(row.OnTap);
			return MenuScene.Wire(row).gameObject;
		}));
		MenuScene.Wire(lobby);

		MultiplayerFlow1Controller page = Scenes.Make("multiplayer", m, ui: true).AddComponent<MultiplayerFlow1Controller>();
		Scenes.ButtonLabel("smartMatchBtn", page.transform, page.SmartMatch).text = "Quick match";
		// The room is named after the player, for the stage of the area picked at home.
		Scenes.ButtonLabel("createGameBtn", page.transform, () =>
		{
			lobby.Navigate();
			lobby.CreateGame(PhotonNetwork.playerName, menus.home.GetComponentsInChildren<StageSelectListRow>().First(r => r.areaIx == HomeController.lastUISelectedAreaIX).StandardStage);
		}).text = "Create room";
		Scenes.ButtonLabel("backBtn", page.transform, page.NavigateBack).text = "Back";
		MenuScene.Wire(page);
		Scenes.ButtonLabel("multiplayerBtn", menus.home.transform, page.Navigate).text = "Multiplayer";
	}

	static GameObject Prefab(string path, Func<GameObject> build)
	{
		Engine.RegisterPrefab(path, build);
		return Resources.Load<GameObject>(path);
	}

	// --- The typed command's second device ---

	public const string PeerHelp = @"  peer join NAME [TANK [S1 S2 S3]]  a second device's player signs in with a tank and skills (default: this player's) and joins an open room
  peer create NAME STAGE [TANK]      ... or creates a room for the stage
  peer start | ready | move X Z | leave   it starts the match (as master), has loaded the stage (its actor and tank), drives its tank, leaves
  peer                               print what the peer received";

	static PhotonClient peer;
	static string peerTank;
	static readonly List<int> peerViews = new List<int>();

	public static void Peer(string args, TextWriter output)
	{
		string[] a = args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string command = a.Length > 0 ? a[0] : "";
		if (command == "help") throw new ArgumentException(PeerHelp);
		if (command != "join" && command != "create" && peer == null) throw new ArgumentException("No peer: 'peer join NAME' first.");
		switch (command)
		{
			case "join":
			case "create":
				if (a.Length < (command == "join" ? 2 : 3)) throw new ArgumentException("peer " + command + " NAME" + (command == "create" ? " STAGE" : "") + " [TANK]");
				int tankAt = command == "join" ? 2 : 3;
				peer = new PhotonClient(a[1]);
				peerViews.Clear();
				peerTank = a.Length > tankAt ? a[tankAt] : PlayerData.Instance.TankConfig;
				peer.Connect();
				// what SignIn sets: the player's tank and skills
				PlayerData me = PlayerData.Instance;
				peer.SetCustomProperties(new Hashtable { { "tank", peerTank },
					{ "s1", a.Length > 5 ? a[3] : me.GetAttackSkill()?.id }, { "s2", a.Length > 5 ? a[4] : me.GetDefenseSkill()?.id }, { "s3", a.Length > 5 ? a[5] : me.GetUtilitySkill()?.id } });
				if (command == "join") peer.JoinRandomRoom();
				else peer.CreateRoom(a[1], new RoomOptions { MaxPlayers = 4, CustomRoomProperties = new Hashtable { { "sID", a[2] } } });
				break;
			case "start":
				if (peer.room == null) throw new ArgumentException("The peer is in no room.");
				// what CreateGameSessionFromLobby sends: the players in the order of the peer's own list (itself first)
				peer.room.IsOpen = false;
				int[] order = peer.playerList.Select(p => p.ID).ToArray();
				peer.RPC(999, "RPC_StartGame", PhotonTargets.All, new object[] { order });
				break;
			case "ready":
				Ready();
				break;
			case "move":
				if (a.Length < 3 || peerViews.Count < 2) throw new ArgumentException("peer move X Z, after 'peer ready'");
				Move(new Vector3(float.Parse(a[1], CultureInfo.InvariantCulture), 0f, float.Parse(a[2], CultureInfo.InvariantCulture)));
				break;
			case "leave":
				peer.LeaveRoom();
				peer.Disconnect();
				break;
			case "":
				output.WriteLine("[peer " + peer.player + (peer.room == null ? "" : " in " + peer.room) + "]");
				foreach (string line in peer.received) output.WriteLine(line);
				foreach (var view in peer.views) output.WriteLine("View " + view.Key + ": " + string.Join(" ", view.Value));
				break;
			default: throw new ArgumentException(PeerHelp);
		}
	}

	/// The peer's stage is loaded: it tells the others, takes its spawn point's entities, and makes its actor and its tank there.
	static void Ready()
	{
		string started = peer.received.LastOrDefault(l => l.StartsWith("RPC RPC_StartGame "));
		if (started == null || Stage.instance == null) throw new ArgumentException("The match has not started here yet.");
		int[] order = started.Substring("RPC RPC_StartGame ".Length).Split(' ').Select(int.Parse).ToArray();
		int actorID = Array.IndexOf(order, peer.player.ID);
		peer.RPC(999, "RPC_stageLoaded", PhotonTargets.Others);
		// the same scene as this client's: the actors' spawn points are taken in order
		EntitySpawnAutoActor spawn = UnityEngine.Object.FindObjectsOfType<EntitySpawnAutoActor>().Where(s => s.CanSpawnActorType(ActorType.remoteHuman)).ElementAt(actorID);
		EntitySpawnAutoTank tankSpawn = spawn.GetComponentsInChildren<EntitySpawnAutoTank>(true).First();
		peer.TransferOwnership(tankSpawn.photonView.viewID);
		peerViews.Clear();
		peerViews.Add(peer.Instantiate("prefabs/" + EntitySpawnAutoActor.remoteHuman, Vector3.zero, Quaternion.identity, new object[] { spawn.GUID }));
		string path = "prefabs/" + UnitSettingsDatabase.instance.GetTank(peerTank).prefabName;
		Hashtable p = peer.player.CustomProperties;
		peerViews.Add(peer.Instantiate(path, tankSpawn.transform.position, Quaternion.identity,
			new object[] { peer.player.ID + "-1", path, actorID, tankSpawn.GUID, peerTank, p["s1"], p["s2"], p["s3"] }));
		Move(tankSpawn.transform.position);
	}

	/// The peer's updates: its actor's input, then its tank's position, rotation, tick and health, as their views write them.
	static void Move(Vector3 position)
	{
		peer.Serialize(peerViews[0], 1f, 0f);
		peer.Serialize(peerViews[1], position, Quaternion.identity, Environment.TickCount, 1000f);
	}
}
