/*
 * Checks segway track pieces: checkpoint numbering across pieces, gate scoring, wall bounces, and
 * an obstacle spawner on a track piece. TrackPiece builds a piece whose Checkpoints child holds a
 * TrackCheckpoint at each given z, and CheckpointControl reads that layout when a piece is added.
 */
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
		// One step starts the new objects before the pieces are handed to the control.
		EngineLoop.Step();

		control.TrackAdded(first);
		control.TrackAdded(second);

		// Global indices run 0-2 over the first piece and 3-4 over the second, while
		// trackPartIndex is the position within the piece. So z = 30 is global 3, part 0, and z =
		// 10 is part 1.
		TrackCheckpoint near = control.GetCurrentCheckpoint(new Vector3(1, 0, 31));
		Assert.Equal(3, near.globalIndex);
		Assert.Equal(0, near.trackPartIndex);
		Assert.Equal(1, control.GetCurrentCheckpoint(new Vector3(0, 0, 12)).trackPartIndex);
		Assert.Equal(4, control.GetNextCheckpoint(3).globalIndex);
		Assert.Equal(1, control.GetNextCheckpoint(3).trackPartIndex);
		// Index 4 is the last checkpoint, so it has no next one.
		Assert.Null(control.GetNextCheckpoint(4));

		// Removing the first piece keeps the second piece's global numbers. From the origin the
		// nearest remaining checkpoint is global 3, and index 1 no longer has a next.
		control.TrackRemoved(first);
		Assert.Equal(3, control.GetCurrentCheckpoint(Vector3.zero).globalIndex);
		Assert.Null(control.GetNextCheckpoint(1));
		Assert.Equal(4, control.GetNextCheckpoint(3).globalIndex);
	}

	[Fact]
	public void GateScoresOncePerPlayerAndWallsBounceThePlayerBack() {
		SegwayControl game = Make<SegwayControl>("Segway", Vector3.zero);
		game.pointsPerGate = 5;
		Arc gate = Make<Arc>("Gate", new Vector3(0, 0, 20));
		gate.arcID = 7;
		SegwayPlayerController player = Make<SegwayPlayerController>("Player", new Vector3(0, 0, 10));
		player.tag = "Player";
		player.bounceDistance = 2f;
		player.transform.rotation = Quaternion.Euler(0, 90, 0);
		Collider body = player.gameObject.AddComponent<Collider>();
		player.gameObject.AddComponent<BounceControl>().accelListener = player;
		Collider other = Make<Collider>("Cone", new Vector3(0, 0, 20));
		Collider ground = Make<Collider>("Ground", Vector3.zero);
		ground.tag = "Ground";
		EngineLoop.Step();

		// A cone passing through the gate scores nothing. The player's own collider scores 5, and
		// its second entry adds nothing more.
		gate.SendMessage("OnTriggerEnter", other);
		Assert.Equal(0, game.points);
		gate.SendMessage("OnTriggerEnter", body);
		EngineLoop.Step();
		gate.SendMessage("OnTriggerEnter", body);
		Assert.Equal(5, game.points);

		// Hitting Ground leaves the player at z = 10. Hitting the cone moves it bounceDistance 2
		// to x = -2, which is back along its +x heading at yaw 90.
		player.SendMessage("OnCollisionEnter", new Collision(ground));
		Assert.Equal(new Vector3(0, 0, 10), player.transform.position);
		player.SendMessage("OnCollisionEnter", new Collision(other));
		Assert.True(Vector3.Distance(new Vector3(-2, 0, 10), player.transform.position) < 0.001f);
	}

	[Fact]
	public void SpawnerLeavesOneObstacleOnItsTrackPieceAndGoes() {
		Transform rock = ((GameObject)Resources.Load("Rock")).transform;
		GameObject piece = new GameObject("Track");
		piece.transform.position = new Vector3(10, 0, 50);
		// The piece is inactive while the spawner is set up, so spawning happens only when the
		// piece is activated.
		piece.SetActive(false);
		ObstacleSpawner spawner = Make<ObstacleSpawner>("Spawner", new Vector3(12, 0, 53), piece.transform);
		spawner.transform.rotation = Quaternion.Euler(0, 30, 0);
		spawner.Obstacle = rock;

		piece.SetActive(true);
		EngineLoop.Step();

		// The spawner has destroyed itself, and the rock is the only child left on the piece.
		Assert.True(spawner == null);
		Assert.Equal(1, piece.transform.childCount);
		Transform placed = piece.transform.GetChild(0);
		Assert.Equal("Rock(Clone)", placed.name);
		// The clone sits at the spawner's x and z with the prefab's y of 1.5 and the spawner's 30°
		// yaw, while the prefab itself stays at (0, 1.5, 0).
		Assert.Equal(new Vector3(12, 1.5f, 53), placed.position);
		Assert.Equal(Quaternion.Euler(0, 30, 0).eulerAngles, placed.eulerAngles);
		Assert.Equal(new Vector3(0, 1.5f, 0), rock.position);
	}
}
