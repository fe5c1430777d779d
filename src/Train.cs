using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The 3D train: engine, coal cars and carriages following the track by distance behind the
/// buffer, with a hazard probe and two sensors. Game drives it through _Update while playing.
/// </summary>
public class Train : MonoBehaviour
{
	public enum e_trainState
	{
		Normal,
		StoppingForPickup,
		StoppingForDropoff,
		StartingToReverse,
		Reversing,
		StoppingReversing,
		Crashed
	}

	public enum e_bubbleType
	{
		None,
		Fuel,
		Repair,
		AboutToCrash,
		AvertedCrash,
		Full,
		Crashed
	}

	public GameObject prefab_engine;
	public GameObject prefab_coal_car;
	public GameObject prefab_carriage;
	public GameObject[] bubblePrefabs;	// indexed by e_bubbleType; None has no bubble

	public GameObject frontSensor;
	public GameObject lookaheadSensor;

	public float pickupStopTimePerPassenger = 0.4f;
	public float dropoffStopTimePerPassenger = 0.4f;

	const float engineHalfLength = 0.7f;
	const float carSpacing = 2.0f;
	const float lookaheadDistance = 20.0f;
	const float catchUpPerUnit = 1.0f;		// extra speed per unit of distance off the target
	const float minSpeedFraction = 0.5f;	// of the base speed, so a blocked buffer is still hit
	const float acceleration = 6.0f;
	const float braking = 15.0f;
	const float reverseSpeed = 3.0f;		// as the buffer's reverse speed in Game
	const float reverseRampTime = 0.5f;
	const float avertedCrashBubbleTime = 1.5f;

	public e_trainState trainState { get; private set; }

	public AudioSource trainOneShotAudioSource
	{
		get { return engine.GetComponent<TrainEngine> ().oneShotAudioSource; }
	}

	private TrackList trackList;
	private GameObject trainRoot;
	private GameObject engine;
	private List<GameObject> cars = new List<GameObject>();	// behind the engine, front to back
	private int numCoalCars;
	private GameObject lookaheadProbe;
	private int maxPassengers;
	private List<int> passengers = new List<int>();

	private float frontDistance;
	private float speed;
	private float stateAge;
	private float nextStopCallTime;
	private int lookaheadCollisions;

	private e_bubbleType bubbleType;
	private GameObject bubble;
	private float bubbleAge;

	void Awake()
	{
		trackList = GetComponent<TrackList> ();
		trainRoot = new GameObject ("Train");
		lookaheadProbe = makeTrigger ("Lookahead Probe", 11, new Vector3 (0.5f, 1, 0.5f));
		lookaheadProbe.AddComponent<TrainCarriage> ();
		frontSensor = makeTrigger ("Front Sensor", 13, new Vector3 (0.5f, 1, 0.5f));
		lookaheadSensor = makeTrigger ("Lookahead Sensor", 13, new Vector3 (0.5f, 1, 0.5f));
	}

	GameObject makeTrigger(string name, int layer, Vector3 size)
	{
		GameObject obj = new GameObject (name);
		obj.layer = layer;
		obj.transform.parent = trainRoot.transform;
		BoxCollider box = obj.AddComponent<BoxCollider> ();
		box.size = size;
		box.isTrigger = true;
		return obj;
	}

	/// <summary>
	/// Rebuilds the cars from the train type: the engine, its coal cars, then the carriages.
	/// </summary>
	public void SetCurrentTrain(CLsaveData.OwnedTrain ownedTrain)
	{
		if (engine != null)
		{
			// Inactive first, so the old cars take no part in this frame's triggers
			engine.SetActive (false);
			Destroy (engine);
		}
		foreach (GameObject car in cars)
		{
			car.SetActive (false);
			Destroy (car);
		}
		cars.Clear ();
		bubble = null;
		bubbleType = e_bubbleType.None;

		engine = addCar (prefab_engine, "Engine");
		numCoalCars = ownedTrain.trainType.startCoalCars;
		for (int i = 0; i < numCoalCars; i++)
		{
			cars.Add (addCar (prefab_coal_car, "Coal Car"));
		}
		int numCarriages = ownedTrain.trainType.startCarriages + ownedTrain.extraCarriages;
		for (int i = 0; i < numCarriages; i++)
		{
			cars.Add (addCar (prefab_carriage, "Carriage"));
		}
		maxPassengers = ownedTrain.GetCurrentMaxPassengers ();
	}

	GameObject addCar(GameObject prefab, string name)
	{
		GameObject car = Instantiate (prefab, Vector3.zero, Quaternion.identity) as GameObject;
		car.name = name;
		car.transform.parent = trainRoot.transform;
		return car;
	}

	/// <summary>
	/// Empty and stopped, with the front at this distance from the track start.
	/// </summary>
	public void Reset(float frontDistanceFromStart)
	{
		passengers.Clear ();
		trainState = e_trainState.Normal;
		SetBubbleType (e_bubbleType.None);
		speed = 0;
		stateAge = 0;
		lookaheadCollisions = 0;
		frontDistance = frontDistanceFromStart;
		placeTrain ();
	}

	/// <summary>
	/// Pickup and dropoff stops are taken only while running forward.
	/// </summary>
	public void SetTrainState(e_trainState state)
	{
		if ((state == e_trainState.StoppingForPickup || state == e_trainState.StoppingForDropoff) &&
		    trainState != e_trainState.Normal && trainState != e_trainState.StoppingForPickup && trainState != e_trainState.StoppingForDropoff)
		{
			return;
		}
		if (trainState == e_trainState.Crashed && state != e_trainState.Crashed && bubbleType == e_bubbleType.Crashed)
		{
			SetBubbleType (e_bubbleType.None);
		}
		trainState = state;
		stateAge = 0;
		nextStopCallTime = 0;
		if (state == e_trainState.Crashed)
		{
			speed = 0;
		}
	}

	public void _Update(float dt)
	{
		stateAge += dt;
		Game game = Game.GetInstance ();

		switch (trainState)
		{
		case e_trainState.Normal:
			// Hold the target gap behind the buffer: faster when further, slower when closer
			float baseSpeed = game.GetBufferAndBaseTrainSpeed ();
			float gapError = GetFrontDistanceFromBuffer () - game.GetTrainTargetDistanceBehind ();
			float wantSpeed = Mathf.Clamp (baseSpeed + gapError * catchUpPerUnit, baseSpeed * minSpeedFraction, getMaxSpeed (game, baseSpeed));
			speed = Mathf.MoveTowards (speed, wantSpeed, acceleration * dt);
			break;
		case e_trainState.StoppingForPickup:
		case e_trainState.StoppingForDropoff:
			speed = Mathf.MoveTowards (speed, 0, braking * dt);
			if (speed <= 0)
			{
				nextStopCallTime -= dt;
				if (nextStopCallTime <= 0)
				{
					bool done;
					if (trainState == e_trainState.StoppingForPickup)
					{
						done = game.OnTrainDoPickup ();
						nextStopCallTime = pickupStopTimePerPassenger;
					}
					else
					{
						done = game.OnTrainDoDropoff ();
						nextStopCallTime = dropoffStopTimePerPassenger;
					}
					if (done)
					{
						SetTrainState (e_trainState.Normal);
					}
				}
			}
			break;
		case e_trainState.StartingToReverse:
			speed = -reverseSpeed * Mathf.Clamp (stateAge / reverseRampTime, 0, 1);
			if (stateAge >= reverseRampTime)
			{
				SetTrainState (e_trainState.Reversing);
			}
			break;
		case e_trainState.Reversing:
			speed = -reverseSpeed;
			break;
		case e_trainState.StoppingReversing:
			speed = -reverseSpeed * Mathf.Clamp (1 - stateAge / reverseRampTime, 0, 1);
			if (stateAge >= reverseRampTime)
			{
				speed = 0;
				SetTrainState (e_trainState.Normal);
			}
			break;
		case e_trainState.Crashed:
			speed = 0;
			break;
		}

		frontDistance += speed * dt;
		// Running into the buffer along the track is a crash
		if (speed > 0 && frontDistance >= trackList.GetBufferDistance ())
		{
			frontDistance = trackList.GetBufferDistance ();
			SetTrainState (e_trainState.Crashed);
		}

		if (bubbleType == e_bubbleType.AvertedCrash)
		{
			bubbleAge += dt;
			if (bubbleAge >= avertedCrashBubbleTime)
			{
				SetBubbleType (e_bubbleType.None);
			}
		}

		placeTrain ();
	}

	/// <summary>
	/// Top speed: the base speed times a multiplier plus an offset, both curves of the score blended
	/// from initial to final over 5 to 20 games played, as Game blends the base speed.
	/// </summary>
	float getMaxSpeed(Game game, float baseSpeed)
	{
		float score = game.distanceTravelledThisGame;
		int gamesPlayed = CLsaveData.GetInstance ().totalGamesPlayed;
		float multiplier = CLutil.MapRange_clamp (gamesPlayed, 5, 20, game.trainMaxSpeedMultiplier_initial.ValueForInput (score), game.trainMaxSpeedMultiplier_final.ValueForInput (score));
		float offset = CLutil.MapRange_clamp (gamesPlayed, 5, 20, game.trainMaxSpeedOffset_initial.ValueForInput (score), game.trainMaxSpeedOffset_final.ValueForInput (score));
		return baseSpeed * multiplier + offset;
	}

	/// <summary>
	/// Puts every car at its distance behind the front, the probe and lookahead sensor ahead (never
	/// past the buffer) and the front sensor at the front.
	/// </summary>
	void placeTrain()
	{
		placeAtDistance (engine, frontDistance - engineHalfLength);
		for (int i = 0; i < cars.Count; i++)
		{
			placeAtDistance (cars[i], frontDistance - engineHalfLength - (i + 1) * carSpacing);
		}
		placeAtDistance (frontSensor, frontDistance);
		placeAtDistance (lookaheadProbe, getLookaheadDistance ());
		placeAtDistance (lookaheadSensor, getLookaheadDistance ());
	}

	void placeAtDistance(GameObject obj, float d)
	{
		Vector3 pos;
		float heading;
		trackList.GetPosAndHeadingAtDistance (d, out pos, out heading);
		obj.transform.position = pos;
		obj.transform.eulerAngles = new Vector3 (0, heading, 0);
	}

	float getLookaheadDistance()
	{
		return Mathf.Min (frontDistance + lookaheadDistance, trackList.GetBufferDistance ());
	}

	//
	// Lookahead
	//

	public void OnLookaheadCollisionStart()
	{
		lookaheadCollisions++;
	}

	public void OnLookaheadCollisionEnd()
	{
		lookaheadCollisions = Mathf.Max (lookaheadCollisions - 1, 0);
	}

	/// <summary>
	/// Track distance from the front to the probe while it touches the train, else 99999.
	/// </summary>
	public float GetLookaheadCollisionDistanceFromTrain()
	{
		return (lookaheadCollisions > 0) ? getLookaheadDistance () - frontDistance : 99999f;
	}

	public int GetLookaheadTrackSegmentNum()
	{
		return trackList.GetSegmentNumAtDistance (getLookaheadDistance ());
	}

	//
	// Position
	//

	public float GetFrontDistanceFromBuffer()
	{
		return trackList.GetBufferDistance () - frontDistance;
	}

	public float GetFrontDistanceFromStart()
	{
		return frontDistance;
	}

	public Vector3 GetFrontPos()
	{
		Vector3 pos;
		float heading;
		trackList.GetPosAndHeadingAtDistance (frontDistance, out pos, out heading);
		return pos;
	}

	public float GetFrontZ()
	{
		return GetFrontPos ().z;
	}

	public int GetFrontTrackSegmentNum()
	{
		return trackList.GetSegmentNumAtDistance (frontDistance);
	}

	public void GetTrainPositionAndRotation(out Vector3 pos, out float rot)
	{
		trackList.GetPosAndHeadingAtDistance (frontDistance - engineHalfLength, out pos, out rot);
	}

	public Transform GetFirstCarriageTransform()
	{
		return (cars.Count > numCoalCars) ? cars[numCoalCars].transform : engine.transform;
	}

	public void StopTrainSound()
	{
		engine.GetComponent<TrainEngine> ().loopingAudioSource.Stop ();
	}

	//
	// Bubbles
	//

	public void SetBubbleType(e_bubbleType type)
	{
		if (type == bubbleType)
		{
			return;
		}
		bubbleType = type;
		bubbleAge = 0;
		if (bubble != null)
		{
			Destroy (bubble);
			bubble = null;
		}
		if (bubblePrefabs[(int)type] != null)
		{
			bubble = Instantiate<GameObject> (bubblePrefabs[(int)type]);
			bubble.transform.SetParent (engine.transform, false);
			bubble.transform.localPosition = new Vector3 (0, 2, 0);
		}
	}

	public e_bubbleType GetBubbleType()
	{
		return bubbleType;
	}

	//
	// Passengers
	//

	public void AddPassenger(int characterID)
	{
		passengers.Add (characterID);
	}

	/// <summary>
	/// Takes off the passenger who has been aboard longest.
	/// </summary>
	public int RemovePassenger()
	{
		int characterID = passengers[0];
		passengers.RemoveAt (0);
		return characterID;
	}

	public int GetNumPassengers()
	{
		return passengers.Count;
	}

	public int GetMaxPassengers()
	{
		return maxPassengers;
	}

	public int GetNumSpaces()
	{
		return GetMaxPassengers () - GetNumPassengers ();
	}
}
