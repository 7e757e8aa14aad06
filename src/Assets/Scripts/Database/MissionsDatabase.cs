using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Lazy singleton holding two kinds of data. The groups and missions arrays are filled by
/// JsonUtility. The dictionaries are rebuilt from those arrays after every load, and IsInitialized
/// is true once the missions dictionary exists.
/// </summary>
[System.Serializable]
public class MissionsDatabase
{
	public const string data_path = "DB/MissionsDatabase";

	static MissionsDatabase _instance;
	private MissionsDatabase() {}
	public static MissionsDatabase instance
	{
		get
		{
			if(_instance == null)
				_instance = new MissionsDatabase();

			return _instance;
		}
	}

	public MissionGroupingData[] groups;
	public MissionConfigData[] missions;


	public Dictionary<string, MissionGroupingData> groups_dict { get; private set; }
	public Dictionary<string, MissionConfigData> missions_dict { get; private set; }
	bool didCacheGroupReferences = false;


	public bool IsInitialized()
	{
		return missions_dict != null;
	}

	/// <summary>
	/// Both cache keys must hold data, otherwise this returns false and nothing is loaded. The
	/// cached strings are re-parsed with saveInCache false so they are not written back.
	/// </summary>
	public bool InitializeFromCache()
	{
		string jsons_missions_str = PlayerPrefs.GetString("DB-Msn1");
		string jsons_groups_str = PlayerPrefs.GetString("DB-Msn2");
		if(string.IsNullOrEmpty(jsons_missions_str) || string.IsNullOrEmpty(jsons_groups_str))
			return false;

		string[] jsons_missions = PlayerPrefsExtend.LoadFromBase64String<string[]>(jsons_missions_str);
		string[] jsons_groups = PlayerPrefsExtend.LoadFromBase64String<string[]>(jsons_groups_str);
		// Missions are loaded before groups. Group links are only made once both dictionaries are
		// non-empty, so here they are made during the groups step.
		InitializeFromGSJsons_Missions(jsons_missions, false);
		InitializeFromGSJsons_Groups(jsons_groups, false);

		return true;
	}

	/// <summary>
	/// With a null argument the bundled text asset is read. On a parse exception this returns false
	/// and the dictionaries are not rebuilt.
	/// </summary>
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
			return false;
		}

		InitializeAllDictionaries();
		return true;
	}

	/// <summary>
	/// Each element is one JSON object per mission. The raw strings are cached before parsing, for
	/// InitializeFromCache to replay.
	/// </summary>
	public void InitializeFromGSJsons_Missions(string[] jsons, bool saveInCache = true)
	{
		if(saveInCache)
		{
			PlayerPrefs.SetString("DB-Msn1", PlayerPrefsExtend.SaveToBase64String(jsons));
			PlayerPrefs.Save();
		}

		missions = jsons.Select(JsonUtility.FromJson<MissionConfigData>).ToArray();
		InitializeMissionsDict();
	}
	public void InitializeFromGSJsons_Groups(string[] jsons, bool saveInCache = true)
	{
		if(saveInCache)
		{
			PlayerPrefs.SetString("DB-Msn2", PlayerPrefsExtend.SaveToBase64String(jsons));
			PlayerPrefs.Save();
		}

		groups = jsons.Select(JsonUtility.FromJson<MissionGroupingData>).ToArray();
		InitializeGroupsDict();
	}

	/// <summary>
	/// Clearing the old dictionary also empties it for anyone still holding that reference. A null
	/// or duplicate id makes Add throw: the loop stops there, keeps the entries added so far and
	/// only logs a warning.
	/// </summary>
	void InitializeGroupsDict()
	{
		if(groups_dict != null)
			groups_dict.Clear();

		groups_dict = new Dictionary<string, MissionGroupingData>();
		try
		{
			foreach(MissionGroupingData group in groups)
				groups_dict.Add(group.id, group);
		}
		catch(System.Exception e)
		{
			Debug.LogWarning("Initialization failed for MissionsDatabase. " + e.Message);
		}

		// Reset so that links are recomputed against the newly loaded groups.
		didCacheGroupReferences = false;
		TryToCacheGroupReferences();
	}
	void InitializeMissionsDict()
	{
		if(missions_dict != null)
			missions_dict.Clear();

		missions_dict = new Dictionary<string, MissionConfigData>();
		try
		{
			foreach(MissionConfigData mData in missions)
				missions_dict.Add(mData.id, mData);
		}
		catch(System.Exception e)
		{
			Debug.LogWarning("Initialization failed for MissionsDatabase. " + e.Message);
		}

		// A mission reload recreates every MissionConfigData with a null groupRef, so the links
		// must be rebuilt.
		didCacheGroupReferences = false;
		TryToCacheGroupReferences();
	}
	/// <summary>
	/// Sets groupRef on each mission listed in any group chain. Mission ids not in the dictionary
	/// are skipped. If a mission appears in several groups, the last group in array order wins.
	/// </summary>
	void TryToCacheGroupReferences()
	{
		if(missions_dict == null || groups_dict == null)
			return;
		if(missions_dict.Count == 0 || groups_dict.Count == 0)
			return;
		if(missions.Length == 0 || groups.Length == 0)
			return;
		if(didCacheGroupReferences)
			return;

		// Set before the loop, so a pass that throws is not retried until the next dictionary
		// rebuild.
		didCacheGroupReferences = true;
		try
		{
			// set the reference of the group on every mission in the mission database
			for(int i = 0; i < groups.Length; i++)
			{	for(int k = 0; groups[i].missionChains != null && k < groups[i].missionChains.Length; k++)
				{	for(int m = 0; m < groups[i].missionChains[k].Length; m++)
					{
						MissionConfigData mission;
						// A null id in a chain throws here, and the catch ends the whole pass.
						missions_dict.TryGetValue(groups[i].missionChains[k].mission[m], out mission);
						if(mission != null)
						{
							mission.groupRef = groups[i];
						}
					}
				}
			}
		} catch(System.Exception e)
		{
			Debug.LogWarning("TryToCacheGroupReferences failed for MissionsDatabase. " + e.Message);
		}
	}


	void InitializeAllDictionaries()
	{
		InitializeMissionsDict();
		InitializeGroupsDict();
	}

	/// <summary> May return null if doesnt exist! </summary>
	public MissionGroupingData GetGroup(string id)
	{
		MissionGroupingData o = null;
		groups_dict.TryGetValue(id, out o);
		return o;
	}
	/// <summary> May return null if doesnt exist! </summary>
	public MissionConfigData GetMission(string id)
	{
		MissionConfigData o = null;
		missions_dict.TryGetValue(id, out o);
		return o;
	}
}

[System.Serializable]
public class MissionGroupingData
{
	public string id;
	public string requireGroupID;

	public bool showInMissionUI;
	public int order;

	public string icon;

	/// <summary> 1 = easy group, 2 = medium, 3 = hard, etc. Could be undefined/missing. </summary>
	public int difficulty;

	public override string ToString()
	{
		if(missionChains == null)
			return id + " (Normal Group? " + showInMissionUI + ")";
		return id + " (Normal Group? " + showInMissionUI + ") Chain count: " + missionChains.Length;
	}
	[System.Serializable]
	public struct MissionGroupChainData
	{
		public string desc;
		public string[] mission;
		/// <summary>
		/// A chain with a null mission array counts as length 0, so the linking loop skips it.
		/// </summary>
		public int Length { get {
			// internal check to make sure data is valid
			return mission == null ? 0 : mission.Length;
		} }
		public string this[int key] {
			get { return mission[key]; }
			set { mission[key] = value; }
		}
	}
	public MissionGroupChainData[] missionChains;
}

[System.Serializable]
public class MissionConfigData
{
	public string id;

	/// <summary> List of id's that should be loaded before continuing. Some missions require special assets like custom maps, custom levels, or other stuff... </summary>
	public string[] loadSpecialStage;
	/// <summary> List of conditions that are necessary to complete the mission.  </summary>
	public MissionPropertySetupData[] properties;
	public MissionIconType iconType;
	/// <summary> Optional list of virtualgoods which the user will recieve upon mission completion </summary>
	public VirtualGood[] rewards;

	/// <summary> Cached reference to the particular group this mission belongs to. </summary>
	[System.NonSerialized]
	public MissionGroupingData groupRef;

	/// <summary>
	/// Out-of-range indexes and missing keys both return an empty string. For example, id "m1" with
	/// ix 2 looks up key "m1_p2".
	/// </summary>
	public string GetLocalizedPropertyDescription(int ix)
	{
		if(ix >= 0 && ix < properties.Length)
		{
			if(Language.Has(this.id + "_p" + ix, LocalizationSheet.Missions.ToString()))
				return Language.Get(this.id + "_p" + ix, LocalizationSheet.Missions);
		}
		return string.Empty;
	}
	public string LocalizedName
	{
		get {
			if(Language.Has(this.id + "_name", LocalizationSheet.Missions.ToString()))
				return Language.Get(this.id + "_name", LocalizationSheet.Missions);
			return string.Empty;
		}
	}
	public string LocalizedDescription
	{
		get {
			if(Language.Has(this.id + "_desc", LocalizationSheet.Missions.ToString()))
				return Language.Get(this.id + "_desc", LocalizationSheet.Missions);
			return string.Empty;
		}
	}

	public override string ToString()
	{
		return "ID: " + id;
	}
}

[System.Serializable]
public class MissionPropertySetupData
{
	/// <summary> What does this property keep track of and check for. </summary>
	public MissionPropertyType propertyType;


	/// <summary>
	/// Should this property be checked every update, or only once at the end? If this is false for any property in a mission, players wont receive completion until the end.
	/// </summary>
	[Tooltip("Should this property be checked every update, or only once at the end? If this is false for any property in a mission, players wont receive completion until the end.")]
	public bool checkActiveEveryUpdate;

	/// <summary>
	/// Filters prevent certain events from possibly counting towards completion of mission stats.
	/// </summary>
	[Space]
	public EntityEventFilterType[] filterMethods;
	/// <summary>
	/// The values that will be used to filter events with
	/// </summary>
	public string[] filterValues;


	/// <summary>
	/// what is the target value of this property, to make it be Active?
	/// </summary>
	[Tooltip("what is the target value of this property, to make it be Active?")]
	[Space]
	public int targetValue;
	/// <summary>
	/// (CurrentValue [COMPARE OP] TargetValue) to determine if this property is Active
	/// </summary>
	[Tooltip("(CurrentValue [COMPARE OP] TargetValue) to determine if this property is Active")]
	public MissionValueComparisonOperator valueCompareOp;

	/// <summary>
	/// in the missions UI should we hide this property or show it as a progress bar or what?
	/// </summary>
	[Tooltip("in the missions UI should we hide this property or show it as a progress bar or what?")]
	public MissionPropertyDisplayType displayType;

	/// <summary>
	/// how long before we reset this property, after the last time it was updated. For timed types? ONLY VALID FOR CERTAIN TYPES
	/// </summary>
	[Tooltip("how long before we reset this property, after the last time it was updated. For timed types? ONLY VALID FOR CERTAIN TYPES")]
	public float activeTimeout;
	/// <summary>
	/// should we save the status of this property in the player's data?
	/// </summary>
	[Space]
	[Tooltip("should we save the status of this property in the player's data?")]
	public bool shouldSave;
}
