using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Held by the scene and kept across levels: the first one loads the saved user data when it wakes
/// and keeps the lobby's player list; a later copy destroys itself.
/// </summary>
public class PlayerController : MonoBehaviour {

	public static PlayerController Instance;

	public List<PlayerData> ListOfPlayers = new List<PlayerData>();
	public PlayerData currentPlayer;

	private SavingUserData savingUserData = new SavingUserData();

	void Awake () {
		if (Instance == null) {
			Instance = this;
			DontDestroyOnLoad(this);
			savingUserData.LoadUserData();
		}
		else if (this != Instance) {
			Destroy(gameObject);
		}
	}

	public void SaveUserDataToDevice () {
		savingUserData.SaveUserData();
	}

	public void ClearPlayerList () {
		ListOfPlayers.Clear();
		currentPlayer = null;
	}

	public void InstantiatePlayer (bool local, Guid sessionId) {
		PlayerData player = new PlayerData();
		player.playerId = ListOfPlayers.Count;
		player.playerSessionId = sessionId;
		player.local = local;
		ListOfPlayers.Add(player);
		if (local) {
			currentPlayer = player;
		}
	}

	public void SetListOfPlayers (List<PlayerData> players) {
		ListOfPlayers = players;
	}
}
