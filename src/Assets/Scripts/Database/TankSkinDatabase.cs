/*
 * Keeps tank skin records in one shared instance, keyed by id for lookup. Records come from a JSON
 * text asset, from a string array of per-skin JSON, or from that same array cached in PlayerPrefs
 * as base64. The array path caches its input unless told not to, and every path ends by rebuilding
 * the dictionary from the skins array.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

[System.Serializable]
public class TankSkinDatabase
{
	public const string data_path = "DB/TankSkinDatabase";

	static TankSkinDatabase _instance;
	private TankSkinDatabase() {}
	public static TankSkinDatabase instance
	{
		get
		{
			if(_instance == null)
				_instance = new TankSkinDatabase();

			return _instance;
		}
	}

	public TankSkinData[] skins;

	public Dictionary<string, TankSkinData> skins_dict { get; private set; }


	public bool IsInitialized()
	{
		return skins_dict != null;
	}

	public bool InitializeFromCache()
	{
		// The cache holds the exact array that InitializeFromGSJsons last saved.
		string jsons_str = PlayerPrefs.GetString("DB-TS-1");
		if(string.IsNullOrEmpty(jsons_str))
			return false;

		string[] jsons = PlayerPrefsExtend.LoadFromBase64String<string[]>(jsons_str);
		// Passes false so data read from the cache is not written back to it.
		InitializeFromGSJsons(jsons, false);

		return true;
	}

	public bool InitializeFromJson(string json = null)
	{
		if(json == null)
			json = Resources.Load<TextAsset>(data_path).text;

		try
		{
			JsonUtility.FromJsonOverwrite(json, this);
		}
		catch
		{
			// On a parse failure the dictionary is left as it was.
			return false;
		}

		Initialize();
		return true;
	}

	public void InitializeFromGSJsons(string[] jsons, bool saveInCache = true)
	{
		if(saveInCache)
		{
			PlayerPrefs.SetString("DB-TS-1", PlayerPrefsExtend.SaveToBase64String(jsons));
			PlayerPrefs.Save();
		}

		skins = jsons.Select(JsonUtility.FromJson<TankSkinData>).ToArray();
		Initialize();
	}

	void Initialize()
	{
		if(skins_dict != null)
			skins_dict.Clear();

		skins_dict = new Dictionary<string, TankSkinData>();
		try
		{
			// Add throws on a duplicate or null id, and the catch keeps only the entries added
			// before that point.
			foreach(TankSkinData skinData in this.skins)
				skins_dict.Add(skinData.id, skinData);
		}
		catch
		{
			Debug.LogWarning("Initialization failed for TankSkinDatabase. Check duplicate keys.");
		}
	}

	/// <summary> May return null if doesnt exist! </summary>
	public TankSkinData GetItem(string id)
	{
		TankSkinData o = null;
		skins_dict.TryGetValue(id, out o);
		return o;
	}
}

[System.Serializable]
public class TankSkinData
{
	public string id; // should be equal to asset file name..
	public bool isEmblem; // is for emblem on top of snail

	public string tankType;
	public string bundle;
	public string asset;


	public string nameEN;
	public string nameJA;
	public string descEN;
	public string descJA;

	public string LocalizedName
	{
		get {
			// The Japanese name wins only when the language is JA and it is non-empty. Otherwise
			// nameEN is used whatever the language, and if that is empty too, id "skin01" looks up
			// "skin01_Name".
			if(Language.CurrentLanguage() == LanguageCode.JA && !string.IsNullOrEmpty(nameJA))
				return nameJA;
			if(!string.IsNullOrEmpty(nameEN))
				return nameEN;
			return Language.Get(id + "_Name", "ItemStrings");
		}
	}
	public string LocalizedDescription
	{
		get {
			// The order of fallbacks matches LocalizedName, with the lookup key ending in "_Desc".
			if(Language.CurrentLanguage() == LanguageCode.JA && !string.IsNullOrEmpty(descJA))
				return descJA;
			if(!string.IsNullOrEmpty(descEN))
				return descEN;
			return Language.Get(id + "_Desc", "ItemStrings");
		}
	}

	public override string ToString()
	{
		return "ID: " + id;
	}
}
