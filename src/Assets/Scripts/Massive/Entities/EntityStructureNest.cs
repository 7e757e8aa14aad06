/*
 * Sets the nest's HP from the difficulty level and alerts every child insect spawner once, the
 * first time the nest takes damage or the local player's main agent comes within range. It also
 * prices the nest's reward from the insects still waiting to spawn. Awake fixes the HP once.
 * Damage and Update both call Agitate, which sets the _isAgitated flag so the spawners are told
 * only once. OnDeath adds a sound and particles after the base death handling.
 */
using UnityEngine;

// bug nest built from EntityStructure and EntitySpawnAutoInsect: has HP by difficulty, agitates its child insect spawners when
// damaged or when the local player comes close, and emits particles on death. Its value on death grows with the insects its
// spawners have not yet spawned.
public class EntityStructureNest : EntityStructure {

    /// <summary>
    /// Set by Agitate; once true, neither further damage nor proximity notifies the spawners again.
    /// </summary>
    bool _isAgitated;
    public GameObject deathParticlesPrefab;
    [Header("HP by difficulty. Overrides normal maxHP")]
    public int easyHP = 900;
    public int normalHP = 1350;
    public int hardHP = 1800;
    public int cruelHP = 2250;
    public int hellHP = 3150;

    public bool allowAgitation = true;
    public float agitateProximityRadius = 25;

    [Header("On Death settings")]
    public bool playDeathSound = true;

    public override string GetUnitID() {
        return OtherUnitIDs.Nest.ToString();
    }

    protected override void Awake() {
        base.Awake();

        // Fallback used when the active difficulty matches none of the five cases.
        int startingHP = 900;
        switch (GameManager.instance.activeDifficultyLevel) {
            case DifficultyLevel.Easy:
                startingHP = easyHP;
                break;
            case DifficultyLevel.Normal:
                startingHP = normalHP;
                break;
            case DifficultyLevel.Hard:
                startingHP = hardHP;
                break;
            case DifficultyLevel.Cruel:
                startingHP = cruelHP;
                break;
            case DifficultyLevel.Hell:
                startingHP = hellHP;
                break;
        }

        SetMaxHP(startingHP);
        Heal(startingHP);

        UnityEngine.AI.NavMeshObstacle navObstacle = GetComponent<UnityEngine.AI.NavMeshObstacle>();
        if (navObstacle != null) {
            navObstacle.carving = true; // nests can carve into nav mesh
        }
    }

    public override void Damage(GameEntity sourceEntity, string sourceSkillID, float damageAmount) {
        base.Damage(sourceEntity, sourceSkillID, damageAmount);
        // Every hit agitates, after the base damage is applied; if that hit killed the nest, the
        // hp check in Agitate stops the alert.
        Agitate();

    }

    protected override void OnDeath() {
        base.OnDeath();
        if (playDeathSound) {
            ActionPlayEnvSound.PlayEnvSound(EnvSFX.HiveDestroyed, 1f, 5, transform);
        }
        if (deathParticlesPrefab != null) {
            GameObject deathParticles = Instantiate(deathParticlesPrefab, transform.position, transform.rotation);
        }
    }

    public void Agitate() {
        if (allowAgitation && hp > 0) {
            if (!_isAgitated) {
                _isAgitated = true;
                // Passing true includes spawners on inactive child objects, so they are agitated
                // too.
                EntitySpawnAutoInsect[] spawners = GetComponentsInChildren<EntitySpawnAutoInsect>(true);
                foreach (EntitySpawnAutoInsect spawner in spawners) {
                    spawner.Agitate();
                }
            }
        }
    }

    void Update() {
        // Compares squared distances to avoid a square root; with the default radius of 25, the
        // check passes once the squared distance falls below 625.
        if (allowAgitation && agitateProximityRadius > 0 && !_isAgitated && Stage.instance.localHumanActor != null
            && Stage.instance.localHumanActor.mainAgent != null &&
            Vector3.SqrMagnitude(transform.position - Stage.instance.localHumanActor.mainAgent.transform.position) < 
            (agitateProximityRadius * agitateProximityRadius)) {
            Agitate();
        }
    }

    protected override void CalculatePointAndCoinValues() {
        _pointValue = 500;
        // Inactive spawners are collected here too, but the activeInHierarchy and on check below
        // filters them out.
        EntitySpawnAutoInsect[] spawners = GetComponentsInChildren<EntitySpawnAutoInsect>(true);
        _coinValue = 30; // base value
        foreach (EntitySpawnAutoInsect spawner in spawners) {
            if (spawner.gameObject.activeInHierarchy && spawner.on) {
                // Each remaining insect counts double: two live spawners whose unspawned insects
                // are worth 10 and 15 give 30 + 20 + 30 = 80 coins before variation.
                _coinValue += spawner.GetUnspawnedAgentCoinValue() * 2;
            }
        }
        // Generate a little randomness for ya
        float varyVal = 0.05f * _pointValue;
        // Coins vary by 5% rounded to a whole number: 80 gives 4, so the draw lands around 76 to
        // 84.
        int varyCoin = Mathf.RoundToInt(0.05f * _coinValue);
        // Points vary by 5% of 500, giving a value between 475 and 525.
        _pointValue = Random.Range(_pointValue - varyVal, _pointValue + varyVal);
        _coinValue = Random.Range(_coinValue - varyCoin, _coinValue + varyCoin);
    }
}
