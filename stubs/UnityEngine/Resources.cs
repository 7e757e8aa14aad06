// Part of the Unity engine stand-in: Resources. Text files come from the shipped Resources folder (src/Assets/Resources, copied beside the program),
// prefabs are the ones the host registers with Engine.RegisterPrefab, and art with no file is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		/// The folder that Resources.Load reads text files from.
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Object> art = new Dictionary<string, Object>();

		static string FindFile(string path)
		{
			string full = Path.Combine(folder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Path.GetFileName(full);
			return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == file);
		}

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
			{
				GameObject prefab = Engine.LoadPrefab(path);
				if (prefab != null) return type == typeof(GameObject) || type == typeof(Object) ? prefab : (Object)prefab.GetComponent(type);
				if (type != typeof(Object)) return null;
			}
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = FindFile(path);
				return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(path) };
			}
			string key = type.FullName + ":" + path;
			// Unity gives null for a path with no asset. Here any other type gets a blank one,
			// reused per type and path.
			if (!art.TryGetValue(key, out Object asset) || asset == null)
			{
				asset = type == typeof(Texture2D) || type == typeof(Texture) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(type, true);
				asset.name = Path.GetFileName(path);
				art[key] = asset;
			}
			return asset;
		}

		/// The engine's built-in assets (a font) are blank placeholders, as art with no file is.
		public static T GetBuiltinResource<T>(string path) where T : Object => Load<T>(path);

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(folder, path);
			if (typeof(T) != typeof(TextAsset) || !Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(t => t != null).ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
	}
}
