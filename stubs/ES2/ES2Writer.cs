// Stand-in for Easy Save 2's ES2Writer: values written under their tags and saved, as JSON, to a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class ES2Writer : IDisposable
{
	readonly string path;
	readonly Dictionary<string, string> tags;

	ES2Writer(string path)
	{
		this.path = path;
		tags = ES2Reader.Load(path);
	}

	/// A writer to the file of this name (its tags are kept unless written again).
	public static ES2Writer Create(string path) => new ES2Writer(Path.Combine(Application.persistentDataPath, path));

	public void Write<T>(T data, string tag) => tags[tag] = JsonConvert.SerializeObject(data);

	public void Save() => File.WriteAllText(path, JsonConvert.SerializeObject(tags));

	public void Dispose() { }
}
