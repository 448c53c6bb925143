/*
 * Plays the title scene built by TitleScene.Build through the engine loop, as a player would: the
 * failed launch placement, menu music, the terms popup, the story cards into the game, the saved
 * language, the privacy page's local fallback, settings and the no-internet popup, and a music
 * transition. NewAppRun clears the SDK and language statics by reflection, so each test behaves
 * like a fresh app run; Start adds building the scene and two seconds of loop.
 */
using System.Diagnostics;
using System.Reflection;
using SmartLocalization;
using UnityEngine;
using Xunit;

/// <summary>
/// The title scene the example builds, run as a player runs it.
/// </summary>
public class TitleScreenTests : EngineTest {

	// The SDKs start once per app run and the language is kept for it: a new run starts afresh.
	internal static void NewAppRun () {
		foreach (System.Type type in new System.Type[] { typeof(UpsightController), typeof(FreewheelController) }) {
			// Private static fields looked up by name; if one were renamed, GetField would return
			// null and SetValue would throw.
			type.GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
		}
		// Clearing the cached language makes the next run read it again, for instance from the
		// saved "LanguageSettings" preference.
		typeof(GameDataController).GetField("currentLanguage", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	static TitleScene Start () {
		NewAppRun();
		TitleScene scene = TitleScene.Build();
		// Two seconds is enough for the launch placement to fail and the title to come up, as the
		// first test checks step by step.
		EngineLoop.Run(2f);
		return scene;
	}

	static AudioSource Music () {
		return MusicManager.Instance.GetComponent<AudioSource>();
	}

	[Fact]
	public void LaunchPlacementFailsThenMusicTitleAndTermsThenStoryStartsTheGame () {
		NewAppRun();
		TitleScene scene = TitleScene.Build();
		// After a single step the loading image is up and the music has not started.
		EngineLoop.Step();
		Assert.False(Music().isPlaying);
		Assert.True(scene.title.imgLoading.gameObject.activeSelf);

		EngineLoop.Run(2f);
		// No video is playing, so the placement did not show, and the looping menu music has taken
		// over.
		Assert.False(UpsightController.Instance.playingVideo);
		Assert.True(Music().isPlaying && Music().loop);
		Assert.Equal("MenuMusic", Music().clip.name);
		Assert.True(scene.play.gameObject.activeInHierarchy);
		Assert.False(scene.title.imgLoading.gameObject.activeSelf);
		Assert.Equal("Play", scene.title.PlayButtonText.text);
		Assert.True(scene.gui.TOUPopup.gameObject.activeSelf);

		// Terms first, then Play; 1.5 seconds lets the first story card appear.
		scene.accept.onClick.Invoke();
		scene.play.onClick.Invoke();
		EngineLoop.Run(1.5f);
		Assert.True(scene.story.storyCard1.gameObject.activeSelf);
		Assert.Equal(LanguageManager.Instance.GetTextValue("story1"), scene.story.storyText1.text);

		scene.storyButton1.onClick.Invoke();
		EngineLoop.Run(1f);
		Assert.False(scene.story.storyCard1.gameObject.activeSelf);
		Assert.True(scene.story.storyCard2.gameObject.activeSelf);

		scene.storyButton2.onClick.Invoke();
		EngineLoop.Run(1f);
		Assert.Equal(GameState.State_GameStarted, GameController.Instance.currentGameState);
		// The game state's GUI group is now shown and the title hidden.
		Assert.True(GUI_Controller.Instance.GetCurrentGUIGroup().root.activeSelf);
		Assert.False(scene.title.gameObject.activeInHierarchy);

		// Back on the title (a menu's back button), Play runs the story again and it ends again.
		GameController.Instance.UpdateGameState((int)GameState.State_Title);
		scene.play.onClick.Invoke();
		EngineLoop.Run(1.5f);
		scene.storyButton1.onClick.Invoke();
		EngineLoop.Run(1f);
		scene.storyButton2.onClick.Invoke();
		EngineLoop.Run(1f);
		Assert.Equal(GameState.State_GameStarted, GameController.Instance.currentGameState);
		Assert.False(scene.story.storyCard2.gameObject.activeSelf);
	}

	[Fact]
	public void TermsPopupNoLongerShowsOnceAcceptedAndSpanishIsUsedWhenSaved () {
		// The second run expects the acceptance from the first to be remembered across the reset.
		Start().accept.onClick.Invoke();
		EngineLoop.Reset();
		// Saved before the second run; NewAppRun has cleared the cached language, so Spanish is
		// read here and applied to both text and logo.
		PlayerPrefs.SetString("LanguageSettings", "es");
		TitleScene scene = Start();
		Assert.True(scene.play.gameObject.activeInHierarchy);
		Assert.False(scene.gui.TOUPopup.gameObject.activeSelf);
		Assert.Equal("Jugar", scene.title.PlayButtonText.text);
		Assert.Equal("WBB_FFA_Logo_2004x586_es", scene.title.imgLogo.sprite.name);
	}

	[Fact]
	public void PrivacyPageFallsBackToTheLocalCopyOnceOnlyAndBackHidesIt () {
		TitleScene scene = Start();
		scene.privacy.onClick.Invoke();
		UniWebView view = Object.FindObjectOfType<UniWebView>();
		Stopwatch clock = Stopwatch.StartNew();
		// Polls in real time for up to eight seconds, stepping the loop and sleeping 5 ms, until
		// the view falls back from the remote page to a file URL.
		while (!view.currentUrl.StartsWith("file://") && clock.ElapsedMilliseconds < 8000) {
			EngineLoop.Step();
			System.Threading.Thread.Sleep(5);
		}
		// The fallback is the bundled copy, opened at the privacy anchor.
		Assert.Equal("file:///android_asset/priv_tou.html#textBox_priv_a", view.currentUrl);
		Assert.True(view.visible);

		// A later failure (here the local copy missing) is not retried.
		view.Load("file:///android_asset/missing.html");
		EngineLoop.Run(0.2f);
		Assert.Equal("file:///android_asset/missing.html", view.currentUrl);
		scene.back.onClick.Invoke();
		Assert.False(view.visible);
	}

	[Fact]
	public void SettingsOpensItsStateAndNoInternetPopupShowsOnlyForMoreGames () {
		TitleScene scene = Start();
		// Settings changes the game state and raises no popup; only More Games checks for a
		// connection.
		scene.settings.onClick.Invoke();
		EngineLoop.Run(0.1f);
		Assert.Equal(GameState.State_Settings, GameController.Instance.currentGameState);
		Assert.False(scene.gui.NoInternetPopup.gameObject.activeSelf);
		scene.moreGames.onClick.Invoke();
		EngineLoop.Run(0.1f);
		Assert.True(scene.gui.NoInternetPopup.gameObject.activeSelf);
	}

	[Fact]
	public void FirstTransitionRunsOnce () {
		TitleScene scene = Start();
		GameMusic game = new GameMusic();
		game.gameId = 1;
		game.clip = new AudioClip();
		MusicManager.Instance.musicForGames.Add(game);
		// Game 1's clip is playing before the title action; it must still be playing afterwards,
		// so the title's music transition does not run again.
		MusicManager.Instance.PlayMusicForGameId(1);
		scene.moreGames.onClick.Invoke();
		EngineLoop.Run(0.1f);
		Assert.Same(game.clip, Music().clip);
	}
}
