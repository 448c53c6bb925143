/*
 * Fetches a JSON config from configURL when the component starts and copies its fields into static
 * values. On a request error it logs and returns, leaving the statics as they were and
 * HasLoadedJSON unset.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Loads the game's config (server addresses, localization address, font version) once it is made.
/// </summary>
public class AppInitializer : MonoBehaviour {

	public static bool HasLoadedJSON;
	public static string MasterServerIP;
	public static int MasterServerPort;
	public static string FacilitatorIP;
	public static int FacilitatorPort;
	public static string LocalizationURL;
	public static int fontVersion;

	public string configURL;

	void Start () {
		StartCoroutine(LoadConfig());
	}

	IEnumerator LoadConfig () {
		WWW webClient = new WWW(configURL);
		yield return webClient;
		if (!string.IsNullOrEmpty(webClient.error)) {
			GlitchDebug.Log("Loading config failed: " + webClient.error, "error");
			yield break;
		}
		// JsonUtility fills fields by name, and any field missing from the JSON keeps its default,
		// 0 or null.
		AppConfig config = JsonUtility.FromJson<AppConfig>(webClient.text);
		MasterServerIP = config.MasterServerIP;
		MasterServerPort = config.MasterServerPort;
		FacilitatorIP = config.FacilitatorIP;
		FacilitatorPort = config.FacilitatorPort;
		LocalizationURL = config.LocalizationURL;
		fontVersion = config.fontVersion;
		// Set only after every value is copied, so a reader that checks it sees a complete set.
		HasLoadedJSON = true;
		GlitchDebug.Log("Config loaded from " + configURL, "important");
	}

	[System.Serializable]
	class AppConfig {
		public string MasterServerIP;
		public int MasterServerPort;
		public string FacilitatorIP;
		public int FacilitatorPort;
		public string LocalizationURL;
		public int fontVersion;
	}
}
