using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TutorialTests : JudoSceneTest {

	[Fact]
	public void FirstPlayShowsTheHintsInTurnWhilePausedAndTheToggleTurnsThemOff() {
		BuildRound();
		GameController.Instance.UpdateGameState((int)GameState.State_GameIngame);
		EngineLoop.Run(5f);
		TutorialController tutorial = TutorialController.Instance;
		Assert.True(tutorial.disablableObject.activeSelf);
		Assert.Equal(LanguageManager.Instance.GetTextValue("Tutorial.Jiujitsu.Swipe"), tutorial.tutorialText.text);
		Assert.True(GameController.Instance.GamePaused);
		Assert.False(judo.gameCountdownOver);

		tutorial.Complete();
		EngineLoop.Run(0.3f);
		Assert.Equal(LanguageManager.Instance.GetTextValue("Tutorial.Jiujitsu.Meter"), tutorial.tutorialText.text);
		Assert.True(GameController.Instance.GamePaused);
		tutorial.Complete();
		EngineLoop.Run(0.3f);
		Assert.False(tutorial.disablableObject.activeSelf);
		Assert.False(GameController.Instance.GamePaused);
		Assert.Equal(1, PlayerPrefs.GetInt("FinishedTutorial1"));
		EngineLoop.Run(3.1f);
		Assert.NotNull(judo.currentChallengeGroup);

		GameObject go = new GameObject("HintsToggle");
		go.SetActive(false);
		Toggle toggle = go.AddComponent<Toggle>();
		toggle.isOn = true;
		Script_GUI_ToggleTutorial hints = go.AddComponent<Script_GUI_ToggleTutorial>();
		hints.toggleText = Make<TextMeshProUGUI>("Label", Vector3.zero, go.transform);
		toggle.onValueChanged.AddListener(on => hints.ToggleTutorial());
		go.SetActive(true);
		toggle.isOn = false;
		Assert.False(GameController.Instance.IsTutorialEnabled());
		Assert.Equal(LanguageManager.Instance.GetTextValue("enableHints"), hints.toggleText.text);

		Application.LoadLevel(2);
		EngineLoop.Step();
		BuildRound();
		GameController.Instance.UpdateGameState((int)GameState.State_GameIngame);
		EngineLoop.Run(3.1f);
		Assert.False(tutorial.isShowingTutorial);
		Assert.False(GameController.Instance.GamePaused);
		Assert.NotNull(judo.currentChallengeGroup);
	}
}
