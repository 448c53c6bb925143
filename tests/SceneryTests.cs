/*
 * Checks small scenery behaviours one engine step at a time: distance fading of sprites and
 * meshes, a billboard that faces the camera, random festival tents, texture scrolling and a shadow
 * that follows the player. MainCamera makes the tagged main camera that the faders and the
 * billboard measure against, and Near compares vectors to within 0.001.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SceneryTests : EngineTest {

	static Camera MainCamera(Vector3 position, Quaternion rotation) {
		Camera cam = Make<Camera>("Main Camera", position);
		cam.tag = "MainCamera";
		cam.transform.rotation = rotation;
		return cam;
	}

	static void Near(Vector3 expected, Vector3 actual) {
		Assert.True(Vector3.Distance(expected, actual) < 0.001f, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void SpritesFadeWithDistanceAndAStaticOneKeepsItsStartAlpha() {
		MainCamera(Vector3.zero, Quaternion.identity);
		// At z = 15, halfway between the fade start of 10 and the cutoff of 20, alpha is expected
		// to be 0.5.
		SpriteRenderer sprite = Make<SpriteRenderer>("Bush", new Vector3(0, 0, 15));
		DistanceFader fader = sprite.gameObject.AddComponent<DistanceFader>();
		fader.beginFadeDistance = 10;
		fader.cutoffDistance = 20;
		MeshRenderer mesh = Make<MeshRenderer>("Stage", new Vector3(0, 0, 15));
		DistanceFader fixedFader = mesh.gameObject.AddComponent<DistanceFader>();
		fixedFader.beginFadeDistance = 10;
		fixedFader.cutoffDistance = 20;
		// The static fader sets its alpha once: after moving to z = 25 its mesh still shows 0.5.
		fixedFader.isStatic = true;
		EngineLoop.Step();
		Assert.Equal(0.5f, sprite.color.a, 3);
		Assert.Equal(0.5f, mesh.material.color.a, 3);

		sprite.transform.position = new Vector3(0, 0, 25);
		mesh.transform.position = new Vector3(0, 0, 25);
		EngineLoop.Step();
		Assert.Equal(0f, sprite.color.a);
		Assert.Equal(0.5f, mesh.material.color.a, 3);

		// At (0, 3, 5) the distance is √34 ≈ 5.83, inside the 10-unit fade start, so alpha is back
		// to 1.
		sprite.transform.position = new Vector3(0, 3, 5);
		EngineLoop.Step();
		Assert.Equal(1f, sprite.color.a);
	}

	[Fact]
	public void BillboardFacesTheCameraThenLiesFlatOnceWhenStopped() {
		Camera cam = MainCamera(new Vector3(0, 5, -10), Quaternion.Euler(30, 45, 0));
		cam.gameObject.AddComponent<SegwayCameraSettings>();
		Rigidbody body = Make<Rigidbody>("Rider", new Vector3(2, 1, 3));
		// Position is frozen while the billboard moves, and all constraints are expected to be
		// frozen once it stops.
		body.constraints = RigidbodyConstraints.FreezePosition;
		CameraFacingBillboard billboard = body.gameObject.AddComponent<CameraFacingBillboard>();
		EngineLoop.Step();
		Assert.Equal(TransparencySortMode.Orthographic, cam.transparencySortMode);
		Near(cam.transform.forward, billboard.transform.forward);

		cam.transform.rotation = Quaternion.Euler(10, -60, 0);
		EngineLoop.Step();
		Near(cam.transform.forward, billboard.transform.forward);

		// Two steps after stopMoving, the billboard has dropped 0.4 to y = 0.6 and faces straight
		// up.
		billboard.stopMoving = true;
		EngineLoop.Step();
		EngineLoop.Step();
		Near(new Vector3(2, 0.6f, 3), billboard.transform.position);
		Near(Vector3.up, billboard.transform.forward);
		Assert.Equal(RigidbodyConstraints.FreezeAll, body.constraints);
	}

	[Fact]
	public void TentsTakeARandomSpriteAndKeepExactlyOneFlag() {
		GameObject prefab = (GameObject)Resources.Load("FestivalTent");
		// Seed 1 makes the five spawns repeatable; together they must show two distinct Tent
		// sprites, and each must have exactly one active flag child.
		Random.InitState(1);
		HashSet<string> sprites = new HashSet<string>();
		for (int i = 0; i < 5; i++) {
			GameObject tent = Object.Instantiate(prefab);
			int flagsOn = 0;
			foreach (Transform flag in tent.transform) {
				if (flag.gameObject.activeSelf) flagsOn++;
			}
			Assert.Equal(1, flagsOn);
			Assert.StartsWith("Tent", tent.GetComponent<SpriteRenderer>().sprite.name);
			sprites.Add(tent.GetComponent<SpriteRenderer>().sprite.name);
		}
		Assert.Equal(2, sprites.Count);
	}

	[Fact]
	public void TextureScrollsWithTimeAndShadowFollowsThePlayer() {
		MeshRenderer water = Make<MeshRenderer>("Water", Vector3.zero);
		// Two material slots are used; the scroller with id 1 moves the second one.
		water.sharedMaterials = new Material[2];
		TextureScroller scroller = water.gameObject.AddComponent<TextureScroller>();
		scroller.increment = 0.01f;
		scroller.id = 1;
		Transform player = new GameObject("Player").transform;
		player.position = new Vector3(3, 2, 5);
		FollowPlayerScript shadow = Make<FollowPlayerScript>("Shadow", Vector3.zero);
		shadow.player = player;

		EngineLoop.Run(0.5f);
		// The offset grows 0.6 per second: 0.3 after this half second and 0.6 after another half
		// second in 30 fps steps below, so the scroll rate does not depend on frame rate.
		Assert.Equal(0.3f, water.materials[1].GetTextureOffset("_MainTex").y, 3);
		// The shadow takes the player's x and z, and sits at y = -0.01.
		Near(new Vector3(3, -0.01f, 5), shadow.transform.position);
		player.position = new Vector3(-4, 1, 9);
		// The same offset per second at 30 frames per second.
		for (int i = 0; i < 15; i++) {
			EngineLoop.Step(1f / 30f);
		}
		Assert.Equal(0.6f, water.materials[1].GetTextureOffset("_MainTex").y, 3);
		Near(new Vector3(-4, -0.01f, 9), shadow.transform.position);
	}
}
