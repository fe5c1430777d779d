// Host: plays the Unity engine's part by building the train area's prefabs (what their Unity prefab assets hold).
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Blank-art prefabs for the track, buffer, train, bubbles, explosion and train sprites.
/// Layers by number: 8 Buffer, 9 TrainEngine, 10 TrainCarriage.
/// </summary>
public static class TrainPrefabs
{
	// Car boxes are a little smaller than a tile step, so neighbouring cars' world-aligned bounds
	// never touch on a run of curves.
	static readonly Vector3 carSize = new Vector3 (0.6f, 1, 1.4f);

	public static void Build(GameObject gameManager)
	{
		Game game = gameManager.GetComponent<Game> ();
		game.prefab_track_straight_1 = makeTrack ("Track Straight", 0);
		game.prefab_track_left_1 = makeTrack ("Track Left", -1);
		game.prefab_track_right_1 = makeTrack ("Track Right", 1);

		GameObject explosion = Engine.CreatePrefab ("Explosion");
		explosion.AddComponent<VoxelExplosion> ();
		game.prefab_explosion = explosion;

		GameObject buffer = Engine.CreatePrefab ("Buffer", typeof (Animator));
		addTrigger (buffer, 8, new Vector3 (1, 1, 0.5f));
		gameManager.GetComponent<TrackList> ().prefab_buffer = buffer;

		Train train = gameManager.GetComponent<Train> ();
		GameObject engine = Engine.CreatePrefab ("Engine");
		addTrigger (engine, 9, carSize);
		TrainEngine trainEngine = engine.AddComponent<TrainEngine> ();
		trainEngine.loopingAudioSource = engine.AddComponent<AudioSource> ();
		trainEngine.loopingAudioSource.loop = true;
		trainEngine.oneShotAudioSource = engine.AddComponent<AudioSource> ();
		trainEngine.oneShotAudioSource.playOnAwake = false;
		train.prefab_engine = engine;
		train.prefab_coal_car = makeCar ("Coal Car");
		train.prefab_carriage = makeCar ("Carriage");

		string[] bubbleNames = System.Enum.GetNames (typeof(Train.e_bubbleType));
		train.bubblePrefabs = new GameObject[bubbleNames.Length];
		for (int i = 1; i < bubbleNames.Length; i++)
		{
			train.bubblePrefabs[i] = Engine.CreatePrefab ("Bubble " + bubbleNames[i]);
		}

		GameObject spriteEngine = makeSprite ("Sprite Engine");
		GameObject spriteCoalCar = makeSprite ("Sprite Coal Car");
		GameObject spriteCarriage = makeSprite ("Sprite Carriage");
		foreach (TrainTypes.TrainType trainType in gameManager.GetComponent<TrainTypes> ().trainTypes)
		{
			trainType.prefab_sprite_engine = spriteEngine;
			trainType.prefab_sprite_coal_car = spriteCoalCar;
			trainType.prefab_sprite_carriage = spriteCarriage;
		}
	}

	/// <summary>
	/// A piece from the origin heading +z: straight for 2 units, or a quarter curve of radius 1
	/// (turn -1 left, 1 right) through 5 locators.
	/// </summary>
	static GameObject makeTrack(string name, int turn)
	{
		GameObject track = Engine.CreatePrefab (name);
		int numPoints = (turn == 0) ? 2 : 5;
		Transform[] locators = new Transform[numPoints];
		for (int i = 0; i < numPoints; i++)
		{
			float a = 0.5f * Mathf.PI * i / (numPoints - 1);
			Vector3 pos = (turn == 0) ? new Vector3 (0, 0, 2f * i) : new Vector3 (turn * (1 - Mathf.Cos (a)), 0, Mathf.Sin (a));
			locators[i] = Engine.CreateChild (track, "Locator" + i).transform;
			locators[i].localPosition = pos;
		}
		track.AddComponent<TrackLocators> ().locators = locators;
		return track;
	}

	static GameObject makeCar(string name)
	{
		GameObject car = Engine.CreatePrefab (name);
		addTrigger (car, 10, carSize);
		car.AddComponent<TrainCarriage> ();
		return car;
	}

	static void addTrigger(GameObject obj, int layer, Vector3 size)
	{
		obj.layer = layer;
		BoxCollider box = obj.AddComponent<BoxCollider> ();
		box.size = size;
		box.isTrigger = true;
	}

	static GameObject makeSprite(string name)
	{
		GameObject sprite = Engine.CreatePrefab (name, typeof(RectTransform), typeof(Image));
		sprite.GetComponent<RectTransform> ().sizeDelta = new Vector2 (60, 40);
		return sprite;
	}
}
