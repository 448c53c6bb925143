using UnityEngine;
using Xunit;

public class SegwayTrackTests : EngineTest {

	static Transform TrackPiece(string name, params float[] checkpointZ) {
		Transform piece = new GameObject(name).transform;
		Transform checkpoints = new GameObject("Checkpoints").transform;
		checkpoints.parent = piece;
		foreach (float z in checkpointZ) {
			Make<TrackCheckpoint>("cp", new Vector3(0, 0, z), checkpoints);
		}
		return piece;
	}

	[Fact]
	public void CheckpointsAreNumberedAcrossPiecesAndForgottenWithTheirPiece() {
		CheckpointControl control = Make<CheckpointControl>("Checkpoints", Vector3.zero);
		Transform first = TrackPiece("Track1", 0, 10, 20);
		Transform second = TrackPiece("Track2", 30, 40);
		EngineLoop.Step();

		control.TrackAdded(first);
		control.TrackAdded(second);

		TrackCheckpoint near = control.GetCurrentCheckpoint(new Vector3(1, 0, 31));
		Assert.Equal(3, near.globalIndex);
		Assert.Equal(0, near.trackPartIndex);
		Assert.Equal(1, control.GetCurrentCheckpoint(new Vector3(0, 0, 12)).trackPartIndex);
		Assert.Equal(4, control.GetNextCheckpoint(3).globalIndex);
		Assert.Equal(1, control.GetNextCheckpoint(3).trackPartIndex);
		Assert.Null(control.GetNextCheckpoint(4));

		control.TrackRemoved(first);
		Assert.Equal(3, control.GetCurrentCheckpoint(Vector3.zero).globalIndex);
		Assert.Null(control.GetNextCheckpoint(1));
		Assert.Equal(4, control.GetNextCheckpoint(3).globalIndex);
	}
}
