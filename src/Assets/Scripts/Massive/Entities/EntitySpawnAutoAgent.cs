using UnityEngine;
using UnityEngine.SceneManagement;

// behavior for a spawn point in the level that spawns enemy agents automatically w/ supplied settings , AND requires collider(s)
// to not exceed defined maxCoexistingSpawns limit.
public class EntitySpawnAutoAgent : EntitySpawnAuto {

    protected override bool Spawn(object[] extraData = null) {
        bool didSpawn = base.Spawn(extraData);
        if (didSpawn) {
            Stage.instance.OnAgentSpawned(lastSpawnedGO.GetComponent<Agent>());
            return true;
        }

        return false;
    }
}
