// Stand-in for the GameSparks Unity SDK's GameSparks.Api.Requests: the requests the game sends, with the setters it calls.
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
	{
		/// <summary>
		/// The base gets a factory that wraps the answer's data in the typed response. The SDK's
		/// constructor passes the GS instance instead and builds the response in an overridden
		/// BuildResponse. Every request here follows this pattern.
		/// </summary>
		public RegistrationRequest() : base(".RegistrationRequest", d => new RegistrationResponse(d)) { }
		public RegistrationRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
		public RegistrationRequest SetPassword(string password) { return Set("password", password); }
		public RegistrationRequest SetUserName(string userName) { return Set("userName", userName); }
		public RegistrationRequest SetSegments(GSRequestData segments) { return Set("segments", segments); }
	}

	public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
	{
		public AuthenticationRequest() : base(".AuthenticationRequest", d => new AuthenticationResponse(d)) { }
		public AuthenticationRequest SetUserName(string userName) { return Set("userName", userName); }
		public AuthenticationRequest SetPassword(string password) { return Set("password", password); }
	}

	public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
	{
		public LogEventRequest() : base(".LogEventRequest", d => new LogEventResponse(d)) { }
		public LogEventRequest SetEventKey(string eventKey) { return Set("eventKey", eventKey); }
		public LogEventRequest SetEventAttribute(string name, string value) { return Set(name, value); }
		public LogEventRequest SetEventAttribute(string name, long value) { return Set(name, value); }
		public LogEventRequest SetEventAttribute(string name, GSData value) { return Set(name, value); }
		public LogEventRequest SetEventAttribute(string name, List<GSData> value) { return Set(name, value); }
		public LogEventRequest SetEventAttribute(string name, List<string> value) { return Set(name, value); }
	}

	public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, ListVirtualGoodsResponse>
	{
		public ListVirtualGoodsRequest() : base(".ListVirtualGoodsRequest", d => new ListVirtualGoodsResponse(d)) { }
		public ListVirtualGoodsRequest SetTags(List<string> tags) { return Set("tags", tags); }
	}

	public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
	{
		public BuyVirtualGoodsRequest() : base(".BuyVirtualGoodsRequest", d => new BuyVirtualGoodResponse(d)) { }
		public BuyVirtualGoodsRequest SetShortCode(string shortCode) { return Set("shortCode", shortCode); }
		public BuyVirtualGoodsRequest SetQuantity(long quantity) { return Set("quantity", quantity); }
		public BuyVirtualGoodsRequest SetCurrencyType(long currencyType) { return Set("currencyType", currencyType); }
	}

	public class ListLeaderboardsRequest : GSTypedRequest<ListLeaderboardsRequest, ListLeaderboardsResponse>
	{
		public ListLeaderboardsRequest() : base(".ListLeaderboardsRequest", d => new ListLeaderboardsResponse(d)) { }
	}

	public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
	{
		public LeaderboardDataRequest() : base(".LeaderboardDataRequest", d => new LeaderboardDataResponse(d)) { }
		public LeaderboardDataRequest SetLeaderboardShortCode(string shortCode) { return Set("leaderboardShortCode", shortCode); }
		public LeaderboardDataRequest SetEntryCount(long entryCount) { return Set("entryCount", entryCount); }
	}

	public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
	{
		public AroundMeLeaderboardRequest() : base(".AroundMeLeaderboardRequest", d => new AroundMeLeaderboardResponse(d)) { }
		public AroundMeLeaderboardRequest SetLeaderboardShortCode(string shortCode) { return Set("leaderboardShortCode", shortCode); }
		public AroundMeLeaderboardRequest SetEntryCount(long entryCount) { return Set("entryCount", entryCount); }
	}

	public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
	{
		public GooglePlayBuyGoodsRequest() : base(".GooglePlayBuyGoodsRequest", d => new BuyVirtualGoodResponse(d)) { }
		public GooglePlayBuyGoodsRequest SetSignature(string signature) { return Set("signature", signature); }
		public GooglePlayBuyGoodsRequest SetSignedData(string signedData) { return Set("signedData", signedData); }
	}

	public class IOSBuyGoodsRequest : GSTypedRequest<IOSBuyGoodsRequest, BuyVirtualGoodResponse>
	{
		public IOSBuyGoodsRequest() : base(".IOSBuyGoodsRequest", d => new BuyVirtualGoodResponse(d)) { }
		public IOSBuyGoodsRequest SetCurrencyCode(string currencyCode) { return Set("currencyCode", currencyCode); }
		public IOSBuyGoodsRequest SetReceipt(string receipt) { return Set("receipt", receipt); }
		public IOSBuyGoodsRequest SetSandbox(bool sandbox) { return Set("sandbox", sandbox); }
		public IOSBuyGoodsRequest SetSubUnitPrice(double subUnitPrice) { return Set("subUnitPrice", subUnitPrice); }
	}
}
