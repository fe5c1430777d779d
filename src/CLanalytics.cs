/*
 * Reports gameplay, tutorial, monetisation, ad and rating events to Unity Analytics as custom
 * events. Each Record method builds a fresh dictionary of named properties from its arguments, and
 * in RecordGameStart also from engine settings and the CLsaveData singleton, then passes it with a
 * fixed event name to Analytics.CustomEvent. The methods keep no state between calls, so they can
 * be called in any order and any number of times. Enum arguments are sent as their member names,
 * and the event names share the same leading text.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class CLanalytics : MonoBehaviour
{
    /// <summary>
    /// Sent by member name through ToString in RecordContinueOutcome, so renaming a member changes
    /// the recorded value.
    /// </summary>
    public enum ContinueOutcome
    {
        Quit,
        Free_AdsDisabled,
        Coins,
        WatchAd,    //You get a prompt to watch an ad
        WatchAd_Skip,   
        WatchAd_Fail,
        WatchAd_NoAds
    }

    /// <summary>
    /// Sent by member name as the Ad View Reason property of RecordAdView and RecordAdNotAvailable.
    /// </summary>
    public enum AdViewReason
    {
        Compulsory,
        Continue,
        Refuel,
        Repair
    }

    private const string eventNamePrefix = "LIVE2_";
    
    /// <summary>
    /// Sends the event with an empty property dictionary.
    /// </summary>
    public void RecordTutorialStart()
    {
        string eventName = "LIVE2_TutorialStart";

        Dictionary<string, object> properties = new Dictionary<string, object>();

        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// Completed and Crashed send the same Score and Control Method properties and differ only in
    /// the event name.
    /// </summary>
    public void RecordTutorialOutcome_Completed(int score, CLsaveData.e_controlMethod controlMethod)
    {
        string eventName = "LIVE2_TutorialEnd_Completed";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        // Dictionary.Add throws ArgumentException on a repeated key, so every property name within
        // one event must be distinct.
        properties.Add("Score", score);
        properties.Add("Control Method", controlMethod.ToString());

        Analytics.CustomEvent(eventName, properties);
    }

    public void RecordTutorialOutcome_Crash(int score, CLsaveData.e_controlMethod controlMethod)
    {
        string eventName = "LIVE2_TutorialEnd_Crashed";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Score", score);
        properties.Add("Control Method", controlMethod.ToString());

        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// Sends the given tutorialFails count together with the control method's member name.
    /// </summary>
    public void RecordTutorialSkip(int tutorialFails, CLsaveData.e_controlMethod controlMethod)
    {
        string eventName = "LIVE2_TutorialSkipped";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Tutorial Fails", tutorialFails);
        properties.Add("Control Method", controlMethod.ToString());

        Analytics.CustomEvent(eventName, properties);
    }

    public void RecordContinueOutcome(int continueNum, ContinueOutcome continueOutcome)
    {
        // The continue number becomes part of the event name, so continueNum 2 sends
        // LIVE2_Continue_2 and each index is tracked as a separate event carrying only the
        // outcome.
        string eventName = "LIVE2_Continue_" + continueNum;

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Continue Outcome", continueOutcome.ToString());

        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// Snapshots display, performance and user settings at the moment of the call, together with
    /// the given groundType.
    /// </summary>
    public void RecordGameStart(string groundType)
    {
        string eventName = "LIVE2_Start";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Target Framerate", Application.targetFrameRate);
        // Instantaneous rate from the last frame only: an unscaled delta of 0.02 s gives 50, and a
        // zero delta gives float infinity rather than an exception.
        properties.Add("Framerate", 1.0f / Time.unscaledDeltaTime);
        // Quality level followed by an anti-aliasing flag: level 3 with antiAliasing 0 gives
        // 3_NOAA, while any nonzero antiAliasing gives 3_AA.
        properties.Add("Quality Setting", string.Empty + QualitySettings.GetQualityLevel() + (QualitySettings.antiAliasing == 0 ? "_NOAA" : "_AA"));
        properties.Add("Screen Width", Screen.width);
        properties.Add("Screen Height", Screen.height);
        properties.Add("Screen dpi", Screen.dpi);
        // These three read the CLsaveData singleton, which GetInstance must return at this point,
        // and send its flags as On or Off.
        properties.Add("Battery Saver", CLsaveData.GetInstance().batterySaverEnabled ? "On" : "Off");
        properties.Add("Sound", CLsaveData.GetInstance().soundEnabled ? "On" : "Off");
        properties.Add("Notifications", CLsaveData.GetInstance().notificationsEnabled ? "On" : "Off");
        properties.Add("Ground Type", groundType);

        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// Every argument is copied into its own property without checks or arithmetic; the control
    /// method goes by member name.
    /// </summary>
    public void RecordEndResult(int numContinuesUsed, int score, int coinsCollected, int passengersCollected, int passengersDroppedOff, int passengersDisappointed, string trainName, int maxPassengers, float gameDuration, CLsaveData.e_controlMethod controlMethod)
    {
        string eventName = "LIVE2_End";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Num Continues Used", numContinuesUsed);
        properties.Add("Score", score);
        properties.Add("Coins Collected", coinsCollected);
        properties.Add("Passengers Collected", passengersCollected);
        properties.Add("Passengers Dropped Off", passengersDroppedOff);
        properties.Add("Passengers Disappointed", passengersDisappointed);
        properties.Add("Train Name", trainName);
        properties.Add("Train Max Passengers", maxPassengers);
        properties.Add("Game Duration", gameDuration);
        properties.Add("Control Method", controlMethod.ToString());

        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// Records one unlock along with lifetime totals that the caller passes in.
    /// </summary>
    public void RecordUnlock(int unlockID, string unlockName, int totalGamesPlayed, int totalGameTime, int totalDistanceTravelled, int bestScore)
    {
        string eventName = "LIVE2_Unlock";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Unlock ID", unlockID);
        properties.Add("Unlock Name", unlockName);
        properties.Add("Total Games Played", totalGamesPlayed);
        properties.Add("Total Game Time", totalGameTime);
        properties.Add("Total Distance Travelled", totalDistanceTravelled);
        properties.Add("Best Score", bestScore);

        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// Sends per-purchase counts alongside lifetime totals; the total is sent as given and is not
    /// derived here from the Sale and FP values.
    /// </summary>
    public void RecordPurchase(int coinDoublersPurchased, int coinTriplersPurchased, int disableAdsPurchased, int coinsPurchasedSale, int coinsPurchasedFP, int lifetimeCoinsPurchasedSale, int lifetimeCoinsPurchasedFP, int lifetimeCoinsPurchasedTotal, int lifetimeCoinsCollected)
    {
        string eventName = "LIVE2_Purchase";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Coin Doublers Purchased", coinDoublersPurchased);
        properties.Add("Coin Triplers Purchased", coinTriplersPurchased);
        properties.Add("Disable Ads Purchased", disableAdsPurchased);
        properties.Add("Coins Purchased (Sale)", coinsPurchasedSale);
        properties.Add("Coins Purchased (FP)", coinsPurchasedFP);
        properties.Add("Lifetime Coins Purchased (Sale)", lifetimeCoinsPurchasedSale);
        properties.Add("Lifetime Coins Purchased (FP)", lifetimeCoinsPurchasedFP);
        properties.Add("Lifetime Coins Purchased (Total)", lifetimeCoinsPurchasedTotal);
        properties.Add("Lifetime Coins Collected", lifetimeCoinsCollected);

        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// Sends the coin cost, purchase type, item and lifetime coins spent for one spend.
    /// </summary>
    public void RecordSpend(int coinsSpent, string purchaseType, string itemPurchased, int lifetimeCoinsSpent)
    {
        string eventName = "LIVE2_Spend";

        
        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Coins Spent", coinsSpent);
        properties.Add("Purchase Type", purchaseType);
        properties.Add("Item Purchased", itemPurchased);
        properties.Add("Lifetime Coins Spent", lifetimeCoinsSpent); 
        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// RecordAdView and RecordAdNotAvailable send the same property and differ only in the event
    /// name.
    /// </summary>
    public void RecordAdView(AdViewReason adViewReason)
    {
        string eventName = "LIVE2_AdView";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Ad View Reason", adViewReason.ToString());

        Analytics.CustomEvent(eventName, properties);
    }

    public void RecordAdNotAvailable(AdViewReason adViewReason)
    {
        string eventName = "LIVE2_AdNotAvailable";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Ad View Reason", adViewReason.ToString());

        Analytics.CustomEvent(eventName, properties);
    }

    /// <summary>
    /// Stars is sent as a number, and the rating status is sent by member name under Summary.
    /// </summary>
    public void RecordRating(int stars, CLsaveData.e_ratingStatus ratingStatus)
    {
        string eventName = "LIVE2_Rating";

        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties.Add("Stars", stars);
        properties.Add("Summary", ratingStatus.ToString());

        Analytics.CustomEvent(eventName, properties);
    }

    public void RecordPageOpen()
    {

    }
}
