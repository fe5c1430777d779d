/*
 * Shows rewarded video ads by rotating through a shuffled list of providers, freezing time and
 * setting the ad-showing audio flag while one plays. ShowAd picks the next ready provider and
 * stores three caller callbacks; provider events, or the Unity Ads result passed on through
 * Update, then end the pause and invoke success, skip or fail before all three are cleared. Start
 * must run before ShowAd, since it builds the provider list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;

public class CLadManager : MonoBehaviour
{
	public delegate void AdResultAction();

	public enum e_adLocation
	{
		EndGame = 0,
		Continue,
		Refuel,
		Repair
	};

	private enum e_adProvider
	{
		UnityAds = 0,
		Vungle,
		Chartboost
	};

	private bool vungleEnabled;

	private bool unityAdsEnabled = true;
	private bool chartboostEnabled = true;

	/// <summary>
	/// Rotation order; a provider listed twice is tried twice per cycle.
	/// </summary>
	private List<e_adProvider> adProviders;
	/// <summary>
	/// Persists between ShowAd calls, so each call resumes where the last one left off.
	/// </summary>
	private int nextAdProviderIndex;
	public GameObject prefab_chartBoost;
	private AdResultAction successCallback;
	private AdResultAction skipCallback;
	private AdResultAction failCallback;

	private GameObject chartBoost;
	private bool vungleInitialised;
	private bool adInProgress;
	/// <summary>
	/// These two hand the Unity Ads result from its callback over to Update, which handles it.
	/// </summary>
	private bool waitingForUnityAdResult;
	private bool gotUnityAdResult;
	private ShowResult unityAdResult;

	private float oldTimeScale;

	public void Start()
	{
		adProviders = new List<e_adProvider>( 5 );

		if( chartboostEnabled )
		{
			Debug.Log( "Instantiating ChartBoost Prefab" );
			chartBoost = (GameObject)Instantiate( prefab_chartBoost );

			//Setting the callbacks needed when making a rewardedVideo call.
			ChartboostSDK.Chartboost.didInitialize += didInitialise_ChartBoost;
			ChartboostSDK.Chartboost.didCloseRewardedVideo += didCloseRewardedVideo_ChartBoost;
			ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo_ChartBoost;
			ChartboostSDK.Chartboost.didDismissRewardedVideo += didDismissRewardedVideo_ChartBoost;
			ChartboostSDK.Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo_ChartBoost;

			adProviders.Add( e_adProvider.Chartboost );
		}

		if( unityAdsEnabled )
		{
			if( Advertisement.isSupported )
			{
				if( !Advertisement.isInitialized )
				{
					string gameId = "UNITY_ADS_GAME_ID";
					Debug.Log( "Initialising Unity Ads" );
					Advertisement.Initialize( gameId, false );
					
					// Added only when this call initialises the SDK, and added twice, so with
					// Chartboost also enabled Unity Ads gets two of three turns per rotation.
					adProviders.Add( e_adProvider.UnityAds );
					adProviders.Add( e_adProvider.UnityAds );
				}
			}
		}

		if( adProviders.Count > 1 )
		{
			// Sorting by a fresh random key for each element shuffles the order.
			adProviders = adProviders.OrderBy( x => Random.value ).ToList();
		}

		adInProgress = false;
		waitingForUnityAdResult = false;
		gotUnityAdResult = false;
	}

	void Update()
	{
		// Processes the stored result only while a Unity ad is awaited.
		if( waitingForUnityAdResult && gotUnityAdResult )
		{
			waitingForUnityAdResult = false;
			gotUnityAdResult = false;
			handleAdResult_UnityAds2( unityAdResult );
		}
	}

	void OnApplicationPause( bool pauseStatus )
	{
	}

	private void setAdInProgress( bool _adInProgress )
	{
		// Acts only on a change of state, so a repeated true keeps the first saved time scale and
		// a repeated false does nothing.
		if( !adInProgress && _adInProgress )
		{
			GameManager.GetInstance().Audio_SetAdShowing( true );

			oldTimeScale = Time.timeScale;
			Time.timeScale = 0.0f;

			adInProgress = true;
		}
		else if( adInProgress && !_adInProgress )
		{
			GameManager.GetInstance().Audio_SetAdShowing( false );

			Time.timeScale = oldTimeScale;

			adInProgress = false;
		}
	}

	public bool IsAdInProgress()
	{
		return adInProgress;
	}

	private string stringForLocation( e_adLocation adLocation )
	{
		// Maps each location to its Unity Ads placement name; any other value falls back to the
		// generic rewarded placement.
		switch( adLocation )
		{
		case e_adLocation.EndGame: return "endGame";
		case e_adLocation.Continue: return "continue";
		case e_adLocation.Refuel: return "refuel";
		case e_adLocation.Repair: return "repair";
		default: return "rewardedVideo";
		}
	}

	private bool isAdReady( e_adProvider adProvider, e_adLocation location )
	{
		// A disabled component reports no ad ready, so ShowAd then returns false.
		if( !enabled )
		{
			return false;
		}

		switch( adProvider )
		{
		case e_adProvider.UnityAds:
			Debug.Log( "UnityAds: IsReady=" + Advertisement.IsReady( stringForLocation( location ) ) );
			return Advertisement.IsReady( stringForLocation( location ) );

		case e_adProvider.Vungle:
			return false;

		case e_adProvider.Chartboost:
			Debug.Log( "ChartBoost: hasRewardedVideo=" + ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default) );
			// Chartboost ignores the requested location and checks its default one.
			return ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default);
		}

		return false;
	}

	public bool ShowAd( e_adLocation location, AdResultAction _successCallback, AdResultAction _skipCallback, AdResultAction _failCallback )
	{
		bool adShown = false;
		// Tries each list slot at most once per call, starting at the saved index and wrapping:
		// with UnityAds, Chartboost, UnityAds and index 1 it tries Chartboost, then UnityAds at 2,
		// then UnityAds at 0. Returns false with no providers or none ready.
		for( int i = 0; i < adProviders.Count && !adShown; i++ )
		{
			e_adProvider adProvider = adProviders[nextAdProviderIndex++];
			if( nextAdProviderIndex >= adProviders.Count ) nextAdProviderIndex = 0;

			if( isAdReady( adProvider, location ) )
			{
				// Callbacks are stored only once a ready provider is found, replacing any earlier
				// ones.
				successCallback = _successCallback;
				skipCallback = _skipCallback;
				failCallback = _failCallback;

				switch( adProvider )
				{
				case e_adProvider.UnityAds:
					Debug.Log( "UnityAds: calling Show" );
					ShowOptions so = new ShowOptions();
					so.resultCallback = handleAdResult_UnityAds;
					setAdInProgress( true );
					// Marked as awaited before Show, so a result that arrives during Show is still
					// picked up in Update.
					waitingForUnityAdResult = true;
					gotUnityAdResult = false;
					Advertisement.Show( stringForLocation( location ), so );
					adShown = true;
					break;

				case e_adProvider.Vungle:
					Debug.Log( "Vungle: calling playAd" );
					Dictionary<string, object> options = new Dictionary<string, object>();
					options["incentivized"] = true;
					options["immersive"] = true;
					setAdInProgress( true );
					adShown = false;
					break;

				case e_adProvider.Chartboost:
					Debug.Log( "ChartBoost: showRewardedVideo" );
					setAdInProgress(true);
					ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
					adShown = true;
					break;
				}
			}
			else
			{
				Debug.Log( "" + adProvider.ToString() + " says no ad is ready" );
			}
		}

		return adShown;
	}

	private void clearCallbacks()
	{
		successCallback = null;
		skipCallback = null;
		failCallback = null;
	}
	
	private void handleAdResult_UnityAds( ShowResult result )
	{
		Debug.Log( "=====DBG0=====" );
		// Only records the result; Update does the handling on its next frame.
		unityAdResult = result;
		gotUnityAdResult = true;
	}
	
	private void handleAdResult_UnityAds2( ShowResult result )
	{
		Debug.Log( "=====DBG1=====" );
		Debug.Log( "handleAdResult_UnityAds: " + result.ToString() );
		Debug.Log( "=====DBG2=====" );
		// Restores time and audio before the callback runs, so callbacks see the normal time
		// scale.
		setAdInProgress( false );
		Debug.Log( "=====DBG3=====" );
		switch( result )
		{
		case ShowResult.Finished:	callSuccessCallback(); Debug.Log( "=====DBG4=====" ); break;
		case ShowResult.Skipped:	callSkipCallback(); Debug.Log( "=====DBG5=====" ); break;
		// Failed and any unrecognised result both call the fail callback.
		case ShowResult.Failed:		
		default:					callFailCallback(); Debug.Log( "=====DBG6=====" ); break;
		}

		Debug.Log( "=====DBG7=====" );
	}

	private void didInitialise_ChartBoost( bool status )
	{
		Debug.Log("didInitialise_ChartBoost: " + status);

		// Silently cache an interstitial in the first session.
		ChartboostSDK.Chartboost.setShouldRequestInterstitialsInFirstSession(true);

		// Cache an interstitial video.
		ChartboostSDK.Chartboost.setShouldPrefetchVideoContent(true);

		// Cache a rewarded video.
		ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
	}
	
	private void didCloseRewardedVideo_ChartBoost( ChartboostSDK.CBLocation location )
	{
		Debug.Log("didCloseRewardedVideo_ChartBoost: " + location);
		// A closed Chartboost video goes to the skip callback.
		setAdInProgress(false);
		callSkipCallback();
	}
	
	private void didCompleteRewardedVideo_ChartBoost( ChartboostSDK.CBLocation location, int reward )
	{
		// Only logs; the success callback runs from the dismiss event.
		Debug.Log("didCompleteRewardedVideo_ChartBoost: " + location + " reward=" + reward);
	}
	
	private void didDismissRewardedVideo_ChartBoost( ChartboostSDK.CBLocation location )
	{
		Debug.Log("didDismissRewardedVideo_ChartBoost: " + location);
		// A dismissed Chartboost video goes to the success callback.
		setAdInProgress(false);
		callSuccessCallback();
	}
	
	private void didFailToLoadRewardedVideo_ChartBoost( ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error )
	{
		Debug.Log("didFailToLoadRewardedVideo_ChartBoost: " + location + " error=" + error );
		setAdInProgress(false);
		callFailCallback();
	}

	private void callSuccessCallback()
	{
		// Each stored callback runs at most once, because all three are cleared after any outcome
		// and a later provider event then finds nothing to call.
		if( successCallback != null )
		{
			Debug.Log( "Calling SUCCESS callback" );
			successCallback();
		}
		clearCallbacks();
	}
	
	private void callSkipCallback()
	{
		if( skipCallback != null )
		{
			Debug.Log( "Calling SKIP callback" );
			skipCallback();
		}
		clearCallbacks();
	}

	private void callFailCallback()
	{
		if( failCallback != null )
		{
			Debug.Log( "Calling FAIL callback" );
			failCallback();
		}
		clearCallbacks();
	}
}
