using System.Collections.Generic;
using GameSparks.Core;
using UnityEngine;

// The localised texts, read from Resources/Languages/<LanguageCode>: one "sheet<TAB>key<TAB>text" a line, "\n" in a text is a line break.
public static class Language
{
	public const string resourcesPath = "Languages/";
	const string cacheKey = "DB-Lang";

	static LanguageCode currentLanguage = LanguageCode.EN;
	static Dictionary<string, Dictionary<string, string>> sheets;

	public static LanguageCode CurrentLanguage()
	{
		return currentLanguage;
	}

	static Dictionary<string, Dictionary<string, string>> Sheets
	{
		get
		{
			if(sheets == null)
			{
				sheets = new Dictionary<string, Dictionary<string, string>>();
				TextAsset asset = Resources.Load<TextAsset>(resourcesPath + currentLanguage.ToString());
				if(asset == null)
				{
					Debug.LogError("Language file not found: " + resourcesPath + currentLanguage.ToString());
					return sheets;
				}
				foreach(string line in asset.text.Split('\n'))
				{
					string[] cols = line.TrimEnd('\r').Split('\t');
					if(cols.Length < 3)
						continue;

					if(!sheets.ContainsKey(cols[0]))
						sheets[cols[0]] = new Dictionary<string, string>();
					sheets[cols[0]][cols[1]] = cols[2].Replace("\\n", "\n");
				}
				if(PlayerPrefs.HasKey(cacheKey))
					LoadFromGSJsons(PlayerPrefs.GetString(cacheKey).LoadFromBase64String<string[]>());
			}
			return sheets;
		}
	}

	/// <summary> The server's Localization collection, one {"sheet", "key", "<LanguageCode>": text} document a text, over the shipped texts; kept for the next start. </summary>
	public static void LoadFromGSJsons(string[] jsons)
	{
		PlayerPrefs.SetString(cacheKey, jsons.SaveToBase64String());
		foreach(string json in jsons)
		{
			GSData document = new GSRequestData(json);
			string sheet = document.GetString("sheet");
			string text = document.GetString(currentLanguage.ToString());
			if(sheet == null || text == null)
				continue;

			if(!Sheets.ContainsKey(sheet))
				Sheets[sheet] = new Dictionary<string, string>();
			Sheets[sheet][document.GetString("key")] = text;
		}
	}

	/// <summary> The value of the player's GameSparks segment "LANGUAGE". </summary>
	public static string GetSegmentName()
	{
		return currentLanguage.ToString();
	}

	/// <summary> Looks the key up in every sheet. </summary>
	public static string Get(string key)
	{
		foreach(Dictionary<string, string> sheet in Sheets.Values)
		{
			string text;
			if(key != null && sheet.TryGetValue(key, out text))
				return text;
		}
		Debug.LogWarning("MISSING LANG: " + key);
		return key;
	}

	public static string Get(string key, LocalizationSheet sheet)
	{
		return Get(key, sheet.ToString());
	}

	public static string Get(string key, string sheetTitle)
	{
		if(Has(key, sheetTitle))
			return Sheets[sheetTitle][key];
		Debug.LogWarning("MISSING LANG: " + sheetTitle + "/" + key);
		return key;
	}

	public static bool Has(string key, string sheetTitle)
	{
		Dictionary<string, string> sheet;
		return key != null && Sheets.TryGetValue(sheetTitle, out sheet) && sheet.ContainsKey(key);
	}
}
