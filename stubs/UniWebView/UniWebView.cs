// Stand-in for the UniWebView plug-in's web view (UniWebView): loads pages and reports the result; nothing is drawn.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class UniWebView : MonoBehaviour {
	public delegate void LoadCompleteDelegate (UniWebView webView, bool success, string errorMessage);
	public event LoadCompleteDelegate OnLoadComplete;

	public string url;
	public UniWebViewEdgeInsets insets = new UniWebViewEdgeInsets(0, 0, 0, 0);
	public bool loadOnStart;
	public bool toolBarShow;
	public bool backButtonEnable = true;
	public bool zoomEnable;
	bool showSpinnerWhenLoading;
	// What a test can read: the page last asked for, and whether the view is shown.
	public string currentUrl;
	public bool visible;

	static string userAgent;
	static readonly HttpClient http = new HttpClient() { Timeout = TimeSpan.FromSeconds(5) };
	const string AssetPrefix = "file:///android_asset/";

	void Start () {
		if (loadOnStart) {
			Load();
		}
	}

	public static void SetUserAgent (string value) {
		userAgent = value;
	}

	public void SetShowSpinnerWhenLoading (bool show) {
		showSpinnerWhenLoading = show;
	}

	public void Load () {
		Load(url);
	}

	public void Load (string aUrl) {
		currentUrl = aUrl;
		StartCoroutine(WaitForLoad(Fetch(aUrl)));
	}

	public void Show () {
		visible = true;
	}

	public void Hide () {
		visible = false;
	}

	// The task gives the error text, or null on success.
	static Task<string> Fetch (string address) {
		// Unlike the plug-in, a load here only checks that the asset file exists or that a GET
		// gets a success status within five seconds; the page is never rendered and its scripts
		// never run.
		if (address.StartsWith(AssetPrefix)) {
			string file = address.Substring(AssetPrefix.Length).Split('#')[0];
			string path = Path.Combine(Application.streamingAssetsPath, file);
			return Task.FromResult(File.Exists(path) ? null : "File not found: " + path);
		}
		return Get(address);
	}

	static async Task<string> Get (string address) {
		try {
			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, address);
			if (userAgent != null) {
				request.Headers.TryAddWithoutValidation("User-Agent", userAgent);
			}
			using (HttpResponseMessage response = await http.SendAsync(request)) {
				return response.IsSuccessStatusCode ? null : "HTTP " + (int)response.StatusCode;
			}
		}
		catch (Exception e) {
			return e.Message;
		}
	}

	IEnumerator WaitForLoad (Task<string> task) {
		while (!task.IsCompleted) {
			yield return null;
		}
		if (OnLoadComplete != null) {
			OnLoadComplete(this, task.Result == null, task.Result);
		}
	}
}

public class UniWebViewEdgeInsets {
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets (int aTop, int aLeft, int aBottom, int aRight) {
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public static class UniWebViewHelper {
	public static int screenHeight {
		get { return Screen.height; }
	}
}
