// Part of the Unity engine stand-in: Caching, the asset bundles that UnityWebRequest.GetAssetBundle has downloaded while the program runs,
// kept apart for each data folder (each device).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		static readonly Dictionary<string, Dictionary<string, List<Hash128>>> devices = new Dictionary<string, Dictionary<string, List<Hash128>>>();
		static Dictionary<string, List<Hash128>> cached
		{
			get
			{
				if (!devices.ContainsKey(Application.persistentDataPath)) devices[Application.persistentDataPath] = new Dictionary<string, List<Hash128>>();
				return devices[Application.persistentDataPath];
			}
		}

		internal static void Add(string assetBundleName, uint version)
		{
			if (!cached.ContainsKey(assetBundleName)) cached[assetBundleName] = new List<Hash128>();
			cached[assetBundleName].Add(new Hash128(0, 0, 0, version));
		}

		internal static bool Has(string assetBundleName, uint version)
			=> cached.TryGetValue(assetBundleName, out List<Hash128> versions) && versions.Contains(new Hash128(0, 0, 0, version));

		public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
		{
			outCachedVersions.Clear();
			if (cached.TryGetValue(assetBundleName, out List<Hash128> versions)) outCachedVersions.AddRange(versions);
		}
	}
}
