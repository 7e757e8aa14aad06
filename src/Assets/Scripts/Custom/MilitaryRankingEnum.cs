// The military ranks that Ranking gives from a rating and a leaderboard position, in the order it names them.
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
	/// <summary>
	/// Values run from 0 for GrandGeneral to 11 for Nobody, so a smaller value is a higher rank.
	/// </summary>
	Nobody
}
