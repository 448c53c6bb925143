/*
 * Holds one lobby player's id, session and scores, and turns them into a comma-separated line and
 * back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One player of a lobby. Serialize gives a line without ';', which the lobby uses between players.
/// </summary>
[Serializable]
public class PlayerData {
	public Guid playerSessionId;
	public int playerId;
	public bool local;
	public int currentScore;
	public int currentTournamenetScore;
	public List<GamePlayed> currentListOfGamesPlayed = new List<GamePlayed>();

	/// <summary>
	/// Only id, session, score and tournament score are written, in that order; local and the games
	/// list are not, so Deserialize leaves them at their defaults.
	/// </summary>
	public string Serialize () {
		return playerId.ToString(CultureInfo.InvariantCulture) + "," + playerSessionId + "," + currentScore.ToString(CultureInfo.InvariantCulture) + "," + currentTournamenetScore.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Expects Serialize's four fields in order, e.g. "2,&lt;guid&gt;,150,30" gives playerId 2,
	/// currentScore 150 and currentTournamenetScore 30; fewer parts or a bad number throws.
	/// </summary>
	public static PlayerData Deserialize (string data) {
		string[] values = data.Split(',');
		PlayerData player = new PlayerData();
		player.playerId = int.Parse(values[0], CultureInfo.InvariantCulture);
		player.playerSessionId = new Guid(values[1]);
		player.currentScore = int.Parse(values[2], CultureInfo.InvariantCulture);
		player.currentTournamenetScore = int.Parse(values[3], CultureInfo.InvariantCulture);
		return player;
	}
}
