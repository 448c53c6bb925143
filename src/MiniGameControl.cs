using UnityEngine;

/// <summary>
/// The base of every mini-game: start, pause, countdown and end, reported through EventController.
/// </summary>
public class MiniGameControl : MonoBehaviour {

	public bool gameStarted;
	public bool gamePaused;
	public bool gameEnded;
	public bool gameCountdownOver;

	public float countdownTime = 3f;
	public float bomMaxTime = 10f;

	public MiniGameAudioControl audioCtrl;
	public MiniGameGUIControl guiCtrl;

	private float countdown;

	public virtual void Awake () {
		guiCtrl = FindObjectOfType<MiniGameGUIControl>();
		countdown = countdownTime;
	}

	/// <summary>
	/// Hints are shown when they are switched on, or on the first play of the game.
	/// </summary>
	public bool ShowTutorial {
		get { return GameController.Instance.IsTutorialEnabled() || GameController.Instance.IsFirstTimePlayingGame(); }
	}

	public void CountdownToStart () {
		countdown -= Time.deltaTime;
		if (countdown <= 0f) {
			gameCountdownOver = true;
		}
	}

	public void StartMiniGame () {
		gameStarted = true;
	}

	public void PauseMiniGame (bool paused) {
		gamePaused = paused;
	}

	public void GameEnded (int score, int bonus) {
		gameEnded = true;
		if (EventController.Instance.OnMiniGameFinished != null) {
			EventController.Instance.OnMiniGameFinished(score, bonus);
		}
	}
}
