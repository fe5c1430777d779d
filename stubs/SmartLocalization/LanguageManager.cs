// Stand-in for SmartLocalization 2.x (SmartLocalization): texts from <DataPath>/Localization/<code>/*.json (flat key -> text), English as fallback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	public class LanguageManager
	{
		public const string DefaultLanguage = "en";

		// Host-facing: the folder that holds Localization/<code>/.
		public static string DataPath = Path.Combine(AppContext.BaseDirectory, "Data");

		private static LanguageManager instance;
		public static LanguageManager Instance { get { return instance ?? (instance = new LanguageManager()); } }

		public event ChangeLanguageEventHandler OnChangeLanguage;

		private Dictionary<string, string> texts;
		private readonly Dictionary<string, string> fallback;

		public string LoadedLanguage { get; private set; }

		// Language codes with a folder under Localization/, sorted.
		public List<string> AvailableLanguages { get; private set; }

		private LanguageManager()
		{
			string root = Path.Combine(DataPath, "Localization");
			AvailableLanguages = Directory.Exists(root) ? Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(c => c, StringComparer.Ordinal).ToList() : new List<string>();
			fallback = load(DefaultLanguage);
			texts = fallback;
			LoadedLanguage = DefaultLanguage;
		}

		public void ChangeLanguage(string languageCode)
		{
			if (!AvailableLanguages.Contains(languageCode))
			{
				Debug.LogError("LanguageManager: language not supported: " + languageCode);
				return;
			}
			texts = languageCode == DefaultLanguage ? fallback : load(languageCode);
			LoadedLanguage = languageCode;
			if (OnChangeLanguage != null) OnChangeLanguage(this);
		}

		public string GetTextValue(string key)
		{
			string text;
			if (texts.TryGetValue(key, out text) || fallback.TryGetValue(key, out text)) return text;
			return key;
		}

		public bool HasKey(string key)
		{
			return texts.ContainsKey(key);
		}

		// Host-facing: forget the instance (and its handlers); the next Instance reloads from DataPath.
		public static void Reset()
		{
			instance = null;
		}

		private static Dictionary<string, string> load(string languageCode)
		{
			Dictionary<string, string> merged = new Dictionary<string, string>();
			string dir = Path.Combine(DataPath, "Localization", languageCode);
			if (!Directory.Exists(dir)) return merged;
			foreach (string file in Directory.GetFiles(dir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
			{
				foreach (KeyValuePair<string, string> entry in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))) merged[entry.Key] = entry.Value;
			}
			return merged;
		}
	}
}
