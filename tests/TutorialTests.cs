/*
 * Tests the tutorial hints on a judo round set up by JudoSceneTest. On the first play the hints
 * pause the game and taps on the panel advance and close them; on later starts they show only when
 * the settings toggle switches them on. A full range of hints with no tapper unpauses and records
 * completion in PlayerPrefs. NewStart stands for a restart, and OpenHintsToggle builds the toggle
 * as a scene holds it.
 */
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : JudoSceneTest {

	[Fact]
	public void HintsShowOnTheFirstPlayAndLaterOnlyWhenTheToggleSwitchesThemOn() {
		BuildRound();
		GameController.Instance.UpdateGameState((int)GameState.State_GameIngame);
		// Five seconds into the round the first hint is up and holds the game paused before the
		// countdown ends.
		EngineLoop.Run(5f);
		TutorialController tutorial = TutorialController.Instance;
		Assert.True(tutorial.disablableObject.activeSelf);
		Assert.Equal(LanguageManager.Instance.GetTextValue("Tutorial.Jiujitsu.Swipe"), tutorial.tutorialText.text);
		Assert.True(GameController.Instance.GamePaused);
		Assert.False(judo.gameCountdownOver);

		Button panel = tutorial.disablableObject.GetComponent<Button>();
		// Each tap moves to the next hint; 0.3 seconds lets the change settle before reading the
		// text.
		panel.onClick.Invoke();
		EngineLoop.Run(0.3f);
		Assert.Equal(LanguageManager.Instance.GetTextValue("Tutorial.Jiujitsu.Meter"), tutorial.tutorialText.text);
		Assert.True(GameController.Instance.GamePaused);
		panel.onClick.Invoke();
		EngineLoop.Run(0.3f);
		Assert.False(tutorial.disablableObject.activeSelf);
		Assert.False(GameController.Instance.GamePaused);
		// Once unpaused, the countdown runs and the first challenge group appears within 3.1
		// seconds.
		EngineLoop.Run(3.1f);
		Assert.NotNull(judo.currentChallengeGroup);

		// Second start, nothing changed: no hints. Opening the toggle keeps the setting; a tap switches them on.
		NewStart();
		StartRound();
		Assert.False(TutorialController.Instance.isShowingTutorial);
		Assert.NotNull(judo.currentChallengeGroup);
		Script_GUI_ToggleTutorial hints = OpenHintsToggle();
		Assert.False(GameController.Instance.IsTutorialEnabled());
		// Setting isOn fires onValueChanged, which flips the setting, and the label switches to
		// the text for turning hints off.
		hints.GetComponent<Toggle>().isOn = true;
		Assert.True(GameController.Instance.IsTutorialEnabled());
		Assert.Equal(LanguageManager.Instance.GetTextValue("disableHints"), hints.toggleText.text);

		// Third start: re-opening the toggle keeps the hints on, and they show.
		NewStart();
		OpenHintsToggle();
		Assert.True(GameController.Instance.IsTutorialEnabled());
		StartRound();
		Assert.True(TutorialController.Instance.isShowingTutorial);
	}

	[Fact]
	public void AWholeRangeOfHintsWithNoTapperUnpausesAndIsMarkedFinished() {
		BuildRound();
		TutorialController tutorial = TutorialController.Instance;
		// With no tapper the panel still closes after the last hint.
		tutorial.tapper = null;
		// Covers every message of the current game; the jiu-jitsu hints in the first test take two
		// taps.
		tutorial.StartTutorial(0, GameController.Instance.currentGame.tutorialMessages.Length);
		Assert.True(GameController.Instance.GamePaused);
		Button panel = tutorial.disablableObject.GetComponent<Button>();
		panel.onClick.Invoke();
		EngineLoop.Run(0.3f);
		panel.onClick.Invoke();
		EngineLoop.Run(0.3f);
		Assert.False(tutorial.disablableObject.activeSelf);
		Assert.False(GameController.Instance.GamePaused);
		// Completion is stored in PlayerPrefs under "FinishedTutorial1".
		Assert.Equal(1, PlayerPrefs.GetInt("FinishedTutorial1"));
	}

	// The player closes the app and starts it again.
	static void NewStart() {
		Application.Quit();
		EngineLoop.Reset();
	}

	// The settings screen's hint toggle as a scene holds it, wired to the script.
	Script_GUI_ToggleTutorial OpenHintsToggle() {
		GameObject go = new GameObject("HintsToggle");
		// Built inactive and activated only once toggleText is wired, so the script's enable code
		// finds its label.
		go.SetActive(false);
		Toggle toggle = go.AddComponent<Toggle>();
		Script_GUI_ToggleTutorial hints = go.AddComponent<Script_GUI_ToggleTutorial>();
		hints.toggleText = Make<TextMeshProUGUI>("Label", Vector3.zero, go.transform);
		// The new value is ignored; every change just calls ToggleTutorial.
		toggle.onValueChanged.AddListener(on => hints.ToggleTutorial());
		go.SetActive(true);
		return hints;
	}
}
