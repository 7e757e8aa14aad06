/*
 * State behaviour that lowers the blackboard's life int by a player bullet's power on trigger
 * contact, and sends toDeath when life reaches zero.
 */
using UnityEngine;
using BehaviourMachine;
using BehaviourMachine.Project;

namespace BehaviourMachine.Project
{
public class DamageTrigger : StateBehaviour {


	/// <summary>
	/// Subscribing only while enabled stops hits from counting while this state is inactive.
	/// </summary>
	void OnEnable()
	{
		blackboard.onTriggerEnter += StateOnTriggerEnter;
	}

	void OnDisable()
	{
		blackboard.onTriggerEnter -= StateOnTriggerEnter;
	}

	private void StateOnTriggerEnter(Collider collision)
	{
		if(LayerMask.LayerToName(collision.gameObject.layer).CompareTo ("PlayerBullet") != 0) return;

		EntityProjectileBullet bullet = collision.gameObject.GetComponent<EntityProjectileBullet> ();
		if(!bullet) return;

		// The cast truncates, so a Power of 12.7 removes 12 life.
		AddLife ((int)(-bullet.Power));
	}

	private void AddLife(int add)
	{
		int life = blackboard.GetIntVar ("life").Value + add;
		if (life < 0) life = 0;

		blackboard.GetIntVar ("life").Value = life;

		// A hit while life is already 0 clamps again and sends toDeath again.
		if (life == 0) SendEvent ("toDeath");
	}
}
}
