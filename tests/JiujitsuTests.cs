using System.Collections.Generic;
using System.Reflection;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jiu-jitsu scene: camera, GUI, bear, challenge groups by difficulty and the round's control.
/// </summary>
public abstract class JudoSceneTest : EngineTest {

	/// <summary>
	/// These are only set by BuildRound, so a test must call BuildRound or StartRound before
	/// reading them.
	/// </summary>
	protected JudoControl judo;
	protected JudoMatchSettings settings;
	protected JudoGUI gui;
	protected Animator bear;

	/// <summary>
	/// Clears the static played-games list, coins, achievements and leaderboards so each test
	/// starts from zero. It also seeds Random with 7 so the groups picked are the same in every
	/// run.
	/// </summary>
	protected JudoSceneTest() {
		User.ListOfGamesPlayed.Clear();
		User.coinsEarned = 0;
		GlitchNative.Achievements.Clear();
		GlitchNative.Leaderboards.Clear();
		Random.InitState(7);
	}

	protected void BuildRound() {
		// Game id 1 is the id the results are later looked up by in User.ListOfGamesPlayed.
		GameController.Instance.SetCurrentGame(1);
		Camera cam = Make<Camera>("Main Camera", new Vector3(0, 0, -10));
		cam.tag = "MainCamera";
		AudioClip swipeSound = new AudioClip();
		swipeSound.name = "SwipeOngoing";
		// The audio control gets a clip named SwipeOngoing; the swipe test later expects an
		// AudioSource on the camera to play while a drag is in progress.
		cam.gameObject.AddComponent<MiniGameAudioControl>().clips.Add(swipeSound);
		gui = Make<JudoGUI>("GUI", Vector3.zero);
		gui.scoreText = Make<TextMeshProUGUI>("Score", Vector3.zero, gui.transform);
		gui.bonusText = Make<TextMeshProUGUI>("Bonus", Vector3.zero, gui.transform);
		gui.bonusText.gameObject.SetActive(false);
		gui.progressBar = Make<CurvedProgressBar>("Meter", Vector3.zero, gui.transform);
		// barFill is private, so reflection hands the meter an Image to fill; the pause test reads
		// its fillAmount.
		typeof(CurvedProgressBar).GetField("barFill", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(gui.progressBar, gui.progressBar.gameObject.AddComponent<Image>());
		bear = Make<Animator>("Bear", Vector3.zero);
		bear.gameObject.AddComponent<JudoBearManager>();

		GameObject go = new GameObject("JudoControl");
		settings = go.AddComponent<JudoMatchSettings>();
		// Each list gets its own name prefix so an assertion can tell which list a shown group
		// came from.
		settings.easyChallenges = Groups("Easy");
		settings.easyAnimationChallenges = Groups("EasyAnim");
		settings.mediumChallenges = Groups("Medium");
		settings.mediumAnimationChallenges = Groups("MediumAnim");
		settings.hardChallenges = Groups("Hard");
		settings.hardAnimationChallenges = Groups("HardAnim");
		judo = go.AddComponent<JudoControl>();
		go.AddComponent<MiniGameEvents>();
		judo.maxTouchDistance = 0.5f;
		// A cycle is three groups. In the first test the two plain groups take the score to 1 and
		// then 2, and the animation group that closes the cycle takes it to 7, which is 5 more,
		// equal to pointsPerChallengeGroup.
		judo.challengesPerCycle = 3;
		judo.pointsPerChallengeGroup = 5;
		judo.bomTimePerChallenge = 2f;
		judo.failTweenTime = 0.5f;
		judo.animationWaitTime = 1f;
		judo.animationCount = 2;
		// The difficulty test expects difficulty 1 after twelve groups, that is after four
		// three-group cycles.
		judo.increaseDifficultyTo1After = 4;
		judo.increaseDifficultyTo2After = 8;
	}

	// Two groups, the second with two challenges; each path runs from (-1, 0.5) to (1, -0.5) around its challenge.
	static List<ChallengeGroup> Groups(string name) {
		List<ChallengeGroup> list = new List<ChallengeGroup>();
		for (int i = 0; i < 2; i++) {
			ChallengeGroup g = Make<ChallengeGroup>(name + i, Vector3.zero);
			g.allowFlip = true;
			for (int j = 0; j <= i; j++) {
				// The first challenge sits at y = -1, so its path runs from (-1, -0.5) to (1,
				// -1.5), about √5 ≈ 2.24 units long; a second challenge sits at y = 1.
				Challenge c = Make<Challenge>("Challenge", new Vector3(0, 2 * j - 1, 0), g.transform);
				c.gameObject.AddComponent<SpriteRenderer>();
				c.startPoint = Make<SpriteRenderer>("Start", c.transform.position + new Vector3(-1, 0.5f, 0), c.transform).transform;
				c.endPoint = Make<SpriteRenderer>("End", c.transform.position + new Vector3(1, -0.5f, 0), c.transform).transform;
				g.challenges.Add(c);
			}
			list.Add(g);
		}
		return list;
	}

	/// <summary>
	/// The meter times in the tests count from the end of these 3.1 seconds and the swipes that
	/// follow.
	/// </summary>
	protected void StartRound() {
		BuildRound();
		GameController.Instance.UpdateGameState((int)GameState.State_GameIngame);
		EngineLoop.Run(3.1f);
	}

	// Holds a finger (or the mouse) frame by frame along the shown path from a fraction of it up to another, offset upwards.
	protected static void Drag(Challenge c, float upTo, float offset = 0f, bool mouse = false, float from = 0f, int frames = 10) {
		for (int i = 0; i <= frames; i++) {
			// The fraction runs from `from` to `upTo` over frames + 1 points. With the default 10
			// frames each point moves a tenth of the span, and offset lifts every point that many
			// world units above the path.
			Vector3 p = Vector3.Lerp(c.startPoint.position, c.endPoint.position, from + (upTo - from) * i / frames) + Vector3.up * offset;
			// Maps world to screen at Screen.height / 10 pixels per unit, with the world origin at
			// the screen centre. For example, on a 1080-pixel-high screen x = 1 lands 108 pixels
			// right of centre.
			Vector2 screen = new Vector2(p.x, p.y) * (Screen.height / 10f) + new Vector2(Screen.width / 2f, Screen.height / 2f);
			if (mouse) {
				Input.SetMouse(screen, true);
			}
			else {
				Input.SetTouches(screen);
			}
			// Runs one engine frame per point, so a 10-frame drag takes 11 frames.
			EngineLoop.Step();
		}
	}

	/// <summary>
	/// Clears touches and releases the mouse in the same frame, so a drag made with either input
	/// ends here.
	/// </summary>
	protected static void Lift() {
		Input.SetTouches();
		Input.SetMouse(Vector3.zero, false);
		EngineLoop.Step();
	}

	protected void SwipeGroup() {
		// Iterates a copy, so changes to the group's list during the swipes cannot break the
		// foreach.
		foreach (Challenge c in judo.currentChallengeGroup.challenges.ToArray()) {
			Drag(c, 1f);
			Lift();
		}
	}
}

public class JiujitsuTests : JudoSceneTest {

	public JiujitsuTests() {
		// Stored before each test, so rounds are played with the tutorial disabled and tutorial 1
		// marked finished.
		PlayerPrefs.SetInt("TutorialEnabled", 0);
		PlayerPrefs.SetInt("FinishedTutorial1", 1);
	}

	[Fact]
	public void SwipedCycleScoresAPerfectSlideAndTheEmptyMeterEndsTheRound() {
		// The title's player controller is kept when the jiu-jitsu level loads.
		Make<PlayerController>("PlayerController", Vector3.zero);
		Application.LoadLevel(2);
		EngineLoop.Step();
		StartRound();
		SwipeGroup();
		// Each plain group adds 1, so the score reads 1 and then 2.
		Assert.Equal("1", gui.scoreText.text);
		SwipeGroup();
		Assert.Equal("2", gui.scoreText.text);
		Assert.Matches("^ShortMove0$", bear.lastTrigger);
		SwipeGroup();
		Assert.Equal("7", gui.scoreText.text);
		Assert.Matches("^Move[01]$", bear.lastTrigger);
		Assert.True(gui.bonusText.gameObject.activeSelf);
		Assert.Equal(LanguageManager.Instance.GetTextValue("Ingame.BonusMessage.Juijitsu.PerfectSlide") + "!", gui.bonusText.text);
		// The achievement is expected at 100 / 15 ≈ 6.667, compared to three decimals.
		Assert.Equal(100f / 15f, GlitchNative.Achievements[AchievementsManager.AchievementJiujitsuMove15], 3);

		// The meter runs out between 10.5 and 11.5 seconds after the last swipe: the round is
		// still on after 10.5 seconds and over after one more second.
		EngineLoop.Run(10.5f);
		Assert.False(judo.gameEnded);
		EngineLoop.Run(1f);
		Assert.True(judo.gameEnded);
		// The final 7 is kept as the game-1 highscore, paid out as 7 coins and posted to the
		// leaderboard, and the first challenge of the showing group turns red.
		Assert.Equal(7, User.ListOfGamesPlayed.Find(g => g.GameId == 1).Highscore);
		Assert.Equal(7, User.coinsEarned);
		Assert.Equal(Color.red, judo.currentChallengeGroup.challenges[0].GetComponent<SpriteRenderer>().color);
		Assert.Equal(7, GlitchNative.Leaderboards[AchievementsManager.LeaderboardJiuJitsu]);

		Application.LoadLevel(2);
		EngineLoop.Step();
		StartRound();
		// The second round is left to run out with no swipe; the leaderboard still reads 7
		// afterwards.
		EngineLoop.Run(12f);
		Assert.True(judo.gameEnded);
		Assert.Equal(7, GlitchNative.Leaderboards[AchievementsManager.LeaderboardJiuJitsu]);

		// The rounds were saved: a new start loads them.
		EngineLoop.Reset();
		// Only the in-memory list is cleared; the files under dataPath stay, so a new
		// PlayerController can only get the 7 back from them.
		User.ListOfGamesPlayed.Clear();
		Make<PlayerController>("PlayerController", Vector3.zero);
		Assert.Equal(7, User.ListOfGamesPlayed.Find(g => g.GameId == 1).Highscore);
	}

	[Fact]
	public void OnlyASwipeAlongThePathFromItsStartMakesProgressAndLiftingResetsIt() {
		StartRound();
		// A reach of 0.35 is less than the 1-unit offset of the next drag, so that drag stays out
		// of reach of the path.
		judo.maxTouchDistance = 0.35f;
		Challenge c = judo.currentChallengeGroup.challenges[0];
		Drag(c, 1f, 1f);
		Assert.Equal(0f, c.progress);
		Lift();
		// Drags that begin at the end (from 1) or halfway (from 0.5) also give no progress; only a
		// drag from the start counts.
		Drag(c, 1f, 0f, false, 1f);
		Assert.Equal(0f, c.progress);
		Lift();
		Drag(c, 1f, 0f, false, 0.5f);
		Assert.Equal(0f, c.progress);
		Lift();
		// A drag run backwards, from the end to the start, must not complete the challenge.
		Drag(c, 0f, 0f, false, 1f);
		Assert.False(c.IsCompletelyFinished());
		Lift();
		// A mouse drag to 0.6 of the path gives progress 0.6, and the swipe sound plays at pitch
		// 1.2.
		Drag(c, 0.6f, 0f, true);
		Assert.Equal(0.6f, c.progress, 3);
		AudioSource swipeSound = Camera.main.GetComponent<AudioSource>();
		Assert.True(swipeSound.isPlaying);
		Assert.Equal(1.2f, swipeSound.pitch, 3);
		Lift();
		// Lifting drops progress back to 0 at once, the sound has stopped 0.6 s later, and the
		// partial swipe scores nothing.
		Assert.Equal(0f, c.progress);
		EngineLoop.Run(0.6f);
		Assert.False(swipeSound.isPlaying);
		Assert.Equal("0", gui.scoreText.text);
		// A steady swipe drawn at 30 frames a second: 0.4 a frame, more than the reach.
		Drag(c, 0.9f, 0f, false, 0f, 5);
		Assert.Equal(1f, c.progress);
	}

	[Fact]
	public void PausingStopsTheMeterAndTheRound() {
		StartRound();
		EngineLoop.Run(1f);
		// The meter level is read after one second of play; it must not move while the game is
		// paused.
		float meter = gui.progressBar.fillAmount;
		GameController.Instance.TogglePause();
		// Swipes made while paused must not score: the score is still 0 after resuming.
		SwipeGroup();
		EngineLoop.Run(20f);
		Assert.False(judo.gameEnded);
		Assert.Equal(meter, gui.progressBar.fillAmount);
		GameController.Instance.TogglePause();
		EngineLoop.Step();
		Assert.Equal("0", gui.scoreText.text);
		// The 20 paused seconds did not end the round, while 1 s before the pause, one step and
		// 9.5 s after it are enough to end it.
		EngineLoop.Run(9.5f);
		Assert.True(judo.gameEnded);
	}

	[Fact]
	public void DifficultyRisesAfterItsCyclesAndPlainGroupsRepeatOnlyAfterAnAnimationGroup() {
		StartRound();
		List<ChallengeGroup> shown = new List<ChallengeGroup>();
		for (int i = 0; i < 12; i++) {
			shown.Add(judo.currentChallengeGroup);
			SwipeGroup();
			// After the animation group that closes each cycle (i = 2, 5, 8, 11), 1.1 s runs, a
			// little over animationWaitTime.
			EngineLoop.Run(i % 3 == 2 ? 1.1f : 0f);
		}
		// In every cycle the first two groups are two different easy plain groups and the third is
		// an easy animation group. With only two plain groups per list, NotSame means both are
		// used in each cycle.
		for (int cycle = 0; cycle < 12; cycle += 3) {
			Assert.NotSame(shown[cycle], shown[cycle + 1]);
			Assert.Contains(shown[cycle], settings.easyChallenges);
			Assert.Contains(shown[cycle + 1], settings.easyChallenges);
			Assert.Contains(shown[cycle + 2], settings.easyAnimationChallenges);
		}
		// After four cycles difficulty is 1 and the next group comes from the medium plain list.
		Assert.Equal(1, judo.difficulty);
		Assert.Contains(judo.currentChallengeGroup, settings.mediumChallenges);
	}

	[Fact]
	public void HidingAnEventsObjectWithNoMiniGameKeepsTheRoundsEnd() {
		StartRound();
		// A second MiniGameEvents on an object with no JudoControl runs for one frame and is then
		// hidden. The round must still end and save a result for game 1.
		GameObject events = new GameObject("Events");
		events.AddComponent<MiniGameEvents>();
		EngineLoop.Step();
		events.SetActive(false);
		EngineLoop.Run(12f);
		Assert.True(judo.gameEnded);
		Assert.NotNull(User.ListOfGamesPlayed.Find(g => g.GameId == 1));
	}

	[Fact]
	public void ACycleWhoseAnimationIdHasNoGroupEndsWithAPlainGroup() {
		StartRound();
		// Medium groups join the easy plain list and the easy animation list is emptied, so the
		// third group of the cycle has no animation group to draw from.
		settings.easyChallenges.AddRange(settings.mediumChallenges);
		settings.easyAnimationChallenges.Clear();
		SwipeGroup();
		SwipeGroup();
		// That third group then comes from the plain list and is not complete before any swipe.
		Assert.Contains(judo.currentChallengeGroup, settings.easyChallenges);
		Assert.False(judo.IsCurrentChallengeComplete());
	}
}
