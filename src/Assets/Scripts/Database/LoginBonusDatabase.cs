/*
 * Holds a lazily created singleton of login bonus entries and their groups, loaded either from a
 * bundled JSON resource or from two arrays of per-record JSON strings that are cached in
 * PlayerPrefs under separate keys for offline use. InitializeFromCache restores both arrays from
 * that cache, and GetBonusesByGroupID filters the loaded bonuses to one group in ascending order.
 * The group and bonus record types carry the serialized fields plus small display helpers.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class LoginBonusDatabase
{
	public const string data_path = "DB/LoginBonusDatabase";
	private static LoginBonusDatabase _instance;
	
	public LoginBonusData[] bonuses;
	public LoginBonusGroup[] groups;
	
	private LoginBonusDatabase () { }
	public static LoginBonusDatabase instance {
		get {
			if (_instance == null) {
				_instance = new LoginBonusDatabase ();
			}
			return _instance;
		}
	}

	public LoginBonusData[] GetBonusesByGroupID(string groupID)
	{
		// Bonuses must be loaded first. With entries of order 2, 0 and 1 in a group, the result is
		// ordered 0, 1, 2, and an unknown group gives an empty array.
		return bonuses.Where(bonus => bonus.groupID == groupID).OrderBy(bonus => bonus.order).ToArray();
	}

	public bool InitializeFromCache()
	{
		string cachedJson1 = PlayerPrefs.GetString("DB-Login1");
		string cachedJson2 = PlayerPrefs.GetString("DB-Login2");
		
		if(string.IsNullOrEmpty(cachedJson1))
		{
			return false;
		}
		
		LoadFromGSJsons_Bonuses(PlayerPrefsExtend.LoadFromBase64String< string[] >(cachedJson1), false);
		LoadFromGSJsons_Groups(PlayerPrefsExtend.LoadFromBase64String< string[] >(cachedJson2), false);
		return true;
	}

	public bool InitializeFromJson (string json = null)
	{
		if (json == null)
		{
			json = Resources.Load<TextAsset>(data_path).text;
		}
		try {
			JsonUtility.FromJsonOverwrite (json, this);
		} catch {
			return false;
		}
		return true;
	}

	public void LoadFromGSJsons_Bonuses(string[] jsons, bool saveInCache=true)
	{
		if(saveInCache)
		{
			// Cache the new Json for offline play.
			PlayerPrefs.SetString("DB-Login1", PlayerPrefsExtend.SaveToBase64String(jsons));
			PlayerPrefs.Save();
		}

		//data list
		this.bonuses = jsons.Select(JsonUtility.FromJson<LoginBonusData>).ToArray();
	}
	
	public void LoadFromGSJsons_Groups(string[] jsons, bool saveInCache=true)
	{
		if(saveInCache)
		{
			// Cache the new Json for offline play.
			PlayerPrefs.SetString("DB-Login2", PlayerPrefsExtend.SaveToBase64String(jsons));
			PlayerPrefs.Save();
		}

		//data list
		this.groups = jsons.Select(JsonUtility.FromJson<LoginBonusGroup>).ToArray();
	}
}



[Serializable]
public class LoginBonusGroup
{
	public string id;

	// How many bonus logs are contained within this group
	public int numBonuses;

	// UNIX time (in seconds) that this event is valid from (inclusive)
	public long startDate;

	// UNIX time (in seconds) that this event is valid until (exclusive)
	public long endDate;

	public LoginBonusData[] GetDataForEvent()
	{
		throw new Exception("This is not yet implemented");
	}

	public bool IsEventActive()
	{
		throw new Exception("This is not yet implemented");
	}

	public override string ToString ()
	{
		// Any exception from converting or formatting the dates is caught, so ToString still
		// returns the id with an error note instead of throwing.
		try {
			DateTime startTime = UnixTimeConverter.FromUnixTime(startDate);
			DateTime endTime = UnixTimeConverter.FromUnixTime(endDate);
			return id+" (Start UTC: "+startTime.ToLongDateString()+", End UTC: "+endTime.ToLongDateString()+")";			
		} catch {
			return id+" (DateTime out of range error)";
		}
	}
}



[Serializable]
public class LoginBonusData {

	public string groupID;

	// Rank order (starting at 0 as today)
	public int order;

	public VirtualGood[] goods;

	public string id {
		get {
			// Order 2 with group "D" gives "2D"; a null or empty group gives just "2".
			return string.IsNullOrEmpty(groupID) ? order.ToString() : order.ToString()+groupID;
		}
	}

	public int Count {
		get {
			// Treats a null goods array as zero goods.
			return goods == null ? 0 : goods.Length;
		}
	}

	public VirtualGood GetFirstGoodOrNull()
	{
		return (goods == null || goods.Length == 0) ? null : goods[0];
	}

	public override string ToString ()
	{
		return id;
	}
}
