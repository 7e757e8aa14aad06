/*
 * Keeps promotional event records in one shared instance, keyed by id for lookup. Records come
 * from a JSON text asset, from a string array of per-event JSON, or from that same array cached in
 * PlayerPrefs as base64. The array path caches its input unless told not to, and every path ends
 * by rebuilding the dictionary from the events array.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class PromoEventsDatabase
{
	public const string data_path = "DB/PromoEventsDatabase";

	static PromoEventsDatabase _instance;
	private PromoEventsDatabase() {}
	public static PromoEventsDatabase instance
	{
		get
		{
			if(_instance == null)
				_instance = new PromoEventsDatabase();

			return _instance;
		}
	}

	public PromoEventData[] events;

	public Dictionary<string, PromoEventData> PromoEvents_dict { get; private set; }


	public bool IsInitialized()
	{
		return PromoEvents_dict != null;
	}

	public bool InitializeFromCache()
	{
		// The cache holds the exact array that InitializeFromGSJsons last saved.
		string jsons_str = PlayerPrefs.GetString("DB-PEvents");
		if(string.IsNullOrEmpty(jsons_str))
			return false;

		string[] jsons = PlayerPrefsExtend.LoadFromBase64String<string[]>(jsons_str);
		// Passes false so data read from the cache is not written back to it.
		InitializeFromGSJsons(jsons, false);

		return true;
	}

	public bool InitializeFromJson(string json = null)
	{
		// With no argument, the bundled resource at data_path is parsed instead.
		if(json == null)
			json = Resources.Load<TextAsset>(data_path).text;

		try
		{
			JsonUtility.FromJsonOverwrite(json, this);
		}
		catch
		{
			// On a parse failure the dictionary is left as it was, so IsInitialized keeps its
			// earlier answer.
			return false;
		}

		Initialize();
		return true;
	}

	public void InitializeFromGSJsons(string[] jsons, bool saveInCache = true)
	{
		if(saveInCache)
		{
			PlayerPrefs.SetString("DB-PEvents", PlayerPrefsExtend.SaveToBase64String(jsons));
			PlayerPrefs.Save();
		}

		events = jsons.Select(JsonUtility.FromJson<PromoEventData>).ToArray();
		Initialize();
	}

	void Initialize()
	{
		if(PromoEvents_dict != null)
			PromoEvents_dict.Clear();

		// A new dictionary is made every time, so anyone holding the old one sees it cleared
		// rather than refilled.
		PromoEvents_dict = new Dictionary<string, PromoEventData>();
		try
		{
			// Add throws on a duplicate or null id, and the catch keeps what was added before it:
			// events a, b, a give a dictionary of a and b plus the warning.
			foreach(PromoEventData eData in this.events)
				PromoEvents_dict.Add(eData.id, eData);
		}
		catch
		{
			Debug.LogWarning("Initialization failed for PromoEventsDatabase. Check duplicate keys.");
		}
	}

	/// <summary> May return null if doesnt exist! </summary>
	public PromoEventData GetPromoEvent(string id)
	{
		PromoEventData o = null;
		PromoEvents_dict.TryGetValue(id, out o);
		return o;
	}
	/// <summary>
	/// An unknown id adds a null entry, so the result always has ids.Count items in the same order
	/// as ids.
	/// </summary>
	public List<PromoEventData> GetPromoEvents(List<string> ids)
	{
		List<PromoEventData> allData = new List<PromoEventData>();
		for(int i = 0; i < ids.Count; i++)
			allData.Add(GetPromoEvent(ids[i]));
		return allData;
	}
}

[System.Serializable]
public class PromoEventData
{
	public string id;
	public long startDate;
	public long endDate;
	public string missionGroupID;
	public string bundle;
	public string bannerFileName;
	/// <summary>
	/// JSON parsing never fills these textures, so they stay null until code assigns them.
	/// </summary>
	[System.NonSerialized]
	public Texture bannerTexture;
	[System.NonSerialized]
	public Texture bannerWideTexture;
	[System.NonSerialized]
	public Texture bannerPregameTexture;

	public override string ToString()
	{
		System.DateTime start = UnixTimeConverter.FromUnixTime(startDate);
		System.DateTime end = UnixTimeConverter.FromUnixTime(endDate);
		return id + " (Start UTC: " + start.ToLongDateString() + ", End UTC: " + end.ToLongDateString() + ")";
	}


	public string GetLocalizedName()
	{
		throw new System.Exception("Not implemented");
	}
	public string GetLocalizedDescription()
	{
		throw new System.Exception("Not implemented");
	}
}
