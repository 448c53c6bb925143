/*
 * Singleton that, once AppInitializer has loaded its JSON, fetches an updated language file and a
 * font asset bundle from AppInitializer.LocalizationURL and applies them. TryUpdateLanguage starts
 * two independent coroutines. UpdateLocalization downloads the resx for the culture, saves it
 * under persistentDataPath and refreshes the language manager, falling back to the saved copy and
 * deleting it if it cannot be read. UpdateFontAssets compares the stored fontVersion preference
 * with AppInitializer.fontVersion and downloads the fonts bundle only when they differ. Results
 * are passed to GameDataController.
 */
using UnityEngine;
using System.Collections;
using SmartLocalization;
using System.IO;

public class LocalizationUpdateController : MonoBehaviour {

	public bool didUpdateFonts = false;

	private static LocalizationUpdateController _instance;
	public static LocalizationUpdateController Instance
	{
		get{
			if(_instance == null)
			{
				var go = new GameObject("LocalizationUpdateController");
				_instance = go.AddComponent<LocalizationUpdateController>();
			}
			return _instance;
		}
	}

	void Awake(){
		//Check if instance already exists
		if (_instance == null)
		{
			//If not, set instance to this
			_instance = this;
			DontDestroyOnLoad(this);
		}
		//If instance already exists and it's not this:
		else if (this != _instance)
			//Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of this object.
			Destroy (gameObject); 


	}

	/// <summary>
	/// Both coroutines run on the singleton, which is created on demand, and neither waits for the
	/// other.
	/// </summary>
	public static void TryUpdateLanguage(SmartCultureInfo culture){
		Instance.StartCoroutine(Instance.UpdateLocalization(culture));
		Instance.StartCoroutine(Instance.UpdateFontAssets());
	}


	IEnumerator UpdateFontAssets()
	{
		// Polls once a second and keeps waiting for as long as the JSON is not loaded.
		while(!AppInitializer.HasLoadedJSON)
		{
			yield return new WaitForSeconds(1.0f);
		}

		
		string url = AppInitializer.LocalizationURL;
		// With no URL there is nothing to fetch, so the coroutine ends here.
		if(url == null)
		{
			StopCoroutine("UpdateFontAssets");
			yield break;
		}
		
		GlitchDebug.Log("Checking font asset versions.", "LOCALIZATION");
		didUpdateFonts = false;
		yield return StartCoroutine(UpdateFontAsset(url));
		GlitchDebug.Log("Checking font asset versions Complete.", "LOCALIZATION");
	}

	IEnumerator UpdateFontAsset(string url)
	{
		
		int currentVersion = 0;
		// An online version of 0 means no font update is offered, so nothing is downloaded and no
		// fonts are handed on.
		int onlineVersion = AppInitializer.fontVersion;
		bool success = false;
		string bundleName = "fonts";
		
		if(PlayerPrefs.HasKey("fontVersion"))
		{
			currentVersion = PlayerPrefs.GetInt("fontVersion");
		}
		
		// Example: a stored 3 against an online 4 downloads the bundle; a stored 4 against an
		// online 4 skips straight to the hand-off below.
		if(currentVersion != onlineVersion && onlineVersion != 0)
		{
			// there's a new font version!
			string localFilename = Application.persistentDataPath + "/" + bundleName;
			
			GlitchDebug.Log("Attempting download font asset  ", "LOCALIZATION");
			if(AssetBundleManager.getAssetBundle(bundleName) != null)
			{
				// An already loaded bundle of this name is unloaded before the new one is fetched
				// under the same name.
				AssetBundleManager.Unload(bundleName, false);
			}
			
			yield return StartCoroutine(AssetBundleManager.downloadAndSaveAssetBundle(bundleName, url, localFilename));
			
			// Success is judged only by whether the manager now holds a bundle of that name.
			if(AssetBundleManager.getAssetBundle(bundleName) != null)
			{
				success = true;
				GlitchDebug.Log("Downloading font asset completed!", "LOCALIZATION");
			}
			else
			{
				success = false;
				// A failed download resets the stored version to 0, so a later run tries again.
				PlayerPrefs.SetInt("fontVersion", 0);
				PlayerPrefs.Save();
				GlitchDebug.Log("Downloading font asset failed", "LOCALIZATION");
			}
			
			
			yield return null;
			
			if(success) // only update the preferences file if it worked.
			{
				PlayerPrefs.SetInt("fontVersion", onlineVersion);
				PlayerPrefs.Save();
			}
		}
		
		if(success)
			GlitchDebug.Log("Updating font assets Complete.", "LOCALIZATION");
		
		// Hands the fonts on: the bundle just downloaded, or (null) the saved file.
		if(onlineVersion != 0 && PlayerPrefs.GetInt("fontVersion") == onlineVersion)
		{
			yield return StartCoroutine(GameDataController.Instance.UpdateFontAssets(AssetBundleManager.getAssetBundle(bundleName)));
		}
	}


	IEnumerator UpdateLocalization(SmartCultureInfo culture)
	{
		// Example: a languageCode of "EN" gives Language.en.resx, used for both the remote path
		// and the saved file.
		string filename = "Language." + culture.languageCode.ToLower() + ".resx";
		string localFilename = Application.persistentDataPath + "/" + filename;

		while(!AppInitializer.HasLoadedJSON)
		{
			yield return new WaitForSeconds(1.0f);
		}

		string url = AppInitializer.LocalizationURL;
		if(url == null)
		{
			StopCoroutine("UpdateLocalization");
			yield break;
		}
		bool success = false;


		GlitchDebug.Log("Attempting download Language file  " + url + filename, "LOCALIZATION");
		// The file name is appended directly to the URL, so LocalizationURL needs its own trailing
		// separator.
		WWW webClient = new WWW(url + filename);
		yield return webClient;
		// An empty response counts as a failed download.
		if(webClient.text != string.Empty)
		{
			try 
			{
				// The download is saved first and the language manager is refreshed after; an
				// exception in either step marks the download as failed.
				File.WriteAllText(localFilename, webClient.text);
				GameDataController.RefreshLangaugeManager();
				success = true;
				GlitchDebug.Log("Downloading Language file completed", "LOCALIZATION");
				
			}catch(System.Exception)
			{
				success = false;
				GlitchDebug.Log("Parsing Language file failed", "LOCALIZATION");
				
				
				
			}
		}else
		{
			GlitchDebug.Log("Downloading Language file failed", "LOCALIZATION");
		}
		
		if(!success)
		{
			// Falls back to the copy saved by an earlier download and applies its text directly
			// with ChangeLanguageWithData.
			if(File.Exists(localFilename))
			{
				try 
				{
					GlitchDebug.Log("Attempting set cached Language file", "LOCALIZATION");
					string resx = File.ReadAllText(localFilename);
					if(resx != null && resx != string.Empty)
					{
						LanguageManager.Instance.ChangeLanguageWithData(resx, culture.languageCode);
						success = true;
						GlitchDebug.Log("Set cached Language file completed", "LOCALIZATION");
					}else
					{
						success = false;
						// found file, but it was broken.
						if(File.Exists(localFilename))
						{
							File.Delete(localFilename);
						}
					}
				}catch(System.Exception)
				{
					GlitchDebug.Log("Set cached Language file failed", "LOCALIZATION");
					success = false;
					// found file, but it was broken.
					if(File.Exists(localFilename))
					{
						File.Delete(localFilename);
					}
				}

			}else
			{
				success = false;
			}
		}
		
		if(!success)
		{
			// With no download and no usable saved file, the language already loaded stays in use.
			GlitchDebug.Log("Using default language file", "LOCALIZATION");
		}
		else
		{
			// Runs only after a language was applied, so dependent game text is refreshed.
			GameDataController.Instance.UpdateGameLocalizedVariables();
		}
		yield return null;
		
	}
}
