// Stand-in for Unity Ads (UnityEngine.Advertisements): no ad is shown. Every ad answers not watched (Skipped), unless a test's own
// call sets the next answer.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		/// What the next ad answers; only a test sets it, and it goes back to Skipped once answered.
		public static ShowResult nextResult = ShowResult.Skipped;

		public static bool IsReady(string placementId) => true;

		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = nextResult;
			nextResult = ShowResult.Skipped;
			options?.resultCallback?.Invoke(result);
		}
	}
}
