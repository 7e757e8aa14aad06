using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;

// behavior for a spawn point in the level that spawns enemy agents automatically w/ supplied settings , AND requires collider(s)
// to not exceed defined maxCoexistingSpawns limit. Use this for insects spawners, since it supports special spawning settings
// for a very large wave of insects when one of these spawners is "agitated"
public class EntitySpawnAutoInsect : EntitySpawnAuto {

    [Header("This can only happen ONCE:")]
    public int onAgitatedSpawnImmediate;
    public Animator onSpawnAnimator;
    [Header("EntitySpawnAutoInsect properties")]
    [Tooltip("Applies one of our size preset modifiers (which also changes the insect's transform scale!) to the insect, in " +
    "addition to the normal difficulty level modifiers.")]
    public InsectSizes InsectSize = InsectSizes.Unchanged;
    [Header("Once agitated, change values to:")]
    public int agitatedMaxCoexistingSpawns = 5;
    public int agitatedMaxTotalSpawns = 15;
    [Range(0, 1)]
    public float agitatedChanceToActuallySpawn = 1f;
    public float agitatedSecondsUntilSpawn = 8;

    [Header("On Spawn settings")]
    public bool playSpawnSound = true;
    public string onSpawnStateName = "Fast";

    bool _isAgitated;

    /// <summary>
    /// The immediate burst happens only on the first call. Its caps are raised to 9999 so the burst
    /// is not blocked. After that, every call applies the agitated values, which replace those 9999
    /// caps.
    /// </summary>
    public void Agitate() {
        if (!_isAgitated) {
            _isAgitated = true;
            if (onAgitatedSpawnImmediate > 0) {
                maxCoexistingSpawns = 9999;
                maxTotalSpawns = 9999;
                // Spawn replaces extraData with this same value anyway.
                object[] extraData = new object[] { (int)InsectSize };
                for (int i = 0; i < onAgitatedSpawnImmediate; i++) {
                    Spawn(extraData);
                }
            }
        }

        secondsUntilSpawn = agitatedSecondsUntilSpawn;
        chanceToActuallySpawn = agitatedChanceToActuallySpawn;
        maxCoexistingSpawns = agitatedMaxCoexistingSpawns;
        maxTotalSpawns = agitatedMaxTotalSpawns;
    }

    /// <summary>
    /// Coins still to be earned from spawns not yet made. Example: 3 coins per bug, maxTotalSpawns
    /// 15, 5 spawned gives 3 * 10 = 30.
    /// </summary>
    public int GetUnspawnedAgentCoinValue() {
        // -1 or lower means the spawner never runs out, so there is no finite value.
        if (maxTotalSpawns <= -1) {
            return 0; // indefinite spawner, presumably in the level sandbox/playground.
        }
        // The lookup ID is the first 4 characters of the prefab file name. A shorter name throws.
        string bugEnumPrefix = Path.GetFileName(prefabPath).Substring(0, 4);
        EnemyData bugSettings = UnitSettingsDatabase.instance.GetEnemy(bugEnumPrefix);
        if (bugSettings != null) {
            int perBugCoinVal = bugSettings.GetPlayerKillCoinValue(InsectSize);
            return (perBugCoinVal * (maxTotalSpawns - _spawnCounter));
        }

        return 0;// couldn't find enumPrefix == ID?????
    }

    protected override bool Spawn(object[] extraData = null) {
        // Any extraData passed in is always replaced with the insect size.
        extraData = new object[] { (int)InsectSize }; // attach insect size packaged into this spawn for agents to know how to configure themselves

        bool didSpawn = base.Spawn(extraData);
        if (didSpawn) {
            Stage.instance.OnAgentSpawned(lastSpawnedGO.GetComponent<Agent>());
            if (playSpawnSound) {
                ActionPlayEnvSound.PlayEnvSound(EnvSFX.InsectHatched, 1f, 5, transform);
            }
            if (onSpawnAnimator != null && !string.IsNullOrEmpty(onSpawnStateName)) {
                onSpawnAnimator.Play(onSpawnStateName);
            }
            return true;
        }

        return false;
    }

}
