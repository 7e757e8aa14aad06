// Part of the Unity engine stand-in: Application; persistentDataPath is the folder that Engine.Reset or the setting UNTANKED_DATA chooses.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
	public enum SystemLanguage { Japanese = 22, English = 10, Unknown = 42 }

	public static class Application
	{
		static string dataPath;

		internal static void SetDataPath(string path)
		{
			dataPath = path ?? Environment.GetEnvironmentVariable("UNTANKED_DATA") ?? Path.Combine(Path.GetTempPath(), "untanked");
			Directory.CreateDirectory(dataPath);
		}

		public static string persistentDataPath { get { if (dataPath == null) SetDataPath(null); return dataPath; } }
		/// <summary>
		/// Same folder as persistentDataPath here; Unity gives a separate cache folder.
		/// </summary>
		public static string temporaryCachePath => persistentDataPath;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string version { get; set; } = "1.0.0";
		public static string productName => "UNTANKED";
		public static string identifier => "jp.co.zenlara.PRJ006";
		public static string unityVersion => "2017.4.0f1";
		/// <summary>
		/// Fixed to Android wherever this runs; Unity reports the actual platform.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static bool isEditor => false;
		public static bool isMobilePlatform => true;
		public static bool isPlaying => true;
		public static bool isFocused => true;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.Japanese;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		/// The last address the game asked to open (nothing is opened).
		public static string lastOpenedURL { get; private set; }
		public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL: " + url); }
		/// Set when the game quits.
		public static bool hasQuit { get; private set; }
		/// <summary>
		/// Only sets hasQuit; nothing stops, whereas Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { hasQuit = true; }
	}
}
