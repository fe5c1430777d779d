// Host: plays the Unity engine's part at run time: the frame loop (fixed 1/30 s step), touch and key input from the
// command lines, application focus and reachability, and a text read-out of the Canvas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class Commands
{
	const float frameTime = 1f / 30;
	const float swipeLength = 300;
	const int swipeFrames = 3;		// a finger's speed: 300 px in a tenth of a second

	readonly TextWriter output;
	readonly Queue<Action> queuedInput = new Queue<Action>();		// one entry per frame

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	public void Run(TextReader input)
	{
		string line;
		while (!Application.isQuitRequested && (line = input.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			output.WriteLine("> " + line);
			string[] words = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (!execute(words[0], words.Length > 1 ? words[1] : null, words.Length > 2 ? words[2] : null))
				output.WriteLine("error: cannot do '" + line + "'");
		}
	}

	bool execute(string command, string arg, string rest)
	{
		Vector2 centre = new Vector2(Screen.width / 2, Screen.height / 2);
		switch (command) {
		case "seconds":
			float seconds;
			if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) return false;
			frames(Mathf.RoundToInt(seconds / frameTime));
			return true;
		case "frames":
			int n;
			if (!int.TryParse(arg, out n)) return false;
			frames(n);
			return true;
		case "tap":
			queuedInput.Enqueue(() => Input.FeedTouch(TouchPhase.Began, centre));
			queuedInput.Enqueue(() => Input.FeedTouch(TouchPhase.Ended, centre));
			return true;
		case "swipe":
			Vector2 direction;
			switch (arg) {
			case "up": direction = Vector2.up; break;
			case "down": direction = Vector2.down; break;
			case "left": direction = Vector2.left; break;
			case "right": direction = Vector2.right; break;
			default: return false;
			}
			Vector2 end = centre + direction * swipeLength;
			queuedInput.Enqueue(() => Input.FeedTouch(TouchPhase.Began, centre));
			for (int i = 1; i <= swipeFrames; i++) {
				Vector2 position = centre + direction * (swipeLength * i / swipeFrames);
				queuedInput.Enqueue(() => Input.FeedTouch(TouchPhase.Moved, position));
			}
			queuedInput.Enqueue(() => Input.FeedTouch(TouchPhase.Ended, end));
			return true;
		case "back":
			queuedInput.Enqueue(() => Input.FeedKeyDown(KeyCode.Escape));
			return true;
		case "ad":
			if (arg != "watch" && arg != "skip") return false;
			UnityEngine.Advertisements.Advertisement.AutoResult = arg == "watch" ? UnityEngine.Advertisements.ShowResult.Finished : UnityEngine.Advertisements.ShowResult.Skipped;
			ChartboostSDK.Chartboost.AutoComplete = arg == "watch";
			return true;
		case "press":
			return arg != null && press(arg, rest);
		case "screen":
			printState();
			foreach (Transform screen in SceneBuilder.canvas.transform) printTexts(screen, screen.name);
			return true;
		case "state":
			printState();
			return true;
		case "focus":
			if (arg != "on" && arg != "off") return false;
			Engine.SendApplicationFocus(arg == "on");
			return true;
		case "online":
			if (arg != "on" && arg != "off") return false;
			Engine.SetInternetReachability(arg == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable);
			return true;
		}
		return false;
	}

	void frames(int n)
	{
		for (int i = 0; i < n && !Application.isQuitRequested; i++) {
			if (queuedInput.Count > 0) queuedInput.Dequeue()();
			Engine.Step(frameTime);
			UnityEngine.Advertisements.Advertisement.Tick();
			UnityEngine.Purchasing.UnityPurchasing.Tick();
			ChartboostSDK.Chartboost.Tick();
		}
	}

	void printState()
	{
		output.WriteLine("== " + SceneBuilder.gameManager.GetComponent<Game>().gameState);
	}

	// An object animated off screen hides its texts
	void printTexts(Transform t, string path)
	{
		if (offScreen(t)) return;
		foreach (Text text in t.GetComponents<Text>())
			if (text.enabled && visible(text.text) != "") output.WriteLine(path + ": " + visible(text.text).Replace("\n", "\\n"));
		for (int i = 0; i < t.childCount; i++) printTexts(t.GetChild(i), path + "/" + t.GetChild(i).name);
	}

	// Rich text as shown: transparent spans (a dialog's unrevealed rest) left out, tags removed
	static string visible(string text)
	{
		text = Regex.Replace(text ?? "", "<color=#[0-9A-Fa-f]{6}00>.*?</color>", "", RegexOptions.Singleline);
		return Regex.Replace(text, "</?(b|i|size|color)(=[^>]*)?>", "");
	}

	// A tap on a button the player can see: TypeName.Method with at most one argument, a public method of a component on
	// the Canvas while it is on screen; where the host built the handler's button, a click on that button, refused while
	// the button is hidden, off screen or not interactable. TypeName#n picks the n-th one on screen (from 0, in the order
	// they were made), e.g. one of several panels
	bool press(string target, string arg)
	{
		int dot = target.LastIndexOf('.'), hash = target.IndexOf('#'), nth = 0;
		string typeName = dot > 0 ? target.Substring(0, dot) : target, methodName = target.Substring(dot + 1);
		if (hash > 0 && hash < dot && int.TryParse(target.Substring(hash + 1, dot - hash - 1), out nth)) typeName = target.Substring(0, hash);
		Type type = typeof(Game).Assembly.GetType(typeName);
		Component component = type == null || !typeof(Component).IsAssignableFrom(type) ? null
			: UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().Where(onScreen).ElementAtOrDefault(nth);
		MethodInfo method = component == null ? null : type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.Where(m => m.DeclaringType.Assembly == type.Assembly && m.Name == methodName
				&& m.GetParameters().Count(p => !p.HasDefaultValue) <= (arg == null ? 0 : 1) && m.GetParameters().Length >= (arg == null ? 0 : 1))
			.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
		if (method == null) {
			output.WriteLine("error: " + (component == null ? "no " + typeName + " on screen" : "no method " + target));
			return true;
		}
		UIButtonHandler[] buttons = SceneBuilder.canvas.GetComponentsInChildren<UIButtonHandler>(true)
			.Where(b => b.target == component && b.method == methodName).ToArray();
		if (buttons.Length > 0) {
			Button button = buttons.Where(b => b.argument == arg && shown(b.transform)).Select(b => b.GetComponent<Button>()).FirstOrDefault(b => b.interactable);
			if (button == null) output.WriteLine("error: the button of " + target + (arg == null ? "" : " " + arg) + " is not on screen");
			else invoke(button.onClick.Invoke);
			return true;
		}
		object[] args;
		try {
			args = method.GetParameters().Select((p, i) => i > 0 || arg == null ? p.DefaultValue
				: p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, arg, true) : Convert.ChangeType(arg, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		} catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException) {
			output.WriteLine("error: '" + arg + "' is not a " + method.GetParameters()[0].ParameterType.Name);
			return true;
		}
		invoke(() => method.Invoke(component, args));
		return true;
	}

	static void invoke(Action call)
	{
		try {
			call();
		} catch (TargetInvocationException e) {
			Debug.LogError(e.InnerException.ToString());
		}
	}

	// On the Canvas and shown; a screen only while its root panel is
	static bool onScreen(Component component)
	{
		GameObject root = component.transform.parent == SceneBuilder.canvas.transform ? SceneBuilder.RootPanel(component) : null;
		return shown(component.transform) && (root == null || shown(root.transform));
	}

	// It and its parents up to the Canvas shown, by the rule the screen read-out uses
	static bool shown(Transform t)
	{
		for (; t != SceneBuilder.canvas.transform; t = t.parent)
			if (t == null || offScreen(t)) return false;
		return true;
	}

	// Inactive, or animated off screen: an object whose Animator the game has set "onscreen" false
	static bool offScreen(Transform t)
	{
		Animator animator = t.GetComponent<Animator>();
		return !t.gameObject.activeSelf || animator != null && animator.IsParameterSet("onscreen") && !animator.GetBool("onscreen");
	}
}
