using System;
using GameSparks.Api.Responses;
using UnityEngine;
using System.Collections.Generic;

// This constants class is in the global namespace so it
// doesn't need to be included everywhere.
public class Constants {

    public static int maxStamina = 5;


    /// <summary>
    /// The stamina restore time in seconds.
    /// </summary>
    public static int staminaRestoreTime = 600;

    /// <summary>
    /// The SFX volume PlayerPrefs key.
    /// </summary>
    public const string SFXVolPPrefsKey = "SFXVol";

	/// <summary>
	/// The music vol p prefs key.
	/// </summary>
	public const string MusicVolPPrefsKey = "MusicVol";

	/// <summary>
	/// The resolution p prefs key.
	/// </summary>
	public const string ResolutionPPrefsKey = "Resolution";

	public const string continueTicketVirtualGoodsCode = "CONTINUE";
	public const string dartVirtualGoodsCode = "DART";

	public const string unknownSkillID = "unknown";
	public const string defaultMissileSkillID = "default_missiles0";
	public const string defaultDartSkillID = "default_darts0";
	public const string defaultCrushSkillGroupID = "crush";
	public const string defaultCrushSkillID = "crush0";
	public const string defaultFallSkillID = "fall0";

	// Maximum distance the tank can be targeted from another ant
	// and experience any reactions to it.
	public const float tankAttackDistance = 100f;
	
	// The probability that an Item spawn object will generate a random reward for a player.
	public const float pointRNGPercent = 0.05f;

	// The probability that an Item spawn object will generate a random reward for a player.
	public const float coinRNGPercent = 0.05f;
	
	
	// Maximum EXP needed for level 50
	public const float ExpForMaxKills = 500f;
	
	// Maximum kill combos rack up if the player continues killing 
	// ants within 5 seconds.
	public const float killComboTimeout = 5f;

	// How many stars ranked in a stage before unlocking next higher difficulty.
	public const int starsToUnlockDifficulty = 3;

	// Number of difficulty levels.
	public const int difficultyLevels = 5;
	
	// Max Ant Level
	public const int maxInsectLevel = 50;
    
    // Max Player Level
	public const int maxLevel = 500;

	// This is the maximum arena players supported.
	public const int maxPlayers = 5;
	// The maximum supported tanks at a time.
	public const int maxTankPlayers = 4;
	
	// The engine divides all players into one of these rank sections
	// and decides when to spawn enemies based off of how many players
	// are in each section. This number can't go higher without
	// concessions to what level playerPartitionContainer is at.
	public const int maxInfluencePartitions = 6;
	
	// The value to add to each ant's gameViewer.singlePlayerContainer
	// entry for their influence partition per tank shot at or attacking.
	public const int singleTankInfluence = 10;

	// Max number of arena agents (players + ants) at any one time.
	public const int maxAgents = 500;
	
	// How much score a player gets for killing an ant.
	public const int baseScorePerPlay = 100;
	
	// How much experience a player gets for killing an ant.
	public const int baseExpPerPlay = 50;

	// How many coins a player recieves for killing an ant.
	public const int baseCoinsPerPlay = 50;
	
	public const int navWalkableArea = 1;
	public const int navFlyableArea = 3;
	
	// Player Layers Start From Here
	public static readonly int[] playerLayers = {22,23,24,25,26,27,28,29,30,31};	
	
	
	public static readonly Color easyColor = new Color(0,1.0f,0,0.2f);
	public static readonly Color normalColor = new Color(0,0.5f,1,0.2f);
	public static readonly Color hardColor = new Color(1,1f,0,0.2f);
	public static readonly Color cruelColor = new Color(1,0.5f,0,0.2f);
	public static readonly Color hellColor = new Color(1,0,0,0.2f);	
	
	public const string defaultTankID = "Tank_Type10";

	public const string mainMenuLevelName = "menu";
	public const string serverURL = "file://";
	public const string assetBundlesURL = "file://";
	public const string MenuSceneName = "menu";
	public const string TutorialStageID = "tutorial_stage0";
	public const string PrologueSceneName = "Prologue";

	public const string playerPrefSoundKey = "SoundFX";
	public const string playerPrefVibrateKey = "VibrateFX";
	public const string playerPrefMusicKey = "BGMusic";
	public const string playerPrefJoystickRightKey = "JoystickOnRight";
	public const string playerPrefShadowsKey = "ShadowsEnabled";
	public const string playerPrefCameraTiltKey = "CameraTilt";
	public const string playerPrefPendingLevelUpRewardKey = "LevelUpReward";
	public const string playerPrefVirtualGoodDBKey = "VirtualGoodDB";
	public const string parentalLockKey = "parentalLock";

	public const string prefabPath = "prefabs";
	public const string skillIconsPath = "skill_icons";
	public const string skillEffectsPath = "skills";
	public const string stageThumbnailResourcePath = "stage_thumbnails/";
	public const string minimapResourcePath = "stage_minimaps/";
	public const string acquirableObjectPrefabsResourcePath = "ItemAcquirableObjectPrefabs/";

	/// <summary>
	/// Unity layers range from 0 to 31. These must match the indices set in the project's layer
	/// settings.
	/// </summary>
	public const int layerTankWheel = 9;
	public const int layerTankSuspension = 10;
	public const int layerTanks = 11;
	public const int layerTerrain = 12;
	public const int layerStructures = 13;
	public const int layerEntity = 14;
	public const int layerEntitiesNoRaycast = 15;
	public const int layerHealthBars = 16;
	public const int layerSkybox = 21;
	public const int layerDeadInsect = 28;

	public const string RanDomChars = "bcdfghjkmnpqrstvwxz0123456789";
	public const int RandomSize = 8;

	public const string loginBonusRegularGroupId = "D";
	public const string KEY_GAMESPARK_DEVICEID = "gamespark_deviceid";

	public const float SoundSourceMaxDistance = 50f;

	public const string storeURL = "https://play.google.com/store/apps/details?id=jp.co.zenlara.PRJ006";

	public const string androidHostS3 = "http://cloudfront.net/{0}/Android/{1}";
	public const string iosHostS3 = "http://cloudfront.net/{0}/Ios/{1}";
	public const string androidHostS3RawLink = "https://assets.example/{0}/Android/{1}";
	public const string iosHostS3RawLink = "https://assets.example/{0}/Ios/{1}";
	public const string windowsHostS3RawLink = "https://assets.example/{0}/Windows/{1}";

	public const string androidIAPKey = "YOUR_ANDROID_IAP_PUBLIC_KEY";
	public const string iosIAPKey = "";
	public const string unityAdsGameID = "YOUR_UNITY_ADS_GAME_ID";

	public static string[] iosProductIdentifiers = {"ios_goldbolts_120", "ios_goldbolts_360", "ios_goldbolts_600", "ios_goldbolts_1200", "ios_goldbolts_1200", "ios_goldbolts_3000", "ios_goldbolts_4800", "ios_goldbolts_9800"};
	
	public static string[] androidSkus = {"android_goldbolts_120", "android_goldbolts_360", "android_goldbolts_600", "android_goldbolts_1200", "android_goldbolts_1200", "android_goldbolts_3000", "android_goldbolts_4800", "android_goldbolts_9800"} ;


	/// <summary>
	/// Finds the CollectionNames value whose name matches the given string.
	/// </summary>
	/// <param name="s">The name of the collection.</param>
	public static CollectionNames CollectionNameFromString(string s)
	{
		// The match is exact and case-sensitive against each enum member's name.
		foreach(CollectionNames cn in Enum.GetValues(typeof(CollectionNames)) )
		{
			if(cn.ToString() == s)
				return cn;
		}
		// Unknown names throw rather than falling back to a default member.
		throw new System.Exception("Unrecognized CollectionNames string");
	}

	/// <summary>
	/// Builds the leaderboard short code for an event and tank type.
	/// </summary>
	/// <returns>The leaderboard short code.</returns>
	/// <param name="eventName">Event name.</param>
	/// <param name="tankType">Tank type.</param>
	public static string EventLeaderboardShortcode(string eventName, string tankType)
	{
		return string.Format("PlayerEvent.eventName.{0}.tankType.{1}", eventName, tankType);
	}

	// Parse the leaderboardShortCode created in the above function to get the event name
	public static string ExtractEventNameFromLeaderboardShortcode(string leaderboardShortCode)
	{
		var tokens = leaderboardShortCode.Split('.');
		// Token 2 is the event name only for strings built by EventLeaderboardShortcode. An event
		// name containing '.' comes back cut at its first dot. Fewer than three tokens throws.
		return tokens[2];
	}

	public static List<string> eventBundleShortCodes;

	private static int[] insectExpTable;
	private static int[] expTable;
	private static void FillInsectExpTable()
	{
		// Built on first use and reused for every later call.
		if(insectExpTable == null)
		{
			// Entry i holds the total EXP at the end of level i+1.
			insectExpTable = new int[maxInsectLevel];
			
			insectExpTable[0] = 69;
			for(int i=1; i < maxInsectLevel; i++)
			{
				// Each step adds 69 + 38*i, giving 69, 176, 321, 504 for levels 1 to 4.
				insectExpTable[i] = insectExpTable[i-1] + (69 + 38 * i);
			}
		}
	}
	
	public static int GetInsectLevelFromEXP(int totalInsectXp)
	{
		FillInsectExpTable();
		// The level is the first one whose end total is at least the EXP. With the table above, 69
		// gives level 1 and 70 gives level 2.
		for(int i=1; i <= maxInsectLevel; i++)
		{
			if(insectExpTable[i-1] >= totalInsectXp)
				return i;
		}
		
		// EXP beyond the last entry stays at the top level.
		return maxInsectLevel;
	}

	// Get the total Exp needed to acquire at this level.
	public static int GetTotalInsectExpStartOfLevel(int level)
	{
		FillInsectExpTable();
		
		if(level <= 0)
		{
			Debug.LogError("GetTotalInsectExpStartOfLevel expects human-readable levels (IE: starting at 1)");
			return 0;
		}
		if(level == 1)
		{
			return 0;
		}
		
		// A level starts where the previous one ends. Levels above maxInsectLevel index past the
		// table and throw.
		return insectExpTable[level - 2];
	}
	
	public static int GetTotalInsectExpEndOfLevel(int level)
	{
		FillInsectExpTable();
		
		if(level <= 0)
		{
			Debug.LogError("GetTotalInsectExpEndOfLevel expects human-readable levels (IE: starting at 1)");
			return 0;
		}
		
		// Valid for levels 1 to maxInsectLevel only.
		return insectExpTable[level-1];
	}

	// Returns a double value between 0 and 1 indicating player progress 
	// to the next level.
	public static double GetInsectPercentProgressToNextLevel(int totalXp)
	{
		FillInsectExpTable();
		
		int level = GetInsectLevelFromEXP(totalXp);
		double levelMinXp = GetTotalInsectExpStartOfLevel(level);
		double levelMaxXp = GetTotalInsectExpEndOfLevel(level);
		
		// Past the table's last entry the level stays at the maximum, so the ratio can go above 1.
		return (totalXp - levelMinXp) / (levelMaxXp - levelMinXp);
	}

    /// <summary>
    /// Level 1 gives floor(log10(1.0116)*60) = 0, clamped to 0.01. Level 86 gives
    /// floor(log10(2)*60) = 18, so 0.18. Level 500 gives floor(log10(6.81)*60) = 50, so 0.5.
    /// </summary>
    public static float GetScoreBonusFromExp(int totalXp)
    {
        int level = GetLevelFromExp(totalXp);

        // To more smoothly keep the number increasing as we get to late levels.
        int score_bonus_percent = Mathf.FloorToInt(Mathf.Log10((float)level / 86f + 1) * 60f);

        // The final number should be [0.01, 1.0] so just treat it exactly
        // like a percentage.

        // Normalize to [0, 1] instead of [0, 100]
        float normalized = score_bonus_percent / 100f;

        // The floor makes low levels 0%, so the bonus never drops below 1%.
        if (normalized < 0.01f)
            return 0.01f;
        else return normalized;
    }
	
	public static int GetLevelFromExp(int totalXp)
	{
		FillExpTable();
		for(int i=1; i <= maxLevel; i++)
		{
			if(expTable[i-1] >= totalXp)
				return i;
		}
		
		return maxLevel;
	}
	

	public static int GetExpProgressToNextLevel(int totalXp)
	{
		FillExpTable();
		
		int level = GetLevelFromExp(totalXp);
		int levelMinXp = GetTotalExpStartOfLevel(level);

		// EXP earned inside the current level, not the overall total.
		return totalXp - levelMinXp;
	}
	
	// Returns a double value between 0 and 1 indicating player progress 
	// to the next level.
	public static double GetPercentProgressToNextLevel(int totalXp)
	{
		FillExpTable();
		
		int level = GetLevelFromExp(totalXp);
		double levelMinXp = GetTotalExpStartOfLevel(level);
		double levelMaxXp = GetTotalExpEndOfLevel(level);

		// Past expTable's last entry the level stays at maxLevel, so this can exceed 1.
		return (totalXp - levelMinXp) / (levelMaxXp - levelMinXp);
	}
	
	// Get the total Exp needed to acquire at this level.
	public static int GetTotalExpStartOfLevel(int level)
	{
		FillExpTable();
		
		if(level <= 0)
		{
			Debug.LogError("GetTotalExpStartOfLevel expects human-readable levels (IE: starting at 1)");
			return 0;
		}
		if(level == 1)
		{
			return 0;
		}
		
		// A level starts where the previous one ends. Levels above maxLevel throw.
		return expTable[level - 2];
	}
	
	public static int GetTotalExpEndOfLevel(int level)
	{
		FillExpTable();
		
		if(level <= 0)
		{
			Debug.LogError("GetTotalExpEndOfLevel expects human-readable levels (IE: starting at 1)");
			return 0;
		}
		
		return expTable[level-1];
	}
	
	private static void FillExpTable()
	{
		if(expTable == null)
		{
			expTable = new int[maxLevel];
			for(int i=1; i <= maxLevel; i++)
			{
				// Totals are rounded to multiples of 100. Level 1: 8*1*50*(1-1/1500)/100 = 3.997,
				// giving 400. Level 2: 8.79, giving 900. Level 500: about 67866.7, giving
				// 6,786,700. The (1 - i/1500) factor slows growth at high levels.
				expTable[i-1] = Mathf.RoundToInt(8 * i * (45 + 5f * i) * (1f - i/1500f) / 100f) * 100;
			}
		}
	}

	public static List<Vector2> resolutionOptions
	{
		get
		{
			// A new list is built on every call, so callers can change it freely. Its order
			// defines the indices ResolutionDefaultIx returns.
			return new List<Vector2>()
			{
				new Vector2(1920f, 1080f),
				new Vector2(1280f, 720f),
				new Vector2(1024f, 576f),
				new Vector2(870f, 490f),
				new Vector2(740f, 420f)
			};
		}
	}

	public static int ResolutionDefaultIx
	{
		get
		{
			Display display = Display.displays[0];
			Vector2 size = new Vector2(display.systemWidth, display.systemHeight);
			// 1920/1080 is about 1.777. Displays at least that wide get index 0 (1920x1080), and
			// narrower ones like 1600x1200 (1.33) get index 1 (1280x720).
			if(size.x / size.y >= 1.77f)
				return 0;
			return 1;
		}
	}

	public static void OpenURL(string englishURL, string japaneseURL)
	{
	}
}
