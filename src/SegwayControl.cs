using UnityEngine;

/// <summary>
/// The segway game: scores the gates the player passes.
/// </summary>
public class SegwayControl : MonoBehaviour {

	public static SegwayControl Instance;

	public int pointsPerGate = 1;
	public int points;

	void Awake () {
		Instance = this;
	}

	public void PlayerWentThroughArc (int arcID) {
		points += pointsPerGate;
		GlitchDebug.Log("Gate " + arcID + " passed, points " + points, "SEGWAY");
	}
}
