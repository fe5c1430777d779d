// Stand-in for the Unity Ads service (UnityEngine.Advertisements, 1.x/2.x form): an ad is ready once the service is
// initialised, none is showing and the device is online; a shown ad ends with the host-given result through the caller's callback.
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
		private static bool isShowing;
		private static Action<ShowResult> shownCallback;

		// The host plays a platform the service supports.
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }

		// Host-facing: the result Tick delivers for a showing ad.
		public static ShowResult AutoResult = ShowResult.Finished;

		public static void Initialize(string appId, bool testMode)
		{
			isInitialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return isInitialized && !isShowing && Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			Action<ShowResult> callback = options != null ? options.resultCallback : null;
			if (!IsReady(placementId))
			{
				Debug.Log("Ad not ready: " + placementId);
				if (callback != null) callback(ShowResult.Failed);
				return;
			}
			isShowing = true;
			shownCallback = callback;
			Debug.Log("Ad shown: " + placementId);
		}

		// Host-facing, once per frame: an ad shown earlier ends with AutoResult, through its callback.
		public static void Tick()
		{
			if (!isShowing) return;
			Action<ShowResult> callback = shownCallback;
			isShowing = false;
			shownCallback = null;
			Debug.Log("Ad result: " + AutoResult);
			if (callback != null) callback(AutoResult);
		}

		// Host-facing: back to the start-up state, between in-process runs.
		public static void Reset()
		{
			isInitialized = false;
			isShowing = false;
			shownCallback = null;
			AutoResult = ShowResult.Finished;
		}
	}
}
