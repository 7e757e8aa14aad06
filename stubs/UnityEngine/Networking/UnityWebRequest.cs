// Part of the Unity engine stand-in: UnityEngine.Networking's UnityWebRequest. No traffic leaves the machine: an address answers with the
// asset bundle that the host registered under its last part (AssetBundle.Register), at once; any other address is not found.
using System;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		bool forBundle;
		uint version;
		internal AssetBundle assetBundle;

		public string url { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => new UnityWebRequest { url = uri, forBundle = true, version = version };
		public static UnityWebRequest Head(string uri) => new UnityWebRequest { url = uri };

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			string name = url.Substring(url.LastIndexOf('/') + 1);
			AssetBundle bundle = AssetBundle.Find(name);
			if (bundle == null) error = "HTTP/1.1 404 Not Found";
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

	public sealed class DownloadHandlerAssetBundle
	{
		public static AssetBundle GetContent(UnityWebRequest www) => www.assetBundle;
	}
}
