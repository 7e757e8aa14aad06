using System.Collections.Generic;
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
}
