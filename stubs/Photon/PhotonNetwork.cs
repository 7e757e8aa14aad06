// Stand-in for Photon Unity Networking (PUN classic), with the project's two-prefab Instantiate: PhotonNetwork. There is no server yet:
// an instantiation is made in this process from Resources, with its instantiation data on its PhotonView, and told OnPhotonInstantiate.
using UnityEngine;

public static class PhotonNetwork
{
	public static PhotonPlayer player = new PhotonPlayer(1);

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		return Instantiate(prefabName, prefabName, position, rotation, group, data);
	}

	/// The local client makes localPrefabName; the other clients would make remotePrefabName.
	public static GameObject Instantiate(string localPrefabName, string remotePrefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		GameObject prefab = Resources.Load<GameObject>(localPrefabName);
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + localPrefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		GameObject go = (GameObject)Object.Instantiate(prefab, position, rotation);
		PhotonView view = go.GetComponent<PhotonView>() ?? go.AddComponent<PhotonView>();
		view.instantiationData = data;
		view.owner = player;
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(player), SendMessageOptions.DontRequireReceiver);
		return go;
	}
}
