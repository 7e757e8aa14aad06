// Stand-in for the GameSparks Unity SDK's GameSparks.Api.Responses (all but ListVirtualGoodsResponse): the responses the game reads.
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	/// <summary>
	/// Has no properties here, while the SDK's RegistrationResponse exposes UserId, DisplayName and
	/// NewPlayer.
	/// </summary>
	public class RegistrationResponse : GSTypedResponse
	{
		public RegistrationResponse(GSData data) : base(data) { }
	}

	public class AuthenticationResponse : GSTypedResponse
	{
		public AuthenticationResponse(GSData data) : base(data) { }
		public string DisplayName { get { return response.GetString("displayName"); } }
	}

	public class LogEventResponse : GSTypedResponse
	{
		public LogEventResponse(GSData data) : base(data) { }
	}

	public class ListLeaderboardsResponse : GSTypedResponse
	{
		public ListLeaderboardsResponse(GSData data) : base(data) { }

		/// <summary>
		/// Builds a new List on each read, empty when the key is missing, whereas the SDK returns a
		/// GSEnumerable.
		/// </summary>
		public List<_Leaderboard> Leaderboards
		{
			get { return (response.GetGSDataList("leaderboards") ?? new List<GSData>()).Select(d => new _Leaderboard(d)).ToList(); }
		}

		public class _Leaderboard : GSTypedResponse
		{
			public _Leaderboard(GSData data) : base(data) { }
			public string ShortCode { get { return response.GetString("shortCode"); } }
		}
	}

	public class LeaderboardDataResponse : GSTypedResponse
	{
		public LeaderboardDataResponse(GSData data) : base(data) { }

		public List<_LeaderboardData> Data
		{
			get { return (response.GetGSDataList("data") ?? new List<GSData>()).Select(d => new _LeaderboardData(d)).ToList(); }
		}

		public class _LeaderboardData : GSTypedResponse
		{
			public _LeaderboardData(GSData data) : base(data) { }
			public long? Rank { get { return response.GetLong("rank"); } }
			public string UserId { get { return response.GetString("userId"); } }
			public string UserName { get { return response.GetString("userName"); } }
		}
	}

	public class AroundMeLeaderboardResponse : GSTypedResponse
	{
		public AroundMeLeaderboardResponse(GSData data) : base(data) { }

		public List<LeaderboardDataResponse._LeaderboardData> Data
		{
			get { return (response.GetGSDataList("data") ?? new List<GSData>()).Select(d => new LeaderboardDataResponse._LeaderboardData(d)).ToList(); }
		}
	}

	public class BuyVirtualGoodResponse : GSTypedResponse
	{
		public BuyVirtualGoodResponse(GSData data) : base(data) { }
	}
}
