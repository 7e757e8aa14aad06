// Stand-in for the GameSparks Unity SDK's GameSparks.Core.GS: the connection to the backend. Requests go to GameSparksServer (the in-process
// backend) and their callbacks, like the messages the backend sends, run on a later frame, from GameSparksUnity's Update. As the SDK
// does, it keeps the session's token in PlayerPrefs, so a restarted game is still authenticated as its last player until GS.Reset.
using System;
using System.Collections.Generic;
using GameSparks.Platforms;
using UnityEngine;

namespace GameSparks.Core
{
	public static class GS
	{
		const string authTokenKey = "gamesparks.authtoken";
		static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
		static GameSparksUnity connection;
		static bool connected;
		static string authToken;

		public static bool Available
		{
			get { return connected && connection != null && connection.gameObject != null; }
		}

		public static bool Authenticated
		{
			get { return authToken != null; }
		}

		public static PlatformBase GSPlatform { get; private set; }

		internal static string UserId
		{
			get { return authToken; }
		}

		/// <summary> The device's id (each start of the game is a device of its own); the game keeps the id it was given in PlayerPrefs. </summary>
		internal static string DeviceId
		{
			get { return SystemInfo.deviceUniqueIdentifier; }
		}

		public static void Reconnect()
		{
		}

		/// <summary> Ends the session and forgets its token. </summary>
		public static void Reset()
		{
			authToken = null;
			PlayerPrefs.DeleteKey(authTokenKey);
		}

		/// <summary> A new start of the game (the last connection went with its scene) drops what the last one left; on a later frame
		/// the connection is made and the stored session resumed. </summary>
		internal static void Connect(GameSparksUnity unity, PlatformBase platform)
		{
			if (connection != null && connection.gameObject != null)
				return;
			connection = unity;
			GSPlatform = platform;
			pending.Clear();
			connected = false;
			authToken = null;
			pending.Add(new KeyValuePair<int, Action>(Time.frameCount, () =>
			{
				connected = true;
				string token = PlayerPrefs.GetString(authTokenKey, null);
				authToken = GameSparksServer.IsPlayer(token) ? token : null;
			}));
		}

		internal static void Send(GSData request, Action<GSData> callback)
		{
			pending.Add(new KeyValuePair<int, Action>(Time.frameCount, () =>
			{
				GSData response = GameSparksServer.Handle(request, authToken);
				string token = response.GetString("authToken");
				if (token != null)
				{
					authToken = token;
					PlayerPrefs.SetString(authTokenKey, token);
				}
				callback(response);
			}));
		}

		/// <summary> A message from the backend to the session, handed to its listener with the answers of the frame that posts it (a frame
		/// after the request that made it). </summary>
		internal static void Post(Action message)
		{
			pending.Add(new KeyValuePair<int, Action>(Time.frameCount - 1, message));
		}

		/// <summary> Answers the requests sent before this frame, and the messages that those answers post. </summary>
		internal static void Update()
		{
			List<KeyValuePair<int, Action>> due;
			while ((due = pending.FindAll(p => p.Key < Time.frameCount)).Count > 0)
			{
				pending.RemoveAll(p => p.Key < Time.frameCount);
				foreach (KeyValuePair<int, Action> p in due)
				{
					try { p.Value(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}
		}
	}
}
