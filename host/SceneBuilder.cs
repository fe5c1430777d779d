// Host: plays the Unity engine's part by building the scene a Unity project loads from its scene file and prefabs:
// "Game Manager" with its components, the Canvas with one object per screen, Inspector data from Data/*.json,
// placeholder widgets and assets for the Inspector references, layers, the collision matrix and animator events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;

public static class SceneBuilder
{
	public static GameObject gameManager { get; private set; }
	public static GameObject canvas { get; private set; }

	static readonly Assembly gameAssembly = typeof(Game).Assembly;
	static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }

	static readonly string[] managerComponents = {
		"Game", "GameManager", "CLsaveData", "CLanalytics", "CLadManager", "CLpurchaseManager", "CLgameCenterManager",
		"AchievementTypes", "GameUI3D", "GroundData", "GroundList", "TrackList", "Train", "CharacterGroupsLookahead",
		"ScreenShot", "CLtriggerableList", "CLnotificationsManager", "TrainTypes", "CharacterTypes",
		"CLlongTermObjectives", "CLfreeGifts", "CLinput" };
	static readonly string[] layers = { "Default", "", "", "", "", "UI", "", "", "Buffer", "TrainEngine", "TrainCarriage",
		"TrainLookahead", "3D UI", "TrainSensor", "WorldTrigger" };
	static readonly string[][] colliding = {
		new[] { "Buffer", "TrainEngine" }, new[] { "Buffer", "TrainCarriage" }, new[] { "TrainEngine", "TrainCarriage" },
		new[] { "TrainCarriage", "TrainLookahead" }, new[] { "TrainSensor", "WorldTrigger" } };

	static List<Component> screens;

	class AnimationEventEntry { public string controller, parameter, value, method; public float delay; public bool unscaled; }

	public static void Build(string prefsFile)
	{
		// 1. Engine and plug-in state, layers, collision matrix, saved prefs, animation events
		Engine.Reset();
		UnityEngine.Advertisements.Advertisement.Reset();
		UnityEngine.Purchasing.UnityPurchasing.Reset();
		UnityEngine.Analytics.Analytics.Events.Clear();
		UnityEngine.iOS.NotificationServices.Reset();
		ChartboostSDK.Chartboost.Reset();
		SmartLocalization.LanguageManager.Reset();
		Social.Reset();
		for (int i = 0; i < layers.Length; i++)
			if (layers[i] != "") Engine.DefineLayer(i, layers[i]);
		for (int a = 0; a < 32; a++)
			for (int b = a; b < 32; b++) Physics.IgnoreLayerCollision(a, b, true);
		foreach (string[] pair in colliding)
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer(pair[0]), LayerMask.NameToLayer(pair[1]), false);
		PlayerPrefs.FilePath = prefsFile;
		Application.persistentDataPath = Path.GetDirectoryName(prefsFile);
		loadAnimationEvents();

		// 2. Game Manager and the Canvas with one object per screen, both inactive until everything is wired
		gameManager = new GameObject("Game Manager");
		gameManager.SetActive(false);
		foreach (string name in managerComponents) gameManager.AddComponent(gameAssembly.GetType(name, true));
		canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
		canvas.SetActive(false);
		canvas.layer = LayerMask.NameToLayer("UI");
		((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		Game game = gameManager.GetComponent<Game>();
		screens = new List<Component>();
		foreach (FieldInfo field in typeof(Game).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (!field.Name.StartsWith("gameUI_")) continue;
			GameObject screenObject = Engine.CreateChild(canvas, field.FieldType.Name, typeof(RectTransform), field.FieldType, typeof(Animator));
			screenObject.layer = canvas.layer;
			Animator animator = screenObject.GetComponent<Animator>();
			animator.controller = field.FieldType.Name;
			animator.updateMode = AnimatorUpdateMode.UnscaledTime;
			Component screen = screenObject.GetComponent(field.FieldType);
			field.SetValue(game, screen);
			screens.Add(screen);
		}

		// 3. Inspector data
		foreach (string file in Directory.GetFiles(dataPath, "*.json").OrderBy(f => f)) {
			string name = Path.GetFileNameWithoutExtension(file);
			if (name == "Animations") continue;
			Type type = gameAssembly.GetType(name);
			Component target = type == null ? null : findComponent(type);
			if (target == null) Debug.LogWarning("Host: no component for Data/" + name + ".json");
			else JsonUtility.FromJsonOverwrite(File.ReadAllText(file), target);
		}

		// 4. Per-area prefab builders
		TrainPrefabs.Build(gameManager);
		GroundPrefabs.Build(gameManager);
		UIPrefabs.Build(gameManager);
		MenuPrefabs.Build(gameManager);

		// 5. The scene objects Game needs by kind, then placeholders for every other empty reference
		if (game.ambienceManagers == null || game.ambienceManagers.Length == 0)
			game.ambienceManagers = new[] {
				Engine.CreateChild(gameManager, "Ambience 1", typeof(AudioSource), typeof(AmbienceManager)).GetComponent<AmbienceManager>(),
				Engine.CreateChild(gameManager, "Ambience 2", typeof(AudioSource), typeof(AmbienceManager)).GetComponent<AmbienceManager>() };
		if (game.pickupPassengerSounds == null || game.pickupPassengerSounds.Length == 0)
			game.pickupPassengerSounds = Enumerable.Range(1, 5).Select(i => new AudioClip("pickupPassengerSound" + i)).ToArray();
		CLadManager adManager = gameManager.GetComponent<CLadManager>();
		if (adManager.prefab_chartBoost == null) {
			adManager.prefab_chartBoost = Engine.CreatePrefab("prefab_chartBoost");
			adManager.prefab_chartBoost.AddComponent<ChartboostSDK.Chartboost>();
		}
		foreach (Component component in gameManager.GetComponents<Component>()) fill(component, false);
		foreach (Component screen in screens) fill(screen, true);

		// 6. Activation: Awake/OnEnable now, Start before the first Update
		canvas.SetActive(true);
		gameManager.SetActive(true);
	}

	static void loadAnimationEvents()
	{
		List<string> files = new List<string> { Path.Combine(dataPath, "Animations.json") };
		string folder = Path.Combine(dataPath, "Animations");
		if (Directory.Exists(folder)) files.AddRange(Directory.GetFiles(folder, "*.json").OrderBy(f => f));
		JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };
		foreach (string file in files.Where(File.Exists))
			foreach (AnimationEventEntry e in JsonSerializer.Deserialize<AnimationEventEntry[]>(File.ReadAllText(file), options))
				Animator.AddEvent(e.controller, e.parameter, e.value, e.method, e.delay, e.unscaled);
	}

	// A component of a game-defined type that the scene already holds once: on Game Manager or a screen
	static Component findComponent(Type type)
	{
		Component c = gameManager.GetComponent(type);
		if (c != null) return c;
		return screens.FirstOrDefault(s => type.IsAssignableFrom(s.GetType()));
	}

	// Unity's serializer never leaves a serialized array, list or [Serializable] object null; the Inspector
	// references are placeholders unless a builder or the data set them. A screen's widgets sit in its root panel
	// (its first xxxUI or xxxBackground object) and an xxxContainer holds the widgets after it up to the next [Header],
	// so that hiding a panel hides them; animators stay on the component's object, and the widgets named after an
	// animator sit in the panel that animator moves (continueCoinsText: continueCoinsAnimator; trainButtonNumberOverlay
	// and distanceResultText, the kind a plural one names: buttonsAnimator, resultsAnimator); an xxxText is the label
	// of its xxx or xxxUI object when there is one.
	static void fill(Component component, bool ui)
	{
		FieldInfo[] fields = component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
			.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)).ToArray();
		FieldInfo root = !screens.Contains(component) ? null : rootField(fields);
		FieldInfo[] animators = fields.Where(f => f.FieldType == typeof(Animator) && f.Name.EndsWith("Animator") && f.Name != "Animator").ToArray();
		GameObject panel = component.gameObject, container = null;
		foreach (FieldInfo field in fields.OrderBy(f => f != root)) {
			Type type = field.FieldType;
			object value = field.GetValue(component);
			if (field.IsDefined(typeof(HeaderAttribute), false)) container = null;
			if (typeof(UnityEngine.Object).IsAssignableFrom(type)) {
				FieldInfo animator = type == typeof(Animator) ? null : animators.Where(a => field.Name.StartsWith(stem(a))).OrderByDescending(a => a.Name.Length)
					.Concat(animators.Where(a => stem(a).EndsWith("s") && field.Name.ToLower().Contains(stem(a).ToLower().TrimEnd('s')))).FirstOrDefault();
				if (animator != null && (Animator)animator.GetValue(component) == null)
					animator.SetValue(component, placeholder(component, animator.Name, typeof(Animator), ui, component.gameObject));
				FieldInfo owner = !field.Name.EndsWith("Text") ? null : fields.FirstOrDefault(f => f.FieldType == typeof(GameObject)
					&& (f.Name == field.Name[..^4] || f.Name == field.Name[..^4] + "UI") && (GameObject)f.GetValue(component) != null);
				GameObject parent = type == typeof(Animator) ? component.gameObject : component is Game && onCanvas(field.Name) ? canvas
					: owner != null ? (GameObject)owner.GetValue(component) : animator != null && panel.GetComponentInParent<Animator>() != (Animator)animator.GetValue(component)
					? ((Animator)animator.GetValue(component)).gameObject : container ?? panel;
				if ((UnityEngine.Object)value == null) field.SetValue(component, placeholder(component, field.Name, type, ui, parent));
				if (field == root) panel = (GameObject)field.GetValue(component);
				if (type == typeof(GameObject) && field.Name.EndsWith("Container")) container = (GameObject)field.GetValue(component);
			} else if (value == null) {
				if (type.IsArray) field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
				else if (typeof(IList).IsAssignableFrom(type) || type.IsDefined(typeof(SerializableAttribute), false) && type.IsClass && type != typeof(string))
					field.SetValue(component, Activator.CreateInstance(type, true));
			}
		}
	}

	// A screen's root panel: its first xxxUI or xxxBackground object
	public static GameObject RootPanel(Component screen)
	{
		FieldInfo root = rootField(screen.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance));
		return root == null ? null : (GameObject)root.GetValue(screen);
	}

	static FieldInfo rootField(FieldInfo[] fields)
	{
		return fields.FirstOrDefault(f => f.FieldType == typeof(GameObject) && !f.Name.StartsWith("prefab") && (f.Name.EndsWith("UI") || f.Name.EndsWith("Background")));
	}

	static UnityEngine.Object placeholder(Component owner, string name, Type type, bool ui, GameObject parent)
	{
		if (type == typeof(GameObject)) {
			if (name.StartsWith("prefab_")) {
				GameObject prefab = Engine.CreatePrefab(name);
				if (ui) prefab.AddComponent<RectTransform>();
				return prefab;
			}
			return child(parent, name, name.StartsWith("cam_") || name.EndsWith("Camera") ? new[] { typeof(Camera) } : Type.EmptyTypes);
		}
		if (type == typeof(AudioClip)) return new AudioClip(name);
		if (type == typeof(Sprite)) return new Sprite(name);
		if (type == typeof(Material)) return new Material(name);
		if (!typeof(Component).IsAssignableFrom(type)) {
			Debug.LogWarning("Host: no placeholder for " + owner.GetType().Name + "." + name + " (" + type.Name + ")");
			return null;
		}
		bool gameType = type.Assembly == gameAssembly;
		if (gameType) {
			Component existing = findComponent(type);
			if (existing != null) return existing;
		}
		if (type == typeof(CanvasScaler) || type == typeof(Canvas)) return canvas.GetComponent(type);
		if (type == typeof(Animator) && name == "animator" && owner.GetComponent<Animator>() != null) return owner.GetComponent<Animator>();
		GameObject go = child(parent, name, type == typeof(Transform) || type == typeof(RectTransform) ? Type.EmptyTypes
			: type == typeof(Button) ? new[] { type, typeof(Image) } : new[] { type });
		Component created = go.GetComponent(type);
		if (created is Animator animator) {
			animator.controller = owner.GetType().Name + "." + name;
			if (ui) animator.updateMode = AnimatorUpdateMode.UnscaledTime;
		}
		if (created is ScrollRect scrollRect) scrollRect.content = (RectTransform)child(go, "content", Type.EmptyTypes).transform;
		if (gameType) fill(created, ui);
		return created;
	}

	static string stem(FieldInfo animator)
	{
		return animator.Name.Substring(0, animator.Name.Length - "Animator".Length);
	}

	// Game's own widgets (tutorial highlight and its locators, debug overlays) sit on the Canvas, not on Game Manager
	static bool onCanvas(string name)
	{
		return name.EndsWith("UI") || name.EndsWith("Locator");
	}

	// Under the Canvas every object has a RectTransform and is on layer UI
	static GameObject child(GameObject parent, string name, Type[] components)
	{
		bool ui = parent.transform is RectTransform;
		GameObject go = Engine.CreateChild(parent, name, ui ? components.Prepend(typeof(RectTransform)).ToArray() : components);
		if (ui) go.layer = canvas.layer;
		return go;
	}
}
