/*
 * A MonoBehaviour singleton on the "Game Manager" object that hands Unity's Start and Update
 * callbacks to Game. It also folds four separate flags into one AudioListener pause and volume
 * state, and turns an unlock ID into a newly owned, current train. A third job is to throttle
 * reloads of friends' scores through the CLgameCenterManager on the same object. Inspector fields
 * hold testing switches, rating thresholds, data tables and the UI canvas scaler; the private
 * fields hold the audio flags and the time of the last score reload.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.Advertisements;


public class GameManager : MonoBehaviour {
    
	[Header("Testing")] public bool forceStart = true;
	public bool fastStart;
	public bool infiniteContinues;
	public bool alwaysGetFreeGift;
	public bool alwaysGetFreeSpin;
    public int  forceStartGroundType;
    public bool showFakeFriendsScores;

	[Header("Constants")]
	public bool enableScreenShotSharing;
	public string shareURL = "http://www.game-share.example";
	public string iosAppID = "123456789";
	public int ratingMinTotalDistance = 1000;
	public int ratingMinBestScore     =  100;
	public int ratingMinScore         =   80;
	public int ratingMinGames         =   10;
    [HideInInspector] public int buildNum;
	
	[Header("Data")]
	public TrainTypes          trainTypes;
	public CharacterTypes      characterTypes;
	public CLlongTermObjectives longTermObjectives;
	public CLfreeGifts         freeGifts;
	
	[Header("UI")]
	public CanvasScaler        uiCanvasScaler;

    private bool               soundEnabled = true;
    private float              timeLastLoadedFriendsScores;
    private bool               adShowing;
    private bool               hasFocus = true;
    private bool               gamePaused;

    public enum e_language {
        English,
        French,
        Italian,
        German,
        Spanish,
        Portuguese,
        Russian,
        Chinese_Simplified,
        Chinese_Traditional,
        Japanese,
        Korean
    };

    private static GameManager _instance = null;
    /// <summary>
    /// On the first call this finds the scene object named exactly "Game Manager", takes its
    /// GameManager component and caches it. Later calls return the cached component. A precondition
    /// is that such an object exists when the first call is made.
    /// </summary>
    public  static GameManager GetInstance() {
        if (_instance == null) {
            _instance = (GameObject.Find("Game Manager")).GetComponent<GameManager>();
        }
        return _instance;
    }

    /// <summary>
    /// Game has no Unity callbacks of its own here, so these two methods are what drive Game._Start
    /// once and Game._Update every frame.
    /// </summary>
    void Start() {
        Game.GetInstance()._Start();
    }
    
    void Update() {
        Game.GetInstance()._Update();
    }
    
	void OnApplicationPause(bool paused) {
		Debug.Log("OnApplicationPause: "+paused);
	}

	void OnApplicationFocus(bool focused) {
        Debug.Log("OnApplicationFocus: "+focused);
        // Losing focus pauses the listener through the shared audio state, and regaining focus
        // resumes it only if no other pause flag is set.
        Audio_SetApplicationFocus(focused);
    }

    public float GetGameDeltaTime() {
        // This is scaled time, so it slows or stops with Time.timeScale.
        return Time.deltaTime;
    }

    public float GetUIDeltaTime() {
        // This is unscaled time, so UI keeps moving even when game time is scaled down to zero.
        return Time.unscaledDeltaTime;
    }
    
    void setAudioListenerState()
    {
        // If any one of paused, ad showing or unfocused holds, the listener is paused. Volume is
        // only set when none of them hold, so a sound toggle made during an ad takes effect once
        // the ad ends.
        if (gamePaused || adShowing || !hasFocus) {
            AudioListener.pause = true;
        }
        else {
            AudioListener.volume = (soundEnabled) ? 1.0f : 0.0f;
            AudioListener.pause = false;
        }
    }
    
    public void Audio_SetApplicationFocus(bool _hasFocus)
    {
        // Each Audio_ setter stores its own flag and then recomputes the whole state, so the flags
        // can be changed in any order.
        hasFocus = _hasFocus;
        setAudioListenerState();
    }
    
    public void Audio_SetAdShowing(bool _adShowing)
    {
        adShowing = _adShowing;
        setAudioListenerState();
    }

    public void Audio_SetSoundEnabledByPlayer(bool _soundEnabled)
    {
        soundEnabled = _soundEnabled;
        setAudioListenerState();
    }

    public void Audio_SetGamePaused(bool _gamePaused)
    {
        gamePaused = _gamePaused;
        setAudioListenerState();
    }

    public void handleUnlocked(int unlockedID)
    {
        // An unlock ID that groundList already holds counts as processed, which stops the same
        // unlock from adding a second owned train.
        if (Game.GetInstance().groundList.ContainsGroundWithUnlockID(unlockedID))
        {
            // The unlocking has already been processed and added to the list
            return;
        }

        // Unlocked train types
        int trainTypeID = trainTypes.GetTrainIDFromUnlockID(unlockedID);
        // A negative result means the unlock ID maps to no train type, in which case nothing
        // happens.
        if (trainTypeID >= 0)
        {
            Debug.Log("Just unlocked new train type "+trainTypeID+" (unlockID "+unlockedID+")");
            TrainTypes.TrainType newTrainType = trainTypes.GetTrainType(trainTypeID);
            CLsaveData sd = CLsaveData.GetInstance();
            CLsaveData.OwnedTrain newOwnedTrain = sd.AddOwnedTrain(newTrainType);
            // The new train becomes the current one at once.
            sd.SetCurrentTrain(newOwnedTrain);
        }
    }
    
    public void ConsiderReloadingFriendsScores()
    {
        CLsaveData sd = CLsaveData.GetInstance();

        // Reload after 15 minutes, or after 2 minutes if the player has not played
        // another game since setting his best score
        if (Time.timeSinceLevelLoad > this.timeLastLoadedFriendsScores + 15.0f * 60.0f ||
            (Time.timeSinceLevelLoad > this.timeLastLoadedFriendsScores + 2.0f * 60.0f &&
             sd.totalGamesWhenBestScoreSet == sd.totalGamesPlayed)) {
            Debug.Log("Reloading friends scores");
            
            this.GetComponent<CLgameCenterManager>().LoadFriendsScores();
            
            // The stamp is updated only when a reload was requested, so each interval counts from
            // the last request.
            timeLastLoadedFriendsScores = Time.timeSinceLevelLoad;
        }
    }
}
