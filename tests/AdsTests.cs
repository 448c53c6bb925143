using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Upsight placements and FreeWheel videos wait for each other. The test plays the video
/// SDK's part, sending its messages by name as the SDK does.
/// </summary>
public class AdsTests : EngineTest {

	[Fact]
	public void PlacementsAndVideosWaitForEachOther () {
		TitleScreenTests.NewAppRun();
		Camera camera = Make<Camera>("Main Camera", Vector3.zero);
		camera.gameObject.tag = "MainCamera";
		Canvas canvas = Make<Canvas>("Canvas", Vector3.zero);
		UpsightController upsight = Make<UpsightController>("UpsightManager", Vector3.zero);
		FreewheelController freewheel = Make<FreewheelController>("FreewheelManager", Vector3.zero);
		List<string> requests = new List<string>();
		EngineLoop.Run(0.1f);
		UpsightManager.contentRequestFailedEvent += id => requests.Add(id);

		// A loaded slot that the SDK cannot play yet leaves the sound on and waits for the next call.
		freewheel.SendMessage("onFreeWheelMessage", "SLOT_LOADED");
		Assert.False(GameController.Instance.IsMute());
		FreeWheel.ReadyToPlay = true;
		freewheel.ShowAds();

		// A placement asked for while a video plays is sent when the video ends.
		freewheel.SendMessage("onFreeWheelMessage", "SHOW_STARTED");
		Assert.True(GameController.Instance.IsMute());
		Assert.False(camera.enabled || canvas.enabled);
		upsight.DoPlacement(UpsightPlacement.game_menu);
		EngineLoop.Run(0.1f);
		Assert.Empty(requests);
		freewheel.SendMessage("onFreeWheelMessage", "SHOW_ENDED");
		Assert.True(camera.enabled && canvas.enabled);
		Assert.False(GameController.Instance.IsMute());
		EngineLoop.Run(0.1f);
		Assert.Equal(new string[] { "game_menu" }, requests);

		// A video shown while a placement plays waits until the placement fails.
		freewheel.RequestAds(FreewheelPlacement.play, false);
		EngineLoop.Run(0.1f);
		freewheel.SendMessage("onFreeWheelMessage", "SLOT_LOADED");
		upsight.DoPlacement(UpsightPlacement.game_privacy);
		freewheel.ShowAds();
		Assert.False(GameController.Instance.IsMute());
		EngineLoop.Run(0.1f);
		Assert.True(GameController.Instance.IsMute());
		Assert.Equal(0f, AudioListener.volume);
		freewheel.SendMessage("onFreeWheelMessage", "SHOW_STARTED");
		Assert.False(camera.enabled || canvas.enabled);
		freewheel.SendMessage("onFreeWheelMessage", "SHOW_ENDED");
		Assert.True(camera.enabled && canvas.enabled);
		Assert.Equal(1f, AudioListener.volume);
		FreeWheel.ReadyToPlay = false;

		// A later failed request leaves a camera that the game has since turned off as it is.
		camera.enabled = false;
		freewheel.RequestAds(FreewheelPlacement.play, false);
		EngineLoop.Run(0.1f);
		Assert.False(camera.enabled);
	}
}
