/*
 * Shows the privacy policy or terms of use in a UniWebView added to this GameObject, falling back
 * to a local asset file when the web load fails. Start builds the view with insets and without
 * loading it. LoadTOU and LoadPP choose the page, load and show it, and allow one retry.
 * webViewLoaded marks the view as showing and, on failure, spends that retry on the local file for
 * the same section. When the app pauses, a visible view is hidden, and on resume the page last
 * chosen is loaded again.
 */
using UnityEngine;

public class UniWebViewSettings : MonoBehaviour
{
	/// <summary>
	/// Records which document was last requested; the retry and the reload after resume both use
	/// it.
	/// </summary>
	bool setTOU = false;
	bool showOnUnpause = false;
	bool isShowing = false;
	/// <summary>
	/// Counts fallback loads left; each Load call sets it to 1, so every request gets at most one
	/// local retry.
	/// </summary>
	int retries = 0;
	// Use this for initialization
	void Start () {
		// While you could do more fancy things in the callback part, this creates a white margin
		// around the webview to reduce risk of jutting our webview off the screen since we don't 
		// know their resolution.
		UniWebView uniwebview = this.gameObject.AddComponent<UniWebView>();
		// The bottom inset is 15% of screen height, so on a 1920-pixel-tall screen it is 288
		// pixels.
		uniwebview.insets = new UniWebViewEdgeInsets(5,5, Mathf.RoundToInt(UniWebViewHelper.screenHeight*.15f),5);
		uniwebview.loadOnStart = false;
		
        uniwebview.toolBarShow = false;
		uniwebview.url = "http://www.legal-pages.example/legal/priv_tou.html#textBox_priv_a";
		uniwebview.SetShowSpinnerWhenLoading(true);
		uniwebview.backButtonEnable = false;
		uniwebview.insets.bottom = Mathf.RoundToInt(UniWebViewHelper.screenHeight*.15f);

		uniwebview.zoomEnable=true;
		UniWebView.SetUserAgent("MyUserAgent (Android)");
		uniwebview.OnLoadComplete+= webViewLoaded;
	}

	public void LoadTOU(){
		setTOU = true;
		// Each call looks up the first UniWebView in the scene with FindObjectOfType, rather than
		// keeping a reference to the one Start added.
		FindObjectOfType<UniWebView>().url = "http://www.legal-pages.example/legal/priv_tou.html#textBox_tou_a";
		FindObjectOfType<UniWebView>().Load();
		FindObjectOfType<UniWebView>().Show();
		Debug.Log ("Loading TERMS OF USE");
		retries=1;
	}
	public void LoadPP(){
		setTOU = false;
		FindObjectOfType<UniWebView>().url = "http://www.legal-pages.example/legal/priv_tou.html#textBox_priv_a";
		FindObjectOfType<UniWebView>().Load();
		FindObjectOfType<UniWebView>().Show();
		Debug.Log ("Loading privacy policy");
		retries=1;
	}
	public void Hide(){
		FindObjectOfType<UniWebView>().Hide();
		isShowing = false;
	}
	void OnApplicationPause(bool pause){
		if(pause){
			// Only a view that was showing is hidden and marked to reload on resume.
			if(isShowing){
				Hide();
				showOnUnpause = true;
			}
		}else{
			if(showOnUnpause){
				showOnUnpause = false;
				if(setTOU){
					LoadTOU();
				}else{
					LoadPP();
				}
			}
		}
	}
	void webViewLoaded(UniWebView webView, bool success, string errorMessage){
		// Set on every load result, success or not, so a pause after a failed load still triggers
		// a reload.
		isShowing = true;
		if(success){
			return;
		}else{
			if(retries > 0){
				Debug.Log("UniWebView Load Unsuccessful");
				if(setTOU){
					webView.Load("file:///android_asset/priv_tou.html#textBox_tou_a");
					retries--;
				}else{
					webView.Load("file:///android_asset/priv_tou.html#textBox_priv_a");
					retries--;
				}
			}
		}

	}
}
