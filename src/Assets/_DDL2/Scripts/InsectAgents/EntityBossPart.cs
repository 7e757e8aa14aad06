using UnityEngine;

// A part of a boss insect that breaks on its own (the boss takes no damage until one does): when its HP run out, the boss is dazed.
public class EntityBossPart : EntityStructure
{
	[System.NonSerialized] public AgentInsectBoss bossAgent;

	public override TargettableType targettableType { get { return TargettableType.NPCHostile; } }

	protected override void OnDeath()
	{
		bossAgent.OnBodyPartDestroyed();
	}
}
