using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

/// <summary>
/// Same load paths as the other databases, cached under "DB-Stages".
/// </summary>
[System.Serializable]
public class StagesDatabase
{
	public const string data_path = "DB/StagesDatabase";

	static StagesDatabase _instance;
	private StagesDatabase() {}
	public static StagesDatabase instance
	{
		get
		{
			if(_instance == null)
				_instance = new StagesDatabase();

			return _instance;
		}
	}

	public StageData[] stages;

	public Dictionary<string, StageData> stages_dict { get; private set; }


	public bool IsInitialized()
	{
		return stages_dict != null;
	}

	public void SaveToCache()
	{
	}

	public bool InitializeFromCache()
	{
		string jsons_str = PlayerPrefs.GetString("DB-Stages");
		if(string.IsNullOrEmpty(jsons_str))
			return false;

		string[] jsons = PlayerPrefsExtend.LoadFromBase64String<string[]>(jsons_str);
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
			return false;
		}

		Initialize();
		return true;
	}

	public void InitializeFromGSJsons(string[] jsons, bool saveInCache = true)
	{
		if(saveInCache)
		{
			PlayerPrefs.SetString("DB-Stages", PlayerPrefsExtend.SaveToBase64String(jsons));
			PlayerPrefs.Save();
		}

		stages = jsons.Select(JsonUtility.FromJson<StageData>).ToArray();
		Initialize();
	}

	void Initialize()
	{
		if(stages_dict != null)
			stages_dict.Clear();

		stages_dict = new Dictionary<string, StageData>();
		try
		{
			// The indexer is used instead of Add, so a duplicate id replaces the earlier stage
			// without throwing. Only a null id reaches the catch, which stops the loop early.
			foreach(StageData stageData in this.stages)
				stages_dict[stageData.id] = stageData;
		}
		catch
		{
			Debug.LogWarning("Initialization failed for StagesDatabase. Check duplicate keys.");
		}
	}

	/// <summary> May return null if doesnt exist! </summary>
	public StageData GetStage(string id)
	{
		StageData o = null;
		stages_dict.TryGetValue(id, out o);
		return o;
	}
	/// <summary>
	/// Returns the first stage in array order for the area that is shown in stage select and has
	/// Undefined difficulty. Returns null if none match.
	/// </summary>
	public StageData GetStandardStageForAreaIx(int areaIx)
	{
		var all = GetStagesByAreaIx(areaIx);
		for(int i = 0; i < all.Length; i++)
		{
			if(all[i].showInStageSelect && all[i].forDifficulty == DifficultyLevel.Undefined)
				return all[i];
		}
		return null;
	}
	/// <summary>
	/// Uses two passes, first counting and then filling, so the array is sized exactly and keeps
	/// database order. An area with no stages gives an empty array.
	/// </summary>
	public StageData[] GetStagesByAreaIx(int areaIx)
	{
		int at = 0;
		for(int i = 0; i < stages.Length; i++)
		{
			if(stages[i].mapAreaIx == areaIx)
				at++;
		}

		StageData[] list = new StageData[at];
		at = 0;
		for(int i = 0; i < stages.Length; i++)
		{
			if(stages[i].mapAreaIx == areaIx)
				list[at++] = stages[i];
		}

		return list;
	}
}

[System.Serializable]
public class StageData
{
	public string id;
	public string baseLevelID;
	/// <summary> This is if theres a 'duplicate' version of the stage - like a 'cruel' version of the mission - in which the level/script id is different, so the DataManager has to use a different logicId for all level logic. logicScriptId is optional, and if its unspecified, it will default to the baseScriptId </summary>
	public string logicLevelID;


	/// <summary>
	/// A way for multiple stages to be tied to the same icon on the map (stage selection screen)
	/// </summary>
	[Tooltip("A way for multiple stages to be tied to the same icon on the map (stage selection screen)")]
	public int mapAreaIx;
	/// <summary>
	/// Make the stage selection ui activate this stage for a particular difficulty level. In most cases, this shouldn't be necessary
	/// </summary>
	[Tooltip("Make the stage selection ui activate this stage for a particular difficulty level. In most cases, this shouldn't be necessary")]
	public DifficultyLevel forDifficulty;

	/// <summary>
	/// If true, then it means this Stage gets activated ONLY if a particular mission calling for this level is active.
	/// </summary>
	[Tooltip("If true, this Stage can only be activated via a special mission and nothing else.")]
	public bool forMissionOnly;

	[Tooltip("The # of insects max that could possibly spawn in this difficulty")]
	public int easyMaxKills;
	[Tooltip("The # of insects max that could possibly spawn in this difficulty")]
	public int normalMaxKills;
	[Tooltip("The # of insects max that could possibly spawn in this difficulty")]
	public int hardMaxKills;
	[Tooltip("The # of insects max that could possibly spawn in this difficulty")]
	public int cruelMaxKills;
	[Tooltip("The # of insects max that could possibly spawn in this difficulty")]
	public int hellMaxKills;

	[Tooltip("The time(seconds) needed to get 2 stars on easy difficulty")]
	public int easy2Star;
	[Tooltip("The time(seconds) needed to get 3 stars on easy difficulty")]
	public int easy3Star;
	[Tooltip("The time(seconds) needed to get 2 stars on normal difficulty")]
	public int normal2Star;
	[Tooltip("The time(seconds) needed to get 3 stars on normal difficulty")]
	public int normal3Star;
	[Tooltip("The time(seconds) needed to get 2 stars on hard difficulty")]
	public int hard2Star;
	[Tooltip("The time(seconds) needed to get 3 stars on hard difficulty")]
	public int hard3Star;
	[Tooltip("The time(seconds) needed to get 2 stars on cruel difficulty")]
	public int cruel2Star;
	[Tooltip("The time(seconds) needed to get 3 stars on cruel difficulty")]
	public int cruel3Star;
	[Tooltip("The time(seconds) needed to get 2 stars on hell difficulty")]
	public int hell2Star;
	[Tooltip("The time(seconds) needed to get 3 stars on hell difficulty")]
	public int hell3Star;

	/// <summary>
	/// A list of STAGE ids. "Unlocking" a stage means you have to beat all the stages in this list before this stage is marked 'unlocked'
	/// </summary>
	public string[] requiredStageIDs;

	/// <summary>
	/// If true, this StageData is used for the stage select UI
	/// </summary>
	[Tooltip("If true, this StageData is used for the stage select UI")]
	public bool showInStageSelect = true;

	public UnityLevelData GetBaseLevelData()
	{
		return LevelsDatabase.instance.GetLevel(this.baseLevelID);
	}
	/// <summary>
	/// A null or empty logicLevelID falls back to the base level, so both calls resolve to the same
	/// level.
	/// </summary>
	public UnityLevelData GetLogicLevelData()
	{
		if(string.IsNullOrEmpty(this.logicLevelID))
			return GetBaseLevelData();
		return LevelsDatabase.instance.GetLevel(this.logicLevelID);
	}

	public override string ToString()
	{
		return "MapAreaIx: " + mapAreaIx + ", ID: " + id + " (Base Level: " + baseLevelID + ")";
	}

	/// <summary>
	/// The key is the id plus "Name" with no underscore, for example "s1Name", looked up in the
	/// StageNames sheet.
	/// </summary>
	public string GetLocalizedStageName()
	{
		return Language.Get(id + "Name", "StageNames");
	}
	public string GetLocalizedStageDescription()
	{
		return Language.Get(id + "Desc", "StageNames");
	}

	public string GetLocalizedLevelName()
	{
		UnityLevelData level = LevelsDatabase.instance.GetLevel(this.baseLevelID);
		return level.GetLocalizedLevelName();
	}
	public string GetLocalizedLevelDescription()
	{
		UnityLevelData level = LevelsDatabase.instance.GetLevel(this.baseLevelID);
		return level.GetLocalizedLevelDescription();
	}
}
