/*
 * Reports each arc once: the first trigger entry by a collider tagged Player sends arcID to
 * SegwayControl, and the arcPassed flag makes later entries do nothing. Init puts one sprite on
 * every child SpriteRenderer.
 */
using UnityEngine;

public class Arc : MonoBehaviour {

	public int arcID;

	private bool arcPassed;

	public void Init(Sprite sprite) {
		foreach(SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>()) {
			sr.sprite = sprite;
		}
	}

	void PlayerWentThroughArc() {
        if(!arcPassed) {
            arcPassed = true;
            SegwayControl.Instance.PlayerWentThroughArc(arcID);
        }
	}

	void OnTriggerEnter(Collider other) {
        if (other.tag.Equals("Player"))
        {
			PlayerWentThroughArc();
        }
	}
}
