// Part of the Unity engine stand-in: UnityEngine.Networking's UnityWebRequest. No traffic leaves the machine: an address answers with the
// asset bundle that the host registered under its last part (AssetBundle.Register), or a GET with the text that the in-process
// server registered for that address (UnityWebRequest.servers), at once; any other address is not found. A HEAD gives the bundle's
// size (AssetBundle.sizes); a bundle that is not cached in that version downloads over the frames at `bytesPerSecond`, reporting its
// progress, and is recorded in `downloads`; `stallNext` (set only by a test's own call) makes the next downloads hang.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		/// The in-process servers: the text each address answers a GET with.
		public static readonly Dictionary<string, Func<string>> servers = new Dictionary<string, Func<string>>();
		/// The bytes a second of game time that a bundle downloads at.
		public static long bytesPerSecond = 1000000;
		/// How many of the next bundle downloads hang without finishing.
		public static int stallNext;
		/// The bundles downloaded (not read from the cache), in order.
		public static readonly List<string> downloads = new List<string>();

		bool forBundle, forText;
		uint version;
		internal AssetBundle assetBundle;

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }
		public bool isNetworkError => false;
		public bool isHttpError => error != null;
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();

		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => new UnityWebRequest { url = uri, forBundle = true, version = version };
		public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, forText = true };
		public static UnityWebRequest Head(string uri) => new UnityWebRequest { url = uri };

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			string name = url.Substring(url.LastIndexOf('/') + 1);
			AssetBundle bundle = forText ? null : AssetBundle.Find(name);
			if (forText && servers.TryGetValue(url, out Func<string> server)) downloadHandler.text = server();
			else if (bundle == null) error = "HTTP/1.1 404 Not Found";
			else if (forBundle && !Caching.Has(name, version))
			{
				downloads.Add(name);
				bool stalled = stallNext > 0;
				if (stalled) stallNext--;
				var download = new UnityWebRequestAsyncOperation();
				download.Download(Size(name) / (float)bytesPerSecond, stalled, () => { assetBundle = bundle; Caching.Add(name, version); isDone = true; });
				return download;
			}
			else if (forBundle) assetBundle = bundle;
			isDone = true;
			var op = new UnityWebRequestAsyncOperation();
			op.Finish();
			return op;
		}

		static long Size(string bundleName) => AssetBundle.sizes.TryGetValue(bundleName, out long size) ? size : 0;

		public AsyncOperation Send() => SendWebRequest();

		public string GetResponseHeader(string name) => error == null && name == "Content-Length" ? Size(url.Substring(url.LastIndexOf('/') + 1)).ToString() : null;
		public void Abort() { }
		public void Dispose() { }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		float start, seconds;
		bool stalled;
		Action onDone;

		internal void Download(float seconds, bool stalled, Action onDone)
		{
			start = Time.unscaledTime; this.seconds = seconds; this.stalled = stalled; this.onDone = onDone;
			Advance();
		}

		public override bool isDone { get { Advance(); return base.isDone; } }
		public override float progress { get { Advance(); return base.progress; } }

		/// A download's progress follows the time since it started; a stalled one stops halfway.
		void Advance()
		{
			if (onDone == null) return;
			float done = seconds <= 0f ? 1f : (Time.unscaledTime - start) / seconds;
			if (stalled) done = Mathf.Min(done, 0.5f);
			if (done < 1f) { base.progress = done; return; }
			Action finish = onDone;
			onDone = null;
			finish();
			Finish();
		}
	}

	public class DownloadHandler
	{
		public string text { get; internal set; }
	}

	public sealed class DownloadHandlerAssetBundle
	{
		public static AssetBundle GetContent(UnityWebRequest www) => www.assetBundle;
	}
}
