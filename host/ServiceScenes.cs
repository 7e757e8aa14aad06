// The services as the scenes and Resources prefabs would hold them: the backend's level curve (the game's), the game's own web server (news feed, chat bubbles' texts, ping and
// crash log) at the address of the game's setting Constants.serverURL, the prefab "DB/SyncManager" that SyncManager loads, the title's
// news and chat-bubble managers (kept across scenes), the music manager of "Audio" with its list, the essential bundle "base" and the
// spring event's banners.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class ServiceScenes
{
	/// The news feed: one item a category (0 and 4 are not shown), JA and EN.
	const string News = "["
		+ "{\"date\":\"2026-04-01\",\"categoryIx\":1,\"titleJA\":\"春のイベント\",\"titleEN\":\"Spring event\",\"bodyJA\":\"春の虫を捕まえよう\",\"bodyEN\":\"Capture the spring insects.\"},"
		+ "{\"date\":\"2026-03-15\",\"categoryIx\":2,\"titleJA\":\"メンテナンス\",\"titleEN\":\"Maintenance\",\"bodyJA\":\"3月20日\",\"bodyEN\":\"On March 20.\"},"
		+ "{\"date\":\"2026-03-01\",\"categoryIx\":3,\"titleJA\":\"ようこそ\",\"titleEN\":\"Welcome\",\"bodyJA\":\"UNTANKED\",\"bodyEN\":\"UNTANKED is out.\"},"
		+ "{\"date\":\"2026-02-01\",\"categoryIx\":1,\"titleJA\":\"冬のイベント\",\"titleEN\":\"Winter event\",\"bodyJA\":\"終了しました\",\"bodyEN\":\"It is over.\"},"
		+ "{\"date\":\"2026-01-01\",\"categoryIx\":0,\"titleJA\":\"下書き\",\"titleEN\":\"Draft\"},"
		+ "{\"date\":\"2026-01-01\",\"categoryIx\":4,\"titleJA\":\"テスト\",\"titleEN\":\"Test\"}]";

	public static void Register()
	{
		GameSparksServer.state.levelExp = Enumerable.Range(1, Constants.maxLevel).Select(Constants.GetTotalExpEndOfLevel).ToArray(); // the backend's level curve is the game's
		CustomDBServer.Register(Constants.serverURL);
		CustomDBServer.news = News;
		// The chat bubbles: one text for always (-1 days), one for today, one that is over and one still to come.
		string today = DateTime.Today.ToString("yyyy-MM-dd");
		CustomDBServer.chatBubbles = "["
			+ "{\"txtLengthDays\":-1,\"startDate\":\"2015-07-04\",\"txtJA\":\"がんばれ！\",\"txtEN\":\"Go for it!\"},"
			+ "{\"txtLengthDays\":1,\"startDate\":\"" + today + "\",\"txtJA\":\"今日のひとこと\",\"txtEN\":\"Word of the day\"},"
			+ "{\"txtLengthDays\":30,\"startDate\":\"2015-07-04\",\"txtJA\":\"夏だ！\",\"txtEN\":\"Summer!\"},"
			+ "{\"txtLengthDays\":-1,\"startDate\":\"2100-01-01\",\"txtJA\":\"未来\",\"txtEN\":\"Future\"}]";
		Engine.RegisterPrefab("DB/SyncManager", () => new GameObject("SyncManager").AddComponent<SyncManager>().gameObject);
		// The essential bundle that the server may name (essentialBundles, assetBundleVersions "android_base"): 3 MB, so its download asks first.
		AssetBundle.Register("base", new Texture2D(64, 64) { name = "title_logo" });
		AssetBundle.sizes["base"] = 3000000;
		// The spring event's bundle (its mission pages, MenuScene) also holds the event's banners in English, which the title loads.
		AssetBundle.Register("event_spring", new[] { "", "_wide", "_pregame" }.Select(kind => (UnityEngine.Object)new Texture2D(64, 64) { name = "banner_spring_event" + kind + "_en" })
			.Prepend(Resources.Load<GameObject>("event_spring/mission_pages")).ToArray());
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name == "LoginGUI")
		{
			Scenes.Make("NewsListManager", null).AddComponent<NewsDataManager>();
			Scenes.Make("RandomChatBubbleItemListManager", null).AddComponent<RandomChatBubbleItemListManager>();
		}
		else if (scene.name == "Audio")
			Engine.BuildAwake(() =>
			{
				MusicManager music = Scenes.Make("MusicManager", null).AddComponent<MusicManager>();
				music.musicPlaylists = Enum.GetNames(typeof(Song)).Select(song => Entry(song, 60f))
					.Concat(Enum.GetNames(typeof(Jingle)).Select(jingle => Entry(jingle, 3f))).ToArray();
			});
	}

	static MusicListEntry Entry(string name, float length)
	{
		AudioClip clip = Scenes.Asset<AudioClip>(name);
		clip.length = length;
		return new MusicListEntry { name = name, clip = clip };
	}
}
