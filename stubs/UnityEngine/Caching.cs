// Part of the Unity engine stand-in: Caching, the versions of the asset bundles that UnityWebRequest.GetAssetBundle has downloaded,
// kept in Caching.json under Application.persistentDataPath (each data folder is a device with its own cache).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Caching
	{
		static string FilePath => Path.Combine(Application.persistentDataPath, "Caching.json");

		static Dictionary<string, List<uint>> cached
			=> File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, List<uint>>>(File.ReadAllText(FilePath)) : new Dictionary<string, List<uint>>();

		internal static void Add(string assetBundleName, uint version)
		{
			Dictionary<string, List<uint>> versions = cached;
			if (!versions.ContainsKey(assetBundleName)) versions[assetBundleName] = new List<uint>();
			versions[assetBundleName].Add(version);
			File.WriteAllText(FilePath, JsonConvert.SerializeObject(versions));
		}

		internal static bool Has(string assetBundleName, uint version)
			=> cached.TryGetValue(assetBundleName, out List<uint> versions) && versions.Contains(version);

		public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions)
		{
			outCachedVersions.Clear();
			if (cached.TryGetValue(assetBundleName, out List<uint> versions)) outCachedVersions.AddRange(versions.Select(v => new Hash128(0, 0, 0, v)));
		}
	}
}
