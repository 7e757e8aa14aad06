// Stand-in for the GameSparks Unity SDK's GameSparks.Api.Messages.NewHighScoreMessage (GameSparksServer sends one when a posted score changes the player's rank).
namespace GameSparks.Api.Messages
{
	public class NewHighScoreMessage
	{
		public static System.Action<NewHighScoreMessage> Listener;

		public string LeaderboardShortCode { get; set; }
		public _LeaderboardRankDetails RankDetails { get; set; }

		public class _LeaderboardRankDetails
		{
			public long? GlobalFrom { get; set; }
			public long? GlobalTo { get; set; }
		}
	}
}
