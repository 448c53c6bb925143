/*
 * Serializable records for games, tutorials, shop items and progress, plus the static User store.
 * GameController.MiniGameEnded looks up a GamePlayed by GameId in User.ListOfGamesPlayed. It
 * creates one holding the first score or raises Highscore, then adds the score to coinsEarned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GameData {
	public int gameId;
	public int LevelId;
	public string gameName;
	public string gameIntroduction;
	public string leaderboardId;
	public TutorialMessage[] tutorialMessages;
}

[Serializable]
public class TutorialMessage {
	public string localizationStringID;
	public string text;
	public Sprite picture;
	public Vector2 position;
	public Vector2 anchor;
	public Vector2 pivot;
}

[Serializable]
public class ItemData {
	public int itemId;
	public int itemGameId;
	public PriceType priceType;
	public string itemName;
	public string itemDescription;
	public bool itemPurchased;
	public bool itemActive;
}

[Serializable]
public class ScoreDefinition {
}

[Serializable]
public class GamePlayed {
	public int GameId;
	public int Highscore;
	/// <summary>
	/// Set on every recorded round: true for a game's first round or when the score beats the
	/// stored Highscore, which an equal score does not.
	/// </summary>
	public bool NewHighscore;

	public GamePlayed(int gameId, int score, bool newHighscore) {
		GameId = gameId;
		Highscore = score;
		NewHighscore = newHighscore;
	}
}

[Serializable]
public class ItemPurchased {
	public int ItemId;

	public ItemPurchased(int itemId) {
		ItemId = itemId;
	}
}

/// <summary>
/// The local user's saved progress; SavingUserData reads and writes it.
/// </summary>
public static class User {
	/// <summary>
	/// These static lists last for the whole process and start empty until something fills them.
	/// </summary>
	public static List<GamePlayed> ListOfGamesPlayed = new List<GamePlayed>();
	public static List<ItemPurchased> ListOfItemsPurchased = new List<ItemPurchased>();
	public static List<ItemPurchased> ListOfItemsActive = new List<ItemPurchased>();
	public static int coinsEarned;
	public static int tournamentHighscore;
}
