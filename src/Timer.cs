using UnityEngine;
using System.Collections;

/// <summary>
/// Delayed calls on a hidden object kept across scenes. They count unscaled time, so they run while
/// the game is paused with Time.timeScale 0.
/// </summary>
public static class Timer {

	private static TimerRunner runner;

	public static Coroutine DelayedExecute(System.Action action, float delay) {
		if (runner == null) {
			GameObject go = new GameObject("_Timer");
			go.hideFlags = HideFlags.HideAndDontSave;
			Object.DontDestroyOnLoad(go);
			runner = go.AddComponent<TimerRunner>();
		}
		return runner.StartCoroutine(Wait(action, delay));
	}

	public static void KillTimer(Coroutine timer) {
		if (runner != null && timer != null) {
			runner.StopCoroutine(timer);
		}
	}

	static IEnumerator Wait(System.Action action, float delay) {
		float waited = 0f;
		while (waited < delay) {
			yield return null;
			waited += Time.unscaledDeltaTime;
		}
		action();
	}
}

public class TimerRunner : MonoBehaviour {
}
