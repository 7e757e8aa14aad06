// Stand-in for Photon Unity Networking (PUN classic): PhotonView, the network identity of an object, with its view id, its
// owner (none for a scene object, which the master client runs), RPCs to its scripts' [PunRPC] methods, ownership transfer and
// the updates of its observed components. Out of a room, the local player runs every view.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;
	public object[] instantiationData;
	public PhotonPlayer owner;
	public List<Component> ObservedComponents = new List<Component>();

	public int ownerId
	{
		get { return owner == null ? 0 : owner.ID; }
		set { owner = value == 0 ? null : PhotonPlayer.Find(value); }
	}

	public bool isMine
	{
		get { return owner == null ? !PhotonNetwork.inRoom || PhotonNetwork.isMasterClient : owner == PhotonNetwork.player; }
	}

	public void TransferOwnership(PhotonPlayer newOwner)
	{
		owner = newOwner;
		if (PhotonNetwork.inRoom) PhotonServer.TransferOwnership(PhotonNetwork.client, viewID, newOwner.ID);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (PhotonNetwork.inRoom) PhotonServer.RPC(PhotonNetwork.client, viewID, methodName, target, parameters);
		else if (target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.MasterClient)
			ExecuteRPC(viewID, methodName, parameters, new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time));
	}

	internal static PhotonView Find(int viewID)
	{
		// a scene object's view is known while it is switched off
		return Engine.RootObjects().SelectMany(r => r.GetComponentsInChildren<PhotonView>(true)).FirstOrDefault(v => v.viewID == viewID);
	}

	/// Calls the [PunRPC] method of that name on the view's scripts, with the parameters and, if it takes it, the message info.
	internal static void ExecuteRPC(int viewID, string method, object[] parameters, PhotonMessageInfo info)
	{
		PhotonView view = Find(viewID);
		if (view == null)
		{
			Debug.LogWarning("Received RPC \"" + method + "\" for viewID " + viewID + " but this PhotonView does not exist!");
			return;
		}
		bool found = false;
		foreach (MonoBehaviour script in view.GetComponents<MonoBehaviour>())
		{
			for (System.Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != method || !m.IsDefined(typeof(PunRPC), true)) continue;
					ParameterInfo[] ps = m.GetParameters();
					object[] args = ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo) ? parameters.Concat(new object[] { info }).ToArray() : parameters;
					if (ps.Length != args.Length) continue;
					m.Invoke(script, args);
					found = true;
				}
			}
		}
		if (!found) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + method + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + parameters.Length);
	}

	/// Sends the updates of every view this client owns that observes something.
	internal static void SerializeOwned()
	{
		var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time);
		foreach (PhotonView view in FindObjectsOfType<PhotonView>())
		{
			if (view.owner != PhotonNetwork.player || view.viewID == 0 || view.ObservedComponents.Count == 0) continue;
			var stream = new PhotonStream(true);
			view.Observe(stream, info);
			PhotonServer.Serialize(PhotonNetwork.client, view.viewID, stream.ToArray());
		}
	}

	internal static void Deserialize(int viewID, object[] values, PhotonMessageInfo info)
	{
		PhotonView view = Find(viewID);
		if (view != null && !view.isMine) view.Observe(new PhotonStream(values), info);
	}

	void Observe(PhotonStream stream, PhotonMessageInfo info)
	{
		foreach (Component c in ObservedComponents)
		{
			if (c == null) continue;
			MethodInfo m = c.GetType().GetMethod("OnPhotonSerializeView", new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) });
			if (m != null) m.Invoke(c, new object[] { stream, info });
		}
	}
}
