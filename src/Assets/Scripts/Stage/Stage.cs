/*
 * Awake must run first: it sets the static instance and picks the stage data, which Start and
 * other scripts then read. Start spawns the actors, builds the mission, subscribes to the events
 * and only then makes the stage active. Kills add to FinalPlayerRecord until StageEnded closes the
 * stage, which happens once. OnDestroy undoes the subscriptions and clears the shared entity,
 * agent and listener caches, but only when run by the instance still registered.
 */
using System.Collections.Generic;
using UnityEngine;

// The stage being played: its data, its actors and the entity GUIDs and targets they make, the stage's clock,
// and its end. On Start it hands each actor of GameManager's player configs to a spawner that can spawn it and builds the
// mission the player chose, whose id, completion and progress go into the record at the end.
public class Stage : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy. MissionProperty checks it for null before it reads
	/// StageActive.
	/// </summary>
	public static Stage instance;

	[Tooltip("The stage that a scene opened directly (the prologue) plays; else GameManager's active stage is played")]
	public string stageID;
	public bool isTutorial;
	public Camera gameCamera;
	public CameraShaker gameCameraShaker;
	[Tooltip("The cameras that the results screen turns off")]
	public Transform gameCameraController;
	[Tooltip("The stage's time limit: when it runs out the stage ends")]
	public EntityTriggerTimer timeLimitTimer;
	public float mapZoom = 2f;

	[System.NonSerialized] public StageData StageData;
	[System.NonSerialized] public StagePlayerRecord FinalPlayerRecord = new StagePlayerRecord();
	[System.NonSerialized] public List<Actor> Actors = new List<Actor>();
	[System.NonSerialized] public Actor localHumanActor;
	[System.NonSerialized] public MinimapArea currentMinimapArea;
	[System.NonSerialized] public StageResult stageResult;
	[System.NonSerialized] public Mission mission;
	[System.NonSerialized] public float ScorePercentBoost = 1f;
	[System.NonSerialized] public float XpPercentBoost = 1f;

	private BoostItemData[] boosts = new BoostItemData[0];
	/// <summary>
	/// Kept free of duplicates by CacheITargettable; each query sweeps out destroyed objects.
	/// </summary>
	private List<ITargettable> targettables = new List<ITargettable>();
	private int entityCount;
	private bool stageActive;
	private bool timeLimitTimerActive;
	private float timeLimitStartTime;
	/// <summary>
	/// GetTimeLimitElapsed uses this stop time once the stage has ended, so the elapsed value
	/// freezes.
	/// </summary>
	private float timeLimitStopTime;
	/// <summary>
	/// Runs on the game's clock from Start; GetStars compares its elapsed seconds with the star
	/// times.
	/// </summary>
	private Timer playtimeCountUp = new Timer(true);
	private int playerKillCombo;
	private int highestPlayerKillCombo;
	private float lastPlayerKillTime;

	public bool StageActive
	{
		get { return stageActive; }
	}

	void Awake()
	{
		instance = this;
		GameManager game = GameManager.instance;
		// If the scene names its own stage and the menu chose a different one or none, that stage
		// becomes the active one, played single-player with no boosts. An empty stageID keeps
		// whatever GameManager already holds.
		if (!string.IsNullOrEmpty(stageID) && (game.activeStageData == null || game.activeStageData.id != stageID))
		{
			game.activeStageData = StagesDatabase.instance.GetStage(stageID);
			game.multiplayerMode = false;
			game.SetSinglePlayerConfigs(new BoostItemData[0]);
		}
		StageData = game.activeStageData;
	}

	void Start()
	{
		if (GameManager.instance.activeStagePlayerConfig != null)
		{
			// This is a copy, so each spawner is claimed by only one config. A later config with
			// the same actor type needs a different spawner.
			List<EntitySpawnAutoActor> spawners = new List<EntitySpawnAutoActor>(FindObjectsOfType<EntitySpawnAutoActor>());
			foreach (StagePlayerConfigs config in GameManager.instance.activeStagePlayerConfig)
			{
				if (config.actorType == ActorType.localHuman)
					SetBoosts(config.boosts);
				EntitySpawnAutoActor spawner = spawners.Find(s => s.CanSpawnActorType(config.actorType));
				if (spawner == null)
				{
					Debug.LogError("No spawner in this stage can spawn the actor type " + config.actorType);
					continue;
				}
				spawners.Remove(spawner);
				spawner.SetupAndTurnOn(config);
			}
		}

		// Only a session the server created is charged; a scene opened directly has no session ID.
		// The player's data is reloaded from the reply.
		if (!string.IsNullOrEmpty(GameManager.instance.ingameSessionID))
			GameSparksManager.ChargePlayerOnEnteredStage(GameManager.instance.ingameSessionID, json => PlayerData.Instance.LoadFromJson(json));
		if (GameManager.instance.multiplayerMode)
			NetworkInterface.instance.SendGameMessage(NetworkInterface.GameLevelMessage.stageLoaded);
		if (GameManager.instance.activeMissionConfigData != null)
			mission = new Mission(GameManager.instance.activeMissionConfigData);
		// Events before this line are ignored by OnEntityWillDestroy and MissionProperty, so
		// spawning and mission setup earn nothing.
		stageActive = true;
		playtimeCountUp.Start(0f);
		EntityEvents.OnEntityWillDestroy += OnEntityWillDestroy;
		StageEvents.OnGameOverCont += OnGameOverCont;
		if (timeLimitTimer != null) timeLimitTimer.onTimerElapsed += OnTimeLimitElapsed;
		// The stage start and then the timer start are broadcast, each with the stage's id, or an
		// empty string when there is no stage data.
		StageEvents.BroadcastStageEvent(SFEvent.OnStageStarted, this, StageData == null ? string.Empty : StageData.id);
		timeLimitTimerActive = true;
		timeLimitStartTime = Time.time;
		StageEvents.BroadcastStageEvent(SFEvent.OnStageTimerStarted, this, StageData == null ? string.Empty : StageData.id);
	}

	void OnDestroy()
	{
		// A Stage that is no longer the registered instance must not unsubscribe or clear what the
		// current one uses.
		if (instance != this)
		{
			return;
		}
		instance = null;
		EntityEvents.OnEntityWillDestroy -= OnEntityWillDestroy;
		StageEvents.OnGameOverCont -= OnGameOverCont;
		// leaving the level: flush what the entities of this stage registered
		GameEntity.ResetEntityReferenceCache();
		Agent.ResetAgentReferenceCache();
		EntityEvents.ResetListenerCache();
	}

	#region Entities and targets
	public string GetNewEntityGUID()
	{
		entityCount++;
		// Prefixing the Photon player's ID keeps GUIDs from different clients apart: player 2's
		// third entity gets "2-3".
		return PhotonNetwork.player.ID + "-" + entityCount;
	}

	public void CacheITargettable(ITargettable targettable)
	{
		if (!targettables.Contains(targettable))
		{
			targettables.Add(targettable);
		}
	}

	public void RemoveITargettable(ITargettable targettable)
	{
		targettables.Remove(targettable);
	}

	public IList<ITargettable> GetAllITargettables(TargettableType type = TargettableType.Unknown)
	{
		// The cast to Object uses Unity's equality, which catches components whose objects were
		// destroyed; a plain null check through the interface misses these.
		targettables.RemoveAll(t => t == null || (t as Object) == null);
		if (type == TargettableType.Unknown)
		{
			return targettables.AsReadOnly();
		}
		// A filtered call returns a new list; the unfiltered call returns a read-only view of the
		// live list, which later calls change.
		return targettables.FindAll(t => t.targettableType == type).AsReadOnly();
	}

	public void OnActorSpawned(Actor actor)
	{
		// Actors is indexed by actorID and padded with nulls: if actor 3 arrives first, slots 0 to
		// 2 stay null.
		while (Actors.Count <= actor.actorID)
		{
			Actors.Add(null);
		}
		Actors[actor.actorID] = actor;
		if (actor.actorType == ActorType.localHuman)
		{
			localHumanActor = actor;
		}
	}

	public void OnAgentSpawned(Agent agent)
	{
		CacheITargettable(agent);
	}

	public void OnInsectCollected(AgentInsect insect)
	{
		FinalPlayerRecord.insectTypesCaptured.Add(insect.GetUnitID());
	}

	public void OnLocalPlayerDartFired()
	{
		long fired;
		// TryGetValue leaves fired at 0 when no dart has been counted yet, so the first shot
		// stores 1.
		FinalPlayerRecord.consumedItems.TryGetValue("DART", out fired);
		FinalPlayerRecord.consumedItems["DART"] = fired + 1;
	}

	/// A CPU tank that dies is removed; the local player's tank stays for the respawn, and its death is told to the stage's UI.
	public bool ShouldDeleteDeadTank(AgentTank tank)
	{
		if (localHumanActor != null && tank.owner == localHumanActor)
		{
			StageEvents.BroadcastStageEvent(SFEvent.OnLocalTankDied, this, tank.GUID);
			return false;
		}
		return true;
	}

	public void ChangeMinimapArea(MinimapArea area)
	{
		currentMinimapArea = area;
	}
	#endregion

	#region Stage clock and end
	public bool IsStageUpdateRunning()
	{
		return stageActive;
	}

	public bool IsTimeLimitTimerActive()
	{
		return timeLimitTimerActive;
	}

	/// Whole seconds that the stage's timer has run.
	public int GetTimeLimitElapsed()
	{
		// While the timer runs, this is the time now minus the start; after StageEnded the stop
		// time is used instead. 65.7 s gives 65.
		return Mathf.FloorToInt((timeLimitTimerActive ? Time.time : timeLimitStopTime) - timeLimitStartTime);
	}

	public void StageEnded(StageResult result)
	{
		// Only the first end counts; any result that comes after it is ignored.
		if (!stageActive)
		{
			return;
		}
		stageActive = false;
		timeLimitTimerActive = false;
		timeLimitStopTime = Time.time;
		stageResult = result;
		FinalPlayerRecord.isVictory = result == StageResult.win;
		FinalPlayerRecord.stars = GetStars();
		FinalPlayerRecord.difficulty = (int)GameManager.instance.activeDifficultyLevel;
		foreach (BoostItemData boost in boosts)
		{
			// Flat boosts are added once, on top of all kill rewards. EXP and coin values are cut
			// to int.
			if (boost.boostType == BoostType.PointsFlatBoost) FinalPlayerRecord.score += boost.boostVal;
			if (boost.boostType == BoostType.EXPFlatBoost) FinalPlayerRecord.exp += (int)boost.boostVal;
			if (boost.boostType == BoostType.CoinsFlatBoost) FinalPlayerRecord.coins += (int)boost.boostVal;
		}
		if (mission != null)
		{
			FinalPlayerRecord.mission = mission.id;
			FinalPlayerRecord.missionCompleted = mission.IsComplete();
			FinalPlayerRecord.missionPropertyProgress = mission.GetPropertyProgress();
		}
		StageEvents.BroadcastStageEvent(SFEvent.OnStageEnd, this, result.ToString());
	}
	#endregion

	void OnTimeLimitElapsed(GameEntity sender, EntityEventArgs data)
	{
		StageEnded(StageResult.timeout);
	}

	/// The player continues: the local tank comes back with full health.
	void OnGameOverCont(object sender, string data)
	{
		if (localHumanActor != null && localHumanActor.mainAgent != null)
		{
			localHumanActor.mainAgent.Heal(localHumanActor.mainAgent.maxHP);
		}
	}

	#region Score, coins and combo
	/// The percent boosts count at each kill, the score's with the player's level bonus and the equipped skills' bonus; the
	/// flat boosts are added to the record at the end.
	void SetBoosts(BoostItemData[] localBoosts)
	{
		boosts = localBoosts ?? new BoostItemData[0];
		ScorePercentBoost = 1f + Constants.GetScoreBonusFromExp(PlayerData.Instance.Exp) + PlayerData.Instance.GetAllEquippedSkillsScoreBonus();
		foreach (BoostItemData boost in boosts)
		{
			// Each points-percent boost adds its part above 1: a 1.5 boost on a base of 1.1 gives
			// 1.6. An EXP boost replaces the multiplier, so the last one in the list wins.
			if (boost.boostType == BoostType.PointsPercentBoost) ScorePercentBoost += boost.boostVal - 1f;
			if (boost.boostType == BoostType.EXPPercentBoost) XpPercentBoost = boost.boostVal;
		}
	}

	/// A target of the insects' side (an insect, a nest) that goes while the stage runs scores and earns EXP for the player, and kills
	/// within Constants.killComboTimeout of each other make a combo.
	void OnEntityWillDestroy(GameEntity sender, EntityEventArgs data)
	{
		ITargettable target = sender as ITargettable;
		Agent agent = sender as Agent;
		// Skips agents owned by any actor other than the CPU insects. Targets that are not agents,
		// and agents with no owner, still count.
		if (!stageActive || target == null || (agent != null && agent.owner != null && agent.owner.actorType != ActorType.localCPUInsects))
		{
			return;
		}
		FinalPlayerRecord.score += target.GetScoreValue() * ScorePercentBoost;
		FinalPlayerRecord.coins += target.GetCoinValue();
		// Each counted kill gives the same base EXP, scaled: if the base were 10, a 1.5 boost
		// would give 15.
		FinalPlayerRecord.exp += Mathf.RoundToInt(Constants.baseExpPerPlay * XpPercentBoost);
		// A combo that timed out before Update ran is closed here, before this kill starts a new
		// one.
		if (playerKillCombo > 0 && Time.time - lastPlayerKillTime > Constants.killComboTimeout)
		{
			EndKillCombo();
		}
		playerKillCombo++;
		highestPlayerKillCombo = Mathf.Max(highestPlayerKillCombo, playerKillCombo);
		lastPlayerKillTime = Time.time;
	}

	void Update()
	{
		// Closes a combo when no kill followed within the timeout, so its end is broadcast without
		// waiting for another kill.
		if (playerKillCombo > 0 && Time.time - lastPlayerKillTime > Constants.killComboTimeout)
		{
			EndKillCombo();
		}
	}

	void EndKillCombo()
	{
		int combo = playerKillCombo;
		// Set to zero before the broadcast, so listeners calling GetPlayerKillCombo see 0; the
		// finished count goes in the event data.
		playerKillCombo = 0;
		StageEvents.BroadcastStageEvent(SFEvent.OnLocalKillComboEnd, this, combo.ToString());
	}

	public int GetCoins()
	{
		return FinalPlayerRecord.coins;
	}

	public int GetPlayerKillCombo()
	{
		return playerKillCombo;
	}

	public int GetHighestPlayerKillCombo()
	{
		return highestPlayerKillCombo;
	}

	public Timer GetPlaytimeCountUp()
	{
		return playtimeCountUp;
	}

	/// Stars of a won stage: 3 within the difficulty's 3-star time, 2 within its 2-star time, else 1.
	int GetStars()
	{
		if (!FinalPlayerRecord.isVictory || StageData == null)
		{
			return 0;
		}
		int three = 0, two = 0;
		switch (GameManager.instance.activeDifficultyLevel)
		{
			case DifficultyLevel.Normal: three = StageData.normal3Star; two = StageData.normal2Star; break;
			case DifficultyLevel.Hard: three = StageData.hard3Star; two = StageData.hard2Star; break;
			case DifficultyLevel.Cruel: three = StageData.cruel3Star; two = StageData.cruel2Star; break;
			case DifficultyLevel.Hell: three = StageData.hell3Star; two = StageData.hell2Star; break;
			default: three = StageData.easy3Star; two = StageData.easy2Star; break;
		}
		float time = playtimeCountUp.timeElapsed;
		// The thresholds are seconds of play: with a 3-star time of 60 and a 2-star time of 120,
		// 90 s gives 2 stars. A lost stage, or one with no stage data, gives 0.
		return time <= three ? 3 : time <= two ? 2 : 1;
	}

	/// The results screen stops what still moves on the stage.
	public static void StopAllEntitiesActivity()
	{
		foreach (Agent agent in FindObjectsOfType<Agent>())
		{
			agent.enabled = false;
		}
	}
	#endregion
}
