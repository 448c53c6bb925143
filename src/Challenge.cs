using UnityEngine;

/// <summary>
/// One swipe of the jiu-jitsu game.
/// </summary>
public class Challenge : MonoBehaviour {

	public float progress;

	public bool IsInProgress () {
		return progress > 0f && progress < 1f;
	}

	public bool IsCompletelyFinished () {
		return progress >= 1f;
	}

	public void Show (bool flipX, bool flipY) {
		progress = 0f;
		gameObject.SetActive(true);
	}

	public void Hide () {
		gameObject.SetActive(false);
	}

	public void DoFail () {
	}
}
