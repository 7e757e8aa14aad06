// Stand-in for the Photon Cloud (the server PUN connects to; not a PUN API): one in-process server for every client in this
// process, the game's own (PhotonNetwork) and peers that stand in for other devices (PhotonClient). It keeps the rooms with
// their properties, player limit, open flag and master client, the players with their custom properties, and hands on
// operations, RPCs, instantiations, ownership transfers and views' updates to the other clients of the room. The game's client
// receives them on a later frame (PhotonHandler); a peer keeps a log of what it received. Nothing leaves the process.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Keeps, in this process, the rooms and players that the Photon Cloud would hold on its servers.
/// Each client's connect, create, join, leave and property calls change the shared rooms and
/// clients lists and answer through Deliver callbacks. RPCs, instantiations, ownership transfers
/// and view updates are passed on to the other clients in the sender's room.
/// </summary>
public static class PhotonServer
{
	/// Whether the server can be reached; only a test's own call makes it unreachable (connecting then fails).
	public static bool reachable = true;
	public static readonly List<Room> rooms = new List<Room>();
	static readonly List<PhotonClient> clients = new List<PhotonClient>();

	/// Starts the server again with no rooms, and the game's client disconnected.
	public static void Reset()
	{
		reachable = true;
		rooms.Clear();
		clients.Clear();
		PhotonHandler.Clear();
		PhotonNetwork.client = new PhotonClient(true);
	}

	/// <summary>
	/// Gives Unity's Time.time for this process, whereas PUN's time comes from the Photon server's
	/// clock and is synced across the clients.
	/// </summary>
	public static double time { get { return Time.time; } }

	internal static void Connect(PhotonClient client)
	{
		if (client.connected) return;
		if (!reachable)
		{
			client.Deliver("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
			client.Deliver("OnDisconnectedFromPhoton", null);
			return;
		}
		client.connected = true;
		if (!clients.Contains(client)) clients.Add(client);
		client.Deliver("OnConnectedToPhoton", null);
		client.Deliver("OnConnectedToMaster", null);
	}

	internal static void Disconnect(PhotonClient client)
	{
		if (!client.connected) return;
		if (client.room != null) Leave(client, false);
		client.connected = false;
		clients.Remove(client);
		client.Deliver("OnDisconnectedFromPhoton", null);
	}

	internal static bool CreateRoom(PhotonClient client, string name, RoomOptions options)
	{
		if (!client.connected || client.room != null)
		{
			Debug.LogError("CreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}
		if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString();
		if (rooms.Any(r => r.Name == name))
		{
			client.Deliver("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
			return true;
		}
		options = options ?? new RoomOptions();
		var room = new Room(name, options.MaxPlayers, options.IsOpen, options.CustomRoomProperties);
		rooms.Add(room);
		Join(client, room);
		client.Deliver("OnCreatedRoom", null);
		client.Deliver("OnJoinedRoom", null);
		return true;
	}

	internal static bool JoinRandomRoom(PhotonClient client)
	{
		if (!client.connected || client.room != null)
		{
			Debug.LogError("JoinRandomRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}
		Room room = rooms.FirstOrDefault(r => r.IsOpen && r.IsVisible && (r.MaxPlayers == 0 || r.PlayerCount < r.MaxPlayers));
		if (room == null)
		{
			client.Deliver("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
			return true;
		}
		JoinExisting(client, room);
		return true;
	}

	internal static bool JoinRoom(PhotonClient client, string name)
	{
		if (!client.connected || client.room != null) return false;
		Room room = rooms.FirstOrDefault(r => r.Name == name);
		if (room == null || !room.IsOpen || (room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers))
		{
			client.Deliver("OnPhotonJoinRoomFailed", new object[] { (short)(room == null ? 32758 : 32765), room == null ? "Game does not exist" : "Game closed or full" });
			return true;
		}
		JoinExisting(client, room);
		return true;
	}

	static void JoinExisting(PhotonClient client, Room room)
	{
		Join(client, room);
		client.Deliver("OnJoinedRoom", null);
		foreach (PhotonClient other in Others(client)) other.Deliver("OnPhotonPlayerConnected", client.player);
	}

	static void Join(PhotonClient client, Room room)
	{
		client.player.ID = room.nextActor++;
		client.room = room;
		room.clients.Add(client);
		if (room.masterClientId <= 0) room.masterClientId = client.player.ID;
	}

	internal static void Leave(PhotonClient client, bool backToMaster = true)
	{
		Room room = client.room;
		if (room == null) return;
		room.clients.Remove(client);
		client.room = null;
		if (room.clients.Count == 0) rooms.Remove(room);
		else
		{
			bool wasMaster = room.masterClientId == client.player.ID;
			if (wasMaster) room.masterClientId = room.clients[0].player.ID;
			foreach (PhotonClient other in room.clients)
			{
				other.Deliver("OnPhotonPlayerDisconnected", client.player);
				if (wasMaster) other.Deliver("OnMasterClientSwitched", room.clients[0].player);
			}
		}
		client.Deliver("OnLeftRoom", null);
		if (backToMaster) client.Deliver("OnConnectedToMaster", null);
	}

	internal static void SetPlayerProperties(PhotonClient client, Hashtable properties)
	{
		foreach (var pair in properties) client.player.CustomProperties[pair.Key] = pair.Value;
		if (client.room == null) return;
		foreach (PhotonClient c in client.room.clients) c.Deliver("OnPhotonPlayerPropertiesChanged", new object[] { client.player, properties });
	}

	internal static void RPC(PhotonClient sender, int viewID, string method, PhotonTargets target, object[] parameters)
	{
		if (sender.room == null)
		{
			Debug.LogError("RPC " + method + " can't be sent: not in a room.");
			return;
		}
		var info = new PhotonMessageInfo(sender.player, time);
		foreach (PhotonClient c in sender.room.clients.ToArray())
		{
			bool mine = c == sender;
			// AllBuffered and OthersBuffered only choose receivers the same way All and Others do,
			// and nothing is stored, so a player who joins later never gets these RPCs. The Photon
			// server instead keeps buffered RPCs and sends them to players who join afterwards.
			bool to = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered ? !mine : c.player.ID == sender.room.masterClientId);
			if (to) c.DeliverRPC(viewID, method, parameters, info, mine);
		}
	}

	internal static void Instantiate(PhotonClient sender, string remotePrefab, int viewID, Vector3 position, Quaternion rotation, object[] data)
	{
		var info = new PhotonMessageInfo(sender.player, time);
		foreach (PhotonClient c in Others(sender)) c.DeliverInstantiate(remotePrefab, viewID, position, rotation, data, info);
	}

	internal static void TransferOwnership(PhotonClient sender, int viewID, int ownerId)
	{
		if (sender.room == null) return;
		foreach (PhotonClient c in sender.room.clients) c.DeliverOwnership(viewID, ownerId);
	}

	internal static void Serialize(PhotonClient sender, int viewID, object[] values)
	{
		var info = new PhotonMessageInfo(sender.player, time);
		foreach (PhotonClient c in Others(sender)) c.DeliverSerialize(viewID, values, info);
	}

	static IEnumerable<PhotonClient> Others(PhotonClient client)
	{
		return client.room == null ? Enumerable.Empty<PhotonClient>() : client.room.clients.Where(c => c != client).ToArray();
	}

	internal static PhotonPlayer Player(Room room, int id)
	{
		return room == null ? null : room.clients.Select(c => c.player).FirstOrDefault(p => p.ID == id);
	}
}
