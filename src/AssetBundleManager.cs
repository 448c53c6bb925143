using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Keeps the loaded asset bundles by name; loads them from a file or downloads and saves them.
/// </summary>
public static class AssetBundleManager {

	static Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

	public static AssetBundle getAssetBundle (string bundleName) {
		AssetBundle bundle;
		if (bundles.TryGetValue(bundleName, out bundle) && bundle != null) {
			return bundle;
		}
		return null;
	}

	public static void Unload (string bundleName, bool unloadAllLoadedObjects) {
		AssetBundle bundle = getAssetBundle(bundleName);
		if (bundle != null) {
			bundle.Unload(unloadAllLoadedObjects);
		}
		bundles.Remove(bundleName);
	}

	public static IEnumerator readAssetBundleFromFile (string bundleName, string folder) {
		string path = folder + "/" + bundleName;
		if (File.Exists(path)) {
			AssetBundle bundle = AssetBundle.LoadFromFile(path);
			if (bundle != null) {
				bundles[bundleName] = bundle;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Fetches url + bundleName, saves it to localFilename and loads it; on failure no bundle is kept.
	/// </summary>
	public static IEnumerator downloadAndSaveAssetBundle (string bundleName, string url, string localFilename) {
		WWW webClient = new WWW(url + bundleName);
		yield return webClient;
		if (!string.IsNullOrEmpty(webClient.error) || webClient.bytes == null || webClient.bytes.Length == 0) {
			GlitchDebug.Log("Downloading bundle " + bundleName + " failed: " + webClient.error, "LOCALIZATION");
			yield break;
		}
		File.WriteAllBytes(localFilename, webClient.bytes);
		AssetBundle bundle = AssetBundle.LoadFromMemory(webClient.bytes);
		if (bundle != null) {
			bundles[bundleName] = bundle;
		}
	}
}
