// Stand-in for the game's own web server (the one that CustomDB, SyncManager, NewsDataManager and RandomChatBubbleItemListManager call,
// not part of any library): one in-process server at the address the host gives it (the game's setting Constants.serverURL, "file://",
// this machine). It serves the news feed and the chat bubbles' texts that it holds, answers the ping with an error while in maintenance,
// and keeps each crash report's fields, answering {error, return_value} as CustomDBResponse reads it. It invents no game rules.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

public static class CustomDBServer
{
	/// The news feed (newstexta119.txt): a JSON array of news items.
	public static string news = "[]";
	/// The chat bubbles' texts (denwa.js): a JSON array of items with their start dates and days.
	public static string chatBubbles = "[]";
	/// While set, the ping answers with an error.
	public static bool isMaintenancing;
	/// The fields of each crash report received.
	public static readonly List<Dictionary<string, string>> crashReports = new List<Dictionary<string, string>>();

	/// Serves the paths the game calls under the address.
	public static void Register(string address)
	{
		UnityWebRequest.servers[address + "/newstexta119.txt"] = () => news;
		UnityWebRequest.servers[address + "/denwa.js"] = () => chatBubbles;
		UnityWebRequest.servers[address + "/info/ping/"] = () => isMaintenancing ? "{\"error\":\"maintenance\"}" : "{\"result\":\"ok\"}";
		WWW.formServers[address + "/customdb/log_crash_report/"] = LogCrashReport;
	}

	static string LogCrashReport(Dictionary<string, string> fields)
	{
		crashReports.Add(new Dictionary<string, string>(fields));
		return JsonConvert.SerializeObject(new Dictionary<string, object> { { "error", null }, { "return_value", crashReports.Count.ToString() } });
	}
}
