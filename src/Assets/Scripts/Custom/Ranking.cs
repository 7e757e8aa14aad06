/*
 * Turns a rating and a leaderboard position into a military rank; the general and colonel tiers
 * need both, and a position outside their bands falls through to the rating-only tiers below.
 */
using UnityEngine;

public class Ranking {
	public static MilitaryRankingEnum FromRatingToRank(int rating, int topRankOrder) {
		if (rating >= 2000 && topRankOrder == 1)
		{
			return MilitaryRankingEnum.GrandGeneral;
		}
		if (rating >= 1700)
		{
			if (topRankOrder <= 30)
			{
				return MilitaryRankingEnum.ColonelGeneral;
			}
			else if (topRankOrder <= 100)
			{
				return MilitaryRankingEnum.LieutenantGeneral;
			}
			else if (topRankOrder <= 300)
			{
				return MilitaryRankingEnum.LesserGeneral;
			}
		}
		// E.g. rating 1750 at position 500 misses every general band and becomes SeniorColonel,
		// while 1600 at position 20000 falls through to Captain.
		if (rating >= 1500)
		{
			if (topRankOrder <= 1000)
			{
				return MilitaryRankingEnum.SeniorColonel;
			}
			else if (topRankOrder <= 3000)
			{
				return MilitaryRankingEnum.Colonel;
			}
			else if (topRankOrder <= 10000)
			{
				return MilitaryRankingEnum.Major;
			}
		}
		if (rating >= 1400)
		{
			return MilitaryRankingEnum.Captain;
		}
		else if (rating >= 1300)
		{
			return MilitaryRankingEnum.Lieutenant;
		}
		else if (rating >= 1200)
		{
			return MilitaryRankingEnum.Sergeant;
		}
		else if (rating >= 1100)
		{
			return MilitaryRankingEnum.Private;
		}
		return MilitaryRankingEnum.Nobody;
	}
}
