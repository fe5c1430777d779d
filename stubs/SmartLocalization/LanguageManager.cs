// Stand-in for SmartLocalization 2.x (SmartLocalization): the shipped texts, Data/Localization/<code>/*.json (flat
// key -> text), English as fallback; a missing key gives the key itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
	/// <summary>
	/// Serves texts from JSON files under Data/Localization, one folder per language. Each file's
	/// flat key-to-text map is merged in ordinal file order, so later files win. A lookup tries the
	/// loaded language, then English, and otherwise returns the key itself.
	/// </summary>
	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	public class LanguageManager
	{
		private const string defaultLanguage = "en";
		private static readonly string root = Path.Combine(AppContext.BaseDirectory, "Data", "Localization");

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
			AvailableLanguages = Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(c => c, StringComparer.Ordinal).ToList();
			fallback = load(defaultLanguage);
			texts = fallback;
			LoadedLanguage = defaultLanguage;
		}

		public void ChangeLanguage(string languageCode)
		{
			if (!AvailableLanguages.Contains(languageCode))
			{
				Debug.LogError("LanguageManager: language not supported: " + languageCode);
				return;
			}
			texts = languageCode == defaultLanguage ? fallback : load(languageCode);
			LoadedLanguage = languageCode;
			if (OnChangeLanguage != null) OnChangeLanguage(this);
		}

		public string GetTextValue(string key)
		{
			string text;
			if (texts.TryGetValue(key, out text) || fallback.TryGetValue(key, out text)) return text;
			return key;
		}

		// Host-facing: forget the instance (and its handlers); the next Instance loads the texts again.
		public static void Reset()
		{
			instance = null;
		}

		private static Dictionary<string, string> load(string languageCode)
		{
			Dictionary<string, string> merged = new Dictionary<string, string>();
			foreach (string file in Directory.GetFiles(Path.Combine(root, languageCode), "*.json").OrderBy(f => f, StringComparer.Ordinal))
			{
				foreach (KeyValuePair<string, string> entry in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))) merged[entry.Key] = entry.Value;
			}
			return merged;
		}
	}
}
