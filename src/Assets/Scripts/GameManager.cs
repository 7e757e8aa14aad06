using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using UnityEngine;

// The game's state that outlives the scenes: what the server says is running and the stage being played.
public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	public List<string> runningPromoEventIds = new List<string>();
	public string ingameSessionID;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// --- What the menus choose for the next stage ---
	const string ActiveMissionKey = "ActiveMissionID";

	public bool multiplayerMode;
	public StageData activeStageData;
	public DifficultyLevel activeDifficultyLevel = DifficultyLevel.Undefined;
	public BoostItemData[] activeBoosts;
	public int[] lastBoostIxsSelected;
	public MissionConfigData activeMissionConfigData { get; private set; }

	/// The mission the player chose, kept for the next starts of the menu.
	public void SetActiveMissionConfigData(MissionConfigData mission)
	{
		activeMissionConfigData = mission;
		PlayerPrefs.SetString(ActiveMissionKey, mission == null ? "" : mission.id);
		PlayerPrefs.Save();
	}

	public void ReloadActiveMissionConfigUISelection()
	{
		activeMissionConfigData = MissionsDatabase.instance.GetMission(PlayerPrefs.GetString(ActiveMissionKey));
	}

	public void LoadStage(StageData stageData, DifficultyLevel difficulty, BoostItemData[] boosts)
	{
		activeStageData = stageData;
		activeDifficultyLevel = difficulty;
		activeBoosts = boosts;
	}

	// --- Event leaderboards, cached per event, indexed like UnitSettingsDatabase's tanks ---
	public Dictionary<string, LeaderboardDataResponse[]> cachedLeaderboards = new Dictionary<string, LeaderboardDataResponse[]>();
	public Dictionary<string, AroundMeLeaderboardResponse[]> cachedOwnLeaderboards = new Dictionary<string, AroundMeLeaderboardResponse[]>();

	public void CheckToLoadLeaderboardFromServer(string eventId, bool forceLoad, System.Action onSuccess, System.Action<string> onFailed)
	{
		if (!forceLoad && cachedLeaderboards.ContainsKey(eventId))
		{
			onSuccess();
			return;
		}
		GameSparksManager.LoadLeaderboardForAllTanks(eventId, (all, own) =>
		{
			cachedLeaderboards[eventId] = all;
			cachedOwnLeaderboards[eventId] = own;
			onSuccess();
		}, onFailed);
	}

	/// The player's ranks with their tank in the first two running events' cached leaderboards (0 where none).
	public void GetCachedTipsLBData(out long firstLBRank, out long secondLBRank)
	{
		firstLBRank = GetCachedOwnRank(0);
		secondLBRank = GetCachedOwnRank(1);
	}

	long GetCachedOwnRank(int eventIx)
	{
		AroundMeLeaderboardResponse[] own;
		if (runningPromoEventIds.Count <= eventIx || !cachedOwnLeaderboards.TryGetValue(runningPromoEventIds[eventIx], out own))
			return 0;
		int tankIx = System.Array.FindIndex(UnitSettingsDatabase.instance.tanks, t => t.id == PlayerData.Instance.TankConfig);
		if (tankIx < 0 || own[tankIx] == null)
			return 0;
		var mine = own[tankIx].Data.FirstOrDefault(d => d.UserId == GameSparksManager.GetCurrentUserID());
		return mine == null ? 0 : mine.Rank.GetValueOrDefault();
	}
}
