/*
 * Keeps a lazily created singleton of level records and indexes them by id for lookup. Records
 * arrive from a bundled JSON resource, from an array of per-level JSON strings that is also cached
 * in PlayerPrefs, or from that cache on later starts. Each route ends in Initialize, which
 * rebuilds the id dictionary that GetLevel reads and IsInitialized checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class LevelsDatabase
{

	// NOTE : For HOI Redux, levels are the same thing as stages.
	public const string data_path = "DB/LevelsDatabase";
	private static LevelsDatabase _instance;
	public UnityLevelData[] levels;
	
	private LevelsDatabase () { }
	public static LevelsDatabase instance {
		get {
			if (_instance == null) {
				_instance = new LevelsDatabase ();
			}
			return _instance;
		}
	}

	public Dictionary<string, UnityLevelData> levels_dict { get; private set; }

	public bool IsInitialized()
	{
		return levels_dict != null;
	}

	/// <summary>
	/// Try to initialize the database from cache and display it immediately.
	/// </summary>
	/// <returns><c>true</c> if Cached value was found, false otherwise.</returns>
	public bool InitializeFromCache()
	{
		string cachedJsons = PlayerPrefs.GetString("DB-Lvls");
		
		if(string.IsNullOrEmpty(cachedJsons))
		{
			return false;
		}

		// Passing false keeps the restored array from being written straight back to the same key.
		InitializeFromGSJsons(PlayerPrefsExtend.LoadFromBase64String< string[] >(cachedJsons), false);
		return true;
	}
	
	public bool InitializeFromJson (string json = null)
	{
		if (json == null)
		{
			json = Resources.Load<TextAsset>(data_path).text;
		}
		try {
			// Overwrites fields of this existing instance in place; a parse failure returns false
			// before the dictionary is rebuilt.
			JsonUtility.FromJsonOverwrite (json, this);
		} catch {
			return false;
		}
		Initialize();
		return true;
	}

	public void InitializeFromGSJsons(string[] jsons, bool saveInCache=true)
	{
		if(saveInCache)
		{
			// Cache the new Json for offline play.
			PlayerPrefs.SetString("DB-Lvls", PlayerPrefsExtend.SaveToBase64String(jsons));
			PlayerPrefs.Save();
		}

		// Initialize from GameSpark Jsons.
		levels = jsons.Select(JsonUtility.FromJson<UnityLevelData>).ToArray();
		Initialize();
	}
	
	private void Initialize () {
		if (levels_dict != null)
		{
			levels_dict.Clear();
		}
		
		levels_dict = new Dictionary<string, UnityLevelData> ();
		try {
			// Records sharing an id do not throw, because the indexer keeps the last one. An
			// exception from a null levels array or a null id is caught and logged, leaving the
			// dictionary partly filled.
			foreach (var item in levels) {
				levels_dict[item.id] = item;
			}
		} catch {
			Debug.LogWarning ("Initialization failed for LevelsDatabase. Check duplicate keys.");
		}
	}

	public UnityLevelData GetLevel(string id) {
		UnityLevelData data = null;
		// Returns null for an unknown id.
		levels_dict.TryGetValue (id, out data);
		return data;
	}
}



[Serializable]
public class UnityLevelData {

	////////////////////////
	// Fields from GSData //
	////////////////////////
	public string id;
	
	public string levelFilename;
	
	public string assetBundleName;
	
	public int levelVersion;
	
	private const bool levelRequiresDownload = false;
	public string thumbnailResource;

	public override string ToString ()
	{
		return "ID: "+id+" (levelFilename: "+levelFilename+")";
	}

	public string GetLocalizedLevelName()
	{
		return Language.Get(id+"Name", "LevelNames");
	}

	public string GetLocalizedLevelDescription()
	{
		return Language.Get(id+"Desc", "LevelNames");
	}
}
