// Host: plays the Unity engine's part by building the ground area's prefabs (what their Unity prefab assets hold).
using System.Collections.Generic;
using UnityEngine;
using E = GroundData.e_edgeType;
using Tag = GroundData.e_groundTag;
using Rule = GroundData.e_groundRuleType;

/// <summary>
/// Blank-art ground: for every ground type a GroundTypeData whose tiles are read from text maps,
/// the world props, character prefabs, pickups, the record banner and the tutorial bits.
/// World triggers sit on layer 14 (WorldTrigger).
/// </summary>
public static class GroundPrefabs
{
	/// <summary>
	/// Layer given to every trigger built here: by addTrigger, and by the sound and cow triggers,
	/// which set it themselves.
	/// </summary>
	const int worldTrigger = 14;

	// Maze edge per ground type (Beach, Cave and ToyTown have none)
	static readonly E[] mazeEdges = { E.AlpineForest1, E.DesertPaths, E.IceMaze, E.MechMaze, E.MedievalMaze, E.EdgeType_UNDEFINED,
		E.MilitaryBaseMaze, E.CityMaze, E.EdgeType_UNDEFINED, E.EdgeType_UNDEFINED };

	/// <summary>
	/// Scratch state for the type being built. makeGroundType sets both, tile appends to prefabs
	/// and makeGroup reads groundType, so they are only meaningful during a makeGroundType call.
	/// </summary>
	static int groundType;
	static List<GroundData.GroundPrefab> prefabs;

	/// <summary>
	/// Expects Game, GroundData, GroundList, CharacterTypes and GameManager components on
	/// gameManager, and character types already listed, since one character prefab is made per
	/// entry.
	/// </summary>
	public static void Build(GameObject gameManager)
	{
		Game game = gameManager.GetComponent<Game>();
		GroundData groundData = gameManager.GetComponent<GroundData>();
		GroundList groundList = gameManager.GetComponent<GroundList>();
		CharacterTypes characterTypes = gameManager.GetComponent<CharacterTypes>();
		GameManager manager = gameManager.GetComponent<GameManager>();
		groundList.groundData = groundData;
		// A characterTypes reference already on the manager is kept; only a null one is filled.
		if (manager.characterTypes == null) manager.characterTypes = characterTypes;

		foreach (CharacterTypes.CharacterType characterType in characterTypes.characterTypes)
			characterType.prefab = Engine.CreatePrefab("Character " + characterType.editorName);

		// makePickup adds the trigger, the Pickup component and a spinning Model child, so the
		// game's spawn prefabs match the coins and boxes placed inside tiles.
		game.prefab_pickup_coin = makePickup(Engine.CreatePrefab("Pickup Coin"), Pickup.e_pickupType.Coin);
		game.prefab_pickup_box = makePickup(Engine.CreatePrefab("Pickup Box"), Pickup.e_pickupType.Box);
		game.prefab_plane = makeBanner();
		game.prefab_tutorial_bits = Engine.CreatePrefab("Tutorial Bits");
		Engine.CreateChild(game.prefab_tutorial_bits, "Arrows");
		// Bubble prefabs that are already set are kept; only missing ones are created.
		if (game.prefab_bubble_happy == null) game.prefab_bubble_happy = Engine.CreatePrefab("Bubble Happy");
		if (game.prefab_bubble_unhappy == null) game.prefab_bubble_unhappy = Engine.CreatePrefab("Bubble Unhappy");
		if (game.prefab_bubble_sad == null) game.prefab_bubble_sad = Engine.CreatePrefab("Bubble Sad");

		// One GroundTypeData per ground type, indexed like groundData.groundTypes. makeGroundType
		// casts the index to an edge type and indexes mazeEdges with it, so more than 10 ground
		// types would run past mazeEdges.
		groundList.availableGroundTypeData = new GroundTypeData[groundData.groundTypes.Length];
		for (int t = 0; t < groundData.groundTypes.Length; t++)
		{
			string label = groundData.groundTypes[t].editorLabel;
			groundData.groundTypes[t].sprite = new Sprite(label);
			groundData.groundTypes[t].sprite_outline = new Sprite(label + " Outline");
			groundList.availableGroundTypeData[t] = makeGroundType(t, label);
		}
	}

	/// <summary>
	/// The tile catalogue of one type (indices in order of creation; see the report).
	/// </summary>
	static GroundTypeData makeGroundType(int t, string label)
	{
		// Reset the scratch list: the prefab numbers recorded below are positions in it.
		groundType = t;
		prefabs = new List<GroundData.GroundPrefab>();
		// A type's own edge is the edge value equal to its index, e.g. type 2 uses edge 2.
		E edge = (E)t;
		E u = E.EdgeType_UNDEFINED;
		GroundTypeData data = Engine.CreatePrefab(label + " Data").AddComponent<GroundTypeData>();
		data.ambienceClip = new AudioClip(label + " Ambience");

		// Count is read just before the tile call, so it is the index that tile gets: Empty is 0
		// and Start is 1 for every type.
		data.emptyPrefabNum = prefabs.Count;
		// Probability 0 makes tile build these disabled, with undefined edges at both ends.
		tile(label + " Empty", u, u, 0, ".............", ".............");
		data.tutorialPrefabNum = prefabs.Count;
		tile(label + " Start", u, u, 0, "#...........#", "##.........##", ".............", ".............");

		// Only type 0 gets tutorial tiles, added right after Start so that their numbers are 2 to
		// 5; adding a tile ahead of them shifts those numbers.
		if (t == 0)
		{
			// Game.tutorialOrder: 2, 3, 4, 5. Groups stand past z 65 and the station past z 100 (Game's tutorial spacing)
			tile("Tutorial Coins", u, u, 0, TutorialTrigger.TutorialNum.Coins, ".............", ".............", "....#...#....",
				"......C......", "......C......", "......C......", "......C......", "......C......", "......C......",
				".............", "......T......", ".............");
			// Traced: 16 rows put the next-ground locator at z 32; the groups land at (-2, z 27)
			// and (2, z 19), and the 'T' row at z 13. Rows are read nearest first, so the group at
			// z 19 is highlights[0] and gets the tip.
			tile("Tutorial Passengers", u, u, 0, TutorialTrigger.TutorialNum.Pickup, ".............", ".............", ".....G.......",
				".............", ".............", ".............", ".......G.....", ".............", ".............",
				"......T......", ".............", "..#.......#..", ".............", ".............", ".............", ".............");
			// Traced: 12 rows; the station sits at (2, z 21) and the trigger row at z 15, so the
			// station is the tile's only highlight.
			tile("Tutorial Dropoff", u, u, 0, TutorialTrigger.TutorialNum.DropOff, ".............", ".......S.....", ".............",
				".............", "......T......", ".............", "...#.....#...", ".............", ".............",
				".............", ".............", ".............");
			tile("Tutorial End", u, u, 0, TutorialTrigger.TutorialNum.End, ".............", ".............", ".............",
				".............", ".............", "......T......", ".............", ".............");
		}

		// Ordinary tiles start and end on the type's own edge, with weight 1.
		tile(label + " Rocks", edge, edge, 1, "..c.......#..", "....##.......", ".c.......c..#", "#.....c......");
		tile(label + " Fences", edge, edge, 1, "......c......", "..ffff...vc..", ".....#...v...", "..c..........");
		tile(label + " Group", edge, edge, 1, ".............", "...c.....G...", ".............", ".......c.....");
		tile(label + " Groups", edge, edge, 1, "..g..........", ".........c...", "..........g..", "....c........");
		// The station has weight 4, the drop-off tag and one rule with all of its numbers 0.
		GroundData.GroundPrefab station = tile(label + " Station", edge, edge, 4, ".............", "...S.........", "........c....", ".............");
		station.tags = new[] { Tag.T0_DropOffStation };
		station.groundRules = new[] { rule(Rule.ShouldNotSpawnDropOffStation, 0, 0, 0) };
		// Type 0 gets a tunnel whose '=' column becomes fixed track (see tile); other types get an
		// open funnel three cells wide. Both are marked as funnels with minZbetween 60.
		GroundData.GroundPrefab funnel = (t == 0)
			? tile(label + " Tunnel", edge, edge, 0.5f, ".............", "######=######", "######=######", ".............")
			: tile(label + " Funnel", edge, edge, 0.5f, ".............", "#####...#####", "######.######", ".............");
		funnel.isFunnel = true;
		funnel.minZbetween = 60;

		// Leaving needs a loaded next type (GroundList) and a stay of 120 from the start or the last exit
		GroundData.GroundPrefab exit = tile(label + " Exit", edge, E.TransitionMid, 5, ".............", "###.......###", "####.....####", ".............");
		exit.isFunnel = true;
		// Types 0 to 7 also carry tag 100 + t, e.g. type 3 gets (Tag)103; types 8 and 9 carry only
		// the major-transition tag.
		exit.tags = (t <= 7) ? new[] { Tag.T3_MajorTransition, (Tag)(100 + t) } : new[] { Tag.T3_MajorTransition };
		// In the third rule, otherPrefabNum holds a tag value rather than a prefab number; all
		// three rules pass a probability scale of 0.
		exit.groundRules = new[] { rule(Rule.NextGroundTypeIsNotLoaded, 0, 0, 0), rule(Rule.LessThanZDistanceFromStart, 120, 0, 0),
			rule(Rule.LessThanZDistanceFromTag, 120, 0, (int)Tag.T3_MajorTransition) };
		tile(label + " Entry", E.TransitionMid, edge, 1, ".............", "..#.......#..", ".............", ".............").tags = new[] { Tag.T4_MinorTransition };

		// The maze start leaves the type's edge for its maze edge and the maze end returns to it,
		// e.g. type 2 pairs its own edge with IceMaze.
		if (mazeEdges[t] != E.EdgeType_UNDEFINED)
		{
			GroundData.GroundPrefab mazeStart = tile(label + " Maze Start", edge, mazeEdges[t], 0.5f, "#.#.#.#.#.#.#", "#...#...#...#", "#.....#.....#", ".............");
			mazeStart.tags = new[] { Tag.T5_MazeStart };
			mazeStart.minZbetween = 60;
			tile(label + " Maze End", mazeEdges[t], edge, 1, ".............", "#...#...#...#", "#.#...#...#.#", "#.#.#.#.#.#.#").tags = new[] { Tag.T6_MazeEnd };
		}

		if (t == 0)
		{
			// Traced: the water row is r 1 (z 3), and 'B' in column 12 puts the barge at x 12. '~'
			// and 'B' are not walkable, so that whole row is blocked in the grid.
			GroundData.GroundPrefab barge = tile(label + " Barge", edge, edge, 1, "......X......", ".............", "~~~~~~~~~~~~B", "......c......");
			barge.tags = new[] { Tag.T8_CrossingOrBarge };
			// The barge tile may not come before z 30 and needs 80 between repeats.
			barge.minZfirst = 30;
			barge.minZbetween = 80;
			tile(label + " Props", edge, edge, 1, "..L.......K..", ".....x.a.....", "......A..M.N.", "....x.a......").tags = new[] { Tag.T1_Balloon };
		}
		// Mech doors exist only in types 0 and 3, with weight 2 in type 3 and 1 in type 0, at
		// least 40 apart.
		if (t == 0 || t == 3)
			tile(label + " Mech Doors", edge, edge, (t == 3) ? 2 : 1, ".............", "#####D#D#####", ".............", "......c......").minZbetween = 40;

		// Array positions equal the numbers recorded while building, so emptyPrefabNum and
		// tutorialPrefabNum index this array.
		data.groundPrefabs = prefabs.ToArray();
		return data;
	}

	/// <summary>
	/// Builds a GroundRule from its four values without checking them.
	/// </summary>
	static GroundData.GroundRule rule(Rule type, float param, float scale, int otherPrefabNum)
	{
		return new GroundData.GroundRule { ruleType = type, ruleParam = param, probabilityScale = scale, otherPrefabNum = otherPrefabNum };
	}

	/// <summary>
	/// This overload is for tiles without a tutorial; the Coins value it passes is used only if the
	/// map holds a 'T'.
	/// </summary>
	static GroundData.GroundPrefab tile(string name, E start, E end, float probability, params string[] map)
	{
		return tile(name, start, end, probability, TutorialTrigger.TutorialNum.Coins, map);
	}

	/// <summary>
	/// A tile from a map, far row first, 13 columns from x -12 to 12, two units per cell:
	/// '.' walkable, '#' blocked, '~' water, 'c' pickup spot, 'C' coin, 'X' prize box, 'T' tutorial trigger row,
	/// 'f' fence on the far side, 'v' fence on the right side, 'x' DestroyTrigger bush, 'a' CLaudioTrigger
	/// (all walkable); 'G'/'g' group of 3/2, 'S' station, 'B' barge, 'D' mech door, '=' tunnel with fixed
	/// track (its first cell walkable), 'A' AnimAndSoundTrigger, 'L' balloon, 'M' AnimSounds, 'N' AnimSoundList,
	/// 'K' CombineMeshes (blocked).
	/// </summary>
	static GroundData.GroundPrefab tile(string name, E start, E end, float probability, TutorialTrigger.TutorialNum tutorialNum, params string[] map)
	{
		// Each map row is 2 units deep, so the tile's length is rows * 2.
		int rows = map.Length;
		GameObject root = Engine.CreatePrefab(name);
		Ground ground = root.AddComponent<Ground>();
		ground.nextGroundLocator = Engine.CreateChild(root, "Next Ground").transform;
		// The next tile attaches where this one ends: a 4-row map puts the locator at z 8.
		ground.nextGroundLocator.localPosition = new Vector3(0, 0, rows * 2);

		// Rows -1 .. rows; row r lives at index Length - (r + 2)
		ground.walkableCells = new Ground.WalkableCells[rows + 2];
		// Example with 4 rows: 6 entries; row 0 is at index 4, row 3 at index 1, and the padding
		// rows -1 and 4 are at indices 5 and 0.
		for (int i = 0; i < rows + 2; i++)
		{
			ground.walkableCells[i] = new Ground.WalkableCells { isWalkable = new bool[13] };
			// Every cell starts walkable; only blocked map cells are cleared below, so the two
			// padding rows stay fully open.
			for (int c = 0; c < 13; c++) ground.walkableCells[i].isWalkable[c] = true;
		}

		List<CharacterGroup> groups = new List<CharacterGroup>();
		List<Transform> pickupSpots = new List<Transform>();
		List<Ground.Fence> horizontalFences = new List<Ground.Fence>();
		List<Ground.Fence> verticalFences = new List<Ground.Fence>();
		List<Vector3> tunnel = new List<Vector3>();
		List<Transform> highlights = new List<Transform>();	// coins, groups and stations, nearest first
		// Holds the 'T' object built last; only that one gets a TutorialTrigger below.
		GameObject tutorialTriggerObj = null;
		for (int r = 0; r < rows; r++)
		{
			// Maps are written far row first, so row r (0 nearest) is read from the end: with 4
			// rows, r 0 reads map[3].
			string line = map[rows - 1 - r];
			// The error names the row counted from the near end, not the map index.
			if (line.Length != 13) throw new System.Exception("GroundPrefabs: " + name + " row " + r + " is not 13 cells");
			for (int c = 0; c < 13; c++)
			{
				char ch = line[c];
				// Cell centre: column 0 is at x -12 and column 12 at x 12; row r is at z 2r + 1,
				// e.g. r 2 gives z 5.
				Vector3 pos = new Vector3(c * 2 - 12, 0, r * 2 + 1);
				// The first tunnel cell stays walkable so the piece that reaches the fixed track is allowed either way
				ground.walkableCells[rows - r].isWalkable[c] = ".cCXTfvxa".IndexOf(ch) >= 0 || (ch == '=' && (r == 0 || map[rows - r][c] != '='));
				switch (ch)
				{
				case 'c': pickupSpots.Add(child(root, "Pickup Spot", pos).transform); break;
				case 'C': highlights.Add(makePickup(child(root, "Coin", pos), Pickup.e_pickupType.Coin).transform); break;
				case 'X': makePickup(child(root, "Box", pos), Pickup.e_pickupType.Box); break;
				case 'T':
					// The trigger spans the full 26-unit width centred on x 0, whichever column
					// holds the 'T'.
					tutorialTriggerObj = addTrigger(child(root, "Tutorial Trigger", new Vector3(0, 0, r * 2 + 1)), new Vector3(26, 2, 1));
					break;
				// Fences store cell indices (column, row), not world positions.
				case 'f': horizontalFences.Add(new Ground.Fence { x = c, z = r }); break;
				case 'v': verticalFences.Add(new Ground.Fence { x = c, z = r }); break;
				case 'G':
				case 'g':
					// 'G' spawns 3 characters and 'g' spawns 2; each group is also a highlight
					// candidate.
					groups.Add(makeGroup(child(root, "Group", pos), ch == 'G' ? 3 : 2));
					highlights.Add(groups[groups.Count - 1].transform);
					break;
				case 'S': highlights.Add(makeStation(child(root, "Station", pos)).transform); break;
				case 'B': makeBarge(root, pos); break;
				case 'D': makeDoor(child(root, "Mech Door", pos)); break;
				// Only the cell centres are collected here; the track is built after the scan.
				case '=': tunnel.Add(pos); break;
				case 'x': addTrigger(child(root, "Bush", pos), new Vector3(1, 2, 1)).AddComponent<DestroyTrigger>(); break;
				case 'a': makeAudioTrigger(child(root, "Sound Trigger", pos)); break;
				case 'A': makeAnimAndSoundTrigger(child(root, "Cow", pos)); break;
				case 'L': makeBalloon(child(root, "Balloon", pos)); break;
				case 'M': makeAnimSounds(child(root, "Windmill", pos)); break;
				case 'N': makeAnimSoundList(child(root, "Bell", pos)); break;
				case 'K': makeCombinedScenery(child(root, "Scenery", pos)); break;
				}
			}
		}
		// With several highlights the nearest row wins, then the leftmost column, because the scan
		// runs in that order.
		if (tutorialTriggerObj != null)
		{
			// The tip points at the first coin, group or station of the tile
			TutorialTrigger tutorialTrigger = tutorialTriggerObj.AddComponent<TutorialTrigger>();
			tutorialTrigger.tutorialNum = tutorialNum;
			// With no coin, group or station, highlightLocator is left unset.
			if (highlights.Count > 0) tutorialTrigger.highlightLocator = highlights[0];
		}

		// Tunnel: fixed track straight up through the '=' cells, from the edge below the first to the edge above the last
		if (tunnel.Count > 0)
		{
			GameObject fixedTrack = child(root, "Fixed Track", Vector3.zero);
			// Traced on the Tunnel tile: '=' at z 3 and z 5, so from is (0, 0, 2) and the three
			// locators sit at z 2, 4 and 6, the edges of both cells.
			Vector3 from = tunnel[0] - new Vector3(0, 0, 1);
			Transform[] locators = new Transform[tunnel.Count + 1];
			for (int i = 0; i < locators.Length; i++)
				locators[i] = child(fixedTrack, "Locator" + i, from + new Vector3(0, 0, 2 * i)).transform;
			fixedTrack.AddComponent<TrackLocators>().locators = locators;
		}

		// These arrays keep scan order, nearest row first.
		ground.characterGroups = groups.ToArray();
		ground.pickupSpawnLocations = pickupSpots.ToArray();
		ground.horizontalFences = horizontalFences.ToArray();
		ground.verticalFences = verticalFences.ToArray();

		// enabled only when probability > 0. Tags and rules start as empty arrays so callers can
		// replace them on the returned object, which is also stored at the next index of prefabs.
		GroundData.GroundPrefab groundPrefab = new GroundData.GroundPrefab { prefab = root, enabled = probability > 0, probability = probability,
			startEdgeType = start, endEdgeType = end, tags = new Tag[0], groundRules = new GroundData.GroundRule[0] };
		prefabs.Add(groundPrefab);
		return groundPrefab;
	}

	/// <summary>
	/// Any components are passed to Engine.CreateChild; the local position is set afterwards.
	/// </summary>
	static GameObject child(GameObject parent, string name, Vector3 localPos, params System.Type[] components)
	{
		GameObject go = Engine.CreateChild(parent, name, components);
		go.transform.localPosition = localPos;
		return go;
	}

	/// <summary>
	/// Returns obj so callers can chain AddComponent; size is in the object's local units.
	/// </summary>
	static GameObject addTrigger(GameObject obj, Vector3 size)
	{
		obj.layer = worldTrigger;
		BoxCollider box = obj.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		return obj;
	}

	static GameObject makePickup(GameObject obj, Pickup.e_pickupType type)
	{
		// Pickups use a 1 x 2 x 1 trigger, half a cell wide.
		addTrigger(obj, new Vector3(1, 2, 1)).AddComponent<Pickup>().pickupType = type;
		Engine.CreateChild(obj, "Model", typeof(RotateAndBounce));
		return obj;
	}

	// Passengers stand around the platform cell; the trigger reaches the neighbouring cells
	static CharacterGroup makeGroup(GameObject obj, int numCharacters)
	{
		// Traced: a 5-wide box covers 2.5 units either side of the centre, which is the whole
		// 2-unit cell plus 1.5 units into each neighbour.
		addTrigger(obj, new Vector3(5, 2, 5));
		CharacterGroup group = obj.AddComponent<CharacterGroup>();
		// The tag is the ground type index cast to the tag enum, e.g. type 2 gives tag value 2.
		group.tags = new[] { (CharacterGroup.e_characterGroupTag)groundType };
		group.characterSpawnLocations = new Transform[numCharacters];
		for (int i = 0; i < numCharacters; i++)
			group.characterSpawnLocations[i] = child(obj, "Spawn" + i, new Vector3(0.6f * (i - 1), 0, 0.5f * (i % 2))).transform;
		return group;
	}

	static CharacterDropoff makeStation(GameObject obj)
	{
		addTrigger(obj, new Vector3(5, 2, 5));
		CharacterDropoff dropoff = obj.AddComponent<CharacterDropoff>();
		dropoff.locations = new Transform[4];
		for (int i = 0; i < 4; i++)
			dropoff.locations[i] = child(obj, "Slot" + i, new Vector3(0.5f * i - 0.75f, 0.3f, 0)).transform;
		dropoff.bubbleLocation = child(obj, "Bubble Location", new Vector3(0, 2.5f, 0)).transform;
		return dropoff;
	}

	// The barge waits at the side of a water row and sails to its target once the track nears
	static void makeBarge(GameObject root, Vector3 pos)
	{
		// The AudioSource and Animator are created with the object, so the Animator can be fetched
		// at once.
		GameObject obj = child(root, "Barge", pos, typeof(AudioSource), typeof(Animator));
		obj.GetComponent<Animator>().controller = "World.Barge";
		Barge barge = obj.AddComponent<Barge>();
		barge.arriveSound = new AudioClip("Barge Arrive");
		barge.gateOpenSound = new AudioClip("Barge Gate");
		// The target is a child of the tile root, not of the barge, at x 0 on the barge's row and
		// 0.1 above the ground; from a barge at x 12 it lies 12 units in.
		barge.targetMarker = child(root, "Barge Target", new Vector3(0, 0.1f, pos.z));
	}

	static void makeDoor(GameObject obj)
	{
		// The door sound is set but does not play on awake.
		obj.AddComponent<AudioSource>().clip = new AudioClip("Door Open");
		obj.GetComponent<AudioSource>().playOnAwake = false;
		obj.AddComponent<Animator>().controller = "World.MechDoor";
		obj.AddComponent<CLdoors>();
	}

	static void makeAudioTrigger(GameObject obj)
	{
		// A sphere trigger of radius 1 on the world-trigger layer, with the Whoosh clip.
		obj.layer = worldTrigger;
		obj.AddComponent<AudioSource>();
		SphereCollider sphere = obj.AddComponent<SphereCollider>();
		sphere.radius = 1;
		sphere.isTrigger = true;
		obj.AddComponent<CLaudioTrigger>().audioClip = new AudioClip("Whoosh");
	}

	static void makeAnimAndSoundTrigger(GameObject obj)
	{
		obj.layer = worldTrigger;
		obj.AddComponent<AudioSource>();
		obj.AddComponent<Animator>().controller = "World.Cow";
		SphereCollider sphere = obj.AddComponent<SphereCollider>();
		// The cow's trigger is a sphere of radius 2.5, wider than the audio trigger.
		sphere.radius = 2.5f;
		sphere.isTrigger = true;
		obj.AddComponent<AnimAndSoundTrigger>().randomSounds = new[] { new AudioClip("Moo 1"), new AudioClip("Moo 2") };
	}

	static void makeBalloon(GameObject obj)
	{
		obj.AddComponent<AudioSource>();
		// The body floats 3 above the balloon's cell, bouncing by 0.5, and is the child the
		// trigger animates.
		GameObject body = child(obj, "Balloon Body", new Vector3(0, 3, 0), typeof(RotateAndBounce));
		body.GetComponent<RotateAndBounce>().bounceAmount = 0.5f;
		BalloonSoundTrigger balloon = obj.AddComponent<BalloonSoundTrigger>();
		balloon.animatedChild = body.transform;
		balloon.sounds = new[] { new AudioClip("Balloon Burner") };
	}

	static void makeAnimSounds(GameObject obj)
	{
		obj.AddComponent<AudioSource>();
		obj.AddComponent<Animator>().controller = "World.Windmill";
		AnimSounds sounds = obj.AddComponent<AnimSounds>();
		sounds.method = AnimSounds.e_method.Random;
		sounds.clips = new[] { new AudioClip("Creak 1"), new AudioClip("Creak 2") };
	}

	static void makeAnimSoundList(GameObject obj)
	{
		obj.AddComponent<AudioSource>();
		obj.AddComponent<Animator>().controller = "World.Bell";
		obj.AddComponent<AnimSoundList>().sounds = new[] {
			new AnimSoundList.AnimSound { clip = new AudioClip("Bell Ding") },
			new AnimSoundList.AnimSound { clip = new AudioClip("Bell Hum"), loop = true, stopBeforePlaying = true } };
	}

	static void makeCombinedScenery(GameObject obj)
	{
		obj.AddComponent<MeshFilter>();
		obj.AddComponent<MeshRenderer>();
		// Two trees at x -0.5 and 0.5, each holding a one-triangle mesh; CombineMeshes is added
		// only after both exist.
		for (int i = 0; i < 2; i++)
		{
			GameObject part = child(obj, "Tree" + i, new Vector3(i - 0.5f, 0, 0), typeof(MeshFilter), typeof(MeshRenderer));
			part.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.up, Vector3.right } };
		}
		obj.AddComponent<CombineMeshes>();
	}

	/// <summary>
	/// The record banner: digit and end pieces chain through their BannerLocators.
	/// </summary>
	static GameObject makeBanner()
	{
		GameObject plane = Engine.CreatePrefab("Plane");
		// The plane's locator points to its Banner Start child, where the chain of pieces begins.
		plane.AddComponent<BannerLocator>().NextLocator = Engine.CreateChild(plane, "Banner Start").transform;
		Banner banner = plane.AddComponent<Banner>();
		GameObject[] digits = new GameObject[10];
		// Each digit piece is its own prefab; digits[i] is stored in prefab_i.
		for (int i = 0; i < 10; i++) digits[i] = makeBannerPiece("Banner " + i);
		banner.prefab_0 = digits[0]; banner.prefab_1 = digits[1]; banner.prefab_2 = digits[2]; banner.prefab_3 = digits[3];
		banner.prefab_4 = digits[4]; banner.prefab_5 = digits[5]; banner.prefab_6 = digits[6]; banner.prefab_7 = digits[7];
		banner.prefab_8 = digits[8]; banner.prefab_9 = digits[9];
		banner.prefab_end = makeBannerPiece("Banner End");
		return plane;
	}

	static GameObject makeBannerPiece(string name)
	{
		GameObject piece = Engine.CreatePrefab(name);
		// Each piece's Next child sits 1.5 units to the left, where the following piece attaches.
		piece.AddComponent<BannerLocator>().NextLocator = child(piece, "Next", new Vector3(-1.5f, 0, 0)).transform;
		return piece;
	}
}
