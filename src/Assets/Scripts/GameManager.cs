using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.SceneManagement;

// The game's state that outlives the scenes: what the server says is running and the stage being played.
public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	public List<string> runningPromoEventIds = new List<string>();
	public string ingameSessionID;
	public bool multiplayerMode;
	public StageData activeStageData;
	public DifficultyLevel activeDifficultyLevel = DifficultyLevel.Easy;
	public BoostItemData[] activeBoosts;
	public StagePlayerConfigs[] activeStagePlayerConfig;

	/// Opens an in-game session for the stage on the server and loads the stage's scene. With no stage, difficulty or boosts
	/// given, the active ones are played again. A single-player stage has the local player's actor and the CPU insects.
	public void LoadStage(StageData stageData, DifficultyLevel difficulty, BoostItemData[] boosts)
	{
		if (stageData != null)
			activeStageData = stageData;
		if (difficulty != DifficultyLevel.Undefined)
			activeDifficultyLevel = difficulty;
		if (stageData != null || boosts != null)
			activeBoosts = boosts ?? new BoostItemData[0];

		if (!multiplayerMode)
			SetSinglePlayerConfigs(activeBoosts);

		string sceneName = activeStageData.GetLogicLevelData().levelFilename;
		GameSparksManager.CreateIngameSession(activeStageData, activeBoosts, (currencies, sessionID, startTime) =>
		{
			// what the play cost: the server's new coins, premium currency and stamina (-1: unchanged)
			PlayerData player = PlayerData.Instance;
			if (currencies[0] >= 0) player.Coins = currencies[0];
			if (currencies[1] >= 0) player.PremiumCurrency = currencies[1];
			if (currencies[2] >= 0) player.Stamina = currencies[2];
			ingameSessionID = sessionID;
			SceneManager.LoadScene(sceneName);
		}, (error) =>
		{
			DialogPopup.Create(error);
		});
	}

	/// The actors of a single-player stage: the local player's, with their tank, skills and the boosts, and the CPU insects.
	public void SetSinglePlayerConfigs(BoostItemData[] boosts)
	{
		PlayerData player = PlayerData.Instance;
		activeStagePlayerConfig = new StagePlayerConfigs[] {
			new StagePlayerConfigs(ActorType.localHuman, player.TankConfig, SkillID(player.GetAttackSkill()), SkillID(player.GetDefenseSkill()), SkillID(player.GetUtilitySkill()), 0, boosts),
			new StagePlayerConfigs(ActorType.localCPUInsects, string.Empty, string.Empty, string.Empty, string.Empty, 1, new BoostItemData[0])
		};
	}

	static string SkillID(SkillData skill)
	{
		return skill == null ? string.Empty : skill.id;
	}

	public void ReturnToMainMenu()
	{
		multiplayerMode = false;
		ingameSessionID = null;
		SceneManager.LoadScene(Constants.MenuSceneName);
	}

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// --- What the menus choose for the next stage ---
	const string ActiveMissionKey = "ActiveMissionID";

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
		int tankIx = System.Array.FindIndex(UnitSettingsDatabase.instance.tanks, t => t.id == PlayerData.Instance.TankConfig);
		firstLBRank = runningPromoEventIds.Count > 0 ? GetCachedOwnRank(runningPromoEventIds[0], tankIx) : 0;
		secondLBRank = runningPromoEventIds.Count > 1 ? GetCachedOwnRank(runningPromoEventIds[1], tankIx) : 0;
	}

	/// The player's rank in the cached leaderboard of the event for the tank type of this index (0 where none).
	public long GetCachedOwnRank(string eventId, int tankIx)
	{
		AroundMeLeaderboardResponse[] own;
		if (tankIx < 0 || !cachedOwnLeaderboards.TryGetValue(eventId, out own) || own[tankIx] == null)
			return 0;
		var mine = own[tankIx].Data.FirstOrDefault(d => d.UserId == GameSparksManager.GetCurrentUserID());
		return mine == null ? 0 : mine.Rank.GetValueOrDefault();
	}
}
