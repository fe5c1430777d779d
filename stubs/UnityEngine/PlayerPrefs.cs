// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in memory and saved to a JSON file.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	// The file is a JSON object; ints are JSON integers, strings JSON strings (kept exactly, no trimming).
	public static class PlayerPrefs
	{
		static string s_path;
		static Dictionary<string, object> s_values;

		// Host: the file loaded (lazily) and written by Save(). Null = memory only.
		public static string FilePath
		{
			get { return s_path; }
			set { s_path = value; s_values = null; }
		}

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_values != null) return s_values;
				s_values = new Dictionary<string, object>();
				if (s_path != null && File.Exists(s_path))
				{
					using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(s_path, Encoding.UTF8))) { DateParseHandling = DateParseHandling.None })
					{
						foreach (var p in JObject.Load(reader).Properties())
						{
							JToken v = p.Value;
							if (v.Type == JTokenType.Integer) s_values[p.Name] = (int)(long)v;
							else if (v.Type == JTokenType.String) s_values[p.Name] = (string)v;
						}
					}
				}
				return s_values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void Save()
		{
			if (s_path == null) return;
			var o = new JObject();
			foreach (var p in Values)
				o[p.Key] = p.Value is int i ? new JValue(i) : new JValue((string)p.Value);
			string dir = Path.GetDirectoryName(Path.GetFullPath(s_path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(s_path, o.ToString(Formatting.Indented), new UTF8Encoding(false));
		}

		// Engine.Reset: forget the cache; the file is read again on next access.
		internal static void Reset() { s_values = null; }
	}
}
