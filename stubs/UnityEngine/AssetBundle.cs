// Part of the Unity engine stand-in: AssetBundle. A bundle holds the assets that the host registers under its name, and has the size
// given in `sizes`; nothing is read from disk.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static readonly Dictionary<string, Object[]> registered = new Dictionary<string, Object[]>();
		Object[] assets;

		/// Registers the assets (each by its name) that the bundle of this name holds.
		public static void Register(string bundleName, params Object[] assets) => registered[bundleName] = assets;

		/// The size in bytes of each bundle's download (none: an empty size, downloaded at once).
		public static readonly Dictionary<string, long> sizes = new Dictionary<string, long>();

		internal static AssetBundle Find(string bundleName)
			=> registered.TryGetValue(bundleName, out Object[] assets) ? new AssetBundle { name = bundleName, assets = assets } : null;

		public string[] GetAllAssetNames() => assets.Select(a => a.name).ToArray();
		public T LoadAsset<T>(string name) where T : Object => assets.OfType<T>().FirstOrDefault(a => a.name == name);
		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
