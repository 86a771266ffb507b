// Stand-in for Unity Ads (UnityEngine.Advertisements): a placeholder rewarded ad that is always
// ready and plays to its end at once. No ad service is reached. Written for this project.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool IsReady(string placementId) { return true; }

		public static void Show(string placementId, ShowOptions options)
		{
			Engine.log("[ad] placeholder '" + placementId + "' played to its end");
			options?.resultCallback?.Invoke(ShowResult.Finished);
		}
	}
}
