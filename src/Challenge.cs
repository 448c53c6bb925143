using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// One swipe of the jiu-jitsu game, from startPoint to endPoint: a touch near the path moves the
/// progress forward, lifting before the end starts it over.
/// </summary>
public class Challenge : MonoBehaviour {

	public Transform startPoint;
	public Transform endPoint;
	public float progress;

	void Update () {
		if (progress >= 1f || JudoControl.instance.gamePaused) {
			return;
		}
		bool held = Input.GetMouseButton(0);
		if (held) {
			Follow(Input.mousePosition);
		}
		for (int i = 0; i < Input.touchCount; i++) {
			Follow(Input.GetTouch(i).position);
			held = true;
		}
		if (!held) {
			progress = 0f;
		}
	}

	// Moves the progress forward to the touch's projection on the path when it is close to the path; the
	// swipe begins only with a touch near the start, after that any touch further along counts, whatever
	// the frame rate. A touch near the end completes it.
	void Follow (Vector3 screenPoint) {
		Vector2 touch = Camera.main.ScreenToWorldPoint(screenPoint);
		Vector2 start = startPoint.position;
		Vector2 path = (Vector2)endPoint.position - start;
		float reach = JudoControl.instance.maxTouchDistance;
		float t = Mathf.Clamp01(Vector3.Dot(touch - start, path) / path.sqrMagnitude);
		if ((progress > 0f ? t > progress : t * path.magnitude <= reach) && Vector2.Distance(touch, start + path * t) <= reach) {
			progress = Vector2.Distance(touch, endPoint.position) <= reach ? 1f : Mathf.Max(t, Mathf.Epsilon);
		}
	}

	public bool IsInProgress () {
		return progress > 0f && progress < 1f;
	}

	public bool IsCompletelyFinished () {
		return progress >= 1f;
	}

	/// <summary>
	/// The path points are children, so a negative scale mirrors them about this position.
	/// </summary>
	public void Show (bool flipX, bool flipY) {
		progress = 0f;
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(flipX ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x), flipY ? -Mathf.Abs(scale.y) : Mathf.Abs(scale.y), scale.z);
		gameObject.SetActive(true);
	}

	public void Hide () {
		gameObject.SetActive(false);
	}

	public void DoFail () {
		HOTween.To(GetComponent<SpriteRenderer>(), JudoControl.instance.failTweenTime, new TweenParms().Prop("color", Color.red));
	}
}
