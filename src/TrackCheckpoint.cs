using UnityEngine;

/// <summary>
/// A checkpoint on a track piece; CheckpointControl numbers it when the piece is added.
/// </summary>
public class TrackCheckpoint : MonoBehaviour {
	public int trackPartIndex;
	public int globalIndex;
}
