/*
 * Runs a Unity train game from one MonoBehaviour that holds the top-level state machine: loading,
 * start screen, menus, playing, pause, continue and game over. Each frame, _Update advances the
 * current state. While playing, input only records a wanted direction. The buffer update then lays
 * track pieces through moveUp/Down/Left/Right as the buffer passes the end of the track, and
 * blocks the buffer where ground or objects stop it. Around that update run the train, the target
 * following gap, ground streaming, score and camera. Collision callbacks feed coins, passenger
 * transfers and crashes back into this state. Loading picks a start ground, builds the opening
 * track and may time quality settings before the start screen.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using SmartLocalization;

public class Game : MonoBehaviour
{
	/// <summary>
	/// How far, in track units, the buffer must run past the end of the current segment before the
	/// playing update lays the next piece in the current direction by itself. Below this, only a
	/// player-requested turn can add a piece. With the default 0.5 and the half-unit block limit,
	/// an end that can't be extended stops the buffer at the same point where the automatic piece
	/// was tried.
	/// </summary>
	[Range(0f, 2f)]
	public float turnThreshold = 0.5f;

	#region Train Speed / Controls
	/// <summary>
	/// Speed curves keyed by the current score. GetBufferAndBaseTrainSpeed doubles each curve's
	/// value and blends the initial and final curve: the tutorial pair by recorded tutorial
	/// failures (0 to 4), the normal pair by games played (5 to 20). The after-continue curve is a
	/// multiplier keyed by the distance scored since the last continue.
	/// </summary>
	[Header("Train Speed / Controls")]
	public NonLinearMapping scoreToSpeedTutorialInitial;
	public NonLinearMapping scoreToSpeedTutorialFinal;
	public NonLinearMapping scoreToSpeedInitial;
	public NonLinearMapping scoreToSpeedFinal;
	public NonLinearMapping scoreToSpeedMultiplierAfterContinue;

	/// <summary>
	/// Ranges that addCameraShake samples separately for x and y. Speed is in degrees of phase per
	/// second. Intensity is the largest offset added to the camera's look-at point. shakeDamping is
	/// how much of the 0 to 1 shake amount is removed per second of game time.
	/// </summary>
	public float shakeSpeedMin;
	public float shakeSpeedMax;
	public float shakeIntensityMin;
	public float shakeIntensityMax;
	public float shakeDamping;
	/// <summary>
	/// Main light whose colour, intensity and shadow strength are blended by lightingUpdate when
	/// the score crosses into a new ground type.
	/// </summary>
	public Light light;
	#endregion

	#region Tutorial
	/// <summary>
	/// Prefab numbers fed one by one to the ground generator during a tutorial, one per new ground
	/// piece, before random choice takes over. Each value packs type and subtype as type*1000 +
	/// subtype; for example, 2005 gives type 2 and subtype 5.
	/// </summary>
	[Header("Tutorial")]
	public int[] tutorialOrder;
	#endregion

	#region Train Distance Debug
	[Header("Train Distance Debug")]
	public bool trainDistanceDebugEnabled;

	public GameObject trainDistanceDebugUI;
	public GameObject trainDistanceDebug_min;
	public GameObject trainDistanceDebug_mid;
	public GameObject trainDistanceDebug_max;
	public GameObject trainDistanceDebug_trainTarget;
	public GameObject trainDistanceDebug_trainActual;

	// Settings
	public NonLinearMapping pickupBoxChance;

	// Distance between me and train to achieve
	public NonLinearMapping trainTargetDistanceBehind;
	/// <summary>
	/// Caps and steps for the target following gap, all keyed by score. A pickup or a dropoff
	/// raises the base by its increase step, up to its own maximum. A buffer block close to the
	/// train lowers the base by the collision step, but not below trainTargetDistanceBehind.
	/// timeBeforeIncrease is the wait after such a decrease before the base creeps back up toward
	/// trainTargetDistanceBehind_initial.
	/// </summary>
	public NonLinearMapping trainTargetDistanceBehind_maxPickup;
	public NonLinearMapping trainTargetDistanceBehind_maxDropoff;
	public NonLinearMapping trainTargetDistanceBehind_timeBeforeIncrease;
	public NonLinearMapping trainTargetDistanceBehind_increaseOnPickup;
	public NonLinearMapping trainTargetDistanceBehind_increaseOnDropoff;
	public NonLinearMapping trainTargetDistanceBehind_decreaseOnCollision;

	/// <summary>
	/// The random offset switches between a low band (0 to 35% of this range) and a high band (65
	/// to 100%) every trainTargetDistanceBehind_timeBetweenRandomChanges seconds of game age, so
	/// the gap keeps breathing in and out.
	/// </summary>
	public float trainTargetDistanceBehind_randomRange;	// up to this you can be further away

	public NonLinearMapping trainMaxSpeedMultiplier_initial;
	public NonLinearMapping trainMaxSpeedMultiplier_final;
	public NonLinearMapping trainMaxSpeedOffset_initial;
	public NonLinearMapping trainMaxSpeedOffset_final;

	// Constants
	const int tipID_UpgradeTrainReminder = 100;	// don't change
	const int timeBetweenTips_UpgradeTrainReminder = 60 * 30;	// 30 minutes
	const int tipID_PickUpDropOffReminder = 101;	// don't change
	const int timeBetweenTips_PickUpDropOffReminder = 60 * 30;	// 30 minutes
	const int tipID_DropOffMorePassengersReminder = 102;	// don't change
	const int timeBetweenTips_DropOffMorePassengersReminder = 60 * 30;	// 30 minutes
	#endregion

	#region Cameras
	[Header("Cameras")]
	public GameObject cam_main_persp;
	public GameObject screenShotCamera;
	public GameObject ui_3d;
	public Text screenShotScoreText;
	#endregion

	#region Bubble Prefabs
	[Header("Bubble Prefabs")]
	public GameObject prefab_bubble_happy;
	public GameObject prefab_bubble_unhappy;
	public GameObject prefab_bubble_sad;
	#endregion

	#region Track Prefabs
	[Header("Track Prefabs")]
	public GameObject prefab_track_straight_1;
	public GameObject prefab_track_left_1;
	public GameObject prefab_track_right_1;
	#endregion

	#region Other Prefabs
	[Header("Other Prefabs")]
	public GameObject prefab_pickup_coin;
	public GameObject prefab_pickup_box;
	public GameObject prefab_explosion;
	public GameObject prefab_plane;
	public GameObject prefab_tutorial_bits;
	#endregion

	#region Audio
	[Header("Audio")]
	public GameObject audioListener;
	/// <summary>
	/// Needs at least two entries: startAmbienceForGroundType flips currentAmbienceManager between
	/// indices 0 and 1, so a new clip can start on one manager while the old one stops on the
	/// other.
	/// </summary>
	public AmbienceManager[] ambienceManagers;
	public AudioClip changeDirectionSound;
	public AudioClip getCoinSound;
	public AudioClip getTokenSound;
	/// <summary>
	/// For pickups that land less than a second apart, these clips are played in turn; after a
	/// longer gap, playback restarts at the first clip. The array must not be empty, because its
	/// length is used as a modulus.
	/// </summary>
	public AudioClip[] pickupPassengerSounds;
	public AudioClip dropOffPassengerSound;
	public AudioClip bufferBlockedSound;
	public AudioClip trainCrashSound;
	public AudioClip trainFullSound; // when you see a group of people with no space
	public AudioClip newHighScoreSound;
	public AudioClip newGroundTypeSound;
	public AudioClip ratingDialogSound;
	public AudioClip tipDialogSound;
	#endregion

	#region Misc
	[Header("Misc")]
	public Transform groundParent;
	public Transform trackParent;
	public Transform dynamicObjectParent;
	#endregion

	#region UI
	[Header("UI - Screens")]
	public GameUI_Loading gameUI_loading;
	public GameUI_StartScreen gameUI_startScreen;
	public GameUI_GroundTypesScreen gameUI_groundTypesScreen;
	public GameUI_TrainScreen gameUI_trainScreen;
	public GameUI_DebugMenu gameUI_debugMenu;
	public GameUI_CoinStore gameUI_coinStore;
	public GameUI_Game gameUI_game;
	public GameUI_Tutorial gameUI_tutorial;
	public GameUI_Risers gameUI_risers;
	public GameUI_Pause gameUI_pause;
	public GameUI_AboutToContinue gameUI_aboutToContinue;
	public GameUI_GameOverText gameUI_gameOverText;
	public GameUI_GameOverContinue gameUI_gameOverContinue;
	public GameUI_GameOverEnd gameUI_gameOverEnd;
	public GameUI_FreeGift gameUI_freeGift;
	public GameUI_Fruity gameUI_fruity;
	public GameUI_Settings gameUI_settings;
	public GameUI_Store gameUI_store;
	public GameUI_Language gameUI_language;
	public GameUI_Credits gameUI_credits;
	public GameUI_Album gameUI_album;
	public GameUI_DialogManager gameUI_dialogManager;

	public GameObject tutorialHighlightUI;
	public RectTransform passengersTutorialHighlightLocator;
	#endregion

	#region UI - Misc
	[Header("UI - Misc")]
	public AudioClip defaultButtonSound;
	public AudioSource uiAudioSource;
	#endregion


	/// <summary>
	/// Only one explosion instance exists at a time. createSetup, DoContinue and RecreateTrain
	/// destroy the previous one and create a fresh one under dynamicObjectParent, and
	/// handleTrainCrash activates it at the train front.
	/// </summary>
	private GameObject explosion;

	/// <summary>
	/// Screen size captured in _Start before any resolution change, so every half-resolution
	/// request halves the original size and not an already halved screen.
	/// </summary>
	private int fullScreenWidth;
	private int fullScreenHeight;

	/// <summary>
	/// The gap the train should keep behind the buffer is base plus offset, as
	/// GetTrainTargetDistanceBehind returns. Base moves with pickups, dropoffs and buffer blocks.
	/// Offset eases toward a randomly switched target. createSetup resets all of these at the start
	/// of each game.
	/// </summary>
	private float trainTargetDistanceBehind_base;				// Distance
	private float trainTargetDistanceBehind_base_lastDecreaseGameAge;
	private float trainTargetDistanceBehind_offset;
	private float trainTargetDistanceBehind_offsetTarget;
	private float trainTargetDistanceBehind_offsetTarget_velocity;
	private float trainTargetDistanceBehind_offsetTarget_lastChangeGameAge;

	/// <summary>
	/// Set by DoContinue from the train front's distance from the start. With default settings, min
	/// lies 8 and max 40 units behind that point. The playing update starts the buffer reversing
	/// when the train backs up to min, and stops reversing at max.
	/// </summary>
	private float trainReverseStartDistance;
	private float trainReverseTargetDistanceMin;
	private float trainReverseTargetDistanceMax;

	/// <summary>
	/// Differs from currentDirection only until the buffer passes a segment end and a piece in the
	/// wanted direction is laid. stopReversing resets both to the track's end heading.
	/// </summary>
	private e_direction wantDirection;	// if we changed direction but couldn't turn immediately

	private e_gameEndReason gameEndReason;

	/// <summary>
	/// Time.time of the last piece of track laid, or of entering the start screen or game.
	/// tutorialUpdate shows hint arrows only after more than a second without a new piece.
	/// </summary>
	private float lastMoveTime;

	/// <summary>
	/// Last frame's lookahead collision distance, kept so the about-to-crash and averted bubbles
	/// fire only when the value crosses 20 units. It is set to 99999 after a reset so that nothing
	/// counts as close.
	/// </summary>
	private float trainDistanceToCollision;
	/// <summary>
	/// gameStateAge counts from the last SetGameState. The last* copies hold the previous frame's
	/// values, so the CrossedThreshold helpers report a crossing on exactly one frame. exitAge
	/// runs, in UI time, only while a transition requested by SetNextGameState is pending.
	/// </summary>
	public e_gameState gameState { get; private set; }
	public float gameStateAge { get; private set; }
	public float lastGameStateAge { get; private set; }
	public bool currentStateIsExiting { get; private set; }
	public float exitAge { get; private set; }
	public float lastExitAge { get; private set; }
	public e_gameState nextGameState { get; private set; }

	/// <summary>
	/// Seconds of play. It advances only while the playing update runs and is reset only when
	/// Playing is entered from the start screen, so a pause or a continue keeps it running. All
	/// in-game timers use it: block lingering, random offset changes, base gap delays, pickup
	/// sounds and tutorial delays.
	/// </summary>
	public float gameAge { get; private set; }

	// Each AmbienceManager is used for starting the new clip as we cross into the new ground type region
	// Then the old clip stops and the roles are swapped for the next ground type change
	private int currentAmbienceManager;

	/// <summary>
	/// Sibling components looked up once in Awake; they must sit on the same GameObject as this
	/// component.
	/// </summary>
	public GroundList groundList  { get; private set; }
	public GroundData groundData { get; private set; }
	public TrackList trackList { get; private set; }
	public Train train { get; private set; }


	/// <summary>
	/// Running totals of spawned characters and pickups. They are compared with z times the
	/// per-unit rate, so spawns keep pace with track length whatever the piece layout. createSetup
	/// picks the rates per game.
	/// </summary>
	private int totalCharactersSpawned;
	private float targetCharactersPerZ;

	private int totalPickupsSpawned;
	private float targetPickupsPerZ;

	/// <summary>
	/// The station spacing grows by 10 after every station spawned. createSetup seeds
	/// lastDropoffStationZ one spacing before the first station's z, so the first allowed spawn
	/// lands exactly there.
	/// </summary>
	private float lastDropoffStationZ;
	private float minDistanceBetweenCharacterGroups;
	private float minDistanceBetweenDropoffStations;

	/// <summary>
	/// The group or station the train has stopped for. The collision callbacks set it, and
	/// OnTrainDoPickup and OnTrainDoDropoff clear it once nothing more can be transferred.
	/// </summary>
	private CharacterGroup currentCharacterGroup;
	private CharacterDropoff currentDropoff;

	private GameObject tutorialBits;	// vertical lines bouncing when tutorial
	private GameObject plane;


	// Train
	//

	public float GetTrainTargetDistanceBehind()
	{
		// Example: a base of 5 and an offset that has eased to 1.2 give a target gap of 6.2 units.
		return trainTargetDistanceBehind_base + trainTargetDistanceBehind_offset;
	}

	public int distanceTravelledThisGame { get; private set; }
	public float distanceReversedThisGame { get; private set; }
	public int moneyCollectedThisGame { get; private set; }
	public int boxesCollectedThisGame { get; private set; }
	public int passengersCollectedThisGame { get; private set; }
	public int passengersDroppedOffThisGame { get; private set; }
	public int passengersDisappointedThisGame { get; private set; }
	public int numContinuesThisGame { get; private set; }
	public int distanceTravelledAtContinue { get; private set; }
	public int nextGroundTypeNum { get; private set; }
	/// <summary>
	/// Achievement values captured on entering the start screen, so a game's progress can be
	/// compared with its starting point.
	/// </summary>
	public int startOfGame_TotalDifferentPassengersDroppedOff25 { get; private set; }
	public int startOfGame_TotalDifferentPassengersDroppedOff50 { get; private set; }
	public bool noSteam { get; private set; }

	// Track Movement
	//

	bool wantSideCamera;
	/// <summary>
	/// Counter handed out by GetAndIncrementNumBarges. It starts from 0 in each game because
	/// createSetup resets it.
	/// </summary>
	int numBargesThisGame;
	/// <summary>
	/// Buffer motion phases. Starting ramps up to full speed over half a second, then becomes
	/// Normal. After a continue, WaitingToReverse holds the buffer still while the train backs up.
	/// StartingToReverse ramps backward speed from 0 to 3, Reversing holds 3, and StoppingReversing
	/// ramps back to 0 and returns to Starting.
	/// </summary>
	enum e_bufferState
	{
		Starting,
		Normal,
		WaitingToReverse,
		StartingToReverse,
		Reversing,
		StoppingReversing
	}
	e_bufferState bufferState;
	float bufferStateAge;
	
	/// <summary>
	/// Ground blocking is set when the buffer can't lay the next piece. Object blocking follows
	/// numBufferCollisions and stays set for 0.3 s of game age after the last contact, so brief
	/// gaps between overlapping objects don't restart motion.
	/// </summary>
	bool isBufferBlockedByGround;
	bool isBufferBlockedByObject;
	float lastBufferBlockedByObjectGameAge;
	int numBufferCollisions;	// how many things are currently blocking us

	/// <summary>
	/// SmoothDamp state for the camera follow point, heading and distance. Each *_velocity is the
	/// reference velocity that Unity's SmoothDamp carries between calls; it is zeroed whenever
	/// setCameraPositions snaps instead of easing.
	/// </summary>
	private Vector3 followPos;
	private Vector3 followPos_velocity;
	private float followRot;
	private float followRot_velocity;

	private Vector3 velocity_ortho;
	private Vector3 rotVelocity_ortho;
	
	private float camDist;
	private float camDist_velocity;

	/// <summary>
	/// The time and clip index of the last pickup sound, used to step through pickupPassengerSounds
	/// while pickups follow each other quickly.
	/// </summary>
	private float lastPickupGameAge;
	private int lastPickupSoundNum;

	/// <summary>
	/// One character flying from its group to the first carriage. frac advances each frame, and the
	/// entry is removed when frac reaches 1. The target is a Transform, so the arc follows the
	/// carriage while it moves.
	/// </summary>
	private class PickupCharacterListEntry
	{
		public int characterID;
		public GameObject gameObject;
		public Vector3 fromPos;
		public Transform toTransform;
		public float frac;	// 0-1
	}

	/// <summary>
	/// Mirror of the pickup entry: the arc starts at the moving carriage Transform and ends at the
	/// fixed spot the station assigned.
	/// </summary>
	private class DropoffCharacterListEntry
	{
		public GameObject gameObject;
		public int characterID;
		public Transform fromTransform;
		public Vector3 toPos;
		public float frac;	// 0-1
	}

	List<PickupCharacterListEntry> pickupCharacterList;
	List<DropoffCharacterListEntry> dropoffCharacterList;
	
	// Camera shake
	private Vector2 currentShakePhase;
	private Vector2 currentShakeSpeed;
	private Vector2 currentShakeIntensity;
	private float currentShakeAmount;	// 1->0

	/// <summary>
	/// Near, Medium and Far set the camera distance to 8, 16 and 32. Dynamic works it out each
	/// frame from how far the track end is from the train.
	/// </summary>
	public enum e_cameraDistance
	{
		Near,
		Medium,
		Far,
		Dynamic
	}
	[Header("Camera Type")]
	public e_cameraDistance cameraDistance = e_cameraDistance.Dynamic;

	/// <summary>
	/// How setCameraPositions picks its follow point: the train, the buffer at the track end, or a
	/// blend of the two. The X or Z suffix tells which axes follow. While a game-over state is
	/// showing, Train_XZ2 is used in place of the chosen type.
	/// </summary>
	public enum e_followType
	{
		Train_XZ,
		Train_XZ2,
		Train_Z,
		Track,
		Both_XZ,
		Both_Z,
		Track_Constrained
	}
	public e_followType followType = e_followType.Track_Constrained;
	
	public enum e_rotateType
	{
		Fixed1,
		Fixed2,
		Fixed3,
		Rotating
	}
	public e_rotateType rotateType = e_rotateType.Fixed2;

	// Setup constants
	[Header("Camera Setup")]
	public float smoothTime_ortho = 0.8f;
	/// <summary>
	/// Map the buffer-to-train offset to a camera distance. The Dynamic mode takes the larger of
	/// the x-offset result and the straight-line result, and uses the narrow pair when the camera
	/// aspect is below 0.68.
	/// </summary>
	public RangeMap trackOffsetXToCamDist = new RangeMap(2, 15, 12, 50);
	public RangeMap trackOffsetZToCamDist = new RangeMap(4, 30, 10, 50);
	public RangeMap trackOffsetXToCamDist_narrow = new RangeMap(2, 15, 12, 50);
	public RangeMap trackOffsetZToCamDist_narrow = new RangeMap(4, 30, 10, 50);
	public float camDistSmoothTime = 1.0f;

	[Header("Constants")]
	public int screenshotMinScore = 50;
	/// <summary>
	/// canContinue also requires a game that isn't a tutorial and fewer than maxContinues continues
	/// already used this game.
	/// </summary>
	public int continueMinScore = 50;
	public float pickupBoxChanceAtStart = 0.05f;
	public float trainTargetDistanceBehind_initial = 5f;
	/// <summary>
	/// Per-second rates for returning the base gap to trainTargetDistanceBehind_initial. Below it,
	/// growth waits the score-keyed timeBeforeIncrease after the last collision decrease. Above it,
	/// shrinking waits timeBeforeDecrease; the far rate is used only while the base is above the
	/// pickup maximum, and the normal rate otherwise.
	/// </summary>
	public float trainTargetDistanceBehind_increasePerSec = 0.2f;
	public float trainTargetDistanceBehind_timeBeforeDecrease = 2f;
	public float trainTargetDistanceBehind_decreasePerSec_normal = 0.5f;
	public float trainTargetDistanceBehind_decreasePerSec_far = 1.25f;
	public float trainTargetDistanceBehind_timeBetweenRandomChanges = 4f;
	[Range(1f, 80f)]
	public float reverseMinDistance = 8f;
	[Range(1f, 80f)]
	public float reverseMaxDistance = 40f;
	/// <summary>
	/// Two continues at most, costing 100 and then 200. GetContinueCost picks the cost by whether a
	/// continue was already used.
	/// </summary>
	private int maxContinues = 2;
	private int continueCost1 = 100;
	private int continueCost2 = 200;


	/// <summary>
	/// stopReversing maps the track end direction codes 0, 1, 2 and 3 to Up, Right, Down and Left.
	/// The move methods use the same codes to pick straight or turning pieces.
	/// </summary>
	public enum e_direction
	{
		Stop,
		Up,
		Down,
		Left,
		Right,
	}
	public e_direction currentDirection { get; private set; }

	private enum e_gameEndReason
	{
		HitBuffer,
		HitTrain
	}

	public enum e_gameState
	{
		Uninitialised,
		Loading,
		StartScreen,
		DebugMenu,
		GroundTypesScreen,
		TrainScreen,
		Playing,
		Paused,
		AboutToContinue,
		GameOver_Continue,
		GameOver_End,
		FreeGift,
		Fruity,
		Settings,
		Store,
		Language,
		Credits,
		Album
	}
	
	/// <summary>
	/// Loading steps in order: StartLoadingLevel picks a ground and requests it, and LoadingLevel
	/// waits for it and builds the setup. CheckingPerformance runs once per session.
	/// WaitForMinimumTime holds the loading screen briefly before the start screen, and Idle does
	/// nothing.
	/// </summary>
	private enum LoadingState
	{
		Idle,
		StartLoadingLevel,
		LoadingLevel,
		CheckingPerformance,
		WaitForMinimumTime
	}

	private float loadingTimeSinceStart;
	private bool tutorialFailed;
	private float tutorialFailAge;

	public int startGroundType { get; private set; }
	public bool isTutorial { get; private set; }
	public int nextStartGroundType { get; private set; }
	public bool nextTutorial { get; private set; }


	// For lighting
	private GroundData.LightSettings sourceLightSettings;
	private GroundData.LightSettings targetLightSettings;
	private float lightSettingsFadeTime;
	
	// For the load of the level or the performance check
	[Header("Performance Settings")]
	public PerfSettings[] perfSettings_fullRes;
	public PerfSettings[] perfSettings_halfRes;

	bool haveDonePerfCheck;		// don't check more than once per session

	LoadingState loadingState;
	int currentGroundType;
	int tutorialCount;

	// For performance check
	bool halfRes;
	int perfCheckStage;		// stage in perfSettings lists - starts at 0
	int perfCheckCount;		// number of captures on current stage
	float perfCheckLastTime;
	PerfSettings[] perfSettings;		// perfSettings_fullRes or perfSettings_halfRes

	// For each stage, an array of measured times, as well as the min and max found
	class PerfResults
	{
		/// <summary>
		/// min, max and total are filled only in perfCheckEnd, from the middle samples left after
		/// sorting and trimming.
		/// </summary>
		public float[] perfCheckTimes;
		public float min;
		public float total;
		public float max;
	}
	PerfResults[] perfResults;

	/// <summary>
	/// One candidate quality configuration. perfCheckEnd takes the earliest-listed stage that meets
	/// a frame-rate bar, so list order decides which configuration wins among those fast enough.
	/// </summary>
	[Serializable]
	public struct PerfSettings
	{
		public int qualityLevel;
		public bool antialiasing;
		public bool only60;		// Cannot switch to 30fps on this run
	};

	/// <summary>
	/// tutorialTriggered holds a pending trigger until tutorialUpdate shows its dialog. A trigger
	/// is shown only if its number is higher than lastTutorialTrigger's, so triggers run in order
	/// and are not repeated.
	/// </summary>
	TutorialTrigger lastTutorialTrigger;
	TutorialTrigger tutorialTriggered;
	float tutorialTriggeredGameAge;

	public bool gameOverHaveSeenGameOverText { get; set; }

	#region Instance
	/// <summary>
	/// Filled on the first GetInstance call by finding the object named "Game Manager"; that object
	/// must exist with this component by then.
	/// </summary>
	static Game _instance = null;
	
	public static Game GetInstance ()
	{
		if (_instance == null)
		{
			_instance = GameObject.Find ("Game Manager").GetComponent<Game> ();
		}
		
		return _instance;
	}
	#endregion


	/// <summary>
	/// Fetches sibling components and resets camera and state values. Nothing starts here: _Start
	/// and _Update are not Unity message names, so other code has to call them. Passing -1 to
	/// SetNextStartGroundType makes the first game's ground come from save data.
	/// </summary>
	void Awake ()
	{
		groundList = this.GetComponent<GroundList> ();
		groundData = groundList.groundData;
		trackList = this.GetComponent<TrackList> ();
		train = this.GetComponent<Train> ();

		currentAmbienceManager = 0;
	
		// Camera
		followPos = Vector3.zero;
		followPos_velocity = Vector3.zero;
		followRot = 0;
		followRot_velocity = 0;
		velocity_ortho = Vector3.zero;
		rotVelocity_ortho = Vector3.zero;
		camDist = 8.0f;
		camDist_velocity = 0.0f;

		gameState = e_gameState.Uninitialised;
		gameStateAge = 0.0f;
		lastGameStateAge = 0.0f;
		exitAge = 0.0f;
		lastExitAge = 0.0f;

		SetNextStartGroundType (-1, false);
		uiAudioSource.ignoreListenerPause = true;
	}

	/// <summary>
	/// Records the full screen size before any resolution change and resets loading. It then starts
	/// every UI screen (the debug menu only if it is assigned) and enters Loading, whose entry
	/// action begins level loading.
	/// </summary>
	public void _Start()
	{
		this.fullScreenWidth = Screen.width;
		this.fullScreenHeight = Screen.height;

		levelLoadingInit ();

		gameUI_loading._Start ();
		gameUI_startScreen._Start ();
		gameUI_tutorial._Start ();
		if (gameUI_debugMenu != null)
			gameUI_debugMenu._Start ();
		gameUI_groundTypesScreen._Start ();
		gameUI_trainScreen._Start ();
		gameUI_game._Start ();
		gameUI_risers._Start ();
		gameUI_pause._Start ();
		gameUI_aboutToContinue._Start ();
		gameUI_gameOverText._Start ();
		gameUI_gameOverContinue._Start ();
		gameUI_gameOverEnd._Start ();
		gameUI_coinStore._Start ();
		gameUI_freeGift._Start ();
		gameUI_fruity._Start ();
		gameUI_settings._Start ();
		gameUI_store._Start ();
		gameUI_language._Start ();
		gameUI_credits._Start ();
		gameUI_album._Start ();
		gameUI_dialogManager._Start ();

		gameUI_pause.SetVersionText (Application.productName + " v" + Application.version + " (" + GameManager.GetInstance().buildNum + ") (Unity " + Application.unityVersion + ")");

		// Loading menu first
		SetGameState (e_gameState.Loading);

		setActiveCamera ();
	}

	/// <summary>
	/// Returns the count before incrementing, so the first call in each game returns 0.
	/// </summary>
	public int GetAndIncrementNumBarges()
	{
		numBargesThisGame++;
		return numBargesThisGame - 1;
	}

	/// <summary>
	/// Count of objects overlapping the buffer. Each Add needs a matching Remove, because the
	/// playing update treats any positive count as a block.
	/// </summary>
	public void AddBufferCollision()
	{
		numBufferCollisions++;
	}

	public void RemoveBufferCollision()
	{
		numBufferCollisions--;
	}

	void setBufferState (e_bufferState newBufferState)
	{
		bufferState = newBufferState;
		bufferStateAge = 0;
	}

	/// <summary>
	/// Picks the start ground in priority order. A request from SetNextStartGroundType comes first;
	/// it is clamped to a valid index and used once. Next comes the tutorial, if the player has
	/// never completed or skipped it. Then the most recently unlocked ground, for fewer than 3
	/// games after it was unlocked. Otherwise a random ground that is enabled and unlocked.
	/// </summary>
	void chooseStartGroundType ()
	{
		int ground = -1;
		if (nextStartGroundType >= 0)
		{
			ground = Mathf.Clamp (nextStartGroundType, 0, groundData.groundTypes.Length - 1);
			isTutorial = nextTutorial;
			tutorialFailed = false;
			tutorialFailAge = 0.0f;
			nextStartGroundType = -1;
			nextTutorial = false;
		}
		else if (CLsaveData.GetInstance().totalTutorialCompletions <= 0 && !CLsaveData.GetInstance().tutorialSkipped)
		{
			ground = 0;
			isTutorial = true;
		}
		else
		{
			// Game just unlocked
			if (CLsaveData.GetInstance().lastGroundUnlockID > 0 && CLsaveData.GetInstance().GetNumGamesSinceLastGroundUnlocked() < 3)
			{
				// If several ground types share the unlock ID, the last match wins, since the loop
				// doesn't break.
				for (int i = 0; i < groundData.groundTypes.Length; i++)
				{
					if (groundData.groundTypes[i].unlockID == CLsaveData.GetInstance().lastGroundUnlockID)
					{
						ground = i;
					}
				}
			}

			// Unlocked at random
			if (ground < 0)
			{
				// Draws again until it finds an enabled, unlocked ground, so at least one ground
				// type must meet both conditions or this loop never ends.
				do
				{
					ground = UnityEngine.Random.Range(0, groundData.groundTypes.Length);
				}
				while(!groundData.groundTypes[ground].enabled || !CLsaveData.GetInstance().IsUnlocked(groundData.groundTypes[ground].unlockID));
			}
			
			isTutorial = false;
		}

		startGroundType = ground;
		nextGroundTypeNum = startGroundType;
		currentGroundType = startGroundType;
		tutorialCount = 0;
		tutorialReset ();
	}

	/// <summary>
	/// Clears everything a previous game built: ground, track, lookahead groups, the plane,
	/// tutorial markers, 3D scores, character type state and any in-flight passenger animations.
	/// The lists are kept and only cleared.
	/// </summary>
	void destroySetup()
	{
		groundList.Reset ();
		trackList.Reset ();
		this.GetComponent<CharacterGroupsLookahead>().Reset();

		if (this.plane != null)
		{
			UnityEngine.Object.Destroy (this.plane);
			this.plane = null;
		}

		if (this.tutorialBits != null)
		{
			Destroy (tutorialBits);
			tutorialBits = null;
		}

		this.GetComponent<GameUI3D>().ClearAllScores ();
		
		GameManager.GetInstance().characterTypes.Reset ();

		currentCharacterGroup = null;
		currentDropoff = null;
		if (pickupCharacterList != null)
			pickupCharacterList.Clear ();
		if (dropoffCharacterList != null)
			dropoffCharacterList.Clear ();
	}

	/// <summary>
	/// Builds a fresh game on startGroundType. It lays straight opening track, positions buffer and
	/// train, resets the gap, spawn and score counters, streams the first ground pieces and starts
	/// ambience. The per-game rates are random once the player has enough experience.
	/// </summary>
	void createSetup()
	{
		destroySetup ();
		
		GameManager.GetInstance().GetComponent<ScreenShot>().Reset();

		// Track
		int numBlankTrackPieces = 8;
		float blankTrackDistance = 40;
		float trackStartZ = -blankTrackDistance - numBlankTrackPieces;
		trackList.SetStartPos (new Vector3 (0, 0, trackStartZ));
		for (int i = 0; i < (-trackStartZ / 2); i++)
		{
			this.trackList.AddTrackPrefab (this.prefab_track_straight_1);
		}
		for (int i = 0; i < 1; i++)
		{
			this.trackList.AddTrackPrefab (this.prefab_track_straight_1);
		}
		trackList.MoveBufferToEndOfTrack ();
		trackList.ResetBufferDistance (-trackList.GetStartZ() + 2.0f);

		train.SetCurrentTrain (CLsaveData.GetInstance().currentTrain);
		train.Reset (-trackList.GetStartZ ());

		trainDistanceToCollision = 99999f;

		trainTargetDistanceBehind_base = trainTargetDistanceBehind_initial;
		trainTargetDistanceBehind_base_lastDecreaseGameAge = 0;
		trainTargetDistanceBehind_offset = 0;
		trainTargetDistanceBehind_offsetTarget = 0;
		trainTargetDistanceBehind_offsetTarget_velocity = 0;
		trainTargetDistanceBehind_offsetTarget_lastChangeGameAge = 0;

		if (explosion != null)
		{
			Destroy (explosion);
		}
		explosion = Instantiate (prefab_explosion, new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		explosion.transform.parent = dynamicObjectParent;

		wantSideCamera = false;

		noSteam = false;

		// Dropoff Stations

		float firstStationZ;
		// Fewer than 50 lifetime dropoffs gives a first station at 60, with 80 between stations.
		// Otherwise, under 30 games or on a coin flip, 100 and 140; else 160 and 200. Example: 60
		// − 80 = −20, so ShouldSpawnDropoffStationAtZ first allows z ≥ 60.
		if (CLsaveData.GetInstance().totalPassengersDroppedOff < 50) {
			firstStationZ = 60;
			minDistanceBetweenDropoffStations = 80.0f;
		} else if (CLsaveData.GetInstance().totalGamesPlayed < 30 || UnityEngine.Random.value < 0.5f) {
			firstStationZ = 100;
			minDistanceBetweenDropoffStations = 140.0f;
		} else {
			firstStationZ = 160;
			minDistanceBetweenDropoffStations = 200.0f;
		}
		lastDropoffStationZ = firstStationZ - minDistanceBetweenDropoffStations;

		// Characters

		totalCharactersSpawned = 0;
		// Newer players (under 10 games) always get the denser rate of 0.15 characters per unit;
		// after that it is a coin flip between 0.15 and 0.075.
		if (CLsaveData.GetInstance().totalGamesPlayed < 10 || UnityEngine.Random.value < 0.5f) {
			targetCharactersPerZ = 0.15f;
		} else {
			targetCharactersPerZ = 0.075f;
		}

		// Pickups

		totalPickupsSpawned = 0;
		// Under 12 games, one pickup per 10 units; otherwise one per 10 units a third of the time,
		// and one per 20 units the rest.
		if (CLsaveData.GetInstance().totalGamesPlayed < 12 || UnityEngine.Random.value < 0.333f) {
			targetPickupsPerZ = 1.0f / 10.0f;
		} else {
			targetPickupsPerZ = 1.0f / 20.0f;
		}

		currentCharacterGroup = null;
		currentDropoff = null;

		distanceTravelledThisGame = 0;
		distanceReversedThisGame = 0;
		moneyCollectedThisGame = 0;
		boxesCollectedThisGame = 0;
		passengersCollectedThisGame = 0;
		passengersDroppedOffThisGame = 0;
		passengersDisappointedThisGame = 0;
		numContinuesThisGame = 0;
		distanceTravelledAtContinue = 0;
		numBargesThisGame = 0;

		// build ground
		int startGround = startGroundType;
		GroundTypeData groundType = groundList.groundTypeData [startGround];
		// With trackStartZ at −48, this piece and the 11 from the loop cover the blank stretch
		// with empty ground. The start type's tutorial piece follows, then empty pieces until one
		// sits at z 20 or beyond.
		GameObject ground = groundList.AddGroundPrefabNum (startGround, groundType.emptyPrefabNum, 0, trackStartZ);
		for (int i = 1; i < (-trackStartZ / 4); i++)
		{
			Vector3 nextPos = groundList.GetNextGroundPos ();
			ground = groundList.AddGroundPrefabNum (startGround, groundType.emptyPrefabNum, nextPos.x, nextPos.z);
		}
		Vector3 nextNextPos = groundList.GetNextGroundPos ();
		ground = groundList.AddGroundPrefabNum (startGround, groundType.tutorialPrefabNum, nextNextPos.x, nextNextPos.z);
		while (ground.transform.position.z < 20.0f)	// per model depth
		{
			Vector3 nextPos = groundList.GetNextGroundPos ();
			ground = groundList.AddGroundPrefabNum (startGround, groundType.emptyPrefabNum, nextPos.x, nextPos.z);
		}

		if (isTutorial)
		{
			tutorialBits = Instantiate<GameObject> (prefab_tutorial_bits);
			tutorialBits.transform.parent = this.dynamicObjectParent;
			tutorialBits.SetActive (true);
		}

		currentDirection = e_direction.Stop;
		wantDirection = e_direction.Stop;
		setBufferState (e_bufferState.Starting);
		isBufferBlockedByGround = false;
		isBufferBlockedByObject = false;
		lastBufferBlockedByObjectGameAge = -99999;
		numBufferCollisions = 0;

		if (pickupCharacterList == null)
		{
			pickupCharacterList = new List<PickupCharacterListEntry>(10);
		}

		if (dropoffCharacterList == null)
		{
			dropoffCharacterList = new List<DropoffCharacterListEntry>(10);
		}

		startAmbienceForGroundType (startGround);
	}

	/// <summary>
	/// A game starts only when the current train has fuel and repair left, and analytics logs a
	/// tutorial or normal start first. If either has run out, the start screen's train button is
	/// pressed instead, unless the train screen is already showing.
	/// </summary>
	void tryToStartGame()
	{
		if (CLsaveData.GetInstance().currentTrain.GetFuelPercentage() > 0 && CLsaveData.GetInstance().currentTrain.GetRepairPercentage() > 0)
		{
			if (isTutorial)
			{
				this.GetComponent<CLanalytics>().RecordTutorialStart ();
			}
			else
			{
				this.GetComponent<CLanalytics>().RecordGameStart (groundData.groundTypes[startGroundType].editorLabel);
			}

			SetGameState (e_gameState.Playing);
		}
		else if (gameState != e_gameState.TrainScreen)
		{
			// Can't play, has something broken - go to train screen by pressing train button
			gameUI_startScreen.OnTrainScreenButtonPressed();
		}
	}

	/// <summary>
	/// Ignored after a failed tutorial or while a dialog is open. The click sound plays only when
	/// the direction is new, so repeated presses cost nothing; the playing update acts on the wish
	/// once the buffer reaches a segment end.
	/// </summary>
	void setWantDirection(e_direction _wantDirection)
	{
		if (isTutorial && tutorialFailed)
		{
			return;
		}

		if (gameUI_dialogManager.IsDialogVisible())
			return;

		if (_wantDirection != this.wantDirection && _wantDirection != this.currentDirection)
		{
			this.wantDirection = _wantDirection;
			uiAudioSource.PlayOneShot (changeDirectionSound);
		}
	}

	/// <summary>
	/// Begins the reversing slow-down. Both directions are reset to the heading of the track's last
	/// piece, so steering resumes from where the track actually points; the Go button is then
	/// swapped back for pause and controls.
	/// </summary>
	void stopReversing()
	{
		this.train.SetTrainState (Train.e_trainState.StoppingReversing);
		setBufferState(e_bufferState.StoppingReversing);
		
		// Reset direction from current direction
		e_direction endDirection = e_direction.Up;
		switch (trackList.GetTrackEndDirection ())
		{
		case 0:
			endDirection = e_direction.Up;
			break;
		case 1:
			endDirection = e_direction.Right;
			break;
		case 2:
			endDirection = e_direction.Down;
			break;
		case 3:
			endDirection = e_direction.Left;
			break;
		}
		this.currentDirection = endDirection;
		this.wantDirection = endDirection;

		gameUI_game.HideGo();
		gameUI_game.ShowPause();
		gameUI_game.ShowControls();
	}

	/// <summary>
	/// Example: if the last frame's age was 0.98 and it is now 1.01, a threshold of 1 returns true
	/// on this frame only.
	/// </summary>
	public bool gameStateAgeCrossedThreshold(float t)
	{
		return (lastGameStateAge < t && gameStateAge >= t);
	}

	public bool exitAgeCrossedThreshold(float t)
	{
		return (lastExitAge < t && exitAge >= t);
	}

	/// <summary>
	/// At most two ground types may be loaded at once: the current one and the next.
	/// </summary>
	bool canLoadAnotherGroundType()
	{
		return groundList.GetNumLoadedGroundTypes () < 2;
	}

	/// <summary>
	/// Returns the speed the buffer advances at while playing, as twice the blended curve value. In
	/// a normal game it moves from the initial to the final curve as games played go from 5 to 20,
	/// and after a continue it is scaled by the multiplier curve keyed by distance since that
	/// continue.
	/// </summary>
	public float GetBufferAndBaseTrainSpeed()
	{
		if (isTutorial)
		{
			float initial = 2 * scoreToSpeedTutorialInitial.ValueForInput (distanceTravelledThisGame);
			float final = 2 * scoreToSpeedTutorialFinal.ValueForInput (distanceTravelledThisGame);
			return CLutil.MapRange_clamp (CLsaveData.GetInstance().currentTutorialFails, 0, 4, initial, final);
		}
		// normal
		else
		{
			float initial = 2 * scoreToSpeedInitial.ValueForInput (distanceTravelledThisGame);
			float final = 2 * scoreToSpeedFinal.ValueForInput (distanceTravelledThisGame);
			float v = CLutil.MapRange_clamp (CLsaveData.GetInstance().totalGamesPlayed, 5, 20, initial, final);
			if (numContinuesThisGame > 0)
			{
				v *= scoreToSpeedMultiplierAfterContinue.ValueForInput (distanceTravelledThisGame - distanceTravelledAtContinue);
			}

			return v;
		}
	}

	/// <summary>
	/// Per-frame driver for the current state. Delta time is capped at 0.1 s so a hitch can't jump
	/// the game forward. AboutToContinue uses UI time, because SetGameState sets the time scale to
	/// 0 in that state.
	/// </summary>
	public void _Update()
	{
		float deltaTime;
		if (gameState == e_gameState.AboutToContinue)
		{
			deltaTime = Mathf.Min(GameManager.GetInstance().GetUIDeltaTime(), 0.1f);
		}
		else
		{
			deltaTime = Mathf.Min(GameManager.GetInstance().GetGameDeltaTime(), 0.1f);
		}

		this.lastGameStateAge = this.gameStateAge;
		this.gameStateAge += deltaTime;
		this.lastExitAge = this.exitAge;
		// exitAge uses UI time, so exit animations still run while the game is paused or frozen.
		if (this.currentStateIsExiting == true) {
			this.exitAge += GameManager.GetInstance().GetUIDeltaTime ();
		}

		groundList.TestTick ();
		groundList.LoadingTick ();
		
		switch (this.gameState)
		{
		case e_gameState.Loading:
			levelLoadingTick ();
			gameUI_loading._Update (deltaTime);
			break;
		case e_gameState.StartScreen:
			setCameraPositions (false);
			setActiveCamera ();

			tutorialUpdate ();

			if (CLsaveData.GetInstance().currentTrain.GetFuelPercentage() <= 0)
				train.SetBubbleType (Train.e_bubbleType.Fuel);
			else if (CLsaveData.GetInstance().currentTrain.GetRepairPercentage() <= 0)
				train.SetBubbleType (Train.e_bubbleType.Repair);
			else
				train.SetBubbleType (Train.e_bubbleType.None);
			
			gameUI_startScreen._Update (deltaTime);
			break;

		case e_gameState.DebugMenu:
			break;
		case e_gameState.GroundTypesScreen:
			break;
		case e_gameState.TrainScreen:
			break;

			
		case e_gameState.Playing:
			// While playing, a failed tutorial skips all movement; only the camera and the fail
			// dialog timer run, in the else branch below.
			if (!isTutorial || isTutorial && !tutorialFailed)
			{
				// Update buffer pos and final move around if reversing
				bufferStateAge += deltaTime;
				
				switch (bufferState)
				{
				case e_bufferState.WaitingToReverse:
					// do nothing
					break;
				case e_bufferState.StartingToReverse:
				case e_bufferState.Reversing:
				case e_bufferState.StoppingReversing:
					// The buffer is shown animating while it reverses, and stops animating during
					// the final slow-down.
					trackList.SetBufferAnimating(bufferState != e_bufferState.StoppingReversing);
					
					float velToReverseAt = 0;
					if (bufferState == e_bufferState.StartingToReverse)
					{
						velToReverseAt = CLutil.MapRange_clamp(bufferStateAge, 0, 0.5f, 0, 3);
						if (bufferStateAge >= 0.5f)
						{
							setBufferState(e_bufferState.Reversing);
						}
					}
					else if (bufferState == e_bufferState.Reversing)
					{
						velToReverseAt = 3;
					}
					else if (bufferState == e_bufferState.StoppingReversing)
					{
						velToReverseAt = CLutil.MapRange_clamp(bufferStateAge, 0, 0.5f, 3, 0);
						if (bufferStateAge >= 0.5f)
						{
							setBufferState(e_bufferState.Starting);
						}
					}
					
					// Movement uses the raw game delta, not the capped one. The reversed distance
					// is halved like the score, so 3 units per second for one second adds 1.5.
					float deltaMoveAmount = velToReverseAt * GameManager.GetInstance().GetGameDeltaTime();
					trackList.MoveBufferBackward(deltaMoveAmount);
					distanceReversedThisGame += deltaMoveAmount / 2.0f;
					break;
				case e_bufferState.Starting:
				case e_bufferState.Normal:
					
					// Check if buffer can turn around
					bool canBufferTurn = false;
					float trackZ;
					float trackX;
					int trackDirection;
					this.trackList.GetTrackCoordsAndDirection (out trackX, out trackZ, out trackDirection);
					switch (currentDirection)
					{
					case e_direction.Up:
						canBufferTurn = groundList.CanMoveFromGroundPosToGroundPos (trackX, trackZ, trackX, trackZ + 2) && !trackList.DoesAnyTrackStartAtPosition (new Vector3 (trackX, 0, trackZ + 1));
						break;
					case e_direction.Down:
						canBufferTurn = groundList.CanMoveFromGroundPosToGroundPos (trackX, trackZ, trackX, trackZ - 2) && !trackList.DoesAnyTrackStartAtPosition (new Vector3 (trackX, 0, trackZ - 1));
						break;
					case e_direction.Left:
						canBufferTurn = groundList.CanMoveFromGroundPosToGroundPos (trackX, trackZ, trackX - 2, trackZ) && !trackList.DoesAnyTrackStartAtPosition (new Vector3 (trackX - 1, 0, trackZ));
						break;
					case e_direction.Right:
						canBufferTurn = groundList.CanMoveFromGroundPosToGroundPos (trackX, trackZ, trackX + 2, trackZ) && !trackList.DoesAnyTrackStartAtPosition (new Vector3 (trackX + 1, 0, trackZ));
						break;
					}
					// A turn that the ground allows may sit a full unit past the segment end
					// before blocking; otherwise the buffer stops at half a unit.
					float maxPastEnd = canBufferTurn ? 1.0f : 0.5f;
					
					// Update buffer movement
					float bufferAndBaseSpeed = GetBufferAndBaseTrainSpeed();
					// Ramps speed from 0 to full over the first half second of Starting. Example:
					// 0.25 s in, the buffer moves at half the current speed.
					if (bufferState == e_bufferState.Starting)
					{
						bufferAndBaseSpeed = CLutil.MapRange_clamp (bufferStateAge, 0, 0.5f, 0, bufferAndBaseSpeed);
						if (bufferStateAge >= 0.5f)
						{
							setBufferState(e_bufferState.Normal);
						}
					}
					
					bool wasBufferBlocked = (isBufferBlockedByGround || isBufferBlockedByObject);
					
					// A live collision refreshes the timestamp, and the buffer counts as blocked
					// until 0.3 s of game age after the last one.
					if (numBufferCollisions > 0)
					{
						lastBufferBlockedByObjectGameAge = gameAge;
					}
					isBufferBlockedByObject = (numBufferCollisions > 0 || gameAge < lastBufferBlockedByObjectGameAge + 0.3f);
					
					float distMoved = 0;
					if (!isBufferBlockedByObject)
					{
						float deltaBufAndBaseDist = GameManager.GetInstance().GetGameDeltaTime() * bufferAndBaseSpeed;
						// MoveBufferForward returns how far the buffer really moved, with
						// maxPastEnd as the limit. The shortfall is kept so it can be spent on a
						// newly laid piece in the same frame.
						distMoved = trackList.MoveBufferForward (deltaBufAndBaseDist, maxPastEnd);
						
						float deltaBufExtraDist = deltaBufAndBaseDist - distMoved;
						
						// Check if buffer has crossed startZ to end Z - IE need to turn
						if (trackList.HasBufferPassedEnd ())
						{
							float passDist = trackList.GetBufferDistancePastEnd ();
							
							// Try to make the turn
							bool mustHaveTurnedAlready = false;
							if (passDist >= this.turnThreshold)		// This is how much into the new track the train must be before auto-change of direction
							{
								// A change in the segment count is the only sign that a move
								// worked; the move methods give no result.
								int oldNumSegments = trackList.GetNumTrackSegments();
								
								switch (currentDirection)
								{
								case e_direction.Up:
									moveUp ();
									break;
								case e_direction.Down:
									moveDown ();
									break;
								case e_direction.Left:
									moveLeft ();
									break;
								case e_direction.Right:
									moveRight ();
									break;
								}
								
								// If we couldn't make the move, we have to sit at the max turnthreshold
								if (trackList.GetNumTrackSegments() == oldNumSegments)
								{
									isBufferBlockedByGround = true;
								}
								else
								{
									mustHaveTurnedAlready = true;
									
									// Spends the distance that was cut off at the old end, so
									// speed isn't lost on the frame a piece is added.
									if (deltaBufExtraDist > 0.0f)
									{
										float extraDistMoved = trackList.MoveBufferForward(deltaBufExtraDist, maxPastEnd);
									}
									isBufferBlockedByGround = false;
								}
							}
							else if (passDist >= maxPastEnd)
							{
								isBufferBlockedByGround = true;
							}
							
							// If player wants to turn, allow yourself to change direction now (if haven't already moved down a new track to do this)
							if (wantDirection != currentDirection && !mustHaveTurnedAlready)
							{
								int oldNumSegments = trackList.GetNumTrackSegments ();
								switch (wantDirection)
								{
								case e_direction.Up:
									moveUp ();
									break;
								case e_direction.Down:
									moveDown ();
									break;
								case e_direction.Left:
									moveLeft ();
									break;
								case e_direction.Right:
									moveRight ();
									break;
								}
								
								// currentDirection changes only if a piece was really added. The
								// ground block is cleared either way, and the next frame checks
								// again.
								if (trackList.GetNumTrackSegments() > oldNumSegments)
								{
									currentDirection = wantDirection;
								}
								isBufferBlockedByGround = false;
							}
						}
					}
					
					// Modify base distance away
					if (gameAge >= trainTargetDistanceBehind_offsetTarget_lastChangeGameAge + trainTargetDistanceBehind_timeBetweenRandomChanges)
					{
						if (trainTargetDistanceBehind_offsetTarget > trainTargetDistanceBehind_randomRange / 2)
						{
							trainTargetDistanceBehind_offsetTarget = UnityEngine.Random.Range (0, 0.35f) * trainTargetDistanceBehind_randomRange;
						}
						else
						{
							trainTargetDistanceBehind_offsetTarget = UnityEngine.Random.Range (0.65f, 1f) * trainTargetDistanceBehind_randomRange;
						}
						trainTargetDistanceBehind_offsetTarget_lastChangeGameAge = gameAge;
					}
					// Eases the offset toward its target with a smooth time of 2 s, using Unity's
					// default frame delta.
					trainTargetDistanceBehind_offset = Mathf.SmoothDamp (trainTargetDistanceBehind_offset, trainTargetDistanceBehind_offsetTarget, ref trainTargetDistanceBehind_offsetTarget_velocity, 2);
					
					// Choose whether to shake the camera or not
					bool isBufferBlocked = isBufferBlockedByGround || isBufferBlockedByObject;
					bool isTrainCrashed = train.trainState == Train.e_trainState.Crashed;
					
					// The buffer animates only while it is free, the train hasn't crashed and the
					// buffer actually moved this frame.
					trackList.SetBufferAnimating (!isBufferBlocked && !isTrainCrashed && distMoved > 0);
					
					// Runs only on the frame a block starts. If the train front is within the
					// pickup or dropoff maximum, plus the offset and one unit, of the buffer, the
					// base gap shrinks by the collision step but not below the score's minimum
					// gap, and the decrease time is stamped.
					if (!wasBufferBlocked && isBufferBlocked)
					{
						this.uiAudioSource.PlayOneShot (bufferBlockedSound);
						addCameraShake (0.5f);
						
						// Decrease initial distance if stuck on track in the pickup or dropoff zone
						float bufferBlockedVisualDistance = 1;
						if (this.train.GetFrontDistanceFromBuffer () <= trainTargetDistanceBehind_maxPickup.ValueForInput (distanceTravelledThisGame) + trainTargetDistanceBehind_offset + bufferBlockedVisualDistance &&
						    train.trainState == Train.e_trainState.Normal)
						{
							float minTargetDistance_hitPickup = trainTargetDistanceBehind.ValueForInput (distanceTravelledThisGame);
							trainTargetDistanceBehind_base = Mathf.Max (trainTargetDistanceBehind_base - trainTargetDistanceBehind_decreaseOnCollision.ValueForInput (distanceTravelledThisGame), minTargetDistance_hitPickup);
							trainTargetDistanceBehind_base_lastDecreaseGameAge = gameAge;
						}
						else if (this.train.GetFrontDistanceFromBuffer () <= trainTargetDistanceBehind_maxDropoff.ValueForInput (distanceTravelledThisGame) + trainTargetDistanceBehind_offset  + bufferBlockedVisualDistance)
						{
							float minTargetDistance_hitDropoff = trainTargetDistanceBehind.ValueForInput (distanceTravelledThisGame);
							trainTargetDistanceBehind_base = Mathf.Max (trainTargetDistanceBehind_base - trainTargetDistanceBehind_decreaseOnCollision.ValueForInput (distanceTravelledThisGame), minTargetDistance_hitDropoff);
							trainTargetDistanceBehind_base_lastDecreaseGameAge = gameAge;
						}
					}
					else if (trainTargetDistanceBehind_base < trainTargetDistanceBehind_initial)
					{
						if (this.gameAge >= this.trainTargetDistanceBehind_base_lastDecreaseGameAge + trainTargetDistanceBehind_timeBeforeIncrease.ValueForInput (distanceTravelledThisGame))
						{
							float increase = this.trainTargetDistanceBehind_increasePerSec * deltaTime;
							trainTargetDistanceBehind_base = Mathf.Min (this.trainTargetDistanceBehind_base + increase, this.trainTargetDistanceBehind_initial);
						}
					}
					else if (trainTargetDistanceBehind_base > trainTargetDistanceBehind_initial)
					{
						if (this.gameAge >= this.trainTargetDistanceBehind_base_lastDecreaseGameAge + trainTargetDistanceBehind_timeBeforeDecrease)
						{
							// half speed when heading back to normal level
							if (trainTargetDistanceBehind_base <= trainTargetDistanceBehind_maxPickup.ValueForInput (distanceTravelledThisGame))
							{
								float decrease = this.trainTargetDistanceBehind_decreasePerSec_normal * deltaTime;
								trainTargetDistanceBehind_base = Mathf.Max (this.trainTargetDistanceBehind_base - decrease, this.trainTargetDistanceBehind_initial);
							}
							// full speed if exploding A LOT behind you
							else
							{
								float decrease = this.trainTargetDistanceBehind_decreasePerSec_far * deltaTime;
								trainTargetDistanceBehind_base = Mathf.Max (this.trainTargetDistanceBehind_base - decrease, this.trainTargetDistanceBehind_initial);
							}
						}
					}
					break;
				}

				// The train, camera and clean-up below read the track end, so its position is
				// refreshed after any piece was added this frame.
				trackList.SetTrackEndPos ();

				Train.e_trainState wasTrainState = train.trainState;

				this.gameAge += deltaTime;
				CLsaveData.GetInstance().IncrementTotalGameTime (deltaTime);

				// Only update game logic once the track has reached far enough, or the train is past the starting point
				const float startingMinTrainUpdateZ = 13;
				if (trackList.GetTrackEndZ () >= startingMinTrainUpdateZ ||
				    this.train.GetFrontZ() > 0.1f)
				{
					if (this.train.trainState == Train.e_trainState.Reversing)
					{
						// Progress bar from the point where buffer reversing starts (0) to the
						// stop point (1). With the default 8 and 40, a train 24 units back from
						// the continue point shows 0.5.
						this.gameUI_game.SetReversePercentage (CLutil.MapRange_clamp (this.train.GetFrontDistanceFromStart (), this.trainReverseTargetDistanceMax, this.trainReverseTargetDistanceMin, 1, 0));

						// Because max sits further back than min, reaching max ends reversing;
						// reaching only min starts the buffer reversing and shows the Go button.
						if (train.GetFrontDistanceFromStart() <= trainReverseTargetDistanceMax)
						{
							if (bufferState != e_bufferState.StoppingReversing)
							{
								this.stopReversing ();
							}
						}
						else if (train.GetFrontDistanceFromStart() <= trainReverseTargetDistanceMin)
						{
							if (bufferState == e_bufferState.WaitingToReverse)
							{
								this.setBufferState (e_bufferState.StartingToReverse);
								gameUI_game.ShowGo();
								gameUI_game.HidePause();
							}
						}
					}

					this.train._Update(deltaTime);

					// Remove all character groups that lookahead is keeping track of behind us
					this.GetComponent<CharacterGroupsLookahead>().RemoveAllCharacterGroupsBeforeTrackSection (this.train.GetFrontTrackSegmentNum ());
				}

				Vector3 bufferPos = trackList.GetBufferPos ();
				float currentZ = bufferPos.z;
				int lastDistanceTravelledThisGame = distanceTravelledThisGame;
				// The score is half the buffer's z, truncated, and never decreases. Example:
				// buffer z 101.4 gives a score of 50, which reversing can't lower.
				distanceTravelledThisGame = (int)Mathf.Max (distanceTravelledThisGame, currentZ / 2);

				// Update curent score text numbers shown in-game
				if (distanceTravelledThisGame > lastDistanceTravelledThisGame)
				{
					int bestScore = CLsaveData.GetInstance().bestScore;
					// Plays the record sound once, on the frame the score passes the saved best,
					// and only for scores above 20.
					if (lastDistanceTravelledThisGame <= bestScore && distanceTravelledThisGame > bestScore && distanceTravelledThisGame > 20)
					{
						uiAudioSource.PlayOneShot (newHighScoreSound);
					}

					gameUI_game.SetDistanceText ();
					this.GetComponent<GameUI3D> ().HandleCurrentScoreIncrease (lastDistanceTravelledThisGame, distanceTravelledThisGame);

					// Switch ground types
					float currentZVisualOffset = 14;
					// Finds the ground type 14 units ahead of the score's z, so lighting and sound
					// change as the new ground comes into view rather than when the buffer reaches
					// it.
					int newGroundType = groundList.GetGroundTypeAtZ ((distanceTravelledThisGame * 2) + currentZVisualOffset);

					if (newGroundType < 10 && newGroundType != currentGroundType)
					{
						lightingSwitchToGroundType(newGroundType);
						uiAudioSource.PlayOneShot (newGroundTypeSound);

						currentGroundType = newGroundType;
					}
				}

				setCameraPositions (true);
				setActiveCamera ();
				
				// Generate more track as we go
				float trackEndZ = trackList.GetTrackEndZ ();
				Vector3 nextGroundPos = groundList.GetNextGroundPos ();
				// A new ground piece is added whenever the track end is within 40 units of the
				// next ground position. On frames with no new piece, old track and ground are
				// removed instead.
				if (trackEndZ > nextGroundPos.z - 40)	// per model depth
				{
					// Rail index of the new piece's start: z halved by the shift. Example: z 40
					// gives 20. The friends' scores are placed between this index and the next
					// piece's start.
					int prevRailsIndex = (int)nextGroundPos.z >> 1;	// Divide by 2 before shifting

					int newPrefabNum;
					if (isTutorial && tutorialCount < tutorialOrder.Length)
					{
						newPrefabNum = tutorialOrder [tutorialCount++];
					}
					else
					{
						newPrefabNum = groundList.ChooseRandomGroundPrefabNum (nextGroundPos.z);
					}
					// Splits the packed prefab number: 3012 gives ground type 3 and subtype 12.
					int newPrefabTypeNum = newPrefabNum / 1000;
					int newPrefabSubTypeNum = newPrefabNum % 1000;
					GameObject ground = groundList.AddGroundPrefabNum (newPrefabTypeNum, newPrefabSubTypeNum, nextGroundPos.x, nextGroundPos.z);

					int railsIndex = (int)groundList.GetNextGroundPos ().z >> 1;		// Divide by 2 before shifting
					if (!isTutorial)
						this.GetComponent<GameUI3D>().AddFriendsScores (prevRailsIndex, railsIndex - 1);		// Fenceposts between

					// Once a piece of the awaited next ground type appears and fewer than two
					// types are loaded, another enabled and unlocked type is picked at random,
					// leaving out the one just placed, and is requested for loading.
					if (nextGroundTypeNum == newPrefabTypeNum && canLoadAnotherGroundType())
					{
						// choose a ground type we have unlocked that is not this one (boosts variety)
						List<int> enabledGroundNums = new List<int>(this.groundData.groundTypes.Length);
						for (int i = 0; i < this.groundData.groundTypes.Length; i++)
						{
							if (this.groundData.groundTypes[i].enabled && CLsaveData.GetInstance().IsUnlocked(groundData.groundTypes[i].unlockID))
								enabledGroundNums.Add(i);
						}
						if (enabledGroundNums.Count > 1)
						{
							enabledGroundNums.Remove(newPrefabTypeNum);
							nextGroundTypeNum = enabledGroundNums [UnityEngine.Random.Range(0, enabledGroundNums.Count)];
							Debug.Log("Chose next ground type "  + nextGroundTypeNum + " from " + enabledGroundNums.Count + " unlocked (excluding current)");
							this.groundList.SetGroundTypeRequired(nextGroundTypeNum);
						}
						else
						{
							Debug.Log("Can't choose next ground type because no others unlocked yet");
						}
					}
				}
				else
				{
					// Removal stays 30 units plus the maximum reverse distance behind the nearer
					// of the last funnel and the train front. Example: funnel at 200 and train at
					// 180 remove everything before 110.
					float lastFunnelZ = groundList.GetLastFunnelZBefore (trackEndZ);

					float trainZ = train.GetFrontZ ();
					this.trackList.RemoveTrackBeforeZ (Mathf.Min (lastFunnelZ, trainZ) - 30 - reverseMaxDistance);	// needs to be behind funnel or train
					this.groundList.RemoveGroundBeforeZ (Mathf.Min (lastFunnelZ, trainZ) - 30 - reverseMaxDistance);
				}
				float lastTrainDistanceToCollision = trainDistanceToCollision;
				trainDistanceToCollision = train.GetLookaheadCollisionDistanceFromTrain ();

				{
					const float closeDistance = 20;

					// Bubbles change only when the distance crosses 20 units in either direction,
					// not on every frame spent inside.
					if (lastTrainDistanceToCollision > closeDistance && trainDistanceToCollision <= closeDistance)
					{
						// Collision coming up
						this.train.SetBubbleType (Train.e_bubbleType.AboutToCrash);
					}
					else if (lastTrainDistanceToCollision <= closeDistance && trainDistanceToCollision > closeDistance)
					{
						// Collision no longer coming up
						this.train.SetBubbleType (Train.e_bubbleType.AvertedCrash);
					}

					if (this.train.GetBubbleType () != Train.e_bubbleType.AboutToCrash)
					{
						// The full bubble shows when the train has no free space and the next
						// tracked character group is fewer than 3 segments ahead. It never
						// replaces an about-to-crash warning.
						if (train.GetNumSpaces () == 0 && this.GetComponent<CharacterGroupsLookahead>().GetFirstCharacterGroupTrackSectionNum () < train.GetFrontTrackSegmentNum () + 3)
						{
							if (this.train.GetBubbleType () != Train.e_bubbleType.Full)
								this.train.SetBubbleType (Train.e_bubbleType.Full);
						}
						else
						{
							if (this.train.GetBubbleType () == Train.e_bubbleType.Full)
								this.train.SetBubbleType (Train.e_bubbleType.None);
						}
					}
				}

				// Update pickup animations
				updateCharacterPickups ();

				// Update dropoff animations
				updateCharacterDropoffs ();

				// Lighting

				lightingUpdate ();

				// The train state was captured before train._Update, so the crash is handled only
				// on the frame the train becomes Crashed. Crashes raised through the collision
				// callbacks are handled there.
				switch (wasTrainState)
				{
				case Train.e_trainState.Crashed:
					break;
				default:
					if (train.trainState == Train.e_trainState.Crashed)
					{
						handleTrainCrash (e_gameEndReason.HitBuffer);
					}
					break;
				}
			}
			else if (isTutorial)
			{
				setCameraPositions (true);
				setActiveCamera ();

				// Explosion still going
				if (tutorialFailed)
				{
					// The fail dialog opens once, when one second of UI time has passed since the
					// crash. The failure is saved only while the tutorial has never been completed
					// or skipped.
					float tutorialFailAgeLast = tutorialFailAge;
					tutorialFailAge += GameManager.GetInstance().GetUIDeltaTime ();
					if (tutorialFailAgeLast < 1.0f && tutorialFailAge >= 1.0f)
					{
						CLsaveData saveData = CLsaveData.GetInstance ();
						if (saveData.totalTutorialCompletions <= 0 && !saveData.tutorialSkipped)
						{
							saveData.RecordTutorialFail ();
							saveData.Save ();
						}

						if (tipDialogSound != null)
						uiAudioSource.PlayOneShot (tipDialogSound);

						gameUI_dialogManager.ShowTutorialDialog(
							LanguageManager.Instance.GetTextValue("Dialog.TutorialFailed"),
							LanguageManager.Instance.GetTextValue("Dialog.GotIt"),
							onTutorialFailed,
							true, false);
					}
				}
			}
			break;

		case e_gameState.Paused:
			break;

		case e_gameState.AboutToContinue:
			gameUI_aboutToContinue._Update (deltaTime);
			break;

		case e_gameState.GameOver_Continue:
			setCameraPositions (true);
			setActiveCamera ();
			gameUI_gameOverContinue._Update (deltaTime);
			break;

		case e_gameState.GameOver_End:
			setCameraPositions (true);
			setActiveCamera ();
			gameUI_gameOverEnd._Update (deltaTime);
			break;

		case e_gameState.FreeGift:
			break;


		case e_gameState.Fruity:
			break;

		case e_gameState.Settings:
			gameUI_settings._Update ();
			break;

		case e_gameState.Store:
			gameUI_store._Update ();
			break;

		case e_gameState.Language:
		case e_gameState.Credits:
			break;

		case e_gameState.Album:
			gameUI_album._Update ();
			break;

		case e_gameState.Uninitialised:
		default:
			Debug.LogError ("This shouldn't happen");
			break;
		}

		// Runs after the state switch in every state, so hint arrows and tutorial dialogs stay in
		// sync. It is skipped only if the state changed during this frame.
		tutorialUpdate ();
		gameUI_game.SetMoneyText ();
	}

	/// <summary>
	/// Second half of a deferred transition: completes the state requested by SetNextGameState.
	/// Only the listed states are accepted; any other target just logs an error and leaves the
	/// current state.
	/// </summary>
	public void SwitchToNextState()
	{
		switch (nextGameState)
		{
		case e_gameState.Loading:
		case e_gameState.StartScreen:
		case e_gameState.Playing:
		case e_gameState.GameOver_End:
		case e_gameState.FreeGift:
		case e_gameState.Fruity:
		case e_gameState.Settings:
		case e_gameState.Store:
		case e_gameState.Language:
		case e_gameState.Credits:
		case e_gameState.Album:
			SetGameState (nextGameState);
			break;

		case e_gameState.Uninitialised:
		default:
			Debug.LogError ("This shouldn't happen");
			break;
		}
	}

	public void PlayDefaultButtonSound()
	{
		// audio
		uiAudioSource.PlayOneShot (defaultButtonSound);
	}
	
	/// <summary>
	/// Requesting the current state does nothing. Otherwise the target is stored and exitAge
	/// restarts, so exit animations can play before SwitchToNextState is called.
	/// </summary>
	public void SetNextGameState(e_gameState _nextGameState)
	{
		if (_nextGameState == gameState)
			return;

		this.nextGameState = _nextGameState;
		this.currentStateIsExiting = true;
		this.exitAge = 0.0f;
	}

	/// <summary>
	/// Switches immediately: runs the old state's exit actions, then the new state's entry actions.
	/// Game audio is paused only from Playing to Paused and resumed only from AboutToContinue to
	/// Playing. The time scale is 0 exactly in Paused and AboutToContinue.
	/// </summary>
	public void SetGameState (e_gameState newGameState)
	{
		e_gameState oldState = this.gameState;
		this.gameState = newGameState;
		gameStateAge = 0.0f;
		currentStateIsExiting = false;

		switch (oldState)
		{
		case e_gameState.Uninitialised:
			break;
		case e_gameState.Loading:
			gameUI_loading.Hide ();
			break;
		case e_gameState.StartScreen:
			gameUI_startScreen.Hide ();
			break;
		case e_gameState.DebugMenu:
			if (gameUI_debugMenu != null)
				gameUI_debugMenu.Hide ();
			break;
		case e_gameState.GroundTypesScreen:
			gameUI_groundTypesScreen.Hide ();
			break;
		case e_gameState.TrainScreen:
			gameUI_trainScreen.Hide ();
			break;
		case e_gameState.Playing:
			gameUI_game.HideControls ();
			break;
		case e_gameState.Paused:
			break;
		case e_gameState.AboutToContinue:
			gameUI_aboutToContinue.Hide ();
			break;
		case e_gameState.GameOver_Continue:
		case e_gameState.GameOver_End:
			break;
		case e_gameState.FreeGift:
			gameUI_freeGift.Hide ();
			break;
		case e_gameState.Fruity:
			gameUI_fruity.Hide ();
			break;
		case e_gameState.Settings:
			gameUI_settings.Hide ();
			break;
		case e_gameState.Store:
			gameUI_store.Hide ();
			break;
		case e_gameState.Language:
			gameUI_language.Hide ();
			break;
		case e_gameState.Credits:
			gameUI_credits.Hide ();
			break;
		case e_gameState.Album:
			gameUI_game.ShowDistance ();
			gameUI_game.ShowBestDistance ();
			gameUI_album.Hide ();
			break;
		default:
			break;
		}

		switch (gameState)
		{
		case e_gameState.Loading:
			levelLoadingStart ();
			gameUI_loading.Show ();
			gameUI_game.HideMoney ();
			break;
		case e_gameState.StartScreen:
			gameOverHaveSeenGameOverText = false;
			gameUI_gameOverEnd.OnNewGame ();
			gameUI_game.SetDistanceText ();
			gameUI_game.HideDistance ();
			gameUI_game.HideBestDistance ();
			gameUI_startScreen.Show ();

			CLsaveData.GetInstance().SetupSales ();
			if (CLsaveData.GetInstance().ShouldShowStartScreenButtons() && !CLsaveData.GetInstance().haveRegisteredForNotifications)
			{
				GetComponent<CLnotificationsManager>().RegisterForNotifications();
			}
			GetComponent<CLnotificationsManager>().SetNotifications();
			this.startOfGame_TotalDifferentPassengersDroppedOff25 = CLsaveData.GetInstance().GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff25);
			this.startOfGame_TotalDifferentPassengersDroppedOff50 = CLsaveData.GetInstance().GetAchievementCurrentValue(AchievementTypes.e_achievement.TotalDifferentPassengersDroppedOff50);

			lastMoveTime = Time.time;

			gameUI_game.ShowMoney (true);
			break;
		case e_gameState.DebugMenu:
			if (gameUI_debugMenu != null)
				gameUI_debugMenu.Show ();
			gameUI_game.ShowMoney (false);
			break;
		case e_gameState.GroundTypesScreen:
			gameUI_groundTypesScreen.Show ();
			gameUI_game.ShowMoney (true);
			break;
		case e_gameState.TrainScreen:
			gameUI_trainScreen.Show ();
			gameUI_game.ShowMoney (true);
			break;
		case e_gameState.Playing:
			// gameAge and the money counter restart only for a new game from the start screen;
			// resuming from AboutToContinue keeps them running.
			if (oldState == e_gameState.StartScreen)
			{
				this.gameAge = 0f;
				lastMoveTime = Time.time;
				gameUI_game.ResetMoneyText ();
			}
			gameUI_risers.Show ();
			gameUI_game.ShowDistance ();
			gameUI_game.HideBestDistance ();
			gameUI_game.SetPassengersText ();
			gameUI_game.ShowPassengers ();
			gameUI_game.ShowPause ();

			gameUI_game.ShowMoney (false);

			if (oldState == e_gameState.StartScreen || (oldState == e_gameState.AboutToContinue))
			{
				gameUI_game.ShowControls ();
			}
			break;

		case e_gameState.Paused:
			gameUI_game.ShowMoney (false);
			break;

		case e_gameState.AboutToContinue:
			gameUI_aboutToContinue.Show ();
			gameUI_game.ShowMoney (false);
			break;

		case e_gameState.GameOver_Continue:
			gameUI_risers.Hide ();
			gameUI_game.HidePassengers ();
			gameUI_game.HidePause ();
			gameUI_game.ShowBestDistance ();
			gameUI_gameOverContinue.Show ();

			gameUI_game.ShowMoney (true);
			
			CLsaveData.GetInstance().SetupSales ();
			GetComponent<CLnotificationsManager>().SetNotifications();
			break;

		case e_gameState.GameOver_End:
			gameUI_risers.Hide ();
			gameUI_game.HidePassengers ();
			gameUI_game.HidePause ();
			gameUI_game.ShowBestDistance ();
			gameUI_gameOverEnd.Show ();

			gameUI_game.ShowMoney (false);
			
			CLsaveData.GetInstance().SetupSales ();
			GetComponent<CLnotificationsManager>().SetNotifications();
			break;

		case e_gameState.FreeGift:
			gameUI_freeGift.Show ();
			gameUI_game.ShowMoney (false);
			break;

		case e_gameState.Fruity:
			gameUI_fruity.Show ();
			gameUI_game.ShowMoney (false);
			break;

		case e_gameState.Settings:
			gameUI_settings.Show ();
			gameUI_game.ShowMoney (false);
			break;

		case e_gameState.Store:
			gameUI_store.Show ();
			gameUI_game.ShowMoney (false);
			break;

		case e_gameState.Language:
			gameUI_language.Show ();
			gameUI_game.ShowMoney (false);
			break;

		case e_gameState.Credits:
			gameUI_credits.Show ();
			gameUI_game.ShowMoney (false);
			break;

		case e_gameState.Album:
			gameUI_game.HideDistance ();
			gameUI_game.HideBestDistance ();
			gameUI_game.HideMoney ();
			gameUI_album.Show ();
			break;

		case e_gameState.Uninitialised:
		default:
			Debug.LogError ("This shouldn't happen");
			break;
		}

		if (oldState == e_gameState.Playing && gameState == e_gameState.Paused)
		{
			GameManager.GetInstance().Audio_SetGamePaused(true);
		}
		else if (oldState == e_gameState.AboutToContinue && gameState == e_gameState.Playing)
		{
			GameManager.GetInstance().Audio_SetGamePaused(false);
		}

		Time.timeScale = (gameState == e_gameState.Paused || gameState == e_gameState.AboutToContinue) ? 0 : 1;
	}

	/// <summary>
	/// Counts the hint arrows: 0 after a failed tutorial. Otherwise, with tap or button controls
	/// and a usable train, after one idle second it shows 3 arrows while the track end is below z
	/// 12, and 2 or 3 below z 15 depending on x. With swipe controls, 1 arrow below z 4. It also
	/// shows any pending tutorial dialog.
	/// </summary>
	private void tutorialUpdate()
	{
		int numArrows = 0;
		if (gameState == e_gameState.Playing && isTutorial && tutorialFailed)
		{
			numArrows = 0;
		}
		else if (gameState == e_gameState.StartScreen || gameState == e_gameState.Playing)
		{
			CLsaveData saveData = CLsaveData.GetInstance ();

			float lastMoveTimePassed = Time.time - lastMoveTime;
			Vector3 endPos;
			float endHeading;
			this.trackList.GetTrackEndPositionAndRotation (out endPos, out endHeading);

			if (saveData.controlMethod != CLsaveData.e_controlMethod.Swipe)
			{
				if (CLsaveData.GetInstance().currentTrain.GetFuelPercentage() > 0 && CLsaveData.GetInstance().currentTrain.GetRepairPercentage() > 0)
				{
					if (lastMoveTimePassed > 1)	// seconds
					{
						if (endPos.z < 12)
						{
							numArrows = 3;
						}
						else if (endPos.z < 15)
						{
							if (Mathf.Abs (endPos.x) > 4)
							{
								numArrows = 3;
							}
							else
							{
								numArrows = 2;
							}
						}
					}
					else
					{
						numArrows = 0;
					}
				}
			}
			else
			{
				if (lastMoveTimePassed > 1)	// seconds
				{
					if (endPos.z < 4)
					{
						numArrows = 1;
					}
					else
					{
						numArrows = 0;
					}
				}
				else
				{
					numArrows = 0;
				}
			}
		}

		// Tutorial trigger found
		if (gameState == e_gameState.Playing && tutorialTriggered != null && (lastTutorialTrigger == null || tutorialTriggered.tutorialNum > lastTutorialTrigger.tutorialNum))
		{
			// Only a trigger later than the last one shown is handled, and the End trigger waits
			// 1.5 s of game age so the train visibly arrives first.
			float delay = 0;
			if (tutorialTriggered.tutorialNum == TutorialTrigger.TutorialNum.End)
			{
				delay = 1.5f;
			}

			if (gameAge >= tutorialTriggeredGameAge + delay)
			{
				bool hasHighlight = false;
				if (tutorialTriggered.highlightLocator != null)
				{
					// Walks up from the highlight's parent to the nearest Canvas and uses its
					// size. A viewport point times that size gives the anchored position. Example:
					// viewport (0.5, 0.25) on a 1080 by 1920 canvas gives (540, 480).
					RectTransform myCanvasRectTransform = tutorialHighlightUI.transform.parent.GetComponent<RectTransform> ();
					Canvas foundCanvas;

					while ((foundCanvas = myCanvasRectTransform.GetComponent<Canvas> ()) == null)
					{
						myCanvasRectTransform = myCanvasRectTransform.parent.GetComponent<RectTransform> ();
					}

					float myCanvasWidth = myCanvasRectTransform.sizeDelta.x;
					float myCanvasHeight = myCanvasRectTransform.sizeDelta.y;
					Vector3 cameraViewportPoint = cam_main_persp.GetComponent<Camera> ().WorldToViewportPoint (tutorialTriggered.highlightLocator.position);
					Vector2 hudPos = new Vector2 (cameraViewportPoint.x * myCanvasWidth, cameraViewportPoint.y * myCanvasHeight);

					RectTransform rectTransform = tutorialHighlightUI.transform as RectTransform;
					rectTransform.anchoredPosition = hudPos;

					tutorialHighlightUI.SetActive (true);

					hasHighlight = true;
				}


				switch (tutorialTriggered.tutorialNum)
				{
				case TutorialTrigger.TutorialNum.Coins:
					if (tipDialogSound != null)
						uiAudioSource.PlayOneShot (tipDialogSound);

					gameUI_dialogManager.ShowTutorialDialog(
						LanguageManager.Instance.GetTextValue("Dialog.TutorialCoins"),
						LanguageManager.Instance.GetTextValue("Dialog.GotIt"),
						onTutorialDialogDismissed,
						hasHighlight, false);
					
					// Freezes play while the dialog is up; the dismiss callback sets the time
					// scale back to 1.
					Time.timeScale = 0;
					break;
				
				case TutorialTrigger.TutorialNum.Pickup:
					if (tipDialogSound != null)
						uiAudioSource.PlayOneShot (tipDialogSound);

					gameUI_dialogManager.ShowTutorialDialog(
						LanguageManager.Instance.GetTextValue("Dialog.TutorialPickup"),
						LanguageManager.Instance.GetTextValue("Dialog.GotIt"),
						onTutorialDialogDismissed,
						hasHighlight, false);
					
					Time.timeScale = 0;
					break;
				
				case TutorialTrigger.TutorialNum.DropOff:
					if (tipDialogSound != null)
						uiAudioSource.PlayOneShot (tipDialogSound);

					gameUI_dialogManager.ShowTutorialDialog(
						LanguageManager.Instance.GetTextValue("Dialog.TutorialDropoff"),
						LanguageManager.Instance.GetTextValue("Dialog.GotIt"),
						onTutorialDialogDismissed,
						hasHighlight, false);
					Time.timeScale = 0;
					break;
				
				case TutorialTrigger.TutorialNum.End:
					if (tipDialogSound != null)
						uiAudioSource.PlayOneShot (tipDialogSound);

					train.StopTrainSound ();

					gameUI_dialogManager.ShowTutorialDialog(
						LanguageManager.Instance.GetTextValue("Dialog.TutorialComplete"),
						LanguageManager.Instance.GetTextValue("Dialog.OK"),
						onTutorialCompleted,
						hasHighlight, false);
					
					Time.timeScale = 0;
					break;
				}


				// Stored as the last trigger so earlier or repeated triggers are ignored, and the
				// pending slot is cleared.
				lastTutorialTrigger = tutorialTriggered;
				tutorialTriggered = null;
				tutorialTriggeredGameAge = 0;
			}
		}

		gameUI_tutorial.SetAnimState (numArrows);
	}

	public void HandleTouchBegan(Vector2 touchPos)
	{
		if (this.gameState == e_gameState.Album)
		{
			gameUI_album.HandleTouchBegan (touchPos);
		}
	}
	
	public void HandleTouchMoved(Vector2 touchPos)
	{
		if (this.gameState == e_gameState.Album)
		{
			gameUI_album.HandleTouchMoved (touchPos);
		}
	}
	
	public void HandleTouchEnded(Vector2 touchPos)
	{
		if (this.gameState == e_gameState.Album)
		{
			gameUI_album.HandleTouchEnded (touchPos);
		}
	}
	
	public void HandleTouchCanceled(Vector2 touchPos)
	{
		if (this.gameState == e_gameState.Album)
		{
			gameUI_album.HandleTouchCanceled (touchPos);
		}
	}

	/// <summary>
	/// The back button is ignored while an ad, purchase or restore is in progress. An open dialog
	/// or coin store is closed first. Otherwise the current state handles it: the start screen
	/// quits, play toggles pause, and the other screens handle it themselves.
	/// </summary>
	public void HandleBackButton()
	{
		if (GameManager.GetInstance ().GetComponent<CLadManager>().IsAdInProgress ())
			return;

		if (GameManager.GetInstance ().GetComponent<CLpurchaseManager> ().IsPurchaseInProgress () || GameManager.GetInstance ().GetComponent<CLpurchaseManager> ().IsRestoreInProgress ())
		{
			return;
		}
		
		if (gameUI_dialogManager.TryToDismissDialog ())
		{
			return;
		}

		if (gameUI_coinStore.TryToDismissCoinStore ())
		{
			return;
		}

		switch (this.gameState)
		{
		case e_gameState.Loading:
			// Cannot press back button when loading
			break;
		case e_gameState.StartScreen:
			Debug.Log ("QUIT");
			Application.Quit ();
			break;
		case e_gameState.DebugMenu:
			if (gameUI_debugMenu != null)
				gameUI_debugMenu.HandleBackButton ();
			break;
		case e_gameState.GroundTypesScreen:
			gameUI_groundTypesScreen.HandleBackButton ();
			break;
		case e_gameState.TrainScreen:
			gameUI_trainScreen.HandleBackButton ();
			break;

		// PAUSE
		case e_gameState.Playing:
			gameUI_game.OnPauseButtonPressed ();
			break;
		case e_gameState.Paused:
			gameUI_game.OnPauseButtonPressed ();
			break;

		// CONTINUE
		case e_gameState.AboutToContinue:
			gameUI_game.OnPauseButtonPressed ();
			break;

		case e_gameState.GameOver_Continue:
			gameUI_gameOverContinue.HandleBackButton ();
			break;
		case e_gameState.GameOver_End:
			gameUI_gameOverEnd.HandleBackButton ();
			break;

		case e_gameState.FreeGift:
			break;


		case e_gameState.Fruity:
			gameUI_fruity.HandleBackButton ();
			break;
			
			
		case e_gameState.Settings:
			gameUI_settings.HandleBackButton ();
			break;
		
		case e_gameState.Store:
			gameUI_store.HandleBackButton ();
			break;
			
		case e_gameState.Language:
			gameUI_language.HandleBackButton ();
			break;
		
		case e_gameState.Credits:
			gameUI_credits.HandleBackButton ();
			break;

		case e_gameState.Album:
			gameUI_album.HandleBackButton ();
			break;
		
			
		case e_gameState.Uninitialised:
		default:
			break;
		}
	}

	/// <summary>
	/// Records the finished game in save data, applies any unlock earned from this game's dropoffs,
	/// and saves before posting the score and analytics. The unlock analytics look up the
	/// objective, so unlockID must match a known objective.
	/// </summary>
	public void HandleGameOver()
	{
		CLsaveData saveData = CLsaveData.GetInstance ();

		// Update save data
		saveData.RecordEndResult (distanceTravelledThisGame, Mathf.FloorToInt (distanceReversedThisGame), passengersDroppedOffThisGame, passengersDisappointedThisGame);

		// Process unlocks for this game
		int unlockID;
		bool groundOrTrainTypeUnlocked = saveData.ProcessUnlocks (passengersDroppedOffThisGame, out unlockID);
		if (groundOrTrainTypeUnlocked)
		{
			GameManager.GetInstance ().handleUnlocked (unlockID);
		}
		saveData.Save ();

		// Analytics
		GetComponent<CLgameCenterManager>().PostScore (distanceTravelledThisGame);
		GetComponent<CLanalytics> ().RecordEndResult (numContinuesThisGame, distanceTravelledThisGame, moneyCollectedThisGame, passengersCollectedThisGame, passengersDroppedOffThisGame, passengersDisappointedThisGame, CLsaveData.GetInstance().currentTrain.trainType.editorLabel, train.GetMaxPassengers(), gameAge, saveData.controlMethod);

		// Analytics
		if (groundOrTrainTypeUnlocked)
		{
			CLlongTermObjectives.LongTermObjective longTermObjective = GameManager.GetInstance ().longTermObjectives.GetObjectiveFromUnlockID (unlockID);
			GetComponent<CLanalytics> ().RecordUnlock (unlockID, longTermObjective.editorLabel, saveData.totalGamesPlayed, (int)saveData.totalGameTime, saveData.totalDistanceTravelledForward, saveData.bestScore);
		}
	}

	public void HandleGoButton ()
	{
		if (train.trainState == Train.e_trainState.Reversing)
		{
			stopReversing ();
		}
	}

	/// <summary>
	/// Sets the reverse window from the crash point, puts the train into its reversing start and
	/// holds the buffer until the train backs up. It also counts the continue, with its score as
	/// the new base for the after-continue speed multiplier, and re-creates the explosion before
	/// requesting Playing.
	/// </summary>
	public void DoContinue()
	{
		// goback
		this.trainReverseStartDistance = this.train.GetFrontDistanceFromStart ();
		this.trainReverseTargetDistanceMin = this.trainReverseStartDistance - reverseMinDistance;
		this.trainReverseTargetDistanceMax = this.trainReverseStartDistance - reverseMaxDistance;
		train.SetTrainState (Train.e_trainState.StartingToReverse);
		setBufferState (e_bufferState.WaitingToReverse);
		
		numContinuesThisGame++;
		// Example: a continue at score 120 makes the after-continue speed curve read 0 at score
		// 120 and 30 at score 150.
		distanceTravelledAtContinue = distanceTravelledThisGame;

		this.gameOverHaveSeenGameOverText = false;
		
		if (explosion != null)
		{
			Destroy (explosion);
		}
		explosion = Instantiate (prefab_explosion, new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		explosion.transform.parent = dynamicObjectParent;
		
		SetNextGameState (e_gameState.Playing);
	}
	
	public void DoRestart()
	{
		SetNextGameState (e_gameState.Loading);
	}

	/// <summary>
	/// Places the best-score banner plane once per game at z = best × 2, when a piece is laid from
	/// a z within 10 to 8 units short of it. Example: best 50 places it at z 100 when the piece
	/// starts from 90 up to just under 92. Only bests above 20 count.
	/// </summary>
	private void triggerPlane(float trackZ)
	{
		int personalBest = CLsaveData.GetInstance().bestScore;

		if (personalBest > 20)
		{
			float triggerZ = personalBest * 2;
			float margin = 10;
			if (trackZ >= triggerZ - margin && trackZ < triggerZ - margin + 2 && this.plane == null)
			{
				this.plane = Instantiate (prefab_plane, new Vector3 (0, 0, triggerZ), Quaternion.identity) as GameObject;
				this.plane.transform.parent = dynamicObjectParent;
				this.plane.GetComponent<Banner> ().SetNumber (personalBest);
			}
		}
	}

	public bool HavePassengers()
	{
		return train.GetNumPassengers () > 0;
	}

	public void SetNoSteam(bool val)
	{
		this.noSteam = val;
	}

	/// <summary>
	/// Swaps in the currently saved train and resets it at the track start without rebuilding track
	/// or ground. The lookahead and explosion are reset with it, so the new train starts without
	/// old groups or a used explosion.
	/// </summary>
	public void RecreateTrain()
	{
		train.SetCurrentTrain (CLsaveData.GetInstance().currentTrain);
		train.Reset (-trackList.GetStartZ ());
		this.trainDistanceToCollision = 99999f;
		
		this.GetComponent<CharacterGroupsLookahead>().Reset();

		if (explosion != null)
		{
			Destroy (explosion);
		}
		explosion = Instantiate (prefab_explosion, new Vector3 (0, 0, 0), Quaternion.identity) as GameObject;
		explosion.transform.parent = dynamicObjectParent;
	}

	bool canContinue()
	{
		if (this.isTutorial == false && this.numContinuesThisGame < maxContinues && distanceTravelledThisGame >= continueMinScore)
		{
			return true;
		}
		return false;
	}

	public int GetContinueNum()
	{
		return numContinuesThisGame + 1;
	}

	/// <summary>
	/// First continue costs continueCost1; any later one costs continueCost2.
	/// </summary>
	public int GetContinueCost()
	{
		return (this.numContinuesThisGame == 0) ? continueCost1 : continueCost2;
	}

	/// <summary>
	/// Ends play on a crash: it sets the crashed bubble, stops the buffer animation and, when
	/// sharing is on, aims the screenshot camera. It then plays the crash effects, and in a normal
	/// game goes to the continue offer or the final game over. A tutorial crash is logged and
	/// marked failed instead.
	/// </summary>
	void handleTrainCrash (e_gameEndReason reason)
	{
		this.train.SetBubbleType (Train.e_bubbleType.Crashed);
		trackList.SetBufferAnimating (false);

		Vector3 endPos;
		float endHeading;
		this.trackList.GetTrackEndPositionAndRotation (out endPos, out endHeading);
		
		endPos = trackList.GetBufferPos ();

		if (GameManager.GetInstance ().enableScreenShotSharing && !this.isTutorial)
		{
			// The screenshot camera is placed 15 units back along its own forward axis from the
			// train front, so the crash stays framed whatever its angle.
			screenShotCamera.transform.position = train.GetFrontPos () - 15 * screenShotCamera.transform.forward;
			screenShotScoreText.text = string.Format (LanguageManager.Instance.GetTextValue ("GameOverEnd.ScreenShotScoreTextFormat"), CLutil.FormatInteger (distanceTravelledThisGame));
		}

		uiAudioSource.PlayOneShot (this.trainCrashSound);
		explosion.GetComponent<VoxelExplosion>().ActivateAt (train.GetFrontPos ());
		addCameraShake (1.0f);

		this.gameEndReason = reason;

		if (this.isTutorial == false)
		{
			if (this.canContinue())
			{
				SetGameState (e_gameState.GameOver_Continue);
			}
			else
			{
				SetGameState (e_gameState.GameOver_End);
				HandleGameOver ();
			}
		}
		else
		{
			GameManager.GetInstance ().GetComponent<CLanalytics>().RecordTutorialOutcome_Crash (distanceTravelledThisGame, CLsaveData.GetInstance().controlMethod);

			// Explosion continues in background for 1 second before the popup with OK is displayed
			this.tutorialFailed = true;
			// The next load repeats the tutorial on ground 0.
			SetNextStartGroundType (0, true);
		}
	}

	/// <summary>
	/// Collisions count only while playing, so hits during a crash animation or in menus are
	/// ignored.
	/// </summary>
	public void OnTrainCollision (TrainCarriage trainCarriage)
	{
		if (this.gameState == e_gameState.Playing)
		{
			train.SetTrainState (Train.e_trainState.Crashed);
			handleTrainCrash (e_gameEndReason.HitTrain);
		}
	}

	public void OnTrainCollision (TrainEngine trainEngine)
	{
		if (this.gameState == e_gameState.Playing)
		{
			train.SetTrainState (Train.e_trainState.Crashed);
			handleTrainCrash (e_gameEndReason.HitTrain);
		}
	}

	/// <summary>
	/// After a piece is laid, the ground may hold a fixed track section at the new end. If it does,
	/// that section is appended as well.
	/// </summary>
	void tryToAddFixedTrack()
	{
		Vector3 pos;
		float rot;
		this.trackList.GetTrackEndPositionAndRotation (out pos, out rot);
		TrackLocators fixedTrack = this.groundList.GetFixedTrackAtPos (pos, rot);
		if (fixedTrack != null)
		{
			trackList.AddFixedTrack (fixedTrack);
		}
	}
	
	/// <summary>
	/// A move lays a piece only if the ground allows the 2-unit step and the track list accepts the
	/// prefab. Only a successful move resets the idle timer for the arrows and checks whether the
	/// ambience should change.
	/// </summary>
	void tryToMakeMove(float fromX, float fromZ, float toX, float toZ, GameObject prefab)
	{
		if (this.groundList.CanMoveFromGroundPosToGroundPos (fromX, fromZ, toX, toZ))
		{
			if (this.trackList.TryToAddTrack (prefab))
			{
				tryToAddFixedTrack ();
				this.lastMoveTime = Time.time;
				checkForNewAmbience ();
			}
		}
	}

	void checkForNewAmbience()
	{
		float endZ = this.trackList.GetTrackEndZ ();
		int groundType = groundList.GetGroundTypeAtZ (endZ);
		
		startAmbienceForGroundType (groundType);
	}

	/// <summary>
	/// Boxes appear only outside the tutorial. Players who have never had a spin get the small
	/// starting chance; after that, the chance comes from a curve keyed by boxes already collected
	/// this game.
	/// </summary>
	public GameObject GetRandomPickupPrefab()
	{
		// Random chance of a box
		float pickupBoxChance_;
		if (CLsaveData.GetInstance().spinsRemaining > 0 || CLsaveData.GetInstance().spinsUsed > 0)
		{
			pickupBoxChance_ = this.pickupBoxChance.ValueForInput (boxesCollectedThisGame);
		}
		else
		{
			pickupBoxChance_ = this.pickupBoxChanceAtStart;
		}

		return (!isTutorial && UnityEngine.Random.value < pickupBoxChance_) ? prefab_pickup_box : prefab_pickup_coin;
	}

	/// <summary>
	/// A coin pays 1 times the current multiplier; any other pickup type grants a spin. The object
	/// is destroyed after 0.05 s instead of at once.
	/// </summary>
	public void OnPickupCollision (Pickup pickup)
	{
		if (pickup.pickupType == Pickup.e_pickupType.Coin)
		{
			uiAudioSource.PlayOneShot (getCoinSound);
			int multiplier = CLsaveData.GetInstance().GetCoinMultiplier ();
			int amount = (1 * multiplier);
			gameUI_risers.AddRiser (pickup.transform.position, "$" + amount, Color.green, 20, 100, 1.0f);
			CLsaveData.GetInstance().AddMoney (amount, true, false);
			moneyCollectedThisGame += amount;
		}
		else
		{
			uiAudioSource.PlayOneShot (this.getTokenSound);
			gameUI_risers.AddRiser (pickup.transform.position, LanguageManager.Instance.GetTextValue("Game.1PrizeSpin"), Color.cyan, 20, 100, 1.0f);
			CLsaveData.GetInstance ().AddSpin ();
			boxesCollectedThisGame++;
		}

		UnityEngine.Object.DestroyObject (pickup.gameObject, 0.05f);
	}

	/// <summary>
	/// Runs from the end of the list backward so RemoveAt doesn't skip entries. Each character
	/// moves in a straight line plus a sine hop 1.5 units high at the midpoint. It lands half a
	/// unit behind the carriage, and the time per passenger sets the flight time.
	/// </summary>
	void updateCharacterPickups()
	{
		for (int i = pickupCharacterList.Count - 1; i >= 0; i--)
		{
			PickupCharacterListEntry entry = pickupCharacterList [i];
			entry.frac = Mathf.Clamp (entry.frac + GameManager.GetInstance().GetGameDeltaTime() / train.pickupStopTimePerPassenger, 0, 1);
			Vector3 posStart = entry.fromPos;
			Vector3 posEnd = entry.toTransform.position - entry.toTransform.forward * 0.5f;
			Vector3 pos = posStart + entry.frac * (posEnd - posStart);
			pos.y += 1.5f * Mathf.Sin(entry.frac * Mathf.PI);
			entry.gameObject.transform.position = pos;

			if (entry.frac >= 1)
			{
				CLsaveData.GetInstance().IncrementPassengerTimesPickedUp(entry.characterID);
				train.AddPassenger (entry.characterID);
				gameUI_game.SetPassengersText ();
				passengersCollectedThisGame++;

				// Pickups within one second of each other step through the clip list, wrapping
				// around; a longer gap restarts at the first clip.
				if (gameAge > lastPickupGameAge + 1.0f)	// reset time
				{
					lastPickupSoundNum = 0;
				}
				else
				{
					lastPickupSoundNum = (lastPickupSoundNum + 1) % pickupPassengerSounds.Length;
				}
				uiAudioSource.PlayOneShot (pickupPassengerSounds [lastPickupSoundNum]);
				lastPickupGameAge = gameAge;

				UnityEngine.Object.DestroyObject (entry.gameObject, 0.05f);
				pickupCharacterList.RemoveAt (i);

				// On the tutorial's third passenger, the passenger counter is highlighted. The
				// locator's world position is divided by the canvas scale to get canvas units, and
				// play freezes until the dialog is dismissed.
				if (isTutorial && passengersCollectedThisGame == 3)
				{
					RectTransform myCanvasRectTransform = tutorialHighlightUI.transform.parent.GetComponent<RectTransform> ();
					Canvas foundCanvas;
					while ((foundCanvas = myCanvasRectTransform.GetComponent<Canvas> ()) == null)
					{
						myCanvasRectTransform = myCanvasRectTransform.parent.GetComponent<RectTransform> ();
					}
					Vector2 newPos = (Vector2)passengersTutorialHighlightLocator.transform.position;
					newPos.x /= myCanvasRectTransform.localScale.x;
					newPos.y /= myCanvasRectTransform.localScale.y;
					RectTransform rectTransform = tutorialHighlightUI.transform as RectTransform;
					rectTransform.anchoredPosition = newPos;
					tutorialHighlightUI.SetActive (true);
					
					if (tipDialogSound != null)
						uiAudioSource.PlayOneShot (tipDialogSound);
					
					gameUI_dialogManager.ShowTutorialDialog(
						LanguageManager.Instance.GetTextValue("Dialog.TutorialPassengers"),
						LanguageManager.Instance.GetTextValue("Dialog.GotIt"),
						onTutorialDialogDismissed,
						true, false);
					
					Time.timeScale = 0;
				}
			}
		}
	}

	/// <summary>
	/// In the tutorial, any z from 65 on allows a group. Otherwise a group is allowed while fewer
	/// characters have spawned than z times the rate, rounded. Example: at z 100 and 0.15 per unit
	/// the target is 15, so spawning continues while the total is below 15.
	/// </summary>
	public bool ShouldSpawnCharacterGroupAtZ(float z)
	{
		if (isTutorial)
		{
			return z >= 65;
		}
		
		float targetCharacters = Mathf.RoundToInt (z * targetCharactersPerZ);
		
		return (totalCharactersSpawned < targetCharacters);
	}

	public void DidSpawnCharacterGroupAtZ (float z, int numCharacters)
	{
		totalCharactersSpawned += numCharacters;
	}

	/// <summary>
	/// Example: at z 100 with one pickup per 10 units, the target is 10; if 7 were already spawned,
	/// up to 3 more are allowed. The result is never negative.
	/// </summary>
	public int GetMaxPickupsToSpawnAtZ (float z)
	{
		int targetPickups = Mathf.RoundToInt (z * targetPickupsPerZ);
		return Mathf.Max (0, targetPickups - totalPickupsSpawned);
	}

	public void DidSpawnPickupsAtZ (float z, int numPickups)
	{
		totalPickupsSpawned += numPickups;
	}

	public void OnCharacterGroupLookaheadCollision (CharacterGroup characterGroup)
	{
		GetComponent<CharacterGroupsLookahead>().AddCharacterGroupAtTrackSection (characterGroup, this.train.GetLookaheadTrackSegmentNum ());
	}

	/// <summary>
	/// Only groups with characters are handled here; empty ones are removed later, when the train
	/// stops. With free space, the train is told to stop for a pickup. With none, the whole group
	/// counts as disappointed and gets a sad bubble.
	/// </summary>
	public void OnCharacterGroupCollision (CharacterGroup characterGroup)
	{
		int numCharacters = characterGroup.GetNumCharacters ();

		if (numCharacters > 0)	// pick up empty ones to dispatch, don't complain!
		{
			if (this.train.GetNumSpaces () > 0)
			{
				train.SetTrainState (Train.e_trainState.StoppingForPickup);
				currentCharacterGroup = characterGroup;
			}
			else
			{
				passengersDisappointedThisGame += numCharacters;
				train.trainOneShotAudioSource.PlayOneShot (trainFullSound);
				characterGroup.AddBubble (prefab_bubble_sad);
			}
		}
	}

	/// <summary>
	/// Moves one character per call from the current group into flight toward the train, and raises
	/// the base gap toward the pickup maximum. Returns false after moving a character. Returns true
	/// once the train is full or the group is empty, after removing an empty group or upsetting a
	/// group that can't board.
	/// </summary>
	public bool OnTrainDoPickup()
	{
		int numSpacesAvailable = train.GetNumSpaces ();
		int numCharactersAvailable = currentCharacterGroup.GetNumCharacters ();
		if (numSpacesAvailable < 1 || numCharactersAvailable < 1)
		{
			// if no characters, just dispatch the empty group
			if (numCharactersAvailable < 1)
			{
				this.GetComponent<CharacterGroupsLookahead>().RemoveCharacterGroup (currentCharacterGroup);
				UnityEngine.Object.DestroyObject (currentCharacterGroup.gameObject, 0.05f);
			}
			// not enough room - upset everyone in the group
			else if (numSpacesAvailable < 1)
			{
				passengersDisappointedThisGame += numCharactersAvailable;
				train.trainOneShotAudioSource.PlayOneShot (trainFullSound);
				currentCharacterGroup.AddBubble (prefab_bubble_sad);
			}

			currentCharacterGroup = null;
			return true;
		}

		int characterID;
		GameObject characterObj = currentCharacterGroup.GetFirstCharacter (out characterID);
		if (characterObj != null)
		{
			characterObj.transform.SetParent (dynamicObjectParent, true);
			PickupCharacterListEntry newEntry = new PickupCharacterListEntry();
			newEntry.characterID = characterID;
			newEntry.gameObject = characterObj;
			newEntry.fromPos = characterObj.transform.position;
			newEntry.toTransform = train.GetFirstCarriageTransform();
			newEntry.frac = 0.0f;
			pickupCharacterList.Add (newEntry);

			currentCharacterGroup.RemoveBubble ();

			// Increase train target distance behind
			float maxTargetDistance_hitPickup = trainTargetDistanceBehind_maxPickup.ValueForInput (distanceTravelledThisGame);
			if (trainTargetDistanceBehind_base < maxTargetDistance_hitPickup)
			{
				trainTargetDistanceBehind_base = Mathf.Min (trainTargetDistanceBehind_base + trainTargetDistanceBehind_increaseOnPickup.ValueForInput (distanceTravelledThisGame), maxTargetDistance_hitPickup);
			}
		}

		return false;
	}

	/// <summary>
	/// Same backward loop as for pickups. When a character lands, the player earns 3 times the coin
	/// multiplier, and the dropoff is recorded for that character.
	/// </summary>
	void updateCharacterDropoffs()
	{
		for (int i = dropoffCharacterList.Count - 1; i >= 0; i--)
		{
			DropoffCharacterListEntry entry = dropoffCharacterList [i];
			entry.frac = Mathf.Clamp (entry.frac + GameManager.GetInstance().GetGameDeltaTime() / train.dropoffStopTimePerPassenger, 0, 1);
			Vector3 posStart = entry.fromTransform.position - entry.fromTransform.forward * 0.5f;
			Vector3 posEnd = entry.toPos;
			Vector3 pos = posStart + entry.frac * (posEnd - posStart);
			pos.y += 1.5f * Mathf.Sin(entry.frac * Mathf.PI);
			entry.gameObject.transform.position = pos;

			if (entry.frac >= 1)
			{
				dropoffCharacterList.RemoveAt (i);

				int multiplier = CLsaveData.GetInstance().GetCoinMultiplier ();
				int amount = (3 * multiplier);
				gameUI_risers.AddRiser (pos, "$" + amount, Color.green, 20, 100, 1.0f);
				uiAudioSource.PlayOneShot (dropOffPassengerSound);
				CLsaveData.GetInstance().IncrementPassengerTimesDroppedOff(entry.characterID);
				CLsaveData.GetInstance().AddMoney (amount, true, false);
				moneyCollectedThisGame += amount;
				passengersDroppedOffThisGame++;
				gameUI_game.SetPassengersText ();
			}
		}
	}

	/// <summary>
	/// A station is allowed once z is at least the current spacing past the last one. Example: last
	/// at 60 with spacing 80 allows z 140 or more.
	/// </summary>
	public bool ShouldSpawnDropoffStationAtZ (float z)
	{
		if (z - lastDropoffStationZ < minDistanceBetweenDropoffStations)
		{
			return false;
		}
		return true;
	}
	
	public void DidSpawnDropoffStationAtZ (float z)
	{
		lastDropoffStationZ = z;
		// Each station pushes the next one 10 units further away than the last gap.
		minDistanceBetweenDropoffStations += 10;
	}

	/// <summary>
	/// The train stops only if the station has room. A full station is passed without any effect on
	/// the passengers.
	/// </summary>
	public void OnCharacterDropoffCollision (CharacterDropoff characterDropoff)
	{
		int numSpacesAvailable = characterDropoff.GetNumCharacterSpacesAvailable ();
		if (numSpacesAvailable > 0)
		{
			train.SetTrainState (Train.e_trainState.StoppingForDropoff);
			this.currentDropoff = characterDropoff;
		}
	}

	/// <summary>
	/// Takes one passenger from the train into the station per call. The station places the
	/// character, then it is moved to the carriage and animated back to that spot. Returns true,
	/// clearing the station, when there is no room, no passenger or no character object.
	/// </summary>
	public bool OnTrainDoDropoff()
	{
		int numSpacesAvailable = currentDropoff.GetNumCharacterSpacesAvailable ();
		int numPassengersAvailable = train.GetNumPassengers ();
		if (numSpacesAvailable < 1 || numPassengersAvailable < 1)
		{
			currentDropoff = null;
			return true;
		}
		
		int characterNum = train.RemovePassenger ();

		GameObject characterObject = currentDropoff.DropoffCharacter (characterNum);
		if (characterObject == null)
		{
			currentDropoff = null;
			return true;
		}

		Vector3 dropoffPos = characterObject.transform.position;
		characterObject.transform.position = train.GetFirstCarriageTransform ().position;

		// Add to our list of entries
		DropoffCharacterListEntry newEntry = new DropoffCharacterListEntry();
		newEntry.gameObject = characterObject;
		newEntry.characterID = characterNum;
		newEntry.fromTransform = train.GetFirstCarriageTransform();
		newEntry.toPos = dropoffPos;
		newEntry.frac = 0.0f;
		this.dropoffCharacterList.Add (newEntry);
		
		// Show bubble
		if (currentDropoff.bubbleLocation != null)
		{
			GameObject bubbleObj = UnityEngine.GameObject.Instantiate<GameObject> (prefab_bubble_happy);
			bubbleObj.transform.SetParent (currentDropoff.bubbleLocation, false);
		}
		else
		{
			Debug.Log ("currentDropoff has no bubbleLocation");
		}

		float maxTargetDistance_hitDropoff = trainTargetDistanceBehind_maxDropoff.ValueForInput (distanceTravelledThisGame);
		if (trainTargetDistanceBehind_base < maxTargetDistance_hitDropoff)
		{
			trainTargetDistanceBehind_base = Mathf.Min (trainTargetDistanceBehind_base + trainTargetDistanceBehind_increaseOnDropoff.ValueForInput (distanceTravelledThisGame), maxTargetDistance_hitDropoff);
		}

		return false;
	}

	/// <summary>
	/// If both clips exist and differ, the active manager is stopped and the other one becomes
	/// active. Either way, the new clip is then started on the active manager, so the same clip may
	/// be restarted in place.
	/// </summary>
	void startAmbienceForGroundType (int groundType)
	{
		AudioClip currentClip = ambienceManagers [currentAmbienceManager].GetClip ();
		AudioClip newClip = groundList.groundTypeData[groundType].ambienceClip;
		
		if (currentClip != null && newClip != null && currentClip != newClip)
		{
			ambienceManagers [currentAmbienceManager].StopAmbience ();
			currentAmbienceManager = 1 - currentAmbienceManager;
		}
		ambienceManagers [currentAmbienceManager].StartAmbience (newClip);
	}
	

	public void SetWantSideCamera(bool val)
	{
		this.wantSideCamera = val;
	}

	/// <summary>
	/// Each call picks fresh random phases, speeds and intensities for both axes and replaces any
	/// running shake. The amount is clamped to 0 to 1 and decays in setCameraPositions.
	/// </summary>
	void addCameraShake (float amount)
	{
		currentShakePhase.x = UnityEngine.Random.Range (0, 360);
		currentShakePhase.y = UnityEngine.Random.Range (0, 360);
		
		currentShakeSpeed.x = UnityEngine.Random.Range (shakeSpeedMin, shakeSpeedMax);
		currentShakeSpeed.y = UnityEngine.Random.Range (shakeSpeedMin, shakeSpeedMax);
		
		currentShakeIntensity.x = UnityEngine.Random.Range (shakeIntensityMin, shakeIntensityMax);
		currentShakeIntensity.y = UnityEngine.Random.Range (shakeIntensityMin, shakeIntensityMax);

		currentShakeAmount = Mathf.Clamp (amount, 0, 1);
	}
	
	/// <summary>
	/// Places the main camera each frame. It picks a follow point and heading from the follow and
	/// rotate settings, with overrides during game over, and a distance from the distance setting.
	/// With smooth set, these ease over about half a second; otherwise they snap. Shake is added
	/// only to the look-at point, not to the camera position.
	/// </summary>
	void setCameraPositions (bool smooth)
	{
		// Get desired position/rotation/height and distance
		Vector3 trainPos;
		float trainRot;
		this.train.GetTrainPositionAndRotation (out trainPos, out trainRot);

		Vector3 trackPos;
		float trackRot;
		this.trackList.GetTrackEndPositionAndRotation (out trackPos, out trackRot);
		trackPos = this.trackList.GetBufferPos();
		
		Vector3 wantFollowPos = Vector3.zero;
		float wantFollowRot = 0.0f;

		var followTypeToUse = followType;
		var cameraDistanceToUse = cameraDistance;
		var rotateTypeToUse = rotateType;

		if (this.gameState == e_gameState.GameOver_Continue || this.gameState == e_gameState.GameOver_End)
		{
			// Zoom in bit
			cameraDistanceToUse = e_cameraDistance.Medium;
			// Fixed rotation for new info (better)
			rotateTypeToUse = e_rotateType.Fixed3;
			followTypeToUse = e_followType.Train_XZ2;
		}
		
		switch (followTypeToUse)
		{
		case e_followType.Train_XZ:
			// Follow train position and rotation
			wantFollowPos = trainPos;
			wantFollowRot = trainRot;
			break;
		case e_followType.Train_XZ2:
			// Follow train position and rotation
			wantFollowPos = trainPos;
			
			// Shift camera a bit
			const float factor = 0.65f;
			wantFollowPos.x += 1 * factor;
			wantFollowPos.z -= 2 * factor;
			
			wantFollowRot = trainRot;
			break;
		case e_followType.Train_Z:
			wantFollowPos = trainPos;
			wantFollowPos.x = 0;
			wantFollowRot = trainRot;
			break;
		case e_followType.Track:
			wantFollowPos = trackPos;
			wantFollowRot = trackRot;
			break;
		case e_followType.Track_Constrained:
			// Follow track position but rotate with train
			float aspect = cam_main_persp.GetComponent<Camera>().aspect;
			wantFollowPos = trackPos;
			// On narrow screens the follow point is pushed 4 units toward the side the track is
			// heading, so a sideways track keeps room ahead of it.
			if (aspect < 0.68f)
			{
				switch (this.currentDirection)
				{
				case e_direction.Left:
					wantFollowPos.x -= 4;
					break;
				case e_direction.Right:
					wantFollowPos.x += 4;
					break;
				}
			}
			const float maxFollowTrackInX = 4;
			// The allowed x shift shrinks from 4 at aspect 0.56 to 1 at 0.75 and beyond. On a 9:16
			// screen (0.5625) the point can move about 4 units either way.
			float maxFollowTrackInX_atThisAspect = CLutil.MapRange_clamp (aspect, 0.56f, 0.75f, maxFollowTrackInX, 1);
			wantFollowPos.x = Mathf.Clamp (wantFollowPos.x, -maxFollowTrackInX_atThisAspect, maxFollowTrackInX_atThisAspect);
			wantFollowRot = trackRot;
			break;
		case e_followType.Both_XZ:
			// Split difference between train and track
			// Unless track is too far out in X
			float aspect2 = cam_main_persp.GetComponent<Camera>().aspect;
			// The midpoint of train and buffer, limited to 2 units in x and 10 in z from the
			// buffer, then to the aspect-based x range.
			wantFollowPos = (trainPos + trackPos) / 2f;
			wantFollowPos.x = Mathf.Clamp (wantFollowPos.x, trackPos.x - 2, trackPos.x + 2);
			// Also, constrain it so track doesn't go too far out of screen
			const float maxBothFollowTrackInX = 4;
			float maxBothFollowTrackInX_atThisAspect = CLutil.MapRange_clamp (aspect2, 0.56f, 0.75f, maxBothFollowTrackInX, 1);
			wantFollowPos.x = Mathf.Clamp (wantFollowPos.x, -maxBothFollowTrackInX_atThisAspect, maxBothFollowTrackInX_atThisAspect);
			wantFollowPos.z = Mathf.Clamp (wantFollowPos.z, trackPos.z - 10, trackPos.z + 10);
			wantFollowRot = 0;
			break;
		case e_followType.Both_Z:
			wantFollowPos = (trainPos + trackPos) / 2f;
			wantFollowPos.x = 0;
			wantFollowRot = 0;
			break;
		}
		
		// Modify rotation if we are racking a bit longer or if we are stopped
		// so it doesn't lag us all over the place
		switch (rotateTypeToUse)
		{
		case e_rotateType.Fixed1:
			wantFollowRot = 0;
			break;
		case e_rotateType.Fixed2:
			// The side camera swings the heading to −40 degrees instead of −12 and adds 5 units of
			// distance.
			wantFollowRot = wantSideCamera ? -40 : -12;
			break;
		case e_rotateType.Fixed3:
			wantFollowRot = -30;
			break;
		case e_rotateType.Rotating:
			break;
		}
		
		// Update follow variables
		if (smooth)
		{
			followPos = Vector3.SmoothDamp (followPos, wantFollowPos, ref followPos_velocity, 0.5f);
			followRot = Mathf.SmoothDampAngle (followRot, wantFollowRot, ref followRot_velocity, 0.5f);
		}
		else
		{
			followPos = wantFollowPos;
			followPos_velocity = Vector3.zero;

			followRot = wantFollowRot;
			followRot_velocity = 0;
		}

		// If the smoothing produced NaN, the heading snaps to the target so the camera doesn't
		// vanish.
		if (float.IsNaN(followRot))
		{
			followRot = wantFollowRot;
		}

		// Update distance variable
		float wantCamDist;
		switch (cameraDistanceToUse)
		{
		case e_cameraDistance.Near:
			wantCamDist = 8;
			break;
		case e_cameraDistance.Medium:
			wantCamDist = 16;
			break;
		case e_cameraDistance.Far:
			wantCamDist = 32;
			break;
		case e_cameraDistance.Dynamic:
		default:
			float aspect = cam_main_persp.GetComponent<Camera>().aspect;
			if (aspect < 0.68f)
			{
				wantCamDist = Mathf.Max (trackOffsetXToCamDist_narrow.ValueForInput (Mathf.Abs (trackPos.x - trainPos.x)), trackOffsetZToCamDist_narrow.ValueForInput ((trackPos - trainPos).magnitude));
			}
			else
			{
				wantCamDist = Mathf.Max (trackOffsetXToCamDist.ValueForInput (Mathf.Abs (trackPos.x - trainPos.x)), trackOffsetZToCamDist.ValueForInput ((trackPos - trainPos).magnitude));
			}
			break;
		}
		if (wantSideCamera)
		{
			wantCamDist += 5.0f;
		}
		// A smooth time of 0 when not smoothing makes the distance effectively jump to its target,
		// because Unity's SmoothDamp enforces a tiny minimum smooth time.
		camDist = Mathf.SmoothDamp (camDist, wantCamDist, ref camDist_velocity, smooth ? camDistSmoothTime : 0.0f);

		// Update shake variables
		float currentShakeDeltaTime = GameManager.GetInstance().GetGameDeltaTime();
		// Phases advance in degrees and wrap into 0 to 360. The amount decays linearly at
		// shakeDamping per second and snaps to 0 below 0.01.
		this.currentShakePhase += this.currentShakeSpeed * currentShakeDeltaTime;
		if (this.currentShakePhase.x < 0)
			this.currentShakePhase.x += 360;
		if (this.currentShakePhase.x >= 360)
			this.currentShakePhase.x -= 360;
		
		if (this.currentShakePhase.y < 0)
			this.currentShakePhase.y += 360;
		if (this.currentShakePhase.y >= 360)
			this.currentShakePhase.y -= 360;
		
		this.currentShakeAmount = Mathf.Max (0, this.currentShakeAmount - shakeDamping * currentShakeDeltaTime);
		if (currentShakeAmount < 0.01f)
			currentShakeAmount = 0;

		Vector3 shake = new Vector3(Mathf.Sin (this.currentShakePhase.x * Mathf.Deg2Rad) * currentShakeIntensity.x * this.currentShakeAmount,
		                            Mathf.Sin (this.currentShakePhase.y * Mathf.Deg2Rad) * currentShakeIntensity.y * this.currentShakeAmount, 0);

		// Actually set the position using the variables above
		GameObject cam_ = cam_main_persp;

		// The view direction falls one unit for each unit across, so the camera looks down at 45
		// degrees. Example: distance 16 and heading −12 put the camera about 3.3 in x, 16 up and
		// 15.65 back from the follow point.
		Vector3 viewDir = new Vector3 (Mathf.Sin(followRot * Mathf.Deg2Rad), -1, Mathf.Cos(followRot * Mathf.Deg2Rad));
		cam_.transform.position = followPos - camDist * viewDir;
		
		Vector3 lookAtPos = followPos;
		// Only the plain train-following modes aim a quarter of the distance above the follow
		// point; the others look straight at it.
		if (followTypeToUse != e_followType.Train_XZ2 &&
		    followTypeToUse != e_followType.Both_XZ &&
		    followTypeToUse != e_followType.Both_Z &&
		    followTypeToUse != e_followType.Track &&
		    followTypeToUse != e_followType.Track_Constrained)
		{
			lookAtPos.y += camDist * 0.25f;
		}
		cam_.transform.LookAt (lookAtPos + shake);
	}

	private void setActiveCamera ()
	{
		if (this.cam_main_persp.activeSelf == false)
		{
			this.cam_main_persp.SetActive (true);
		}
	}

	/// <summary>
	/// Picks the piece that heads up from the current end: straight when already heading up, a left
	/// turn from heading right, and a right turn from heading left. Heading down there is no piece,
	/// so the track can't double back. The plane check runs only outside the tutorial.
	/// </summary>
	private void moveUp()
	{
		if (gameState == e_gameState.Playing)
		{
			// Create track in specified direction
			float x, z;
			int dir;
			this.trackList.GetTrackCoordsAndDirection (out x, out z, out dir);
			
			// Get desired track if exists
			GameObject prefab = null;
			switch (this.trackList.GetTrackEndDirection ())
			{
			case 0: prefab = this.prefab_track_straight_1; break;
			case 1: prefab = this.prefab_track_left_1; break;
			case 3: prefab = this.prefab_track_right_1; break;
			}
			
			// If track exists, try to make the move
			if (prefab != null)
			{
				this.tryToMakeMove (x, z, x, z + 2, prefab);

				if (!isTutorial)
				{
					this.triggerPlane (z);
				}
			}
		}
	}
	
	private void moveDown()
	{
		if (gameState == e_gameState.Playing)
		{
			// Create track in specified direction
			float x, z;
			int dir;
			this.trackList.GetTrackCoordsAndDirection (out x, out z, out dir);
			
			// Get desired track if exists
			GameObject prefab = null;
			switch (this.trackList.GetTrackEndDirection ())
			{
			case 1: prefab = this.prefab_track_right_1; break;
			case 2: prefab = this.prefab_track_straight_1; break;
			case 3: prefab = this.prefab_track_left_1; break;
			}
			
			// If track exists, try to make the move
			if (prefab != null)
			{
				this.tryToMakeMove (x, z, x, z - 2, prefab);
			}
		}
	}
	
	private void moveLeft()
	{
		if (gameState == e_gameState.Playing)
		{
			// Create track in specified direction
			float x, z;
			int dir;
			this.trackList.GetTrackCoordsAndDirection (out x, out z, out dir);
			
			// Get desired track if exists
			GameObject prefab = null;
			switch (this.trackList.GetTrackEndDirection ())
			{
			case 0: prefab = this.prefab_track_left_1; break;
			case 2: prefab = this.prefab_track_right_1; break;
			case 3: prefab = this.prefab_track_straight_1; break;
			}
			
			// If track exists, try to make the move
			if (prefab != null)
			{
				this.tryToMakeMove (x, z, x - 2, z, prefab);
			}
		}
	}
	
	private void moveRight()
	{
		if (gameState == e_gameState.Playing)
		{
			// Create track in specified direction
			float x, z;
			int dir;
			this.trackList.GetTrackCoordsAndDirection (out x, out z, out dir);
			
			// Get desired track if exists
			GameObject prefab = null;
			switch (this.trackList.GetTrackEndDirection ())
			{
			case 0: prefab = this.prefab_track_right_1; break;
			case 1: prefab = this.prefab_track_straight_1; break;
			case 2: prefab = this.prefab_track_left_1; break;
			}
			
			// If track exists, try to make the move
			if (prefab != null)
			{
				this.tryToMakeMove (x, z, x + 2, z, prefab);
			}
		}
	}
	
	/// <summary>
	/// On the start screen this also starts a game, once the screen allows it, the coin store is
	/// closed and a second has passed. Steering is accepted during AboutToContinue as well, so a
	/// direction can be chosen before play resumes.
	/// </summary>
	public void HandleInputUp()
	{
		// Try to start game
		if (gameState == Game.e_gameState.StartScreen && gameUI_startScreen.CanStartGame() && !this.gameUI_coinStore.IsOnscreen() && this.gameStateAge >= 1.0f)
		{
			// start game
			tryToStartGame ();
		}
		
		// Try to go up
		if (gameState == Game.e_gameState.Playing || gameState == Game.e_gameState.AboutToContinue)
		{
			// Move train up track
			setWantDirection (e_direction.Up);
		}
	}
	
	public void HandleInputDown()
	{
		if (gameState == Game.e_gameState.Playing || gameState == Game.e_gameState.AboutToContinue)
		{
			setWantDirection (e_direction.Down);
		}
	}
	
	public void HandleInputLeft()
	{
		if (gameState == Game.e_gameState.Playing || gameState == Game.e_gameState.AboutToContinue)
		{
			setWantDirection (e_direction.Left);
		}
	}
	
	public void HandleInputRight()
	{
		if (gameState == Game.e_gameState.Playing || gameState == Game.e_gameState.AboutToContinue)
		{
			setWantDirection (e_direction.Right);
		}
	}
	
	/// <summary>
	/// A tap on the start screen acts as Up, but only after the splash images are done and the
	/// screen has been shown for a second.
	/// </summary>
	public void HandleInputTap()
	{
		if (gameState == Game.e_gameState.StartScreen)
		{
			if (gameUI_startScreen.splashImagesDone && this.gameStateAge >= 1.0f)
			{
				HandleInputUp ();
			}
		}
	}


	/// <summary>
	/// Applies the settings at full strength. A fade time of 999 stops the per-frame fade until a
	/// ground switch resets it.
	/// </summary>
	private void lightingInit(GroundData.LightSettings lightSettings)
	{
		this.sourceLightSettings = lightSettings;
		this.targetLightSettings = lightSettings;
		this.lightSettingsFadeTime = 999;
		lightingUpdate (1);
	}

	/// <summary>
	/// The blend starts from the previous target, not from the current mid-fade values, so a switch
	/// during a fade jumps to the old target first.
	/// </summary>
	private void lightingSwitchToGroundType (int groundType)
	{
		this.sourceLightSettings = this.targetLightSettings;
		this.targetLightSettings = groundData.groundTypes [groundType].normalLightSettings;
		this.lightSettingsFadeTime = 0;
	}

	/// <summary>
	/// Blends over 2 seconds of game time and pauses while game time doesn't advance. Example: 0.5
	/// s in, everything is a quarter of the way from source to target.
	/// </summary>
	private void lightingUpdate()
	{
		if (lightSettingsFadeTime >= 2)
		{
			return;
		}
		
		float deltaTime = GameManager.GetInstance().GetGameDeltaTime();
		if (deltaTime <= 0)
		{
			return;
		}
		lightSettingsFadeTime += deltaTime;
		lightingUpdate (CLutil.MapRange_clamp (lightSettingsFadeTime, 0, 2, 0, 1));
	}

	private void lightingUpdate(float frac)
	{
		// Ambient colors
		RenderSettings.ambientLight = new Color(
			CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.ambientColor.r, this.targetLightSettings.ambientColor.r),
			CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.ambientColor.g, this.targetLightSettings.ambientColor.g),
			CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.ambientColor.b, this.targetLightSettings.ambientColor.b),
			CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.ambientColor.a, this.targetLightSettings.ambientColor.a));
		RenderSettings.ambientIntensity = CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.ambientIntensity, this.targetLightSettings.ambientIntensity);
		
		// Main light
		light.color = new Color(
			CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.lightColor.r, this.targetLightSettings.lightColor.r),
			CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.lightColor.g, this.targetLightSettings.lightColor.g),
			CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.lightColor.b, this.targetLightSettings.lightColor.b),
			CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.lightColor.a, this.targetLightSettings.lightColor.a));
		light.intensity = CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.lightIntensity, this.targetLightSettings.lightIntensity);
		light.shadowStrength = CLutil.MapRange_clamp(frac, 0, 1, this.sourceLightSettings.shadowStrength, this.targetLightSettings.shadowStrength);
	}

	// Set up to start game on specific track / tutorial
	public void SetNextStartGroundType(int groundType, bool tutorial)
	{
		nextStartGroundType = groundType;
		nextTutorial = tutorial;
	}

	private void setLoadingState(LoadingState newState)
	{
		Debug.Log("AT AGE " + this.loadingTimeSinceStart + " SET STATE TO " + newState);
		this.loadingState = newState;

		switch (newState)
		{
		case LoadingState.CheckingPerformance:
			perfCheckReset ();
			break;
		default:
			break;
		}
	}

	private void levelLoadingInit ()
	{
		loadingState = LoadingState.Idle;
		loadingTimeSinceStart = 0;
	}

	private void levelLoadingStart ()
	{
		setLoadingState(LoadingState.StartLoadingLevel);
		loadingTimeSinceStart = 0;
	}

	float minLoadingTime = 0.5f;
	/// <summary>
	/// Advances loading on unscaled time, so it works even if the time scale was left at 0.
	/// </summary>
	private void levelLoadingTick ()
	{
		loadingTimeSinceStart += Time.unscaledDeltaTime;
		switch (this.loadingState)
		{
		case LoadingState.Idle:
			// do nothing
			break;
		case LoadingState.StartLoadingLevel:
			chooseStartGroundType ();
			Debug.Log ("Chose to start on ground type " + startGroundType);
			// Only the start ground is requested; LoadingLevel then waits until the ground list
			// reports it is loaded.
			groundList.SetOnlyGroundTypeRequired (startGroundType);
			setLoadingState (LoadingState.LoadingLevel);
			break;
		case LoadingState.LoadingLevel:
			if (groundList.IsLoadingComplete ())
			{
				Debug.Log ("ABOUT TO CREATE SETUP");
				lightingInit (groundData.groundTypes[startGroundType].normalLightSettings);
				createSetup ();

				// Don't run performance check if already done (during this session, anyway)
				if (this.haveDonePerfCheck)
				{
					// Waits at least 0.2 s after setup and at least 0.5 s in all. Example: setup
					// done at 1.3 s keeps the loading screen until 1.5 s.
					minLoadingTime = Mathf.Max (0.5f, loadingTimeSinceStart + 0.2f);
					setLoadingState (LoadingState.WaitForMinimumTime);
				}
				// Only run the performance check when starting on the first ground type
				else if (startGroundType != 0)
				{
					// A session that starts on another ground skips the check and applies the
					// saved settings. The check is left for a later load on ground 0.
					PerfSettingsSetFromSaveData ();
					minLoadingTime = Mathf.Max (0.5f, loadingTimeSinceStart + 0.2f);
					setLoadingState (LoadingState.WaitForMinimumTime);
				}
				else
				{
					setLoadingState (LoadingState.CheckingPerformance);
					this.haveDonePerfCheck = true;
				}
			}
			break;
		case LoadingState.CheckingPerformance:
			perfCheckUpdate ();
			break;
		case LoadingState.WaitForMinimumTime:
			if (loadingTimeSinceStart > minLoadingTime)
			{
				SetGameState (e_gameState.StartScreen);
				setLoadingState (LoadingState.Idle);
			}
			break;
		}
	}

	/// <summary>
	/// The check starts at full resolution. perfCheckEnd may rerun it at half resolution.
	/// </summary>
	private void perfCheckReset()
	{
		halfRes = false;
		perfCheckStartRes (halfRes);
	}

	/// <summary>
	/// Each stage gets 20 sample slots, and the screen drops to half size when half resolution is
	/// being tested.
	/// </summary>
	private void perfCheckStartRes(bool _halfRes)
	{
		halfRes = _halfRes;
		perfSettings = halfRes ? perfSettings_halfRes : perfSettings_fullRes;
		int numPerfSettings = perfSettings.Length;
		perfResults = new PerfResults[numPerfSettings];
		for (int i = 0; i < numPerfSettings; i++)
		{
			perfResults[i] = new PerfResults();
			perfResults[i].perfCheckTimes = new float[20];
			perfResults[i].min = 9999.0f;
			perfResults[i].total = 0.0f;
			perfResults[i].max = 0.0f;
		}
		
		if (halfRes)
		{
			Screen.SetResolution (fullScreenWidth / 2, fullScreenHeight / 2, true);
		}
		perfCheckStartStage (0);
	}
	
	/// <summary>
	/// Every stage runs with the frame rate capped at 60, so fps results can't much exceed 60.
	/// </summary>
	private void perfCheckStartStage (int stageNum)
	{
		perfCheckStage = stageNum;
		perfCheckCount = 0;
		perfCheckLastTime = Time.time;
		Application.targetFrameRate = 60;

		// Set quality settings for this stage
		PerfSettings stagePerfSettings = perfSettings [stageNum];
		QualitySettings.SetQualityLevel(stagePerfSettings.qualityLevel, true);
		QualitySettings.antiAliasing = stagePerfSettings.antialiasing ? 2 : 0;
	}
	
	/// <summary>
	/// After each stage is timed, the fastest-rated stage is picked by rules. The first stage
	/// reaching 55 fps is saved at 60 fps; otherwise the first reaching 28 fps, and not limited to
	/// 60, is saved at 30. If none qualifies at full resolution, everything is measured again at
	/// half resolution; at half resolution, the fastest stage overall is saved at 30.
	/// </summary>
	private void perfCheckEnd()
	{
		int best60Stage = -1;
		int best30Stage = -1;
		int bestFallbackStage = -1;
		float bestFallbackFps = 0;
		
		for (int i = 0; i < perfSettings.Length; i++)
		{
			PerfResults results = perfResults[i];
			// Sort array so outliers at the top and bottom (abnormally high, abnormally low) can be removed
			results.perfCheckTimes = results.perfCheckTimes.OrderBy(v => v).ToArray ();
			// Ignore the 3 shortest and the 3 longest measurements
			int numCheckTimes = results.perfCheckTimes.Length;
			for (int j = 0; j < numCheckTimes - 6; j++)
			{
				float time = results.perfCheckTimes[j + 3];
				if (time < results.min)
				{
					results.min = time;
				}
				if (time > results.max)
				{
					results.max = time;
				}
				results.total += time;
			}
			
			// Get fps
			float fps = (numCheckTimes - 6) / results.total;
			if (fps >= (59 - 4))
			{
				// If multiple hit this point, we should use the FIRST of them, which would be the best at max quality
				if (best60Stage < 0)
				{
					best60Stage = i;
				}
			}
			if (!perfSettings[i].only60 && fps >= (29 - 1))
			{
				// If multiple hit this point, we should use the FIRST of them, which would be the best at max quality
				if (best30Stage < 0)
				{
					best30Stage = i;
				}
			}
			// Otherwise, fall back on just getting the best one that ran the fastest
			if (fps > bestFallbackFps)
			{
				bestFallbackStage = i;
				bestFallbackFps = fps;
			}
		}
		
		bool useValues = false;
		if (best60Stage >= 0)
		{
			PerfSettings bestSettings = perfSettings [best60Stage];
			perfSettingsSetAndSave (60, halfRes, bestSettings.qualityLevel, bestSettings.antialiasing);
			useValues = true;
		}
		else if (best30Stage >= 0)
		{
			PerfSettings bestSettings = perfSettings [best30Stage];
			perfSettingsSetAndSave (30, halfRes, bestSettings.qualityLevel, bestSettings.antialiasing);
			useValues = true;
		}
		else if (!halfRes)
		{
			// Restarts sampling at half resolution. The loading state stays CheckingPerformance,
			// so the samples are taken again before anything is saved.
			perfCheckStartRes (true);
		}
		else
		{
			PerfSettings bestSettings = perfSettings [bestFallbackStage];
			perfSettingsSetAndSave (30, halfRes, bestSettings.qualityLevel, bestSettings.antialiasing);
			useValues = true;
		}
		
		if (useValues)
		{
			minLoadingTime = Mathf.Max (0.5f, loadingTimeSinceStart + 0.2f);
			setLoadingState (LoadingState.WaitForMinimumTime);
		}
	}

	/// <summary>
	/// Called each loading tick. A stage's first tick only sets the timestamp. The next 20 ticks
	/// each store one frame interval, and the stage advances on the tick that fills the last slot.
	/// </summary>
	private void perfCheckUpdate()
	{
		float time = Time.time;
		float delta = time - perfCheckLastTime;
		if (perfCheckCount > 0)
		{
			PerfResults results = perfResults [perfCheckStage];
			// Stages switch on the tick where the 20th sample fills.
			results.perfCheckTimes [perfCheckCount - 1] = delta;
			
			// Have to get this many samples
			if (perfCheckCount == results.perfCheckTimes.Length)
			{
				perfCheckStage++;
				if (perfCheckStage < perfSettings.Length)
				{
					perfCheckStartStage (perfCheckStage);
				}
				else
				{
					perfCheckEnd ();
				}
			}
			else
			{
				perfCheckCount++;
			}
		}
		else
		{
			perfCheckCount++;
		}
		perfCheckLastTime = time;
	}

	private void perfSettingsSetAndSave(int frameRate, bool halfRes, int qualityLevel, bool antialiasing)
	{
		CLsaveData saveData = CLsaveData.GetInstance ();
		saveData.SetPerfSettings (frameRate, halfRes, qualityLevel, antialiasing);
		saveData.Save ();

		PerfSettingsSetFromSaveData ();
	}

	/// <summary>
	/// Battery saver overrides the saved values with 30 fps, quality 0 and no antialiasing, but
	/// keeps the saved resolution choice.
	/// </summary>
	public void PerfSettingsSetFromSaveData()
	{
		CLsaveData saveData = CLsaveData.GetInstance ();

		bool batterySaver = saveData.batterySaverEnabled;
		int frameRate = batterySaver ? 30 : saveData.perfSettingsFrameRate;
		bool halfRes = saveData.perfSettingsHalfRes;
		int qualityLevel = batterySaver ? 0 : saveData.perfSettingsQualityLevel;
		bool antialiasing = batterySaver ? false : saveData.perfSettingsAntialiasing;

		_perfSettingsSet (frameRate, halfRes, qualityLevel, antialiasing);
	}

	/// <summary>
	/// Applies the chosen values; an antialiasing setting of 2 means 2× multisampling.
	/// </summary>
	private void _perfSettingsSet(int frameRate, bool halfRes, int qualityLevel, bool antialiasing)
	{
		Debug.Log (string.Concat (new object[]{ "SET TO ", frameRate, "FPS, ", halfRes ? "HALF" : "FULL", " RES, QUALITY ", qualityLevel, " AA ", antialiasing }));
		if (halfRes)
		{
			Debug.Log (string.Concat (new object[]{ "ABOUT TO SET HALF RES ", fullScreenWidth / 2, "x", fullScreenHeight / 2 }));
			Screen.SetResolution (fullScreenWidth / 2, fullScreenHeight / 2, true);
		}

		QualitySettings.SetQualityLevel (qualityLevel, true);
		QualitySettings.antiAliasing = antialiasing ? 2 : 0;
		Application.targetFrameRate = frameRate;
	}

	/// <summary>
	/// Pausing from play or from the continue countdown stops the train sound and shows the pause
	/// screen. Unpausing goes to AboutToContinue rather than straight back to Playing, so the
	/// countdown screen resumes the game.
	/// </summary>
	public void HandlePauseButton()
	{
		if (gameState == e_gameState.Playing || gameState == e_gameState.AboutToContinue)
		{
			PlayDefaultButtonSound ();
			SetGameState (e_gameState.Paused);
			this.gameUI_game.SetPauseState (true);
			this.gameUI_pause.Show ();

			train.StopTrainSound ();
		}
		else if (gameState == e_gameState.Paused)
		{
			PlayDefaultButtonSound ();
			SetGameState (e_gameState.AboutToContinue);
			this.gameUI_game.SetPauseState (false);
			this.gameUI_pause.Hide ();
		}
		else
		{
			Debug.LogError ("This shouldn't happen");
		}
	}

	/// <summary>
	/// Clears tutorial trigger progress at the start of each game, so triggers begin again from the
	/// first.
	/// </summary>
	void tutorialReset()
	{
		this.lastTutorialTrigger = null;
		this.tutorialTriggered = null;
		this.tutorialTriggeredGameAge = 0;
	}

	/// <summary>
	/// Triggers are stored with the current game age and shown by tutorialUpdate; outside a
	/// tutorial they are ignored.
	/// </summary>
	public void OnTutorialTriggered(TutorialTrigger tutorialTrigger)
	{
		if (!isTutorial)
		{
			Debug.Log ("Ignoring tutorial trigger - not running tutorial");
			return;
		}

		this.tutorialTriggered = tutorialTrigger;
		this.tutorialTriggeredGameAge = this.gameAge;
	}

	/// <summary>
	/// Resumes time after a tutorial tip and hides the highlight.
	/// </summary>
	private void onTutorialDialogDismissed()
	{
		PlayDefaultButtonSound ();

		Time.timeScale = 1;
		tutorialHighlightUI.SetActive (false);
	}
	
	/// <summary>
	/// Resumes time, then, only if still playing, records the completion, resets the fail count,
	/// saves, and goes back to Loading for a normal game. The state check means a second OK tap
	/// does nothing.
	/// </summary>
	private void onTutorialCompleted()
	{
		PlayDefaultButtonSound ();

		Time.timeScale = 1;

		// careful of double tap on ok
		if (gameState == e_gameState.Playing)
		{
			tutorialHighlightUI.SetActive (false);
			this.lastTutorialTrigger = null;
			
			CLsaveData saveData = CLsaveData.GetInstance ();
			GameManager.GetInstance().GetComponent<CLanalytics>().RecordTutorialOutcome_Completed (distanceTravelledThisGame, saveData.controlMethod);
			saveData.RecordTutorialCompletion ();
			saveData.ResetTutorialFails ();
			saveData.Save ();
			
			GetInstance().SetGameState (Game.e_gameState.GameOver_End);	// silly - to hide eg ad button when we move off (in case we're leaving before ad finishes)
			GetInstance().SetGameState (Game.e_gameState.Loading);
		}
	}
	
	/// <summary>
	/// After a failed tutorial, returns to Loading while still playing. The tutorial restarts
	/// because handleTrainCrash already requested ground 0 as a tutorial.
	/// </summary>
	private void onTutorialFailed()
	{
		PlayDefaultButtonSound ();

		if (gameState == e_gameState.Playing)
		{
			tutorialHighlightUI.SetActive (false);
			this.lastTutorialTrigger = null;
			
			GetInstance().SetGameState (Game.e_gameState.GameOver_End);	// silly - to hide eg ad button when we move off (in case we're leaving before ad finishes)
			GetInstance().SetGameState (Game.e_gameState.Loading);
		}
	}

	/// <summary>
	/// Restarts the start screen's age, so the one-second input delay applies again after the start
	/// screen's tutorial.
	/// </summary>
	public void OnStartScreenTutorialFinished()
	{
		gameStateAge = 0;
	}

	/// <summary>
	/// Shows the rating dialog only to unrated players who meet the game count, total distance,
	/// best score and this game's score minimums. Battery saver must be off and the quality level
	/// above 0. Returns true only when the dialog was shown.
	/// </summary>
	public bool TryToShowRatingDialog()
	{
		if (CLsaveData.GetInstance().ratingStatus == CLsaveData.e_ratingStatus.NotRated &&
			CLsaveData.GetInstance().numGamesSinceRatingStatusSet >= GameManager.GetInstance().ratingMinGames &&
			CLsaveData.GetInstance().totalDistanceTravelledForward >= GameManager.GetInstance().ratingMinTotalDistance &&
			CLsaveData.GetInstance().bestScore >= GameManager.GetInstance().ratingMinBestScore &&
			distanceTravelledThisGame >= GameManager.GetInstance().ratingMinScore &&
			!CLsaveData.GetInstance().batterySaverEnabled &&
			QualitySettings.GetQualityLevel() > 0)	// Low battery/performance causing low quality settings
		{
			// Don't bother if no internet, can't check if they clicked rate or just dismissed without rating,
			// so would pop up forever if they are just dismissing it
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				return false;
			}

			if (ratingDialogSound != null)
				uiAudioSource.PlayOneShot (ratingDialogSound);

			gameUI_dialogManager.ShowRatingDialog ();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Shows at most one tip per game over, checked in order. The upgrade tip needs 20 or more
	/// disappointed passengers and more than were dropped off. The other two need a score of 80 or
	/// more: the pick-up tip for no dropoffs, the more-dropoffs tip for fewer dropoffs than
	/// score/30 (95 gives 3). Each tip also needs its cooldown since it was last seen.
	/// </summary>
	public bool TryToShowTip()
	{
		CLsaveData saveData = CLsaveData.GetInstance();
		bool dialogShown = false;

		if (
			this.passengersDroppedOffThisGame > 0 &&
			this.passengersDisappointedThisGame >= 20 &&
			passengersDisappointedThisGame > passengersDroppedOffThisGame &&
			saveData.GetTimeSinceLastSeenTip(tipID_UpgradeTrainReminder) > timeBetweenTips_UpgradeTrainReminder)
		{
			// No buttons, just read and continue
			gameUI_dialogManager.ShowStandardDialog (
				LanguageManager.Instance.GetTextValue ("Dialog.Tutorial.UpgradeTrainReminder"),
				LanguageManager.Instance.GetTextValue ("Dialog.OK"),
				null);

			if (tipDialogSound != null)
				uiAudioSource.PlayOneShot (tipDialogSound);

			saveData.SetSeenTip (tipID_UpgradeTrainReminder);
			dialogShown = true;
		}
		else if (
			this.distanceTravelledThisGame >= 80 &&
			this.passengersDroppedOffThisGame == 0 &&
			saveData.GetTimeSinceLastSeenTip(tipID_PickUpDropOffReminder) > timeBetweenTips_PickUpDropOffReminder)
		{
			// No buttons, just read and continue
			gameUI_dialogManager.ShowStandardDialog (
				LanguageManager.Instance.GetTextValue ("Dialog.Tutorial.PickUpDropOffReminder"),
				LanguageManager.Instance.GetTextValue ("Dialog.OK"),
				null);

			if (tipDialogSound != null)
				uiAudioSource.PlayOneShot (tipDialogSound);

			saveData.SetSeenTip (tipID_PickUpDropOffReminder);
			dialogShown = true;
		}
		else if (
			this.distanceTravelledThisGame >= 80 &&
			this.passengersDroppedOffThisGame < this.distanceTravelledThisGame / 30 &&
			saveData.GetTimeSinceLastSeenTip(tipID_DropOffMorePassengersReminder) > timeBetweenTips_DropOffMorePassengersReminder)
		{
			// No buttons, just read and continue
			gameUI_dialogManager.ShowStandardDialog (
				LanguageManager.Instance.GetTextValue ("Dialog.Tutorial.DropOffMorePassengersReminder"),
				LanguageManager.Instance.GetTextValue ("Dialog.OK"),
				null);

			if (tipDialogSound != null)
				uiAudioSource.PlayOneShot (tipDialogSound);

			saveData.SetSeenTip (tipID_DropOffMorePassengersReminder);
			dialogShown = true;
		}
		else
		{
			Debug.Log("dropped off " + this.passengersDroppedOffThisGame + " characters in " + this.distanceTravelledThisGame + " distance");
		}

		return dialogShown;
	}
}
