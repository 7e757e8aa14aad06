// Part of the Unity engine stand-in: UnityEngine.Networking's UnityWebRequest. No traffic leaves the machine: an address answers with the
// asset bundle that the host registered under its last part (AssetBundle.Register), or a GET with the text that the in-process
// server registered for that address (UnityWebRequest.servers), at once; any other address is not found.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		/// The in-process servers: the text each address answers a GET with.
		public static readonly Dictionary<string, Func<string>> servers = new Dictionary<string, Func<string>>();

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
			else if (forBundle) { assetBundle = bundle; Caching.Add(name, version); }
			isDone = true;
			var op = new UnityWebRequestAsyncOperation();
			op.Finish();
			return op;
		}

		public AsyncOperation Send() => SendWebRequest();

		public string GetResponseHeader(string name) => error == null && name == "Content-Length" ? "0" : null;
		public void Abort() { }
		public void Dispose() { }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class DownloadHandler
	{
		public string text { get; internal set; }
	}

	public sealed class DownloadHandlerAssetBundle
	{
		public static AssetBundle GetContent(UnityWebRequest www) => www.assetBundle;
	}
}
