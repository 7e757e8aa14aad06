// Stand-in for the GameSparks backend (the service and the game's cloud code; not part of the SDK): one in-process server that keeps the
// accounts and each player's saved data in GameSparksServer.json under Application.persistentDataPath, answers each request and event key
// that the game sends in the plainest form its callback reads, applies the values the game sends and invents no game rules.
// Its server-side state (server status, data versions, collections, constants, account status) is `state`, which tests and the host may set.
// It is one server for the process, so another data folder (another device) reaches the same accounts; Reset starts it again from the file
// in the current data folder, or empty.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameSparks.Api.Messages;
using GameSparks.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public static class GameSparksServer
{
	public class Account
	{
		public string userId, userName, password, displayName;
		public Dictionary<string, string> segments = new Dictionary<string, string>();
		/// <summary> "Active", or "InTransfer" from the device lockoutDeviceID until another device sets its id. </summary>
		public string accountStatus = "Active";
		public string currentDeviceID, lockoutDeviceID;
		/// <summary> The player's saved data, as JSON. </summary>
		public string playerData;
	}

	public class State
	{
		public bool isMaintenancing;
		/// <summary> The game version the server asks for (x.y.z); an older game is told to update. </summary>
		public string gameVersion = "1.0.0";
		/// <summary> "&lt;Collection&gt;Version", "VirtualGoodVersion" and "ConstantVersion"; a version above the one the game has cached makes it download. </summary>
		public Dictionary<string, int> dataVersion = shipped.Keys.Concat(new[] { "VirtualGood", "Constant" }).ToDictionary(name => name + "Version", name => 1);
		/// <summary> Documents (JSON) of a collection, served instead of the shipped Resources data. </summary>
		public Dictionary<string, string[]> collections = new Dictionary<string, string[]>();
		public string[] virtualGoods =
		{
			"{\"shortCode\":\"DART\",\"name\":\"Dart\",\"type\":\"VGOOD\",\"currency1Cost\":100,\"currency2Cost\":0,\"propertySet\":{\"data\":{\"icon\":\"dart\"}}}",
			"{\"shortCode\":\"CONTINUE\",\"name\":\"Continue ticket\",\"type\":\"VGOOD\",\"currency1Cost\":0,\"currency2Cost\":10,\"propertySet\":{\"data\":{\"icon\":\"continue\"}}}",
			"{\"shortCode\":\"BOOST_EXP\",\"name\":\"EXP +50%\",\"tags\":\"BOOSTER\",\"currency1Cost\":300,\"propertySet\":{\"data\":{\"icon\":\"boost_exp\",\"boostType\":\"EXPPercentBoost\",\"boostValue\":1.5},\"dispIx\":{\"dispIx\":1}}}",
			"{\"shortCode\":\"BOOST_COINS\",\"name\":\"Bolts +100\",\"tags\":\"BOOSTER\",\"currency1Cost\":200,\"propertySet\":{\"data\":{\"icon\":\"boost_coins\",\"boostType\":\"CoinsFlatBoost\",\"boostValue\":100},\"dispIx\":{\"dispIx\":0}}}",
			"{\"shortCode\":\"INSECTEXP\",\"name\":\"Insect EXP ticket\",\"type\":\"VGOOD\",\"propertySet\":{\"data\":{\"icon\":\"insectexp\"}}}",
			"{\"shortCode\":\"INSECTSKILL\",\"name\":\"Insect skill ticket\",\"type\":\"VGOOD\",\"propertySet\":{\"data\":{\"icon\":\"insectskill\"}}}",
			"{\"shortCode\":\"PREMIUM_100\",\"name\":\"100 gems\",\"description\":\"100 gems\",\"type\":\"VGOOD\",\"tags\":\"IAP\",\"googlePlayProductId\":\"premium_100\",\"bundledGoods\":[{\"shortCode\":\"PremiumCurrency\",\"qty\":100}],\"propertySet\":{\"dispIx\":{\"dispIx\":1},\"data\":{\"icon\":\"premium_100\"}}}",
			"{\"shortCode\":\"COIN_PACK_1\",\"name\":\"Coin pack\",\"description\":\"1000 coins\",\"type\":\"VGOOD\",\"tags\":\"COIN_PACK\",\"currency2Cost\":10,\"bundledGoods\":[{\"shortCode\":\"Coins\",\"qty\":1000}],\"propertySet\":{\"dispIx\":{\"dispIx\":1},\"data\":{\"icon\":\"coin_pack\"}}}",
			"{\"shortCode\":\"STAMINA_PACK_1\",\"name\":\"Stamina pack\",\"description\":\"5 stamina\",\"type\":\"VGOOD\",\"tags\":\"STAMINA_PACK\",\"currency2Cost\":5,\"bundledGoods\":[{\"shortCode\":\"Stamina\",\"qty\":5}],\"propertySet\":{\"dispIx\":{\"dispIx\":1},\"data\":{\"icon\":\"stamina_pack\"}}}",
			"{\"shortCode\":\"DART_PACK_1\",\"name\":\"Dart pack\",\"description\":\"10 darts\",\"type\":\"VGOOD\",\"tags\":\"DART_PACK\",\"currency1Cost\":500,\"bundledGoods\":[{\"shortCode\":\"DART\",\"qty\":10}],\"propertySet\":{\"dispIx\":{\"dispIx\":1},\"data\":{\"icon\":\"dart_pack\"}}}",
		};
		public Dictionary<string, int> constants = new Dictionary<string, int> { { "maxStamina", 5 }, { "staminaRestoreTime", 600 } };
		public List<string> runningPromoEventIds = new List<string>();
		public List<string> essentialBundles = new List<string>();
		/// <summary> {"shortCode":"android_&lt;bundle&gt;","version":n} documents. </summary>
		public string[] assetBundleVersions = new string[0];
		public List<string> promoCodes = new List<string>();
		/// <summary> The stamina a watched ad gives. </summary>
		public int adStamina = 1;
		/// <summary> Each leaderboard by its short code: each player's best score by userId (the best score is the first rank). </summary>
		public Dictionary<string, Dictionary<string, long>> leaderboards = new Dictionary<string, Dictionary<string, long>>();
		/// <summary> The saved data a registered player starts with. </summary>
		public string newPlayerData = "{\"Level\":1,\"Stamina\":5,\"Insect\":[{\"id\":\"0001\",\"level\":1,\"skillLevel\":1}],\"Inventory\":{},\"Inbox\":[],\"EmblemList\":[],\"LoginBonus\":{\"achievedOrder\":-1,\"loginBonusEvents\":[],\"hasAwardedGroupIds\":[]}}";
		/// <summary> The game's level curve: the total EXP at the end of each level, which the host hands over from the game's Constants. </summary>
		public int[] levelExp = new int[0];
		/// <summary> What reaching a level gives (LevelUpRewardData documents). </summary>
		public string[] levelUpRewards =
		{
			"{\"level\":2,\"goods\":[{\"shortCode\":\"DART\",\"quantity\":5}]}",
			"{\"level\":3,\"goods\":[{\"shortCode\":\"CONTINUE\",\"quantity\":1}]}",
			"{\"level\":4,\"goods\":[{\"shortCode\":\"DART\",\"quantity\":10},{\"shortCode\":\"CONTINUE\",\"quantity\":1}]}",
		};
		/// <summary> By userId. </summary>
		public Dictionary<string, Account> accounts = new Dictionary<string, Account>();
	}

	/// <summary> The collections served from the shipped data: "Resources path/array field". </summary>
	static readonly Dictionary<string, string> shipped = new Dictionary<string, string>
	{
		{ "TankSkins", "DB/TankSkinDatabase/skins" }, { "Levels", "DB/LevelsDatabase/levels" },
		{ "Missions", "DB/MissionsDatabase/missions" }, { "MissionGroups", "DB/MissionsDatabase/groups" },
		{ "Stages", "DB/StagesDatabase/stages" }, { "Enemies", "DB/UnitSettingsDatabase/enemies" },
		{ "Tanks", "DB/UnitSettingsDatabase/tanks" }, { "Skills", "DB/UnitSettingsDatabase/skills" },
		{ "SkillGroups", "DB/UnitSettingsDatabase/skillgroups" }, { "PromoEvents", "DB/PromoEventsDatabase/events" },
		{ "LoginBonuses", "DB/LoginBonusDatabase/bonuses" }, { "LoginBonusGroups", "DB/LoginBonusDatabase/groups" },
	};

	static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace, Formatting = Formatting.Indented };
	static State current;

	static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "GameSparksServer.json"); }
	}

	public static State state
	{
		get
		{
			if (current == null)
				current = File.Exists(FilePath) ? JsonConvert.DeserializeObject<State>(File.ReadAllText(FilePath), settings) : new State();
			return current;
		}
	}

	public static void Reset()
	{
		current = null;
	}

	static void Save()
	{
		File.WriteAllText(FilePath, JsonConvert.SerializeObject(state, settings));
	}

	internal static bool IsPlayer(string userId)
	{
		return userId != null && state.accounts.ContainsKey(userId);
	}

	/// <summary> Answers a request of the session of userId (null before authentication) in GameSparks' JSON form. </summary>
	internal static GSData Handle(GSData request, string userId)
	{
		string type = request.GetString("@class");
		Dictionary<string, object> response = new Dictionary<string, object> { { "@class", type.Replace("Request", "Response") } };
		Account player = IsPlayer(userId) ? state.accounts[userId] : null;
		if (type == ".RegistrationRequest")
			Register(request, response);
		else if (type == ".AuthenticationRequest")
			Authenticate(request, response);
		else if (player == null)
			response["error"] = Obj("authentication", "NOTAUTHORIZED");
		else if (type == ".LogEventRequest")
			LogEvent(request, player, response);
		else if (type == ".ListVirtualGoodsRequest")
			response["virtualGoods"] = state.virtualGoods.Select(Parse).Where(g => !request.ContainsKey("tags") || request.GetStringList("tags")
				.Intersect(((Value(g, "tags") as string) ?? "").Split(',')).Any()).ToList<object>();
		else if (type == ".BuyVirtualGoodsRequest")
			BuyVirtualGoods(request, player, response);
		else if (type == ".ListLeaderboardsRequest")
			response["leaderboards"] = state.leaderboards.Keys.Select(code => (object)Obj("shortCode", code)).ToList();
		else if (type == ".LeaderboardDataRequest" || type == ".AroundMeLeaderboardRequest")
			response["data"] = Leaderboard(request, userId, type == ".AroundMeLeaderboardRequest");
		else
			response["error"] = Obj("verificationError", 1L); // the stores answer unpaid, so no purchase is verified
		Save();
		return new GSData(response);
	}

	static void Register(GSData request, Dictionary<string, object> response)
	{
		string userName = request.GetString("userName");
		if (state.accounts.Values.Any(a => a.userName == userName))
		{
			response["error"] = Obj("USERNAME", "TAKEN");
			return;
		}
		Account account = new Account
		{
			userId = Guid.NewGuid().ToString("N"),
			userName = userName,
			password = request.GetString("password"),
			displayName = request.GetString("displayName"),
			playerData = state.newPlayerData,
		};
		GSData segments = request.GetGSData("segments");
		if (segments != null)
			foreach (KeyValuePair<string, object> segment in segments.BaseData)
				account.segments[segment.Key] = segment.Value as string;
		state.accounts[account.userId] = account;
		SignIn(account, true, response);
	}

	static void Authenticate(GSData request, Dictionary<string, object> response)
	{
		Account account = state.accounts.Values.FirstOrDefault(a => a.userName == request.GetString("userName"));
		if (account == null || account.password != request.GetString("password"))
			response["error"] = Obj("DETAILS", "UNRECOGNISED");
		else
			SignIn(account, false, response);
	}

	static void SignIn(Account account, bool newPlayer, Dictionary<string, object> response)
	{
		AwardLoginBonus(account, newPlayer);
		response["authToken"] = account.userId;
		response["userId"] = account.userId;
		response["displayName"] = account.displayName;
		response["newPlayer"] = newPlayer;
		response["scriptData"] = Obj(
			"serverStatus", Obj("isMaintenancing", state.isMaintenancing, "gameVersion", state.gameVersion),
			"playerData", Parse(account.playerData),
			"runningPromoEventIds", state.runningPromoEventIds.ToList<object>(),
			"essentialBundles", state.essentialBundles.ToList<object>(),
			"dataVersion", state.dataVersion.ToDictionary(v => v.Key, v => (object)(long)v.Value),
			"assetBundleVersions", state.assetBundleVersions.Select(Parse).ToList<object>(),
			"AccountStatus", account.accountStatus,
			"LockoutDeviceID", account.lockoutDeviceID,
			"CurrentDeviceID", account.currentDeviceID);
	}

	/// <summary> On a player's first login of a server day (the saved LastDayLogin is older; registering is none), the next day of the regular
	/// login bonus and of each running promo event's own login bonus goes to the inventory and is marked for the menu; a later login that
	/// day marks none. </summary>
	static void AwardLoginBonus(Account account, bool newPlayer)
	{
		Dictionary<string, object> data = Parse(account.playerData);
		Dictionary<string, object> bonus = Value(data, "LoginBonus") as Dictionary<string, object> ?? Obj("achievedOrder", -1L);
		string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
		bool newDay = !newPlayer && string.CompareOrdinal(Value(data, "LastDayLogin") as string, today) < 0;
		List<object> awarded = new List<object>(), previous = List(bonus, "loginBonusEvents");
		if (newDay)
		{
			bonus["achievedOrder"] = AwardLoginBonusDay(data, "D", Convert.ToInt64(Value(bonus, "achievedOrder")));
			awarded.Add("D");
			bonus["loginBonusEvents"] = Documents("PromoEvents").Select(Parse).Where(e => state.runningPromoEventIds.Contains((string)e["id"]) && Value(e, "loginBonusGroupID") is string).Select(e =>
			{
				string groupId = (string)e["loginBonusGroupID"];
				List<object> received = previous.OfType<Dictionary<string, object>>().Where(r => (string)r["id"] == groupId).Select(r => List(r, "receivedOrderList")).FirstOrDefault() ?? new List<object>();
				received.Add(AwardLoginBonusDay(data, groupId, received.Count == 0 ? -1 : Convert.ToInt64(received.Last())));
				awarded.Add(groupId);
				return (object)Obj("id", groupId, "instanceId", e["id"], "receivedOrderList", received);
			}).ToList();
		}
		bonus["hasAwardedGroupIds"] = awarded;
		bonus["shownEventIndex"] = newDay ? -1L : List(bonus, "loginBonusEvents").Count - 1L;
		data["LoginBonus"] = bonus;
		data["LastDayLogin"] = today;
		account.playerData = JsonConvert.SerializeObject(data);
	}

	/// <summary> Adds the goods of the group's day after the given one (the first after the last) to the inventory; returns that day. </summary>
	static long AwardLoginBonusDay(Dictionary<string, object> data, string groupId, long lastOrder)
	{
		List<Dictionary<string, object>> days = Documents("LoginBonuses").Select(Parse).Where(b => (string)b["groupID"] == groupId).ToList();
		long order = (lastOrder + 1) % days.Count;
		foreach (Dictionary<string, object> good in List(days.First(b => Convert.ToInt64(b["order"]) == order), "goods").OfType<Dictionary<string, object>>())
			Add(Inventory(data), (string)good["shortCode"], Convert.ToInt64(Value(good, "quantity")));
		return order;
	}

	static void LogEvent(GSData request, Account player, Dictionary<string, object> response)
	{
		Dictionary<string, object> data = Parse(player.playerData);
		Dictionary<string, object> scriptData = new Dictionary<string, object>();
		switch (request.GetString("eventKey"))
		{
			case "GetMetadata":
				scriptData["collections"] = request.GetStringList("collectionNames")
					.Select(name => (object)Obj("collectionName", name, "data", Documents(name).Select(Parse).ToList<object>())).ToList();
				break;
			case "GetConstants":
				scriptData["data"] = state.constants.ToDictionary(c => c.Key, c => (object)(long)c.Value);
				break;
			case "SavePlayerData":
				foreach (KeyValuePair<string, object> value in request.GetGSData("data").BaseData)
					data[value.Key] = value.Value;
				break;
			case "ChangeSegment":
				player.segments[request.GetString("segmentKey")] = request.GetString("segmentValue");
				break;
			case "GetPlayerData":
				scriptData["runningPromoEventIds"] = state.runningPromoEventIds.ToList<object>();
				scriptData["playerData"] = data;
				break;
			case "WatchVideoAd":
				Add(data, "Stamina", state.adStamina);
				scriptData["newStamina"] = data["Stamina"];
				break;
			case "SetDeviceID":
				player.currentDeviceID = request.GetString("deviceID");
				player.accountStatus = "Active";
				player.lockoutDeviceID = null;
				break;
			case "SetTransferringDevice":
				player.accountStatus = "InTransfer";
				player.lockoutDeviceID = request.GetString("DeviceID");
				scriptData["success"] = true;
				break;
			case "CancelTransferring":
				// once another device has taken the account, this one has nothing to cancel
				bool cancelled = player.accountStatus == "InTransfer" && player.lockoutDeviceID == request.GetString("DeviceID");
				if (cancelled)
				{
					player.accountStatus = "Active";
					player.lockoutDeviceID = null;
				}
				scriptData["success"] = cancelled;
				scriptData["result"] = cancelled ? "" : "CurrentDeviceIDNotFound";
				break;
			case "GetAccountStatus":
				scriptData["AccountStatus"] = player.accountStatus;
				break;
			case "CreateIngameSession":
				// a play costs one stamina (its restoring period starts when it leaves the maximum) and, for each chosen boost, one of its
				// tickets or else its price in coins; first the stamina restored since the saved period's start is counted, one a period
				// up to the maximum, and the next period starts where the counted ones end
				List<string> boosts = (request.GetGSDataList("boost") ?? new List<GSData>()).Select(boost => boost.GetString("shortCode") ?? "").ToList();
				List<string> tickets = boosts.Where(code => Convert.ToInt64(Value(Inventory(data), code)) > 0).ToList();
				long price = boosts.Where(code => !tickets.Contains(code)).Sum(code => Convert.ToInt64(Value(Good(code) ?? Obj(), "currency1Cost")));
				long stamina = Convert.ToInt64(Value(data, "Stamina")), period = state.constants["staminaRestoreTime"];
				long restoringSince = Convert.ToInt64(Value(data, "staminaStartRestoringTime"));
				long restored = Math.Max(0, Math.Min((DateTimeOffset.UtcNow.ToUnixTimeSeconds() - restoringSince) / period, state.constants["maxStamina"] - stamina));
				data["staminaStartRestoringTime"] = restoringSince + restored * period;
				data["Stamina"] = stamina += restored;
				string lacking = Convert.ToInt64(Value(data, "Coins")) < price ? "NotEnoughCoins" : stamina < 1 ? "NotEnoughStamina" : null;
				if (lacking != null)
				{
					response["error"] = Obj("reason", lacking);
					return;
				}
				if (stamina >= state.constants["maxStamina"])
					data["staminaStartRestoringTime"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				Add(data, "Coins", -price);
				foreach (string code in tickets)
					Add(Inventory(data), code, -1);
				data["Stamina"] = stamina - 1;
				scriptData["newCoin"] = Value(data, "Coins");
				scriptData["newPremium"] = Value(data, "PremiumCurrency");
				scriptData["newStamina"] = Value(data, "Stamina");
				scriptData["result"] = Obj("sessionId", Guid.NewGuid().ToString("N"), "sessionStartTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
				break;
			case "ChargePlayerOnEnteredStage":
			case "UpdateIngameSession":
				scriptData["playerData"] = data;
				break;
			case "EndIngameSession":
				// the client's record of the stage: its coins are added to the saved data, the items it used come out of the inventory
				// and its mission's progress goes to the saved mission results
				GSData record = request.GetGSData("playerRecord");
				Add(data, "Coins", record.GetLong("coins") ?? 0);
				GSData consumed = record.GetGSData("consumedItems");
				if (consumed != null)
					foreach (KeyValuePair<string, object> item in consumed.BaseData)
						Add(Inventory(data), item.Key, -Convert.ToInt64(item.Value));
				// each continue takes a continue ticket, or else the good CONTINUE's premium cost
				for (long i = record.GetLong("continueTimes") ?? 0; i > 0; i--)
					if (Convert.ToInt64(Value(Inventory(data), "CONTINUE")) > 0)
						Add(Inventory(data), "CONTINUE", -1);
					else
						Add(data, "PremiumCurrency", -Convert.ToInt64(Value(Good("CONTINUE"), "currency2Cost")));
				// the mission it played takes the record's property progress, and is clear once the record says it was completed
				string missionID = record.GetString("mission");
				if (!string.IsNullOrEmpty(missionID))
				{
					List<object> missionResults = List(data, "MissionResults");
					Dictionary<string, object> missionResult = missionResults.OfType<Dictionary<string, object>>().FirstOrDefault(m => (m["id"] as string) == missionID);
					if (missionResult == null)
						missionResults.Add(missionResult = Obj("id", missionID, "isClear", false, "gotReward", false));
					missionResult["isClear"] = true.Equals(Value(missionResult, "isClear")) || (record.GetBoolean("missionCompleted") ?? false);
					missionResult["propertyProgress"] = (record.GetIntList("missionPropertyProgress") ?? new List<int>()).Select(v => (object)(long)v).ToList();
				}
				PostEventScores(player.userId, data, record);
				// each insect captured that is new to the player joins the collection at level 1, skill level 1
				foreach (string id in (record.GetStringList("insectTypesCaptured") ?? new List<string>()).Distinct())
					if (!List(data, "Insect").OfType<Dictionary<string, object>>().Any(i => (i["id"] as string) == id))
						List(data, "Insect").Add(Obj("id", id, "level", 1L, "skillLevel", 1L));
				// the stage's area keeps its best score and stars at the record's difficulty
				long area = request.GetGSData("stage").GetLong("mapAreaIx") ?? 0, difficulty = record.GetLong("difficulty") ?? 0;
				List<object> highscores = List(data, "PersonalHighscores");
				Dictionary<string, object> highscore = highscores.OfType<Dictionary<string, object>>().FirstOrDefault(h => Convert.ToInt64(h["mapAreaIx"]) == area && Convert.ToInt64(h["difficulty"]) == difficulty);
				if (highscore == null)
					highscores.Add(highscore = Obj("mapAreaIx", area, "difficulty", difficulty, "score", 0L, "stars", 0L));
				highscore["score"] = Math.Max(Convert.ToInt64(highscore["score"]), record.GetLong("score") ?? 0);
				highscore["stars"] = Math.Max(Convert.ToInt64(highscore["stars"]), record.GetLong("stars") ?? 0);
				// its EXP goes onto the saved level (level and fraction) along the game's level curve, and each level reached gives its rewards
				Func<int, long> levelStart = level => level > 1 ? state.levelExp[level - 2] : 0;
				double savedLevel = Math.Max(1d, Convert.ToDouble(Value(data, "Level")));
				int from = (int)savedLevel;
				long exp = levelStart(from) + (long)Math.Round((savedLevel - from) * (state.levelExp[from - 1] - levelStart(from))) + (record.GetLong("exp") ?? 0);
				int to = Array.FindIndex(state.levelExp, end => end >= exp) + 1;
				if (to == 0)
					to = state.levelExp.Length;
				data["Level"] = to + (double)(exp - levelStart(to)) / (state.levelExp[to - 1] - levelStart(to));
				List<object> rewards = state.levelUpRewards.Select(Parse).Where(r => Convert.ToInt64(r["level"]) > from && Convert.ToInt64(r["level"]) <= (int)(double)data["Level"]).ToList<object>();
				foreach (Dictionary<string, object> good in rewards.SelectMany(r => List((Dictionary<string, object>)r, "goods")).OfType<Dictionary<string, object>>())
					Add(Inventory(data), (string)good["shortCode"], Convert.ToInt64(good["quantity"]));
				scriptData["playerData"] = data;
				scriptData["result"] = Obj("playerLevelData", Obj("levelUpRewards", rewards));
				break;
			case "IncreaseInsectEXP":
				scriptData["insect"] = List(data, "Insect").OfType<Dictionary<string, object>>().FirstOrDefault(i => (i["id"] as string) == request.GetString("id"));
				break;
			case "AcceptGift":
				// an accepted present leaves the inbox for the inventory, but a level-up ticket raises the level (INSECTEXP, up to 50) or
				// the skill level (INSECTSKILL, up to its skill group's levels) of the insect its parameter names
				List<object> inbox = List(data, "Inbox");
				foreach (GSData gift in request.GetGSDataList("idAndParameters"))
					foreach (Dictionary<string, object> item in inbox.OfType<Dictionary<string, object>>().Where(i => Convert.ToInt64(i["id"]) == gift.GetLong("id")).ToList())
					{
						string code = (string)item["giftCode"];
						long amount = Convert.ToInt64(Value(item, "amount"));
						string insectID = gift.GetString("parameter") == null ? null : Value(Parse(gift.GetString("parameter")), "insectID") as string;
						Dictionary<string, object> insect = List(data, "Insect").OfType<Dictionary<string, object>>().FirstOrDefault(i => (i["id"] as string) == insectID);
						if (insect != null && code == "INSECTEXP")
							insect["level"] = Math.Min(50, Convert.ToDouble(insect["level"]) + amount);
						else if (insect != null && code == "INSECTSKILL")
							insect["skillLevel"] = Math.Min(Documents("SkillGroups").Select(Parse).Where(g => (g["insectID"] as string) == insectID)
								.Select(g => Convert.ToDouble(g["levelsCount"])).First(), Convert.ToDouble(insect["skillLevel"]) + amount);
						else
							Add(Inventory(data), code, amount);
						inbox.Remove(item);
					}
				scriptData["playerData"] = data;
				break;
			case "ConsumeItems":
				List<GSData> items = request.GetGSDataList("codesAndQuantities");
				bool enough = items.All(i => Convert.ToInt64(Value(Inventory(data), i.GetString("shortCode"))) >= i.GetLong("quantity"));
				if (enough)
					foreach (GSData item in items)
						Add(Inventory(data), item.GetString("shortCode"), -item.GetLong("quantity").Value);
				scriptData["result"] = Obj("success", enough);
				break;
			case "GetEventRankingRewards":
				scriptData["inbox"] = List(data, "Inbox");
				break;
			case "PromoCode":
				bool known = state.promoCodes.Contains(request.GetString("code"));
				scriptData["success"] = known;
				scriptData["result"] = known ? "" : "InvalidPromoCode";
				break;
			case "buyShopItem":
				scriptData["success"] = 0L;
				break;
			default:
				response["error"] = Obj("eventKey", "INVALID");
				return;
		}
		player.playerData = JsonConvert.SerializeObject(data);
		response["scriptData"] = scriptData;
	}

	/// <summary> A good bought with currency 1 (coins) or 2 (premium currency) from the player's saved balance; each good it bundles
	/// adds to the saved value of that name (coins, premium currency, stamina) or else to the inventory. </summary>
	static void BuyVirtualGoods(GSData request, Account player, Dictionary<string, object> response)
	{
		Dictionary<string, object> data = Parse(player.playerData);
		Dictionary<string, object> good = state.virtualGoods.Select(Parse).FirstOrDefault(g => (string)g["shortCode"] == request.GetString("shortCode"));
		long quantity = request.GetLong("quantity") ?? 1, currencyType = request.GetLong("currencyType") ?? 1;
		string currency = currencyType == 1 ? "Coins" : "PremiumCurrency";
		long cost = good == null ? 0 : Convert.ToInt64(Value(good, "currency" + currencyType + "Cost")) * quantity;
		if (good == null || Convert.ToInt64(Value(data, currency)) < cost)
		{
			response["error"] = Obj("currency" + currencyType, "INSUFFICIENT_FUNDS");
			return;
		}
		Add(data, currency, -cost);
		foreach (Dictionary<string, object> bundled in List(good, "bundledGoods").OfType<Dictionary<string, object>>())
		{
			string code = (string)bundled["shortCode"];
			Dictionary<string, object> to = new[] { "Coins", "PremiumCurrency", "Stamina" }.Contains(code) ? data : Inventory(data);
			Add(to, code, Convert.ToInt64(Value(bundled, "qty")) * quantity);
		}
		player.playerData = JsonConvert.SerializeObject(data);
	}

	/// <summary> The record's score goes to each running event's leaderboard for the player's tank (Tank_Type10, the game's, while none is saved;
	/// a best score stays); when the player's rank there changes, a NewHighScoreMessage with the ranks from and to reaches the game on a
	/// later frame. </summary>
	static void PostEventScores(string userId, Dictionary<string, object> data, GSData record)
	{
		string tank = Value(data, "TankConfig") as string;
		foreach (string eventId in state.runningPromoEventIds)
		{
			string shortCode = "PlayerEvent.eventName." + eventId + ".tankType." + (string.IsNullOrEmpty(tank) ? "Tank_Type10" : tank);
			if (!state.leaderboards.ContainsKey(shortCode))
				state.leaderboards[shortCode] = new Dictionary<string, long>();
			Dictionary<string, long> board = state.leaderboards[shortCode];
			long? from = Rank(board, userId);
			long score = record.GetLong("score") ?? 0, best;
			board[userId] = board.TryGetValue(userId, out best) ? Math.Max(best, score) : score;
			long? to = Rank(board, userId);
			if (from != to)
				GS.Post(() =>
				{
					if (NewHighScoreMessage.Listener != null)
						NewHighScoreMessage.Listener(new NewHighScoreMessage { LeaderboardShortCode = shortCode, RankDetails = new NewHighScoreMessage._LeaderboardRankDetails { GlobalFrom = from, GlobalTo = to } });
				});
		}
	}

	static List<string> Ranked(Dictionary<string, long> board)
	{
		return board.OrderByDescending(entry => entry.Value).Select(entry => entry.Key).ToList();
	}

	static long? Rank(Dictionary<string, long> board, string userId)
	{
		return board.ContainsKey(userId) ? Ranked(board).IndexOf(userId) + 1 : (long?)null;
	}

	/// <summary> A leaderboard's entries from the top, or those around the player's (none when the player is not on it). </summary>
	static List<object> Leaderboard(GSData request, string userId, bool aroundMe)
	{
		Dictionary<string, long> board;
		if (!state.leaderboards.TryGetValue(request.GetString("leaderboardShortCode"), out board))
			return new List<object>();
		List<string> ranked = Ranked(board);
		int count = (int)(request.GetLong("entryCount") ?? 50), from = 0;
		if (aroundMe)
		{
			if (!ranked.Contains(userId))
				return new List<object>();
			from = Math.Max(0, ranked.IndexOf(userId) - count / 2);
		}
		return ranked.Skip(from).Take(count).Select((id, i) => (object)Obj("rank", (long)(from + i + 1), "userId", id,
			"userName", state.accounts.ContainsKey(id) ? state.accounts[id].displayName : id)).ToList();
	}

	/// <summary> The documents of a collection: those set in the state, else the shipped data's. </summary>
	static string[] Documents(string collection)
	{
		string[] documents;
		if (state.collections.TryGetValue(collection, out documents))
			return documents;
		string source;
		if (!shipped.TryGetValue(collection, out source))
			return new string[0];
		TextAsset asset = Resources.Load<TextAsset>(source.Substring(0, source.LastIndexOf('/')));
		JToken array = JObject.Parse(asset.text)[source.Substring(source.LastIndexOf('/') + 1)];
		return array.Select(document => document.ToString(Formatting.None)).ToArray();
	}

	/// <summary> Adds an amount (less, when negative) to a saved count: a currency, stamina or an item of the inventory. </summary>
	static void Add(Dictionary<string, object> to, string key, long amount)
	{
		to[key] = Convert.ToInt64(Value(to, key)) + amount;
	}

	static Dictionary<string, object> Good(string shortCode)
	{
		return state.virtualGoods.Select(Parse).FirstOrDefault(g => (string)g["shortCode"] == shortCode);
	}

	static Dictionary<string, object> Obj(params object[] keysAndValues)
	{
		Dictionary<string, object> obj = new Dictionary<string, object>();
		for (int i = 0; i < keysAndValues.Length; i += 2)
			obj[(string)keysAndValues[i]] = keysAndValues[i + 1];
		return obj;
	}

	static Dictionary<string, object> Parse(string json)
	{
		return (Dictionary<string, object>)new GSRequestData(json).BaseData;
	}

	static object Value(Dictionary<string, object> obj, string key)
	{
		object value;
		return obj.TryGetValue(key, out value) && value != null ? value : 0L;
	}

	static List<object> List(Dictionary<string, object> data, string key)
	{
		if (!(Value(data, key) is List<object>))
			data[key] = new List<object>();
		return (List<object>)data[key];
	}

	static Dictionary<string, object> Inventory(Dictionary<string, object> data)
	{
		if (!(Value(data, "Inventory") is Dictionary<string, object>))
			data["Inventory"] = new Dictionary<string, object>();
		return (Dictionary<string, object>)data["Inventory"];
	}
}
