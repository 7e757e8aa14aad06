/*
 * Holds one player's identity and loadout (tank config, three skills and boosts) and the agents
 * that player controls. Configure fills the loadout from a StagePlayerConfigs and hands every
 * GameEntity under a root object to this actor. SetupPlayerData instead attaches multiplayer data,
 * which the loadout getters then read in place of the private fields. When Photon spawns the
 * actor, the spawner entity is found by the GUID in the instantiation data and configures the
 * actor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class Actor : Photon.MonoBehaviour
{
	/// <summary>
	/// Null until the first agent arrives, then grown by one slot per OnMadeOwnerOf call; index 0
	/// is mainAgent.
	/// </summary>
	protected Agent[] controllingAgents;

	private string _tankConfig;

	private string _attackSkill;

	private string _defenseSkill;

	private string _utilitySkill;

	private BoostItemData[] _boosts;

	public int actorID;

	public ActorType actorType;

	private MultiPlayerData _multiPlayerData;

	public Agent mainAgent
	{
		get
		{
			return (this.controllingAgents == null || this.controllingAgents.Length <= 0) ? null : this.controllingAgents[0];
		}
	}

	public string tankConfig
	{
		get
		{
			// Once multiplayer data is set, it takes precedence over the field; the skill and
			// boost getters below follow the same rule.
			return (this._multiPlayerData != null) ? this._multiPlayerData.tankConfig : this._tankConfig;
		}
	}

	public string attackSkill
	{
		get
		{
			return (this._multiPlayerData != null) ? this._multiPlayerData.attackSkill : this._attackSkill;
		}
	}

	public string defenseSkill
	{
		get
		{
			return (this._multiPlayerData != null) ? this._multiPlayerData.defenseSkill : this._defenseSkill;
		}
	}

	public string utilitySkill
	{
		get
		{
			return (this._multiPlayerData != null) ? this._multiPlayerData.utilitySkill : this._utilitySkill;
		}
	}

	public BoostItemData[] boosts
	{
		get
		{
			return (this._multiPlayerData != null) ? this._multiPlayerData.boosts : this._boosts;
		}
	}

	public MultiPlayerData multiPlayerData
	{
		get
		{
			return this._multiPlayerData;
		}
	}

	public void SetupPlayerData(MultiPlayerData playerData)
	{
		this._multiPlayerData = playerData;
		// The fields receive the same values, so the fields and the data object agree at this
		// point.
		this._tankConfig = this._multiPlayerData.tankConfig;
		this._attackSkill = this._multiPlayerData.attackSkill;
		this._defenseSkill = this._multiPlayerData.defenseSkill;
		this._utilitySkill = this._multiPlayerData.utilitySkill;
		this._boosts = this._multiPlayerData.boosts;
	}

	public virtual void OnMadeOwnerOf(GameEntity entity)
	{
		if (entity is Agent)
		{
			if (this.controllingAgents == null)
			{
				this.controllingAgents = new Agent[0];
			}
			// Builds an array one longer, e.g. 2 agents become 3 with the new agent last; an agent
			// added twice is stored twice.
			Agent[] array = new Agent[this.controllingAgents.Length + 1];
			this.controllingAgents.CopyTo(array, 0);
			array[array.Length - 1] = (entity as Agent);
			this.controllingAgents = array;
		}
	}

	public void Configure(StagePlayerConfigs config, GameObject entitiesRoot)
	{
		this.actorID = config.actorID;
		this.actorType = config.actorType;
		this._tankConfig = config.tankConfig;
		this._attackSkill = config.attackSkill;
		this._defenseSkill = config.defenseSkill;
		this._utilitySkill = config.utilitySkill;
		this._boosts = config.boosts;
		// A null or empty tank config falls back to a default tank type.
		if (string.IsNullOrEmpty(this._tankConfig))
		{
			this._tankConfig = "Tank_Type10";
		}
		entitiesRoot.SetActive(true);
		// The true argument also finds GameEntity components on inactive children.
		foreach (GameEntity gameEntity in entitiesRoot.GetComponentsInChildren<GameEntity>(true))
		{
			gameEntity.SetOwner(this);
		}
	}

	protected virtual void Awake()
	{
	}

	/// <summary>
	/// Matches on actorID, skips null or destroyed entries, and returns the first match or null.
	/// </summary>
	public static Actor ActorWithTeamIx(int searchTeamIx)
	{
		foreach (Actor actor in Stage.instance.Actors)
		{
			if (!(actor == null))
			{
				if (actor.actorID == searchTeamIx)
				{
					return actor;
				}
			}
		}
		return null;
	}

	public virtual bool Defeated()
	{
		return false;
	}

	private void OnPhotonInstantiate(PhotonMessageInfo info)
	{
		// Reads instantiationData[0] as the GUID string of the spawning entity; the flag is true
		// when the local player sent the instantiation.
		this.OnInstantiated(GameEntity.EntityWithGUID((string)base.photonView.instantiationData[0]) as EntitySpawnAutoActor, info.sender == PhotonNetwork.player);
	}

	protected virtual void OnInstantiated(EntitySpawnAutoActor sender, bool localInstantiation)
	{
		sender.ConfigureActor(this);
	}

	public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
	}
}
