// Stand-in for Easy Save 2's ES2Reader: the values that ES2Writer saved under their tags in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class ES2Reader : IDisposable
{
	readonly Dictionary<string, string> tags;

	ES2Reader(string path) { tags = Load(path); }

	internal static Dictionary<string, string> Load(string path)
		=> File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

	/// A reader of the file of this name (empty when there is none).
	public static ES2Reader Create(string path) => new ES2Reader(Path.Combine(Application.persistentDataPath, path));

	public bool HasKey(string tag) => tags.ContainsKey(tag);

	public T Read<T>(string tag) => JsonConvert.DeserializeObject<T>(tags[tag]);

	public void Dispose() { }
}
