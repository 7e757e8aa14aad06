// Stand-in for PUN's PhotonHandler, the hidden object ("PhotonMono") that runs the network each frame: it hands the game's
// client what the server sent it, on the frame after, and ten times a second sends the updates of the views it owns.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PhotonHandler : MonoBehaviour
{
	public const int FramesPerSerialize = 5;
	static PhotonHandler instance;
	static readonly Queue<Action> inbox = new Queue<Action>();

	internal static void Enqueue(Action message)
	{
		if (instance == null)
		{
			var go = new GameObject("PhotonMono");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<PhotonHandler>();
		}
		inbox.Enqueue(message);
	}

	internal static void Clear()
	{
		inbox.Clear();
	}

	void Update()
	{
		for (int n = inbox.Count; n > 0 && inbox.Count > 0; n--) inbox.Dequeue()();
		if (PhotonNetwork.inRoom && Time.frameCount % FramesPerSerialize == 0) PhotonView.SerializeOwned();
	}
}
