// Stand-in for the Unity engine's Application, PlayerPrefs and Debug (UnityEngine).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		static string dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityGameStandIn");

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(dataFolder);
				return dataFolder;
			}
			// Unity's persistentDataPath has only a getter; this setter lets the host move the
			// folder, and it drops the cached PlayerPrefs so they are read again from the new
			// place.
			set
			{
				dataFolder = value;
				PlayerPrefs.Forget();
			}
		}
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static int loadedLevel { get; internal set; }

		// Like the engine, the load happens at the end of the frame: every object not kept with
		// DontDestroyOnLoad is destroyed, loadedLevel is set and OnLevelWasLoaded(level) is sent.
		public static void LoadLevel(int index) { EngineLoop.pendingLevel = index; }

		// Like the engine, PlayerPrefs are written when the app quits.
		public static void Quit()
		{
			// Unlike Unity, where Quit ends the player, this only sends OnApplicationQuit and
			// saves; the loop keeps running if the host keeps stepping it.
			EngineLoop.Broadcast("OnApplicationQuit");
			PlayerPrefs.Save();
		}
	}

	// Values are kept as "i:", "f:" or "s:" plus the text, in a JSON file in persistentDataPath.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
						: new Dictionary<string, string>();
				return values;
			}
		}

		internal static void Forget() { values = null; }

		static string Get(string key, string kind)
		{
			string v;
			return Values.TryGetValue(key, out v) && v.StartsWith(kind) ? v.Substring(2) : null;
		}

		public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = "s:" + value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, "i:");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			string v = Get(key, "f:");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			string v = Get(key, "s:");
			return v == null ? defaultValue : v;
		}
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}
}
