// Stand-in for a Photon client's connection to the server (the LoadBalancing peer under PUN; not a PUN API): the game's own
// client (PhotonNetwork.client), whose messages reach the scenes on a later frame, or a peer that stands in for another device
// in the same process and sends what that device's client would send. A peer keeps a log of what the server sent it.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonClient
{
	public readonly bool isLocal;
	public readonly PhotonPlayer player;
	public bool connected;
	public Room room;
	/// A peer's log, one line a message: callbacks ("OnJoinedRoom"), "RPC name args", "Instantiate prefab viewID".
	public readonly List<string> received = new List<string>();
	/// A peer's last update of each view it does not own, as the view's owner wrote it.
	public readonly Dictionary<int, object[]> views = new Dictionary<int, object[]>();
	int lastViewID;

	/// A peer: another device's client, with its player's nickname.
	public PhotonClient(string nickName) : this(false)
	{
		player.NickName = nickName;
	}

	internal PhotonClient(bool local)
	{
		isLocal = local;
		player = new PhotonPlayer(this, 1);
	}

	/// The players in the room: this client's own player first, then the others in the order they came, as PUN lists them.
	public PhotonPlayer[] playerList
	{
		get { return room == null ? new[] { player } : new[] { player }.Concat(room.clients.Select(c => c.player).Where(p => p != player)).ToArray(); }
	}

	// --- What a client sends ---
	public void Connect() { PhotonServer.Connect(this); }
	public void Disconnect() { PhotonServer.Disconnect(this); }
	public bool CreateRoom(string name, RoomOptions options) { return PhotonServer.CreateRoom(this, name, options); }
	public bool JoinRandomRoom() { return PhotonServer.JoinRandomRoom(this); }
	public bool JoinRoom(string name) { return PhotonServer.JoinRoom(this, name); }
	public void LeaveRoom() { PhotonServer.Leave(this); }
	public void SetCustomProperties(Hashtable properties) { PhotonServer.SetPlayerProperties(this, properties); }
	public void RPC(int viewID, string method, PhotonTargets target, params object[] parameters) { PhotonServer.RPC(this, viewID, method, target, parameters); }
	public void TransferOwnership(int viewID) { PhotonServer.TransferOwnership(this, viewID, player.ID); }
	/// A view's update, as the view's observed components write it.
	public void Serialize(int viewID, params object[] values) { PhotonServer.Serialize(this, viewID, values); }

	/// Instantiates on the other clients (the remote prefab) and returns the new view's id.
	public int Instantiate(string remotePrefab, Vector3 position, Quaternion rotation, object[] data)
	{
		int viewID = AllocateViewID();
		PhotonServer.Instantiate(this, remotePrefab, viewID, position, rotation, data);
		return viewID;
	}

	internal int AllocateViewID()
	{
		// Ids run player.ID * 1000 + 1, + 2 and so on (actor 2's third view is 2003) and are never
		// reused or wrapped; PUN skips ids still in use, wraps below the next thousand and throws
		// once all 999 are taken.
		return player.ID * 1000 + ++lastViewID;
	}

	// --- What the server delivers ---
	internal void Deliver(string message, object arg)
	{
		if (isLocal) PhotonHandler.Enqueue(() => PhotonNetwork.SendMonoMessage(message, arg));
		else received.Add(message + (arg is PhotonPlayer ? " " + ((PhotonPlayer)arg).NickName : arg is DisconnectCause ? " " + arg : ""));
	}

	internal void DeliverRPC(int viewID, string method, object[] parameters, PhotonMessageInfo info, bool sender)
	{
		if (!isLocal) received.Add("RPC " + method + " " + string.Join(",", Array.ConvertAll(parameters, Describe)));
		else if (sender) PhotonView.ExecuteRPC(viewID, method, parameters, info);
		else PhotonHandler.Enqueue(() => PhotonView.ExecuteRPC(viewID, method, parameters, info));
	}

	internal void DeliverInstantiate(string prefab, int viewID, Vector3 position, Quaternion rotation, object[] data, PhotonMessageInfo info)
	{
		if (isLocal) PhotonHandler.Enqueue(() => PhotonNetwork.InstantiateReceived(prefab, viewID, position, rotation, data, info));
		else received.Add("Instantiate " + prefab + " " + viewID);
	}

	internal void DeliverOwnership(int viewID, int ownerId)
	{
		if (isLocal) PhotonHandler.Enqueue(() => { PhotonView view = PhotonView.Find(viewID); if (view != null) view.ownerId = ownerId; });
	}

	internal void DeliverSerialize(int viewID, object[] values, PhotonMessageInfo info)
	{
		if (isLocal) PhotonHandler.Enqueue(() => PhotonView.Deserialize(viewID, values, info));
		else views[viewID] = values;
	}

	static string Describe(object value)
	{
		return value is int[] ? string.Join(" ", (int[])value) : value == null ? "null" : value.ToString();
	}
}
