// Stand-in for the Unity engine's Android bridge (UnityEngine: AndroidJavaObject, AndroidJavaClass) and the device
// behind it: the Java classes the game calls (Intent, Uri, UnityPlayer and its activity) record what is called on them
// (an intent keeps its action, type and extras); the activity's startActivity prints the intent it is handed, with its
// text and file, as the share sheet would get them. Any other class, field or method is missing, as on a device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		internal readonly string className;
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

		static AndroidJavaObject s_currentActivity;

		// An object the game creates: only an empty intent.
		public AndroidJavaObject(string className, params object[] args) : this(className)
		{
			if (className != "android.content.Intent" || args.Length > 0) throw missing("constructor " + className);
		}

		// A class, or an object the device hands back.
		internal AndroidJavaObject(string className) { this.className = className; }

		public void Call(string methodName, params object[] args) { invoke(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)invoke(methodName, args); }

		object invoke(string method, object[] args)
		{
			switch (className + "." + method) {
			case "android.content.Intent.setAction": values["action"] = args[0]; return this;
			case "android.content.Intent.setType": values["type"] = args[0]; return this;
			case "android.content.Intent.putExtra": values[(string)args[0]] = args[1]; return this;
			case "com.unity3d.player.UnityPlayerActivity.startActivity":
				AndroidJavaObject intent = (AndroidJavaObject)args[0];
				Debug.Log("Android: startActivity " + intent.value("action") + " " + intent.value("type") + ", text \""
					+ intent.value("android.intent.extra.TEXT") + "\", file " + intent.value("android.intent.extra.STREAM"));
				return null;
			}
			throw missing(className + "." + method);
		}

		object value(string key)
		{
			object v;
			values.TryGetValue(key, out v);
			return v is AndroidJavaObject uri ? uri.values["uri"] : v;
		}

		internal static object getStatic(string className, string field)
		{
			switch (className + "." + field) {
			case "android.content.Intent.ACTION_SEND": return "android.intent.action.SEND";
			case "android.content.Intent.EXTRA_TEXT": return "android.intent.extra.TEXT";
			case "android.content.Intent.EXTRA_STREAM": return "android.intent.extra.STREAM";
			case "com.unity3d.player.UnityPlayer.currentActivity":
				if (s_currentActivity == null) s_currentActivity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity");
				return s_currentActivity;
			}
			throw missing(className + "." + field);
		}

		internal static object callStatic(string className, string method, object[] args)
		{
			if (className + "." + method != "android.net.Uri.parse") throw missing(className + "." + method);
			AndroidJavaObject uri = new AndroidJavaObject("android.net.Uri");
			uri.values["uri"] = args[0];
			return uri;
		}

		static Exception missing(string what) { return new Exception("java.lang.NoSuchMethodError: " + what); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string fieldName) { return (T)getStatic(className, fieldName); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)callStatic(className, methodName, args); }
	}
}
