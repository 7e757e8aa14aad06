/*
 * Makes a boss insect that can take damage only while dazed. Awake links every child body part to
 * this agent and gives it partsHP. Destroying a part dazes the boss: it fires the Dazed trigger
 * and the DAZED event, drops its path and switches all parts off. Update later reverses this and
 * heals the parts to full.
 */
using UnityEngine;
using BehaviourMachine;

public class AgentInsectBoss : AgentInsect 
{
	[Header("Agent Insect Boss")]
	public Transform headCenter;

	private EntityBossPart[] bodyParts;

	private bool dazedState;
	private float dazedStateStart;
	public float dazedDuration = 10;

	public int partsHP = 400;

	public override Vector3 GetBullseyePt()
	{
		return headCenter.position;
	}

	protected override void Awake()
	{
		base.Awake();

		bodyParts = GetComponentsInChildren<EntityBossPart>();
		foreach(EntityBossPart ebp in bodyParts)
		{
			ebp.bossAgent = this;
			ebp.SetMaxHP(partsHP);
			ebp.Heal(partsHP);
		}
	}
	public void OnBodyPartDestroyed()
	{
		dazedState = true;
		dazedStateStart = Time.time;
		RaiseAnimationTrigger("Dazed");

		statemachine.SendEvent("DAZED");

		if (this.navAgent != null) navAgent.ResetPath();
	
		foreach(EntityBossPart ebp in bodyParts)
		{
			ebp.on = false;
		}
	}

	public override bool isDamagable
	{
		get 
		{
			return dazedState;
		}
	}

	protected override void Update()
	{
		base.Update();

		// For example, if the boss is dazed at time 50 with a dazedDuration of 10, recovery
		// happens on the first frame after 60.
		if(dazedState && Time.time > dazedStateStart + dazedDuration)
		{
			dazedState = false;
			RaiseAnimationTrigger("Undazed");

			statemachine.SendEvent("UNDAZED");

			foreach(EntityBossPart ebp in bodyParts)
			{
				ebp.on = true;
				ebp.Heal(ebp.maxHP);
			}
		}
	}
	protected override void FixedUpdate ()
	{
		if(this.navAgent != null && !this.isRemote)
		{
			float speed = navAgent.desiredVelocity.magnitude;
			// The boss moves itself by desiredVelocity each physics step, and nextPosition keeps
			// the agent in sync with that position; remote instances skip this.
			this.transform.position += navAgent.desiredVelocity * Time.fixedDeltaTime;
			navAgent.nextPosition = this.transform.position;
		}
	}
}
