using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

// behavior for a spawn point in the level that spawns enemy agents automatically w/ supplied settings , AND requires collider(s)
// to not exceed defined maxCoexistingSpawns limit. Use this for tanks, since it supports additional states and settings. Set 
// things in the editor JSON, explained more in UnitsSettingsDatabase & Agent
public class EntitySpawnAutoTank : EntitySpawnAuto {

    protected override bool Spawn(object[] extraData = null) {
        prefabName = UnitSettingsDatabase.instance.GetTank(owner.tankConfig).prefabName;
        extraData = new object[] { owner.tankConfig, owner.attackSkill, owner.defenseSkill, owner.utilitySkill }; // attach tank type packaged into this spawn for agents to know what to load from EnemyTanksDB

        bool didSpawn = base.Spawn(extraData);
        if (didSpawn) {
            Stage.instance.OnAgentSpawned(lastSpawnedGO.GetComponent<Agent>());
            return true;
        }

        return false;
    }
}
