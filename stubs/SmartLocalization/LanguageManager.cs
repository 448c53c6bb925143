// Stand-in for Smart Localization's LanguageManager (SmartLocalization): reads Language.<code>.resx files.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace SmartLocalization {
	public class LanguageManager : MonoBehaviour {
		static LanguageManager instance;

		public bool VerboseLogging;

		SmartCultureInfo loadedCulture;
		Dictionary<string, string> texts = new Dictionary<string, string>();

		public static LanguageManager Instance {
			get {
				if (instance == null) {
					new GameObject("LanguageManager").AddComponent<LanguageManager>();
				}
				return instance;
			}
		}

		public SmartCultureInfo CurrentlyLoadedCulture {
			get { return loadedCulture; }
		}

		void Awake () {
			instance = this;
			ChangeLanguage("en");
		}

		public static void SetDontDestroyOnLoad () {
			DontDestroyOnLoad(Instance.gameObject);
		}

		/// <summary>
		/// This stub reads the built-in .resx from a Resources/Localization folder on disk next to
		/// the program, whereas Smart Localization loads it as a text asset through Unity's
		/// Resources.
		/// </summary>
		static string BuiltInFile (string languageCode) {
			return Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization", "Language." + languageCode + ".resx");
		}

		public bool IsLanguageSupported (string languageCode) {
			return File.Exists(BuiltInFile(languageCode));
		}

		public SmartCultureInfo GetSupportedSystemLanguage () {
			string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return IsLanguageSupported(code) ? new SmartCultureInfo(code) : null;
		}

		public void ChangeLanguage (SmartCultureInfo cultureInfo) {
			ChangeLanguage(cultureInfo.languageCode);
		}

		// A downloaded copy in persistentDataPath wins over the built-in file, unless it cannot be read.
		public void ChangeLanguage (string languageCode) {
			if (!IsLanguageSupported(languageCode)) {
				if (VerboseLogging) {
					Debug.Log("LanguageManager: language not supported: " + languageCode);
				}
				return;
			}
			string file = Path.Combine(Application.persistentDataPath, "Language." + languageCode + ".resx");
			try {
				ChangeLanguageWithData(File.ReadAllText(file), languageCode);
			}
			catch (System.Exception) {
				ChangeLanguageWithData(File.ReadAllText(BuiltInFile(languageCode)), languageCode);
			}
		}

		public void ChangeLanguageWithData (string languageDataInResX, string languageCode) {
			Dictionary<string, string> data = new Dictionary<string, string>();
			foreach (XElement entry in XDocument.Parse(languageDataInResX).Root.Elements("data")) {
				XElement value = entry.Element("value");
				data[(string)entry.Attribute("name")] = value == null ? string.Empty : value.Value;
			}
			texts = data;
			loadedCulture = new SmartCultureInfo(languageCode);
			if (VerboseLogging) {
				Debug.Log("LanguageManager: loaded " + languageCode + " (" + data.Count + " keys)");
			}
		}

		public string GetTextValue (string key) {
			string value;
			if (texts.TryGetValue(key, out value)) {
				return value;
			}
			if (VerboseLogging) {
				Debug.Log("LanguageManager: no text for key " + key);
			}
			return null;
		}
	}

	[System.Serializable]
	public class SmartCultureInfo {
		public string languageCode;

		public SmartCultureInfo (string languageCode) {
			this.languageCode = languageCode;
		}
	}
}

namespace SmartLocalization.Touch {
	// The game only names this namespace in a using directive.
	internal class Placeholder {
	}
}
