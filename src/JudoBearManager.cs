using UnityEngine;

/// <summary>
/// The bear of the jiu-jitsu scene: plays a move on its Animator.
/// </summary>
public class JudoBearManager : MonoBehaviour {

	public static JudoBearManager instance;

	private Animator animator;

	void Awake () {
		instance = this;
		animator = GetComponent<Animator>();
	}

	public void DoAnimation (int id) {
		animator.SetTrigger("Move" + id);
	}

	public void DoShortAnimation (int id) {
		animator.SetTrigger("ShortMove" + id);
	}
}
