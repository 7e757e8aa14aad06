/*
 * Runs an auto-spawn point for a single player or CPU actor. SetupAndTurnOn checks the requested
 * actor type against canSpawnActorTypes, picks a local prefab name and its remote counterpart,
 * gives this client network ownership of the held entities for local types in multiplayer, stores
 * the config and switches the spawner on. Spawn then creates the actor. For local types in
 * multiplayer it uses Photon and passes the spawner's GUID as instantiation data. Offline it loads
 * the prefab from Resources, and ConfigureActor hands the config and held entities to the actor
 * and reports it to the Stage.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;
using Photon;

// behavior for an actor's auto-spawn point in a level. Upon spawning that actor, compiles entity data from entities to be owned
// and the actor prefab, and has the actor configure itself from that data.
public class EntitySpawnAutoActor : EntitySpawnAuto {

    /// <summary>
    /// Prefab names come in local/remote pairs, and each actor type's switch case picks one name of
    /// a pair for itself and the other for its peer.
    /// </summary>
    public const string localHuman = "LocalPlayer";
    public const string localCPUTank = "LocalCPUTank";
    public const string localCPUInsects = "LocalCPUInsects";
    public const string remoteHuman = "RemotePlayer";
    public const string remoteCPUTank = "RemoteCPUTank";
    public const string remoteCPUInsects = "RemoteCPUInsects";

    /// <summary>
    /// An empty array makes CanSpawnActorType false for every type, and SetupAndTurnOn then refuses
    /// any config.
    /// </summary>
    public ActorType[] canSpawnActorTypes = new ActorType[0];
    [SerializeField]
    private GameObject entitiesToOwn;
    private StagePlayerConfigs config;
    /// <summary>
    /// Counterpart prefab name, for example "RemotePlayer" when this side spawns "LocalPlayer".
    /// Only the multiplayer Photon spawn uses it.
    /// </summary>
    private string peerPrefab;

    protected override void Awake() {
        // always spawn 1, and only one time
        maxCoexistingSpawns = 1;

        base.Awake();

        // disable physical presence of entity until the spawning begins...
        entitiesToOwn.SetActive(false);
    }

    public bool CanSpawnActorType(ActorType actorType) {
        return canSpawnActorTypes.Contains(actorType);
    }

    public void SetupAndTurnOn(StagePlayerConfigs newConfig) {

        // A rejected type logs, returns, and leaves the spawner off, with config and prefab names
        // unchanged.
        if (!canSpawnActorTypes.Contains(newConfig.actorType)) {
            Debug.LogError("That actor type cannot spawn here.");
            return;
        }

        // An actor type outside these six cases assigns neither name, so any earlier prefabName
        // and peerPrefab values stay.
        switch (newConfig.actorType) {
            case ActorType.localCPUInsects:
                prefabName = EntitySpawnAutoActor.localCPUInsects;
                peerPrefab = EntitySpawnAutoActor.remoteCPUInsects;
                break;
            case ActorType.localCPUTank:
                prefabName = EntitySpawnAutoActor.localCPUTank;
                peerPrefab = EntitySpawnAutoActor.remoteCPUTank;
                break;
            case ActorType.localHuman:
                prefabName = EntitySpawnAutoActor.localHuman;
                peerPrefab = EntitySpawnAutoActor.remoteHuman;
                break;
            case ActorType.remoteCPUInsects:
                prefabName = EntitySpawnAutoActor.remoteCPUInsects;
                peerPrefab = EntitySpawnAutoActor.localCPUInsects;
                break;
            case ActorType.remoteCPUTank:
                prefabName = EntitySpawnAutoActor.remoteCPUTank;
                peerPrefab = EntitySpawnAutoActor.localCPUTank;
                break;
            case ActorType.remoteHuman:
                prefabName = EntitySpawnAutoActor.remoteHuman;
                peerPrefab = EntitySpawnAutoActor.localHuman;
                break;
        }

        if (newConfig.actorType == ActorType.localCPUInsects ||
            newConfig.actorType == ActorType.localHuman ||
            newConfig.actorType == ActorType.localCPUTank) {

            // any entities we plan to own should be transferred ownership to this client!
            GameEntity[] entities = entitiesToOwn.GetComponentsInChildren<GameEntity>(true);
            foreach (GameEntity ge in entities) {
                PhotonView pv = ge.gameObject.GetComponent<PhotonView>();
                if (pv != null) {
                    if (GameManager.instance.multiplayerMode) {
                        pv.TransferOwnership(PhotonNetwork.player);
                    }
                }
            }
        }

        // Spawn and ConfigureActor read this config, so it must be stored before the spawner is
        // switched on.
        config = newConfig;
        // These settings ask the base spawner for one non-repeating spawn with no delay.
        startTimerBeforeStage = true;
        secondsUntilSpawn = 0;
        continuallySpawn = false;
        on = true;
    }

    protected override bool Spawn(object[] extraData = null) {

        // Only one actor may exist from this point: while the last spawned object exists, spawning
        // is refused.
        if (lastSpawnedGO != null) {
            return false;
        }

        if (GameManager.instance.multiplayerMode) {
            if (config.actorType == ActorType.localCPUInsects ||
                config.actorType == ActorType.localHuman ||
                config.actorType == ActorType.localCPUTank) {
                
                // For remote actor types in multiplayer nothing is instantiated in this branch,
                // and the method still returns true.
                lastSpawnedGO = PhotonNetwork.Instantiate(
                        prefabPath,
                        "prefabs/" + peerPrefab,
                        Vector3.zero,
                        Quaternion.identity,
                        0,
                        new object[] { GUID } // our entity's GUID will be the initialization data arg
                    );
            }
        }
        else {

            lastSpawnedGO = GameObject.Instantiate(
                Resources.Load(prefabPath) as GameObject
            );
            // GetComponent returns null if the prefab has no Actor, and ConfigureActor then does
            // nothing.
            Actor actor = lastSpawnedGO.GetComponent<Actor>();
            ConfigureActor(actor);

        }

        return true;
    }

    /// <summary>
    /// Gives the actor this point's config and held entities, then tells the Stage about it. A null
    /// actor is skipped.
    /// </summary>
    public void ConfigureActor(Actor actor) {
        Actor actorComponent = actor;
        if (actorComponent != null) {
            actorComponent.Configure(config, entitiesToOwn);
            Stage.instance.OnActorSpawned(actorComponent);
            return;
        }
    }

}
