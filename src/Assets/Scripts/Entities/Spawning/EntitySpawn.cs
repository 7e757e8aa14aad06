/*
 * Spawner that creates the prefab at prefabs/ plus prefabName at its own pose and tracks what it
 * made. Spawn enforces the multiplayer owner rule, a cap on live spawns and an optional lifetime
 * total. It records each new entity's GUID and raises onSpawn, plus onSpawnCapReached at the total
 * cap. A global entity-destroyed listener, registered in Awake and removed in OnDestroy, frees a
 * live slot for each tracked GUID and reports the death of the latest spawn. Nothing here calls
 * Spawn or sets didSpawn; subclasses do.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Collections; using UnityEngine; using System.Reflection;

public class EntitySpawn : GameEntity {

    public event EntityEvent onSpawn;
    public event EntityEvent onLastSpawnedObjDeath;
    public event EntityEvent onSpawnCapReached;

    public string prefabPath { get { return "prefabs/" + prefabName; } }
    public string prefabName = string.Empty;
    protected GameObject lastSpawnedGO; //The last gameobject that this script spawned

    [Header("Core config:")]
    [Tooltip("how many entities this spawner spawned that can exist (be alive) at once. If we exceed this number, spawning fails")]
    public int maxCoexistingSpawns = 5;

    [Tooltip("how many things can this spawner spawn total before it turns itself off? Use -1 for unlimited.")]
    public int maxTotalSpawns = -1;


    public bool didSpawn { get; protected set; } //same as IsDone()

    public GameObject GetLastSpawnedGameObject()
    {
        return lastSpawnedGO;
    }

    protected int _spawnCounter = 0;
    protected ListNonGeneric spawnedEntityGUIDs;

    protected override void Awake()
    {
        base.Awake();
        // Clamps the live cap to 1..100 before it sizes the GUID list: 0 becomes 1 and 250 becomes
        // 100.
        if(maxCoexistingSpawns <= 0)
        {
            maxCoexistingSpawns = 1;
        }
        else if(maxCoexistingSpawns > 100)
        {
            maxCoexistingSpawns = 100;
        }
        spawnedEntityGUIDs = new ListNonGeneric(maxCoexistingSpawns);

        this.gameObject.layer = Constants.layerEntitiesNoRaycast;
        EntityEvents.OnEntityDestroyed += OnEntityDestroyed;
    }

    public virtual bool IsDone()
    {
        if (maxTotalSpawns >= 0)
        {
            if (_spawnCounter >= maxTotalSpawns) 
                return true;
        }
      
        // With the total cap not reached, done depends on didSpawn, which Spawn itself leaves
        // unchanged.
        return didSpawn;
    }

    protected virtual bool Spawn(object[] extraData = null)
    {
		//multiplayer: only allow the owner to spawn
		if (GameManager.instance.multiplayerMode && !photonView.isMine)
			return false;


        // The live count only drops when OnEntityDestroyed sees a tracked GUID, so with the
        // default 5 a sixth spawn fails until one of the five is destroyed.
        if (spawnedEntityGUIDs.Count < maxCoexistingSpawns)
        {
            if (maxTotalSpawns == -1 || _spawnCounter < maxTotalSpawns)
            {
                GameEntity e = GameEntity.Instantiate(prefabPath, owner, this, transform.position, transform.rotation, extraData);
                lastSpawnedGO = e.gameObject;
                spawnedEntityGUIDs.Add(e.GUID);
                _spawnCounter++;

                // The event message is the spawned object's instance ID as text.
                CallOnSpawnEventHandler(e, lastSpawnedGO.GetInstanceID().ToString());
                // Raised only on the spawn that reaches the cap: with maxTotalSpawns 3 it fires on
                // the third success.
                if(maxTotalSpawns != -1 && _spawnCounter >= maxTotalSpawns)
                {
                    CallOnSpawnCapReachedEventHandler(e, lastSpawnedGO.GetInstanceID().ToString());
                }
                return true;
            }
            
        }
        return false;
    }
    
    void OnDestroy()
    {
        EntityEvents.OnEntityDestroyed -= OnEntityDestroyed;
    }

	protected void CallOnSpawnEventHandler(GameEntity context, string message) {
		if (onSpawn != null)
		{
			onSpawn(this, new EntityEventArgs(this, EFEvent.Other, context, message, 0, 0f));
		}
	}

    protected void CallOnSpawnCapReachedEventHandler(GameEntity context, string message)
    {
        if (onSpawnCapReached != null)
        {
            onSpawnCapReached(this, new EntityEventArgs(this, EFEvent.Other, context, message, 0, 0f));
        }
    }

    void OnEntityDestroyed(GameEntity obj, EntityEventArgs args)
    {
        // Runs for every entity destroyed anywhere, so unrelated entities are filtered by GUID and
        // by comparison with lastSpawnedGO.
        if (spawnedEntityGUIDs.Contains(obj.GUID))
        {
            spawnedEntityGUIDs.Remove(obj.GUID);
        }
        if (obj.gameObject == lastSpawnedGO)
        {
            if (onLastSpawnedObjDeath != null)
            {
                onLastSpawnedObjDeath(obj, args);
            }
            // The subclass hook runs after the event and before lastSpawnedGO is cleared, so
            // overrides can still read it.
            OnLastSpawnedObjDestroyed(obj);
            lastSpawnedGO = null;
        }
    }

    protected virtual void OnLastSpawnedObjDestroyed(GameEntity obj)
    {

    }


    void OnEnable()
    {
        // Hides every child mesh of a spawner that has already spawned when it is enabled again.
        if(didSpawn)
        {
            MeshRenderer[] renderers = this.gameObject.GetComponentsInChildren<MeshRenderer>();
            foreach(MeshRenderer r in renderers)
            {
                r.enabled = false;
            }
        }
    }
}
