/*
 * Holds one player's loadout (username, character, tank config, three skill names and boost items)
 * and converts it to and from a Photon Hashtable so it can travel between clients. The hashtable
 * constructor and ToHash use the same string keys, so a round trip restores every serialized
 * field. The NonSerialized ownership fields are rebuilt on each side instead: from a PhotonPlayer
 * for a remote entry, or from PhotonNetwork.player for the local one.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

[Serializable]
public class MultiPlayerData
{
    //skill & boost
    string _attackSkill;
    string _defenseSkill;
    string _utilitySkill;
    BoostItemData[] _boosts;


    public string db_Username;
    public string characterName;
    public string tankConfig;

    /// <summary>
    /// These four fields are NonSerialized and left out of ToHash, so they never travel with the
    /// hashtable and each receiver sets them itself.
    /// </summary>
    [NonSerialized]
    public bool isHumanPlayer;      //is it a human or NPC or AI remote
    [NonSerialized]
    public int ownerID;             //who is the owner of this object (manager, remote, someone else...)
    [NonSerialized]
    public int viewID;              //used when instantiation prefab from one instance to other
    [NonSerialized]
    public bool isLocalPlayer;      //is it owned by this instance ?

    public MultiPlayerData()
    {

    }

    //from the room hashtable data
    public MultiPlayerData(Hashtable hash, PhotonPlayer playerRef = null)
    {
        // A missing key gives an empty name, but the casts expect values of the types ToHash
        // stores, and any other type throws InvalidCastException.
        db_Username = hash.ContainsKey("db_Username") ? (string)hash["db_Username"] : string.Empty;
        characterName = hash.ContainsKey("characterName") ? (string)hash["characterName"] : string.Empty;
        // Missing config, skill or boost keys leave null rather than an empty value.
        tankConfig = hash.ContainsKey("tankConfig") ? (string)hash["tankConfig"] : null;
        _attackSkill = hash.ContainsKey("attackSkill") ? (string)hash["attackSkill"] : null;
        _defenseSkill = hash.ContainsKey("defenseSkill") ? (string)hash["defenseSkill"] : null;
        _utilitySkill = hash.ContainsKey("utilitySkill") ? (string)hash["utilitySkill"] : null;
        _boosts = hash.ContainsKey("boosts") ? (BoostItemData[])hash["boosts"] : null;

        // Without a player reference the ownership fields keep their defaults (0 and false); with
        // one, the entry is marked as a remote human owned by that player's ID.
        if (playerRef != null)
        {
            ownerID = playerRef.ID;
            viewID = 0;
            isHumanPlayer = true;
            isLocalPlayer = false;
        }
    }

    //when sending data to server
    public MultiPlayerData(string db_Username, string characterName, string tankConfig, string attackSkill, string defenseSkill, string utilitySkill, string prefabResource, BoostItemData[] boosts)
    {
        this.db_Username = db_Username;
        this.characterName = characterName;
        this.tankConfig = tankConfig;
        this._attackSkill = attackSkill;
        this._defenseSkill = defenseSkill;
        this._utilitySkill = utilitySkill;
        this._boosts = boosts;
        isHumanPlayer = true;
        isLocalPlayer = true;
        ownerID = PhotonNetwork.player.ID;
        viewID = 0;           //used when instantiated
    }

    //copy constructor
    public MultiPlayerData(MultiPlayerData other)
    {
        this.db_Username = other.db_Username;
        this.characterName = other.characterName;
        this.tankConfig = other.tankConfig;
        this._attackSkill = other.attackSkill;
        this._defenseSkill = other.defenseSkill;
        this._utilitySkill = other.utilitySkill;
        // Cloning gives the copy its own array, so replacing an entry in one array does not change
        // the other.
        this._boosts = other.boosts != null ? (BoostItemData[])other.boosts.Clone() : null;
        this.isHumanPlayer = other.isHumanPlayer;
        this.isLocalPlayer = other.isLocalPlayer;
        this.viewID = other.viewID;
        this.ownerID = other.ownerID;
    }

    /// <summary>
    /// These are read-only, so the skill names and boosts can be set only through the constructors.
    /// </summary>
    public string attackSkill { get { return _attackSkill; } }
    public string defenseSkill { get { return _defenseSkill; } }
    public string utilitySkill { get { return _utilitySkill; } }
    public BoostItemData[] boosts { get { return _boosts; } }

    /// <summary>
    /// Writes the same seven keys the hashtable constructor reads, storing null skills or boosts as
    /// null values.
    /// </summary>
    public Hashtable ToHash()
    {
        Hashtable hash = new Hashtable();
        hash.Add("db_Username", db_Username);
        hash.Add("characterName", characterName);
        hash.Add("tankConfig", tankConfig);
        hash.Add("attackSkill", attackSkill);
        hash.Add("defenseSkill", defenseSkill);
        hash.Add("utilitySkill", utilitySkill);
        hash.Add("boosts", boosts);
        return hash;
    }
}
