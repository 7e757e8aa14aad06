/*
 * Keeps a static registry of entities keyed by GUID strings and gives each entity a shared on/off
 * state, an owner and one creation path. Runtime creation goes through Instantiate, which packs a
 * GUID, resource path, owner actor index and creator GUID ahead of any extra data.
 * OnPhotonInstantiate or OnNonPhotonInstantiate then unpacks that data, registers the GUID and
 * calls OnInstantiated with subclass data starting at index 4. Scene-placed entities register
 * their serialized GUID in Awake, and Start gives a fresh one to any that still lack it.
 * DestroyEntity unregisters an object's entities and raises destroy events before destroying it,
 * and EntityPickup uses this base for items that agents pick up and drop on trigger contact.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// <para>The base class from which all of the object placed in levels are derived from.</para>
/// 
/// <para>This system fulfills the facillitation and organization implications of a Entity-Component
/// system by serializing references to independent components as well as compartmentalizing 
/// behavior and communication via an event system.</para>
/// 
/// <para>Given a large number of entities, optimizing collision detection via use of 
/// Physics.IgnoreCollision[Matrix] would be a reasonable performance-minded next step</para>
/// </summary>
public class GameEntity : Photon.MonoBehaviour // I would otherwise just use a regular MonoBehaviour, but I'll derive from Photon.MonoBehaviour for ease of use during Photonic instantiation
{
    #region Public Properties
    /// <summary>
    /// Registry key: the GUID passed to SetGUID with GUIDSuffix appended, or the serialized value
    /// for scene-placed entities; null or empty until one is assigned.
    /// </summary>
    public string GUID
    {
        get { return _GUID; }
    }

    public Actor owner
    {
        get { return _owner; }
        // Assigning a non-null actor calls OnMadeOwnerOf on it; assigning null only clears the
        // field, and the previous owner gets no call here.
        protected set
        {
            _owner = value;
            if (value != null)
            {
                value.OnMadeOwnerOf(this);
            }
        }
    }

    /// <summary>
    /// Before Awake, reads and writes go to initiallyOn, so early values become the starting state;
    /// afterwards they use _on, and the setter calls OnValueChanged only when the value actually
    /// changes.
    /// </summary>
    public bool on
    {
        get
        {
            if (!_awake)
            {
                return initiallyOn;
            }
            else
            {
                return _on;
            }
        }

        set
        {
            if (!_awake)
            {
                this.initiallyOn = value;
            }
            else if (_on != value)
            {
                _on = value;
                OnValueChanged(on);
            }
        }
    }

    public void TurnOn()
    {
        on = true;
    }

    public void TurnOff()
    {
        on = false;
    }
    #endregion

    #region Serialized Properties
    /// <summary>
    /// NonSerialized, so it starts false on every load and the on property routes to initiallyOn
    /// until Awake flips it.
    /// </summary>
    [NonSerialized]
    protected bool _awake = false;

    [ExposeProperty]
    private Actor _owner;

    [SerializeField]
    [Tooltip("Needed for entities built-in to a scene")]
    private string _GUID;

    /// <summary>
    /// Appended to every GUID given to SetGUID so several entities on one prefab, which receive the
    /// same base GUID, get distinct keys: suffixes A and B turn GUID g into gA and gB.
    /// </summary>
    [SerializeField]
    [Tooltip("Needed for prefabs with multiple entities attached")]
    private string GUIDSuffix;


    [ExposeProperty]
    private bool _on = true;

    [Tooltip("When Awake() is called, we'll set this.on to this value")]
    public bool initiallyOn = true;
    #endregion

    #region Monobehaviour Lifecycle
    /// <summary>
    /// Handles entities still without a GUID after Awake, such as scene objects never given one or
    /// duplicates cleared in Awake, by issuing a stage GUID and repeating Awake's design-time
    /// registration and OnInstantiated call.
    /// </summary>
    protected virtual void Start()
    {
        // If for some reason this isn't Instantiated() and it has no GUID, we need to set one.
        if (string.IsNullOrEmpty(GUID))
        {
            Debug.LogError("This entity (" + this.name + ") has no GUID!! SETTING One now. This won't work for multiplayer!");
            SetGUID(Stage.instance.GetNewEntityGUID());

            // If we're an ITargettable subclass, let the Stage acknowledge our existance to Agent ATs etc
            if (this is ITargettable)
            {
                Stage.instance.CacheITargettable((ITargettable)this);
            }

            EntityEvents.BroadcastEntityEvent(this, new EntityEventArgs(this, EFEvent.OnDesignTimeEntityAwake));
            OnInstantiated(null, true);
        }
    }

    /// <summary>
    /// Body calls OnInstantiated for components placed into the scene at design time, 
    /// as entities instantiated at runtime with Instantiate will always have a GUID issued by the creator,
    /// meaning that when they're Awake, they already have a GUID.
    /// </summary>
    protected virtual void Awake()
    {
        // Entities are in the entities layer.
        gameObject.layer = Constants.layerEntity;

        // Did this entity come from the level design?
        bool designTimeEntity = false;
        // A serialized GUID marks a design-time entity; a key already in the registry is cleared
        // as a duplicate so Start issues a new one.
        if (!string.IsNullOrEmpty(_GUID))
        {
            if (allEntities.ContainsKey(_GUID))
            {
                Debug.LogError("allEntities DUPLICATE KEY " + this.GUID + " (" + this.name + "). Removing GUID so that it gets reset in Start(). This won't work for Multiplayer.");
                _GUID = null;
            }
            else
            {
                allEntities.Add(_GUID, this);

                // If we're an ITargettable subclass, let the Stage acknowledge our existance to Agent ATs etc
                if (this is ITargettable)
                {
                    Stage.instance.CacheITargettable((ITargettable)this);
                }

                EntityEvents.BroadcastEntityEvent(this, new EntityEventArgs(this, EFEvent.OnDesignTimeEntityAwake));

                designTimeEntity = true;  // set flag for OnInstantiated() causing initialization for design-time entities.
            }
        }
        else if (this is ITargettable)
        {
            Stage.instance.CacheITargettable((ITargettable)this);
        }

        // Setting _awake first makes the next on assignment write _on; since _on starts true, only
        // initiallyOn false changes it and calls OnValueChanged(false).
        if (!_awake)
        {
            _awake = true;
            on = initiallyOn;
        }

        // Runs last so overrides see the entity registered and its on state applied; design-time
        // entities get no creator and count as local.
        if (designTimeEntity)
        {
            OnInstantiated(null, true);
        }
    }
    #endregion

    #region React to some changed property
    /// <summary>
    /// Called when the on state of this GameEntity changes.
    /// Raises onEntityTurnedOn or onEntityTurnedOff; should be overridden in general.
    /// </summary>
    /// <param name="newValue"></param>
    protected virtual void OnValueChanged(bool newValue)
    {
        // Each event is raised only when it has subscribers, and both use EFEvent.Other.
        if (newValue && onEntityTurnedOn != null)
        {
            onEntityTurnedOn(this, new EntityEventArgs(this, EFEvent.Other));
        }
        if (!newValue && onEntityTurnedOff != null)
        {
            onEntityTurnedOff(this, new EntityEventArgs(this, EFEvent.Other));
        }
    }
    #endregion

    #region Ownership Management
    public virtual Actor GetOwner()
    {
        return this.owner;
    }

    /// <summary>
    /// Goes through the owner property, so a non-null new owner is notified.
    /// </summary>
    public virtual void SetOwner(Actor newOwner)
    {
        this.owner = newOwner;
    }
    #endregion

    #region Instantiate callbacks
    // instantiation data constitution: 
    //      [0] = unique GUID (First of this entity being owner of it),
    //      [1] = resourcepath
    //      [2] = ActorID of owner 
    //      [3] = GUID of GameEntity that created this
    //      [4]...[n] = specific params
    void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        string newGUID;
        string resourcePath;

        newGUID = (string)photonView.instantiationData[0];
        resourcePath = (string)photonView.instantiationData[1];
        // A negative actor index means no owner; otherwise it indexes Stage.instance.Actors
        // directly.
        this.owner = ((int)photonView.instantiationData[2] < 0) ? null : Stage.instance.Actors[(int)photonView.instantiationData[2]];

        // The GUID is registered before OnInstantiated so overrides and EntityWithGUID lookups
        // already find this entity.
        SetGUID(newGUID);

        // The creator comes from slot 3, which is empty and so resolves to null when no sender was
        // given; local is true only when the sender is this client's player.
        OnInstantiated(GameEntity.EntityWithGUID((string)photonView.instantiationData[3]), info.sender == PhotonNetwork.player, photonView.instantiationData, 4);
        EntityEvents.BroadcastEntityEvent(this, new EntityEventArgs(this, EFEvent.OnRuntimeEntityInstantiated, null, resourcePath));
    }

    void OnNonPhotonInstantiate(object instantiation)
    {
        object[] nonPhotonInstantiationData = (object[])instantiation;

        string newGUID;
        string resourcePath;

        newGUID = (string)nonPhotonInstantiationData[0];
        resourcePath = (string)nonPhotonInstantiationData[1];
        this.owner = ((int)nonPhotonInstantiationData[2] < 0) ? null : Stage.instance.Actors[(int)nonPhotonInstantiationData[2]];

        SetGUID(newGUID);

        // Offline creation always counts as local.
        OnInstantiated(GameEntity.EntityWithGUID((string)nonPhotonInstantiationData[3]), true, nonPhotonInstantiationData, 4);
        EntityEvents.BroadcastEntityEvent(this, new EntityEventArgs(this, EFEvent.OnRuntimeEntityInstantiated, null, resourcePath));
    }

    /// <summary>
    /// Hook for subclasses: extraData is the whole data array, or null for design-time entities,
    /// and exIx is the first index a subclass should read, advancing it for its own subclasses.
    /// </summary>
    protected virtual void OnInstantiated(GameEntity sender, bool localInstantiation, object[] extraData = null, int exIx = 4)
    {
    }
    #endregion

    #region Setup     
    /// <summary>
    /// Depth-first search by exact name among descendants of t, returning the first match; maxDepth
    /// 1 checks only direct children, 0 returns null, and a negative value never reaches zero so
    /// the whole hierarchy is searched.
    /// </summary>
    protected Transform GetChildTransformOfName(Transform t, string s, int maxDepth)
    {
        if (maxDepth == 0)
        {
            return null;
        }

        foreach (Transform current in t)
        {
            if (current.name == s)
            {
                return current;
            }
            Transform searched = GetChildTransformOfName(current, s, maxDepth - 1);

            if (searched != null)
            {
                return searched;
            }
        }
        return null;
    }

    private void SetGUID(string newGUID)
    {
        // Returns early when the suffixed key is already this entity's, so repeated calls leave
        // the registry alone; otherwise the old key is removed first, and Add throws if another
        // entity holds the new key.
        if (newGUID+GUIDSuffix == this._GUID)
        {
            return;
        }

        if (!string.IsNullOrEmpty(_GUID) && allEntities.ContainsKey(_GUID))
        {
            allEntities.Remove(_GUID);
        }

        this._GUID = newGUID + GUIDSuffix;
        allEntities.Add(_GUID, this);
    }
    #endregion

    /// <summary>
    /// Virtual no-op so subclasses can override Photon state serialization.
    /// </summary>
    public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }

#region Additional Operations

    /// <summary>
    /// Ignores every collider pair across the two hierarchies, inactive ones included; 3 colliders
    /// against 4 make 12 calls, and colliders added later are not covered.
    /// </summary>
    public static void DisableCollision(GameEntity A, GameEntity B)
    {
        Collider[] AColliders = A.GetComponentsInChildren<Collider>(true);
        Collider[] BColliders = B.GetComponentsInChildren<Collider>(true);

        foreach (Collider ACollider in AColliders)
        {
            foreach (Collider BCollider in BColliders)
            {
                Physics.IgnoreCollision(ACollider, BCollider, true);
            }
        }
    }

    /// <summary>
    /// Reverses DisableCollision for the colliders present now, with the same pairwise loop.
    /// </summary>
    public static void ReEnableCollision(GameEntity A, GameEntity B)
    {
        Collider[] AColliders = A.GetComponentsInChildren<Collider>(true);
        Collider[] BColliders = B.GetComponentsInChildren<Collider>(true);

        foreach (Collider ACollider in AColliders)
        {
            foreach (Collider BCollider in BColliders)
            {
                Physics.IgnoreCollision(ACollider, BCollider, false);
            }
        }
    }
#endregion

    #region Events
    /// <summary>
    /// onEntityDestroyed is raised by DestroyEntity; the turned on and off events by
    /// OnValueChanged.
    /// </summary>
    public event EntityEvent onEntityDestroyed;
    public event EntityEvent onEntityTurnedOn;
    public event EntityEvent onEntityTurnedOff;
    #endregion


    #region Static Methods for managing instances
    /// <summary>
    /// Shared by every entity until ResetEntityReferenceCache clears it; 150 is only the starting
    /// capacity.
    /// </summary>
    private static Dictionary<string, GameEntity> allEntities = new Dictionary<string, GameEntity>(150);

    /// <summary>
    /// Given a level switch, flush all references that we're tracking for Entities.
    /// </summary>
    public static void ResetEntityReferenceCache()
    {
        allEntities.Clear();
    }

    /// <summary>
    /// Get a reference to the GameEntity with the given GUID.
    /// </summary>
    /// <param name="guid"></param>
    /// <returns></returns>
    public static GameEntity EntityWithGUID(string guid)
    {

        // Null or empty returns null before the lookup, which would throw on a null key; unknown
        // GUIDs also return null.
        if (string.IsNullOrEmpty(guid))
        {
            return null;
        }

        GameEntity returnEntity = null;
        allEntities.TryGetValue(guid, out returnEntity);
        return returnEntity;
    }

    /// <summary>
    /// Use this to Instantiate all runtime-created objects so that we have a consistently-organized blueprint system for creation of entities
    /// </summary>
    /// <param name="resourcePath"></param>
    /// <returns></returns>
    public static GameEntity Instantiate(string resourcePath, Actor owner, GameEntity sender, Vector3? pos = null, Quaternion? rot = null, params object[] extraData)
    {
        GameObject obj;

        string entityGUID = Stage.instance.GetNewEntityGUID();
        // Four header slots plus the extras: two extras give length 6, with them at indexes 4 and
        // 5; a null params array adds none.
        object[] instantiation = new object[4 + ((extraData == null) ? 0 : extraData.Length)];
        instantiation[0] = entityGUID.ToString();
        instantiation[1] = resourcePath;
        // -1 and an empty string encode no owner and no creator; the receiving callbacks turn them
        // back into null.
        instantiation[2] = (owner == null) ? -1 : owner.actorID;
        instantiation[3] = (sender == null) ? string.Empty : sender.GUID;
        if (extraData != null)
        {
            for (int i = 0; i < extraData.Length; i++)
            {
                instantiation[4 + i] = extraData[i];
            }
        }

        if (GameManager.instance.multiplayerMode)
        {
            // When a resource with the _remote suffix exists, its name is also passed to
            // PhotonNetwork.Instantiate.
            if (Resources.Load(resourcePath + "_remote") != null)
            {
                obj = PhotonNetwork.Instantiate(resourcePath, resourcePath + "_remote", pos ?? Vector3.zero, rot ?? Quaternion.identity, 0, instantiation);
            }
            else
            {
                obj = PhotonNetwork.Instantiate(resourcePath, pos ?? Vector3.zero, rot ?? Quaternion.identity, 0, instantiation);
            }
        }
        else
        {
            obj = GameObject.Instantiate(Resources.Load<GameObject>(resourcePath), pos ?? Vector3.zero, rot ?? Quaternion.identity);
            GameEntity ge = obj.GetComponent<GameEntity>();
            // SendMessage calls OnNonPhotonInstantiate on each component of the new GameObject
            // that defines it, immediately and so before Start.
            ge.SendMessage("OnNonPhotonInstantiate", instantiation, SendMessageOptions.DontRequireReceiver);
        }

        return obj.GetComponent<GameEntity>();
    }

    public static void DestroyEntity(GameEntity e)
    {
        // Unity's null check also returns early for an already destroyed entity.
        if (e == null)
        {
            return;
        }

        // Every GameEntity in the hierarchy, inactive ones and e itself included, is unregistered
        // before its events fire, so handlers can no longer find it by GUID.
        foreach (GameEntity g in e.gameObject.GetComponentsInChildren<GameEntity>(true))
        {
            if (allEntities.ContainsKey(g.GUID))
            {
                allEntities.Remove(g.GUID);
            }
            else
            {
                Debug.LogError("ERROR: allEntities did not contain an entry for " + g.name);
            }
            EntityEvents.BroadcastEntityEvent(g, new EntityEventArgs(g, EFEvent.OnEntityDestroyed));

            if (g.onEntityDestroyed != null)
            {
                g.onEntityDestroyed(g, new EntityEventArgs(g, EFEvent.OnEntityDestroyed));
            }
        }

        GameObject.Destroy(e.gameObject);
    }

    public static System.Collections.Generic.ICollection<GameEntity> GetAllEntities()
    {
        // The registry's live Values view, not a copy; adding or removing entities while
        // enumerating it throws.
        return allEntities.Values;
    }
    #endregion
}

#region EntityPickup
/// <summary>
/// While on and not held, a trigger contact from an agent of an enabled type offers the item to
/// that agent.
/// </summary>
public class EntityPickup : GameEntity
{
    #region Public Properties
    /// <summary>
    /// Derived from pickedUpByAgent, so clearing that string is what marks the item as dropped.
    /// </summary>
    public bool wasPickedUp 
    { 
        get { return !string.IsNullOrEmpty(pickedUpByAgent); } 
    }

    /// <summary>
    /// Do not set this!
    /// </summary>
    [System.NonSerialized]
    public string pickedUpByAgent;
    #endregion

    [System.NonSerialized]
    protected Agent pickedUpByAgentCache;
    public Collider triggerCollider;
    public GameObject onGroundDisplay;
    public GameObject onAgentDisplay;

    /// <summary>
    /// Only tanks by default; an empty array lets no agent pick it up.
    /// </summary>
    public AgentType[] enabledForAgentTypes = new AgentType[] { AgentType.Tank };
    public bool destroyOnDrop = true;

    #region Monobehaviour
    protected override void OnValueChanged(bool newValue)
    {
        base.OnValueChanged(newValue);

        // Turning off a held pickup drops it, which destroys it when destroyOnDrop is set.
        if (!newValue && wasPickedUp)
        {
            Drop();
        }
    }

    protected override void Start()
    {
        base.Start();

        // Replaces the entity layer that base Awake assigned.
        gameObject.layer = Constants.layerEntitiesNoRaycast;

        // Falls back to the first collider on this object or its children.
        if (triggerCollider == null)
        {
            triggerCollider = GetComponentInChildren<Collider>();
        }
    }
    #endregion
    #region API
    protected virtual void OnPickedUpByAgent(Agent agent)
    {

    }

    public virtual void Drop()
    {
        // The holder is cleared first so wasPickedUp is false from here on; a kept pickup goes
        // back to its ground display.
        this.pickedUpByAgent = null;
        this.pickedUpByAgentCache = null;

        if (destroyOnDrop)
        {
            if (onGroundDisplay != null)
            {
                onGroundDisplay.SetActive(false);
            }
            if (onAgentDisplay != null)
            {
                onAgentDisplay.SetActive(false);
            }

            DestroyEntity(this);
        }
        else
        {
            if (onGroundDisplay != null)
            {
                onGroundDisplay.SetActive(true);
            }
            if (onAgentDisplay != null)
            {
                onAgentDisplay.SetActive(false);
            }
        }
    }

    public virtual void AgentShouldPickUp(Agent agent)
    {
        // The agent may refuse; on acceptance the holder is recorded before AddPickup and
        // OnPickedUpByAgent, so both see wasPickedUp as true.
        if (agent.ShouldPickUp(this))
        {
            this.pickedUpByAgent = agent.GUID;
            this.pickedUpByAgentCache = agent;

            if (onGroundDisplay != null)
            {
                onGroundDisplay.SetActive(false);
            }
            if (onAgentDisplay != null)
            {
                onAgentDisplay.SetActive(true);
            }

            agent.AddPickup(this);

            OnPickedUpByAgent(agent);
        }
    }
    #endregion

    #region Collider Detection
    bool AgentCanTrigger(Agent a)
    {
        if (a == null)
        {
            return false;
        }

        foreach (AgentType e in enabledForAgentTypes)
        {
            if (a.agentType == e)
            {
                return true;
            }
        }
        return false;
    }

    public void OnTriggerEnter(Collider other)
    {
        if (!on || wasPickedUp)
        {
            return;
        }

        // Checks the hit collider and then its attached rigidbody's object, so child colliders of
        // an agent's body count as that agent.
        Agent playerObject = other.GetComponent<Agent>();
        if (playerObject == null && other.attachedRigidbody != null)
        {
            playerObject = other.attachedRigidbody.GetComponent<Agent>();
        }

        if (AgentCanTrigger(playerObject))
        {
            AgentShouldPickUp(playerObject);
        }
    }
    #endregion
}
#endregion
