// A player's military rank, from the highest to none, as Ranking gives it from a rating and a leaderboard position.
public enum MilitaryRankingEnum
{
	GrandGeneral,
	ColonelGeneral,
	LieutenantGeneral,
	LesserGeneral,
	SeniorColonel,
	Colonel,
	Major,
	Captain,
	Lieutenant,
	Sergeant,
	Private,
	Nobody
}
