/*
 * Event response that sets the assigned spawner's secondsUntilSpawn to newDuration, and does
 * nothing without a spawner.
 */
using UnityEngine;

public class ActionChangeSpawnTimer : EventResponderAction {

	public EntitySpawnAuto spawner;
	public float newDuration;

	public override void Act(ref EntityEventArgs args) {

		if(spawner == null) return;

		spawner.secondsUntilSpawn = newDuration;
	}
}
