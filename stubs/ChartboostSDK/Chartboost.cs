// Stand-in for the Chartboost 6.x SDK (ChartboostSDK): the SDK object (the Chartboost component of the game's prefab)
// initialises when it starts; a cached rewarded video shows while online and ends on the next frame as the host says.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { NoAdFound, ImpressionAlreadyVisible }

	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		private readonly string name;
		private CBLocation(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public class Chartboost : MonoBehaviour
	{
		public static event Action<bool> didInitialize;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

		// Host-facing: how Tick ends a showing video: true = watched to the end, false = closed early.
		public static bool AutoComplete = true;

		private static readonly HashSet<CBLocation> cached = new HashSet<CBLocation>();
		private static CBLocation showing;

		void Start()
		{
			Debug.Log("Chartboost: initialised");
			if (didInitialize != null) didInitialize(true);
		}

		public static bool hasRewardedVideo(CBLocation location)
		{
			return cached.Contains(location) && Application.internetReachability != NetworkReachability.NotReachable;
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			cached.Add(location);
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (showing != null || !hasRewardedVideo(location))
			{
				if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, showing != null ? CBImpressionError.ImpressionAlreadyVisible : CBImpressionError.NoAdFound);
				return;
			}
			cached.Remove(location);
			showing = location;
			Debug.Log("Chartboost: rewarded video shown: " + location);
		}

		// The stand-in has no interstitials and prefetches nothing; videos are cached when asked.
		public static void setShouldRequestInterstitialsInFirstSession(bool shouldRequest) { }
		public static void setShouldPrefetchVideoContent(bool shouldPrefetch) { }

		// Host-facing, once per frame: a showing video ends; completed = complete then dismiss, otherwise close. As the
		// SDK's default auto-caching does, the next video for the location is cached at once.
		public static void Tick()
		{
			if (showing == null) return;
			CBLocation location = showing;
			showing = null;
			cached.Add(location);
			Debug.Log("Chartboost: rewarded video " + (AutoComplete ? "completed" : "closed") + ": " + location);
			if (AutoComplete)
			{
				if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 1);
				if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
			}
			else if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
		}

		// Host-facing: back to the start-up state (no handlers, nothing cached), between in-process runs.
		public static void Reset()
		{
			didInitialize = null;
			didCloseRewardedVideo = null;
			didCompleteRewardedVideo = null;
			didDismissRewardedVideo = null;
			didFailToLoadRewardedVideo = null;
			AutoComplete = true;
			cached.Clear();
			showing = null;
		}
	}
}
