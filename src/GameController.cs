using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the game state, the current game, pause and sound across scenes.
/// </summary>
public class GameController : MonoBehaviour {

	private static GameController _instance;
	public static GameController Instance
	{
		get{
			if(_instance == null)
			{
				var go = new GameObject("GameController");
				_instance = go.AddComponent<GameController>();
			}
			return _instance;
		}
	}

	public static bool IsInstantiated() {
		return _instance != null;
	}

	public GameState currentGameState;
	public GameData currentGame;
	public int randomSeed;
	public List<int> tournamentList = new List<int>();
	public bool GamePaused;

	private bool mute;

	void Awake(){
		if (_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(this);
		}
		else if (this != _instance)
			Destroy (gameObject);
	}

	/// <summary>
	/// Shows the state's GUI group; entering the ingame state starts the mini-game.
	/// </summary>
	public void UpdateGameState(int state) {
		currentGameState = (GameState)state;
		GlitchDebug.Log("Game state: " + currentGameState, "GUI");
		if (GUI_Controller.Instance != null) {
			GUI_Controller.Instance.ShowGUIGroup(currentGameState);
		}
		if (currentGameState == GameState.State_GameIngame && EventController.Instance.OnMiniGameStarted != null) {
			EventController.Instance.OnMiniGameStarted();
		}
	}

	public void TogglePause() {
		GamePaused = !GamePaused;
		Time.timeScale = GamePaused ? 0f : 1f;
		if (EventController.Instance.OnMiniGamePaused != null) {
			EventController.Instance.OnMiniGamePaused(GamePaused);
		}
	}

	public bool IsMute() {
		return mute;
	}

	/// <summary>
	/// Toggles the sound: a second call brings it back.
	/// </summary>
	public void MuteSound() {
		mute = !mute;
		AudioListener.volume = mute ? 0f : 1f;
	}

	public int GetCurrentGameId() {
		if (currentGame == null) {
			return -1;
		}
		return currentGame.gameId;
	}

	public void SetCurrentGame(int gameId) {
		currentGame = GameDataController.Instance.GetGameByGameId(gameId);
	}

	/// <summary>
	/// The host's order of games for the tournament.
	/// </summary>
	public void SetTournamentList(List<int> gameList) {
		tournamentList = gameList;
	}

	/// <summary>
	/// In a lobby, keeps the score on the local player and sends it and the finish to the others.
	/// Records the round for the current game, keeping its best score, reports it to the game's
	/// leaderboard, adds the score to the coins and saves.
	/// </summary>
	public void MiniGameEnded(int score, int bonus) {
		GlitchDebug.Log("Mini-game ended, score " + score + ", bonus " + bonus, "GUI");
		if (MultiplayerConnector.IsInstantiated() && MultiplayerConnector.Instance.someoneHasConnected) {
			PlayerController.Instance.currentPlayer.currentScore = score;
			PlayerController.Instance.currentPlayer.currentTournamenetScore += score;
			MultiplayerConnector.Instance.SendScore(score);
			MultiplayerConnector.Instance.SetPlayerFinished();
		}
		GamePlayed played = User.ListOfGamesPlayed.Find(x => x.GameId == currentGame.gameId);
		if (played == null) {
			User.ListOfGamesPlayed.Add(new GamePlayed(currentGame.gameId, score, true));
		}
		else {
			played.NewHighscore = score > played.Highscore;
			if (played.NewHighscore) {
				played.Highscore = score;
			}
		}
		AchievementsManager.ReportScore(currentGame.leaderboardId, score);
		User.coinsEarned += score;
		if (PlayerController.Instance != null) {
			PlayerController.Instance.SaveUserDataToDevice();
		}
	}

	public bool IsFirstTimePlayingGame() {
		return !PlayerPrefs.HasKey("FinishedTutorial" + GetCurrentGameId());
	}

	public bool IsTutorialEnabled() {
		return PlayerPrefs.GetInt("TutorialEnabled", 0) == 1;
	}

	public void ToggleTutorial() {
		PlayerPrefs.SetInt("TutorialEnabled", IsTutorialEnabled() ? 0 : 1);
		PlayerPrefs.Save();
	}
}
