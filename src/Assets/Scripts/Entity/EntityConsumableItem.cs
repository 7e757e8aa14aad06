using UnityEngine;

// A consumable item that an agent spawns from its stock ("prefabs/" + its type), in the direction given.
// Its timer's start takes one from the spawner's stock.
public class EntityConsumableItem : GameEntity
{
	public EntityConsumableType consumableType;
	public float spawnCooldown;
	public event EntityEvent onTimerStarted;

	public static EntityConsumableItem Instantiate(EntityConsumableType consumableType, Vector3 direction, Agent spawner)
	{
		return (EntityConsumableItem)GameEntity.Instantiate("prefabs/" + consumableType, spawner.owner, spawner, spawner.transform.position + direction, Quaternion.LookRotation(direction));
	}
}
