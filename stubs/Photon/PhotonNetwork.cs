// Stand-in for Photon Unity Networking (PUN classic), with the project's two-prefab Instantiate: PhotonNetwork, the game's
// client of the in-process server (PhotonServer). Its callbacks reach every script in the scenes as Unity messages; an
// instantiation is made here from Resources and on the other clients from the remote prefab, and told OnPhotonInstantiate.
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	public static PhotonClient client = new PhotonClient(true);
	public static bool offlineMode;

	public static PhotonPlayer player { get { return client.player; } }
	public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
	public static bool connected { get { return client.connected; } }
	public static bool connectedAndReady { get { return client.connected; } }
	public static bool inRoom { get { return client.room != null; } }
	public static Room room { get { return client.room; } }
	public static bool isMasterClient { get { return inRoom && player.IsMasterClient; } }
	public static double time { get { return PhotonServer.time; } }

	public static PhotonPlayer[] playerList { get { return client.playerList; } }

	public static bool ConnectUsingSettings(string gameVersion)
	{
		client.Connect();
		return true;
	}

	public static void Disconnect() { client.Disconnect(); }
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) { return client.CreateRoom(roomName, roomOptions); }
	public static bool JoinRandomRoom() { return client.JoinRandomRoom(); }
	public static bool JoinRoom(string roomName) { return client.JoinRoom(roomName); }
	public static bool LeaveRoom() { client.LeaveRoom(); return true; }

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		return Instantiate(prefabName, prefabName, position, rotation, group, data);
	}

	/// The local client makes localPrefabName; the other clients in the room make remotePrefabName.
	public static GameObject Instantiate(string localPrefabName, string remotePrefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		int viewID = inRoom ? client.AllocateViewID() : 0;
		GameObject go = Make(localPrefabName, viewID, position, rotation, data, player, new PhotonMessageInfo(player, time));
		if (go != null && inRoom) PhotonServer.Instantiate(client, remotePrefabName, viewID, position, rotation, data);
		return go;
	}

	internal static void InstantiateReceived(string prefabName, int viewID, Vector3 position, Quaternion rotation, object[] data, PhotonMessageInfo info)
	{
		Make(prefabName, viewID, position, rotation, data, info.sender, info);
	}

	static GameObject Make(string prefabName, int viewID, Vector3 position, Quaternion rotation, object[] data, PhotonPlayer owner, PhotonMessageInfo info)
	{
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
		PhotonView view = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
		view.viewID = viewID;
		view.instantiationData = data;
		view.owner = owner;
		go.SendMessage("OnPhotonInstantiate", info, SendMessageOptions.DontRequireReceiver);
		return go;
	}

	/// PUN's SendMonoMessage: a callback to every script in the scenes that has it.
	internal static void SendMonoMessage(string method, object arg)
	{
		foreach (GameObject go in Object.FindObjectsOfType<MonoBehaviour>().Select(b => b.gameObject).Distinct().ToArray())
			if (go != null) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}
}
