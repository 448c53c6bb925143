/// <summary>
/// Shared value sets: audio playback states, price tiers, game states, placements and lobby
/// commands. GameController.UpdateGameState casts an int to GameState, so callers pass these
/// explicit numbers, for example 18 for settings.
/// </summary>
public enum AudioState {
	Stopped,
	Playing,
	FadingIn,
	FadingOut
}

public enum PriceType {
	Free,
	Normal,
	Bronze,
	Silver,
	Gold,
	Platinum
}

public enum GameState {
	State_Title = 0,
	State_GameStarted = 1,
	State_GameIntro = 2,
	State_GameIngame = 3,
	State_Settings = 18,
	State_ShopItems = 26
}

public enum UpsightPlacement {
	game_launch,
	game_menu,
	game_morecn,
	game_privacy
}

public enum FreewheelPlacement {
	loading,
	play
}

/// <summary>
/// The lobby's commands, in the order MultiplayerConnector lists them.
/// </summary>
public enum WBBCommands {
	statusConnected = 0,
	statusRandomSeedAccepted = 1,
	statusPlayerListUpdated = 2,
	statusSceneChanged = 3,
	gamePlayerReady = 4,
	gamePlayerFinished = 5,
	gameResetFinished = 6,
	gameScore = 7,
	tournamentGameList = 8
}
