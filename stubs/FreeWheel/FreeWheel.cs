// Stand-in for the FreeWheel video ad SDK's Unity bridge (FreeWheel); no ad service here, so every ad request fails.
using System.Collections;
using UnityEngine;

public static class FreeWheel {
	static string objectName;
	static string methodName;
	static FreeWheelRunner runner;

	// The SDK answers by sending a message by name to this object's method.
	public static void Init (string gameObjectName, string callbackMethodName) {
		objectName = gameObjectName;
		methodName = callbackMethodName;
	}

	public static void SetServerInfo (string serverURL, int networkID, string profileID, string siteSection, string videoAssetID) {
	}

	public static void RequestAds () {
		if (runner == null) {
			GameObject go = new GameObject("FreeWheel");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<FreeWheelRunner>();
		}
		runner.StartCoroutine(SendNextFrame("REQUEST_FAILED"));
	}

	// Nothing loads here, so this stays false unless a test playing the SDK's part sets it.
	public static bool ReadyToPlay;

	public static bool IsReadyToPlayAds () {
		return ReadyToPlay;
	}

	// Nothing was loaded, so there is nothing to show.
	public static void ShowAds () {
	}

	static IEnumerator SendNextFrame (string message) {
		yield return null;
		Debug.Log("FreeWheel: no ad service, " + message);
		GameObject target = GameObject.Find(objectName);
		if (target != null) {
			target.SendMessage(methodName, message);
		}
	}
}

internal class FreeWheelRunner : MonoBehaviour {
}
