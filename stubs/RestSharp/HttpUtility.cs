// Stand-in for RestSharp.Contrib's HttpUtility: handed on to .NET's WebUtility.
using System.Net;

namespace RestSharp.Contrib
{
	public static class HttpUtility
	{
		public static string HtmlDecode(string s) => WebUtility.HtmlDecode(s);
	}
}
