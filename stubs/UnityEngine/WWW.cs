// Part of the Unity engine stand-in: WWW. No traffic leaves the machine: a GET is answered by the in-process server that the host
// registered for the address (UnityWebRequest.servers), a POST by the one registered for it in WWW.formServers, which gets the form's
// fields; the query (after '?') is not part of the address. The answer is there on the next frame; any other address, or any address
// while Application.internetReachability is NotReachable, is an error.
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		/// The in-process servers of POSTs: the text each address answers the form's fields with.
		public static readonly Dictionary<string, Func<Dictionary<string, string>, string>> formServers = new Dictionary<string, Func<Dictionary<string, string>, string>>();

		public string url { get; }
		public string text { get; }
		public string error { get; }
		public bool isDone => true;
		public float progress => 1f;
		public override bool keepWaiting => false;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			int query = url.IndexOf('?');
			string address = query < 0 ? url : url.Substring(0, query);
			if (Application.internetReachability == NetworkReachability.NotReachable) error = "Cannot connect to destination host";
			else if (form == null && UnityWebRequest.servers.TryGetValue(address, out Func<string> server)) text = server();
			else if (form != null && formServers.TryGetValue(address, out Func<Dictionary<string, string>, string> formServer)) text = formServer(form.fields);
			else error = "Cannot resolve destination host";
			if (text == null && error == null) error = "500 Internal Server Error";
			text = text ?? "";
		}

		public void Dispose() { }
	}
}
