using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Held by the scene: loads the saved user data when it wakes and keeps the lobby's player list.
/// </summary>
public class PlayerController : MonoBehaviour {

	public static PlayerController Instance;

	public List<PlayerData> ListOfPlayers = new List<PlayerData>();
	public PlayerData currentPlayer;

	private SavingUserData savingUserData = new SavingUserData();

	void Awake () {
		Instance = this;
		savingUserData.LoadUserData();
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
