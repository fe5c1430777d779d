// Stand-in for the Chartboost 6.x SDK (ChartboostSDK): rewarded videos per location; none is cached until a host/test call makes one available.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
	public enum CBImpressionError { Internal, InternetUnavailable, NetworkFailure, NoAdFound, ImpressionAlreadyVisible }

	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		private readonly string name;
		public CBLocation(string name) { this.name = name; }
		public override string ToString() { return name; }
	}

	public class Chartboost : MonoBehaviour
	{
		public static event Action<bool> didInitialize;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;

		// Host-facing: how Tick ends a showing video (true = watched to the end); null = the host calls EndRewardedVideo.
		public static bool? AutoComplete;

		private static HashSet<string> cached = new HashSet<string>();
		private static CBLocation showing;

		public static bool hasRewardedVideo(CBLocation location)
		{
			return cached.Contains(location.ToString());
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			cached.Add(location.ToString());
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (showing != null || !cached.Remove(location.ToString()))
			{
				CBImpressionError error = showing != null ? CBImpressionError.ImpressionAlreadyVisible : CBImpressionError.NoAdFound;
				if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, error);
				return;
			}
			showing = location;
			Debug.Log("Chartboost: rewarded video shown: " + location);
		}

		// Caching policy only: the stand-in has no interstitials and caches videos when asked.
		public static void setShouldRequestInterstitialsInFirstSession(bool shouldRequest) { }
		public static void setShouldPrefetchVideoContent(bool shouldPrefetch) { }

		// Host-facing: the SDK finished starting (raises didInitialize).
		public static void CompleteInitialization(bool status)
		{
			if (didInitialize != null) didInitialize(status);
		}

		// Host-facing: the showing video ends; completed = complete then dismiss, otherwise close.
		public static void EndRewardedVideo(bool completed)
		{
			if (showing == null) return;
			CBLocation location = showing;
			showing = null;
			Debug.Log("Chartboost: rewarded video " + (completed ? "completed" : "closed") + ": " + location);
			if (completed)
			{
				if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, 1);
				if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
			}
			else if (didCloseRewardedVideo != null) didCloseRewardedVideo(location);
		}

		// Host-facing, once per frame: a showing video ends with AutoComplete (if set).
		public static void Tick()
		{
			if (showing != null && AutoComplete.HasValue) EndRewardedVideo(AutoComplete.Value);
		}

		// Host-facing: back to the start-up state (no handlers, nothing cached), between in-process runs.
		public static void Reset()
		{
			didInitialize = null;
			didCloseRewardedVideo = null;
			didCompleteRewardedVideo = null;
			didDismissRewardedVideo = null;
			didFailToLoadRewardedVideo = null;
			AutoComplete = null;
			cached.Clear();
			showing = null;
		}
	}
}
