/*
 * Runs the lobby side of a small multiplayer session on top of a shared
 * MasterServerLobbyConnector: it hosts under a random lobby name or joins one, then exchanges text
 * commands made of a command number, a semicolon and the parameters. Host and Join reset the
 * connector, set the role flags and start the Connecting coroutine. That coroutine waits for the
 * connector to poll and for the Established event, then sends the opening statusConnected
 * handshake. Incoming messages reach receiveData, which splits them on ';' and updates the seed,
 * player list, ready and finished flags, scores and game selection in GameController and
 * PlayerController. The public flags are the shared state other code reads, and Disconnect clears
 * them.
 */
using UnityEngine;
using System.Collections;
using Daltara.MS;
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;

public class MultiplayerConnector : MonoBehaviour {


	/// <summary>
	/// Passed to the connector's Host call as the number of connections the lobby accepts; the
	/// ready and finished arrays are sized separately with three slots.
	/// </summary>
	private const int connectionsAllowed = 2;

	public const String UpperCaseAlphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ";
	public const String Numbers = "123456789";

	/// <summary>
	/// Set true only by the Established connection event; Connecting waits on it before sending the
	/// handshake.
	/// </summary>
	public bool isConnected = false;
	public bool joinFailed = false;
	public string lobby;
	/// <summary>
	/// Set by the first statusConnected received from the other side; it gates every Send method,
	/// SetPlayerReady, SetPlayerFinished and StartGame.
	/// </summary>
	public bool someoneHasConnected = false;
	/// <summary>
	/// On a client it ensures only the first host seed is applied; on the host it is set when a
	/// client acknowledges the seed.
	/// </summary>
	public bool seedAccepted = false;
	/// <summary>
	/// Remote updates index this by position in PlayerController.ListOfPlayers, while the local
	/// player is indexed by its playerId; Start and Disconnect allocate three slots.
	/// </summary>
	public bool[] playerIsReady;
	public bool[] playerFinished;
	public bool isHost = false;
	/// <summary>
	/// Set by Connecting once the connector reaches Polling; only Host clears it, so a Join after
	/// an earlier session skips that wait when it is still true.
	/// </summary>
	public bool hostSucceeded = false;
    /// <summary>
    /// Set as the last step of Connecting, after both sides have exchanged statusConnected.
    /// </summary>
    public bool canStartGame = false;
    /// <summary>
    /// Regenerated on each Host or Join; it identifies this player in ready, finished, score and
    /// player-list messages.
    /// </summary>
    public Guid sessionID;
    /// <summary>
    /// Handle of the running Connecting coroutine, kept so Host, Join, Disconnect and connection
    /// failures can stop it.
    /// </summary>
    public Coroutine waitingForConnection;

	//Singleton
	static MultiplayerConnector _instance;
	public static MultiplayerConnector Instance
	{
		get {
			if (_instance == null) {
				// Lazily creates the controller from the _NetworkController prefab in Resources;
				// instantiating it runs Awake, which also registers the instance.
				GameObject gameObj= Instantiate(Resources.Load("_NetworkController", typeof(GameObject))) as GameObject;
				_instance=gameObj.GetComponent<MultiplayerConnector>();
			}
			return _instance;
		}
	}

	public static bool IsInstantiated() {
		return _instance != null;
	}

	//Initializing
	void Awake() {
		// Keeps one controller alive across scene loads: the first instance claims the slot and
		// makes sure a lobby connector exists, and any later copy destroys itself.
		if (_instance == null || _instance == this)
		{
			if(MasterServerLobbyConnector.Instance==null)
			{
				new GameObject("_MasterServerLobbyConnector", new[] { typeof(MasterServerLobbyConnector) });
			}

			_instance = this;
			DontDestroyOnLoad(gameObject);
			transform.parent=null;
		}
		else
		{
			Destroy(gameObject);
		}

    }
    void Start()
    {
        // These subscriptions are removed in OnDestroy; Host and Join subscribe again only when
        // they have to create a new connector.
        MasterServerLobbyConnector.Instance.OnConnectionChanged += connectionChanged;
        MasterServerLobbyConnector.Instance.OnReceiveData += receiveData;

        playerIsReady = new bool[3];
        playerFinished = new bool[3];

    }

    void OnDestroy()
	{
		// Only the live controller tears down the shared lobby connector, and only while it exists.
		if(_instance != this || MasterServerLobbyConnector.Instance == null)
		{
			return;
		}
		MasterServerLobbyConnector.Instance.OnConnectionChanged -= connectionChanged;
		MasterServerLobbyConnector.Instance.OnReceiveData -= receiveData;
		MasterServerLobbyConnector.Instance.Disconnect(true);

		if(MasterServerLobbyConnector.Instance!=null)
		{
			Destroy(MasterServerLobbyConnector.Instance.gameObject);
		}
	}

	public string Host()
    {
        //for ending previous connection and creating new connection
        if (MasterServerLobbyConnector.Instance == null)
        {
            // A newly created connector needs fresh event subscriptions; an existing one is reset
            // through Disconnect(false) and keeps the subscriptions made earlier.
            new GameObject("_MasterServerLobbyConnector", new[] { typeof(MasterServerLobbyConnector) });

            MasterServerLobbyConnector.Instance.OnConnectionChanged += connectionChanged;
            MasterServerLobbyConnector.Instance.OnReceiveData += receiveData;
        }
        else
        {
            MasterServerLobbyConnector.Instance.Disconnect(false);
        }

        // Stops a Connecting loop left over from an earlier Host or Join, so only one runs.
        if(waitingForConnection != null)
            StopCoroutine(waitingForConnection);

		isConnected = false;
		hostSucceeded = false;
		isHost = true;
		lobby = LobbyNameGenerator ();
		sessionID = System.Guid.NewGuid ();
        // The host starts a fresh player list containing only itself under the new session id;
        // clients are added when their statusConnected arrives.
        PlayerController.Instance.ClearPlayerList();
        PlayerController.Instance.InstantiatePlayer(true, sessionID);
        // Registers the lobby under the type "WBB" with the generated name, then waits in
        // Connecting for it to come up.
        MasterServerLobbyConnector.Instance.Host (connectionsAllowed, "WBB", lobby);
        WaitForConnection();

        return lobby;
	}

	public void Join(string lobbyName)
	{
        PlayerController.Instance.ClearPlayerList();

        if (MasterServerLobbyConnector.Instance == null)
        {
            new GameObject("_MasterServerLobbyConnector", new[] { typeof(MasterServerLobbyConnector) });

            MasterServerLobbyConnector.Instance.OnConnectionChanged += connectionChanged;
            MasterServerLobbyConnector.Instance.OnReceiveData += receiveData;
        }
        else
        {
            MasterServerLobbyConnector.Instance.Disconnect(false);
        }

        if (waitingForConnection != null)
            StopCoroutine(waitingForConnection);
		
		joinFailed = false;
		isHost = false;
		isConnected = false;
		// Generated names hold only upper-case letters and digits, so upper-casing makes a typed
		// name case-insensitive; the invariant form avoids culture-specific casing.
		lobby = lobbyName.ToUpperInvariant();
		sessionID = System.Guid.NewGuid ();
		MasterServerLobbyConnector.Instance.Join ("WBB", lobby);           
		WaitForConnection();
	}

	/// <summary>
	/// Each position becomes a digit when Random.value exceeds 0.6, otherwise a letter. The
	/// second-to-last position is forced to a digit if none has appeared yet, so names of length
	/// two or more hold at least one digit. With the default length 5, if positions 0 to 2 all came
	/// out as letters, position 3 is a digit, as in KMR7X.
	/// </summary>
	public string LobbyNameGenerator(int length = 5)
	{
		int numberCount = 0;
		char[] nameChars = new char[length];

		for(int i = 0; i < length; i++)
		{
			if(UnityEngine.Random.value > 0.6f || (i == length-2 && numberCount == 0))
			{
				nameChars[i] = Numbers[UnityEngine.Random.Range(0, Numbers.Length)];
				numberCount ++;
			}
			else
			{
				nameChars[i] = UpperCaseAlphabet[UnityEngine.Random.Range(0, UpperCaseAlphabet.Length)];
			}
		}

		return new string(nameChars);
	}

    /// <summary>
    /// Clears every session flag, reallocates the ready and finished arrays and stops Connecting
    /// before closing the connector; hostSucceeded and sessionID are left as they are, and
    /// throwEvents is passed through unchanged.
    /// </summary>
    public void Disconnect(bool throwEvents=true)
    {
        if (waitingForConnection != null)
            StopCoroutine(waitingForConnection);

        isConnected = false;
		isHost = false;
		someoneHasConnected = false;
		seedAccepted = false;
		playerIsReady = new bool[3];
		playerFinished = new bool[3];
        canStartGame = false;
        lobby = string.Empty;
        MasterServerLobbyConnector.Instance.Disconnect(throwEvents);
    }

    //WBB 3.0 commands:
    //0 statusConnected; int seed (host) or playerSessionId (client); (reliable)
    //1 statusRandomSeedAccepted; playerSessionId; (reliable)
    //2 statusPlayerListUpdated; serialized playerData joined with ";"(reliable)
    //3 statusSceneChanged; int; (reliable)
    //4 gamePlayerReady; playerSessionId; (reliable)
    //5 gamePlayerFinished; playerSessionId; (reliable)
    //6 gameResetFinished; ; (reliable)
    //7 gameScore; playerSessionId + ";" + score + ";" + gameId (reliable)
    //8 tournamentGameList; {(int index of gameId),}; (reliable)

    void connectionChanged(GlitchConnectionEvent connectionEvent)
	{
		// Established only marks the link as up, which releases Connecting. A lost connection or
		// any other event type pauses a running game, shows a popup and stops Connecting, and only
		// the second of these sets joinFailed.
		if (connectionEvent.Type == GlitchConnectionEvent.GlitchConnectionEventType.Established)
		{			
			GlitchDebug.Log("Connection made", "important");
			isConnected = true;	
		}
		else if (connectionEvent.Type == GlitchConnectionEvent.GlitchConnectionEventType.ConnectionLost)
		{			
			GlitchDebug.Log("Connection lost", "important");
            isConnected = false;

            if (!GameController.Instance.GamePaused && (GameController.Instance.currentGameState == GameState.State_GameIngame))
                GameController.Instance.TogglePause();

            GUI_Controller.Instance.PopupDisconnect();

            if (waitingForConnection != null)
                StopCoroutine(waitingForConnection);
        }
		else
		{
			GlitchDebug.Log("Unable to connect", "important");

			if (!GameController.Instance.GamePaused && (GameController.Instance.currentGameState == GameState.State_GameIngame))
				GameController.Instance.TogglePause();

            GUI_Controller.Instance.PopupFailedToConnect(connectionEvent.Type);
            joinFailed = true;

            if (waitingForConnection != null)
                StopCoroutine(waitingForConnection);
        }
	}

	void receiveData(GlitchData message)
	{
		// Every message is the command number followed by ';'-separated fields, so no field may
		// itself contain ';'.
		String[] dataReceived = message.Data.Split(';');

		if (dataReceived == null || dataReceived.Length == 0)
            return;

		int commandId;
		// A non-numeric first field is logged and the message is dropped.
		if (!int.TryParse(dataReceived[0], out commandId))
		{
			GlitchDebug.Log("[WBB] Unknown network command received (receivedData): "+dataReceived[0], "error");
			return;
		}

		switch(commandId)
		{
		case (int)WBBCommands.statusConnected:			
			
			someoneHasConnected=true;

			// The handshake differs by role: the host's statusConnected carries the random seed,
			// and a client's carries its session id.
			if(!isHost) // client
			{
				int seed;
				if (dataReceived.Length < 2 || !int.TryParse(dataReceived[1], out seed))
					break;

				// Only the first seed counts, so the host's repeated statusConnected messages
				// cannot change it mid-session.
				if(!seedAccepted)
				{				
					GameController.Instance.randomSeed = seed;				
					seedAccepted=true;
					GlitchDebug.Log("[WBB] Connected as client, using host seed: "+GameController.Instance.randomSeed, "warning");

					// Acknowledges with the client's own session id.
					SendCommand(WBBCommands.statusRandomSeedAccepted, sessionID.ToString ());
				}
			}
			else // server
			{
				GlitchDebug.Log("[WBB] Connected as server, sending player list.", "warning");				

				Guid otherGuid;
				if (dataReceived.Length < 2 || !TryParseGuid(dataReceived[1], out otherGuid))
					break;

                // A client that repeats its handshake is added only once, matched by session id.
                if (!PlayerController.Instance.ListOfPlayers.Any(item => item.playerSessionId.Equals(otherGuid)))
                {
                    PlayerController.Instance.InstantiatePlayer(false, otherGuid);
                }
                SendPlayerList ();
                // Sending the seed again here lets a client that connected after the host's first
                // handshake still receive it; the client ignores later copies because seedAccepted
                // is already set.
                if (isConnected)
                    SendCommand(WBBCommands.statusConnected, string.Empty + GameController.Instance.randomSeed);
			}

			break;
		case (int)WBBCommands.statusRandomSeedAccepted:		
			GlitchDebug.Log("[WBB] other accepted local seed, with SessionID: "+(dataReceived.Length > 1 ? dataReceived[1] : string.Empty), "warning");
			seedAccepted=true;
			break;
		case (int)WBBCommands.statusPlayerListUpdated:
			List<PlayerData> newPlayerList = new List<PlayerData>();

            // Field 0 is the command, so players start at index 1, and a message with no players
            // yields an empty list. The entry matching this side's sessionID becomes the local
            // current player.
            for (int i = 1; i < dataReceived.Length; i++)
            {
                PlayerData player = PlayerData.Deserialize(dataReceived[i]);

                if (player.playerSessionId.Equals(sessionID))
                {
                    player.local = true;
                    PlayerController.Instance.currentPlayer = player;
                }
                else
                {
                    player.local = false;
                }

                newPlayerList.Add(player);
            }
            PlayerController.Instance.SetListOfPlayers(newPlayerList);
            break;

		case (int)WBBCommands.statusSceneChanged:			
			int game;
			if (dataReceived.Length < 2 || !int.TryParse(dataReceived[1], out game))
				break;
			// Sent by the host's StartGame; the index selects the game and the state jumps to the
			// intro.
			GameController.Instance.SetCurrentGame(game);
			GameController.Instance.UpdateGameState((int)GameState.State_GameIntro);
			break;

		case (int)WBBCommands.gamePlayerReady:
			Guid sessionIDReady;
			if (dataReceived.Length < 2 || !TryParseGuid(dataReceived[1], out sessionIDReady))
				break;

			// The ready flag is stored at the sender's position in ListOfPlayers; unknown ids and
			// positions beyond the three slots change nothing.
			for(int i=0; i <  PlayerController.Instance.ListOfPlayers.Count && i < playerIsReady.Length; i++)
			{
                PlayerData player = PlayerController.Instance.ListOfPlayers[i];
                if (player.playerSessionId.Equals (sessionIDReady))
				{
					playerIsReady[i]=true;
					break;
				}
			}
			GlitchDebug.Log("[WBB] player is ready! SessionID: "+sessionIDReady, "warning");
			
			break;
		case (int)WBBCommands.gamePlayerFinished:
			Guid sessionIDFinished;
			if (dataReceived.Length < 2 || !TryParseGuid(dataReceived[1], out sessionIDFinished))
				break;

			// The finished flag is stored the same way, at the sender's position in ListOfPlayers.
			for(int i=0; i <  PlayerController.Instance.ListOfPlayers.Count && i < playerFinished.Length; i++)
			{
                PlayerData player = PlayerController.Instance.ListOfPlayers[i];
                if (player.playerSessionId.Equals (sessionIDFinished))
				{
					playerFinished[i]=true;
					break;
				}
			}
			GlitchDebug.Log("[WBB] player is finished! SessionID: "+sessionIDFinished, "warning");

			break;
		case (int)WBBCommands.gameScore:
			// Expects sessionId;score;gameId as sent by SendScore. The gameId is optional and
			// stays 0 when missing or unparsable, while a bad id or score drops the message. For
			// "<guid>;120;4", the matching remote player gets currentScore 120, 120 added to the
			// tournament total and a GamePlayed for game 4.
			int gameIdFromScore = 0;

			if (dataReceived.Length > 3)
			{
				int.TryParse (dataReceived [3], out gameIdFromScore);
			}
			int score;
			Guid sessionIdPlayerScore;
			if (dataReceived.Length < 3 || !int.TryParse (dataReceived [2], out score) || !TryParseGuid (dataReceived [1], out sessionIdPlayerScore))
				break;
            GamePlayed gameFromScore = new GamePlayed(gameIdFromScore, score, false);
			GlitchDebug.Log("[WBB] player score ("+ sessionIdPlayerScore + "): "+score, "warning");

            foreach (PlayerData player in PlayerController.Instance.ListOfPlayers)
			{
                // Local players are skipped, so only scores reported by the other side are applied
                // here.
                if (!player.local && player.playerSessionId.Equals (sessionIdPlayerScore))
				{
                    player.currentScore = score;
                    player.currentTournamenetScore += score;
                    player.currentListOfGamesPlayed.Add(gameFromScore);
				}
			}

			// The host rebroadcasts the player list so clients receive the updated scores.
			if(isHost) {
				Instance.SendPlayerList();
				GlitchDebug.Log("[WBB] Sent playerlist with scores", "warning");
			}
			break;
		case (int)WBBCommands.gameResetFinished:
			// Only logged; no flags change here.
			GlitchDebug.Log("[WBB] Reset ready/finished", "warning");
			break;
		case (int)WBBCommands.tournamentGameList:
			if (dataReceived.Length < 2)
				break;
			GlitchDebug.Log("[WBB] Tournament game list recieved: "+dataReceived[1], "warning");
				// The list holds comma-separated indexes. Any entry that fails to parse, including
				// an empty field, leaves the handler without calling SetTournamentList, so
				// GameController keeps its previous list.
				String[] indexes = dataReceived[1].Split(',');
				List<int> setList = new List<int>();  
				foreach (string index in indexes)
				{
					int gameIndex;
					if (!int.TryParse (index, out gameIndex))
						return;
					setList.Add (gameIndex);
				}
				GameController.Instance.SetTournamentList(setList);//Recieve for the client.
			break;
		default:
			GlitchDebug.Log("[WBB] Unknown network command received (receivedData): "+dataReceived[0], "error");
			break;
		}
	}

	/// <summary>
	/// Wraps the Guid constructor so a malformed id returns false with Guid.Empty instead of
	/// throwing.
	/// </summary>
	private static bool TryParseGuid(string value, out Guid result)
	{
		try
		{
			result = new Guid(value);
			return true;
		}
		catch (FormatException)
		{
			result = Guid.Empty;
			return false;
		}
		catch (OverflowException)
		{
			result = Guid.Empty;
			return false;
		}
	}

	public void SendTournamentGameList(List<int> gameList)
	{
		if (someoneHasConnected) {
			// Joined with ',' to match the split on the receiving side.
			SendCommand (WBBCommands.tournamentGameList, string.Join(",", gameList.Select(n => n.ToString()).ToArray()));
		}
	}

    public void SendPlayerList()
    {
        // Each player's Serialize output becomes one ';'-separated field, and the receiver matches
        // its own entry by sessionID.
        if(someoneHasConnected) 
        {
            List<string> playerListItems = new List<string>();

            foreach (PlayerData player in PlayerController.Instance.ListOfPlayers)
            {
                playerListItems.Add(player.Serialize());
            }

            SendCommand (WBBCommands.statusPlayerListUpdated, string.Join(";", playerListItems.ToArray()));
        }
	}

	public void ResetReady()
	{
		// Clears the flags in place, keeping the same array.
		for (int i=0; i<playerIsReady.Length; i++) {
			playerIsReady [i] = false;
		}
	}

	public void ResetFinished()
	{
		for (int i=0; i<playerFinished.Length; i++) {
			playerFinished [i] = false;
		}
	}

	public void SetPlayerReady()
	{
		if(someoneHasConnected) 
        {
			// Locally the flag is indexed by the player's playerId, bounds-checked against the
			// slots; the other side finds the slot by session id instead.
			var playerId = PlayerController.Instance.currentPlayer.playerId;
			if (playerId >= 0 && playerId < Instance.playerIsReady.Length)
				Instance.playerIsReady [playerId] = true;
			Instance.SendCommand (WBBCommands.gamePlayerReady, Instance.sessionID.ToString ());
		}
	}

	public void SendScore(int score)
	{
		if (someoneHasConnected) 
        {
			// Sends three fields, session id, score and current game id, in the order the
			// gameScore parser reads them.
			Instance.SendCommand (WBBCommands.gameScore, Instance.sessionID + ";" + score + ";" + GameController.Instance.currentGame.gameId);
		}
	}

	public void SetPlayerFinished()
	{
		if(someoneHasConnected) 
        {
			var playerId = PlayerController.Instance.currentPlayer.playerId;
			if (playerId >= 0 && playerId < Instance.playerFinished.Length)
				Instance.playerFinished [playerId] = true;
			Instance.SendCommand (WBBCommands.gamePlayerFinished, Instance.sessionID.ToString ());
		}
	}    

	public void SendCommand(WBBCommands command, string parameters = null)
	{
		// A null parameter string concatenates as empty, giving just the number and a trailing
		// ';'.
		MasterServerLobbyConnector.Instance.SendData((int)command+";"+parameters);
	}

	public void SendCommandUnreliably(WBBCommands command, string data = null)
	{
		// Same message format, sent through the connector's unreliable channel.
		MasterServerLobbyConnector.Instance.SendDataUnreliably((int)command+";"+data);
	}

	public static string VectorToString(Vector3 vector)
	{
		// Invariant culture keeps '.' as the decimal mark, so it never collides with the ','
		// separator; for example, (1.5, 0, -2) becomes "1.5,0,-2".
		return vector.x.ToString(CultureInfo.InvariantCulture) + "," + vector.y.ToString(CultureInfo.InvariantCulture) + "," + vector.z.ToString(CultureInfo.InvariantCulture);
	}

	public static Vector3 StringToVector (string vector)
	{
		string[] values = vector.Split(',');
		// Reads the first three fields with invariant culture; fewer fields or a non-numeric value
		// throws, and extra fields are ignored.
		return new Vector3 (float.Parse (values [0], CultureInfo.InvariantCulture), float.Parse (values [1], CultureInfo.InvariantCulture), float.Parse (values [2], CultureInfo.InvariantCulture));
	}

	public void StartGame(int game=0)
	{
        // Only the host can start, and only after the handshake; the connector is asked to
        // unregister the lobby before the scene-change command goes out.
        if (isHost && someoneHasConnected)
        {
            MasterServerLobbyConnector.Instance.UnregisterServer();
            SendCommand (WBBCommands.statusSceneChanged, string.Empty + game);                
		}
	}

    public void ForceDisconnect()
    {
        // Uses the default throwEvents of true.
        Disconnect();
    }

    public void WaitForConnection()
    {
        // The handle is kept so a later Host, Join, Disconnect or connection failure can stop this
        // wait.
        waitingForConnection = StartCoroutine(Connecting());
    }

    IEnumerator Connecting()
    {
        // Phase one waits until the connector reports Polling, and is skipped when hostSucceeded
        // is already true.
        while(!hostSucceeded)
        {
            if (MasterServerLobbyConnector.Instance.state == MasterServerState.Polling)
            {
                hostSucceeded = true;
                break;
            }
            yield return new WaitForEndOfFrame();
        }

        // Phase two waits for the Established event handled in connectionChanged.
        while(!isConnected)
        {
            yield return new WaitForEndOfFrame();
        }

        if(isHost)
        {
            // Random.Range with int bounds excludes the upper one, so the seed lies in 1 to
            // 999999; it is stored locally before it is sent, so both sides end up with the same
            // seed.
            int rand = UnityEngine.Random.Range(1, 1000000);
            GameController.Instance.randomSeed = rand;
            SendCommand(WBBCommands.statusConnected, string.Empty+rand);
        }
        else
        {
            SendCommand(WBBCommands.statusConnected, string.Empty +sessionID);
        }

        // Phase three waits for the other side's statusConnected, handled in receiveData.
        while (!someoneHasConnected)
        {
            yield return new WaitForEndOfFrame();
        }

        canStartGame = true;        
    }
}
