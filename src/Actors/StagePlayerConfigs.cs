// One actor of the stage being loaded: who plays it, with which tank, skills and boosts.
public class StagePlayerConfigs
{
	public ActorType actorType;
	public string tankConfig;
	public string attackSkill;
	public string defenseSkill;
	public string utilitySkill;
	public int actorID;
	public BoostItemData[] boosts;

	public StagePlayerConfigs(ActorType actorType, string tankConfig, string attackSkill, string defenseSkill, string utilitySkill, int actorID, BoostItemData[] boosts)
	{
		this.actorType = actorType;
		this.tankConfig = tankConfig;
		this.attackSkill = attackSkill;
		this.defenseSkill = defenseSkill;
		this.utilitySkill = utilitySkill;
		this.actorID = actorID;
		this.boosts = boosts;
	}
}
