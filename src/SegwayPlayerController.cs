using UnityEngine;

/// <summary>
/// The segway player.
/// </summary>
public class SegwayPlayerController : MonoBehaviour {

	public float bounceDistance = 1f;

	/// <summary>
	/// Pushes the player back along its facing.
	/// </summary>
	public void BounceBack () {
		transform.position = transform.position - transform.forward * bounceDistance;
	}
}
