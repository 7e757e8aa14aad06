// The GameSparks collections of static game data; each name is the collection's name on the server.
public enum CollectionNames
{
	TankSkins,
	Levels,
	Missions,
	Stages,
	Enemies,
	Tanks,
	Skills,
	SkillGroups,
	Localization,
	MissionGroups,
	PromoEvents,
	LoginBonuses,
	LoginBonusGroups,
	LevelUpRewards,
	PromoEventRewards
}
