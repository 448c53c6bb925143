// Stand-in for the Upsight ad SDK's Unity bridge (Upsight, UpsightManager); no ad service here, so every content request fails.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum UpsightLogLevel { DEBUG }

public static class Upsight {
	public static void init (string appToken, string appSecret, string gcmProjectNumber) {
	}

	public static void setLogLevel (UpsightLogLevel logLevel) {
	}

	public static void requestAppOpen () {
	}

	public static void sendContentRequest (string placementID, bool showsOverlayImmediately, bool shouldAnimate, Dictionary<string, object> dimensions) {
		UpsightManager.RequestFailsLater(placementID);
	}
}

// Raises the SDK's events on the main thread; it lives on a hidden object made on the first request.
public class UpsightManager : MonoBehaviour {
	public static event Action<string> contentRequestLoadedEvent;
	public static event Action<string> contentRequestFailedEvent;
	public static event Action<string> contentPreloadSucceededEvent;
	public static event Action<string, string> contentPreloadFailedEvent;
	public static event Action<string> contentWillDisplayEvent;
	public static event Action<string> contentDismissedEvent;

	static UpsightManager instance;

	// EngineLoop.Reset destroys scripts without OnDisable, so their handlers are dropped here.
	static UpsightManager () {
		EngineLoop.Resetting += () => {
			contentRequestLoadedEvent = null;
			contentRequestFailedEvent = null;
			contentPreloadSucceededEvent = null;
			contentPreloadFailedEvent = null;
			contentWillDisplayEvent = null;
			contentDismissedEvent = null;
		};
	}

	internal static void RequestFailsLater (string placementID) {
		if (instance == null) {
			GameObject go = new GameObject("UpsightManager");
			go.hideFlags = HideFlags.HideAndDontSave;
			DontDestroyOnLoad(go);
			instance = go.AddComponent<UpsightManager>();
		}
		instance.StartCoroutine(instance.FailNextFrame(placementID));
	}

	IEnumerator FailNextFrame (string placementID) {
		yield return null;
		Debug.Log("Upsight: no ad service, content request failed: " + placementID);
		if (contentRequestFailedEvent != null) {
			contentRequestFailedEvent(placementID);
		}
	}
}
