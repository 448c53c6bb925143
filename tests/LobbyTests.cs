using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// A device: its own copy of the engine stand-in and the game in a load context of its own, with the
/// lobby's scene objects (player list, GUI popups), driven by reflection.
/// </summary>
sealed class Peer : AssemblyLoadContext {

	/// <summary>
	/// These are handed out by Load, so the game's references to Stubs bind to this context's copy.
	/// </summary>
	readonly Assembly stubs, game;
	/// <summary>
	/// Each peer gets its own save folder, which Close deletes.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), "lobby-" + Guid.NewGuid().ToString("N"));
	public readonly dynamic Lobby, Gui, Players;

	public Peer(int masterPort) {
		stubs = LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Stubs.dll"));
		game = LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, "Game.dll"));
		Directory.CreateDirectory(data);
		// The path is set through this context's Application type, so it applies to this peer
		// only.
		T("UnityEngine.Application").GetProperty("persistentDataPath").SetValue(null, data);
		foreach (string key in new[] { "MasterServer", "Facilitator" }) {
			Call("UnityEngine.PlayerPrefs", "SetString", key + "IP", "127.0.0.1");
			Call("UnityEngine.PlayerPrefs", "SetInt", key + "Port", masterPort);
		}
		Players = Add("PlayerController");
		Gui = Add("GUI_Controller");
		// The popups start inactive; the tests wait for one to become active as the sign of a
		// disconnect or a failed join.
		Gui.DisconnectPopup = Popup();
		Gui.FailedToConnectPopup = Popup();
		Gui.FailedToConnectText = Add("TMPro.TextMeshProUGUI");
		Lobby = Get("MultiplayerConnector", "Instance");
		Step();
	}

	/// <summary>
	/// Only Stubs and Game are bound here; returning null leaves every other assembly to the
	/// default context.
	/// </summary>
	protected override Assembly Load(AssemblyName name) {
		return name.Name == "Stubs" ? stubs : name.Name == "Game" ? game : null;
	}

	public Type T(string name) {
		Type t = game.GetType(name);
		// Game types are searched first; a name found in neither assembly throws, because the
		// stubs lookup passes throwOnError true.
		return t != null ? t : stubs.GetType(name, true);
	}

	public object Call(string type, string name, params object[] args) {
		foreach (MethodInfo m in T(type).GetMethods()) {
			// Calls, as static, the first public non-generic method with that name and argument
			// count. Overloads with the same count are not told apart, and if none matches a
			// MissingMethodException is thrown.
			if (m.Name == name && !m.IsGenericMethod && m.GetParameters().Length == args.Length) {
				return m.Invoke(null, args);
			}
		}
		throw new MissingMethodException(type, name);
	}

	public dynamic Get(string type, string name) {
		PropertyInfo p = T(type).GetProperty(name);
		// A static property is tried first, then a static field of that name.
		return p != null ? p.GetValue(null) : T(type).GetField(name).GetValue(null);
	}

	public dynamic Add(string type) {
		// The GameObject is named after the component type it carries.
		dynamic g = Activator.CreateInstance(T("UnityEngine.GameObject"), type);
		return g.AddComponent(T(type));
	}

	dynamic Popup() {
		dynamic g = Activator.CreateInstance(T("UnityEngine.GameObject"), "Popup");
		g.SetActive(false);
		return g.transform;
	}

	public void Step() {
		// Each step advances the peer's engine by one sixtieth of a second.
		Call("UnityEngine.EngineLoop", "Step", 1f / 60f);
	}

	public void Close() {
		Call("UnityEngine.EngineLoop", "Reset");
		Directory.Delete(data, true);
	}
}

public class LobbyTests : IDisposable {

	readonly MasterServerStandIn master = new MasterServerStandIn();
	readonly List<Peer> peers = new List<Peer>();

	public LobbyTests() {
		master.Start(0);
	}

	public void Dispose() {
		foreach (Peer p in peers) {
			p.Close();
		}
		// Every peer is closed before the master server stops.
		master.Stop();
	}

	Peer NewPeer(int masterPort) {
		Peer p = new Peer(masterPort);
		peers.Add(p);
		return p;
	}

	// Steps every peer, a frame each in turn, until done holds.
	static void Until(Func<bool> done, params Peer[] peers) {
		Stopwatch watch = Stopwatch.StartNew();
		while (!done()) {
			// Fails after 20 seconds of wall-clock time; the 1 ms sleep yields between rounds of
			// frames.
			Assert.True(watch.ElapsedMilliseconds < 20000, "timed out");
			foreach (Peer p in peers) {
				p.Step();
			}
			Thread.Sleep(1);
		}
	}

	// The host's lobby, joined by a friend typing the code in lower case.
	Peer[] Pair() {
		Peer h = NewPeer(master.Port), c = NewPeer(master.Port);
		string code = h.Lobby.Host();
		// A lobby code is five characters drawn from A-Z and 1-9. The friend joins with it
		// lower-cased, so the join has to match regardless of case.
		Assert.Matches("^[A-Z1-9]{5}$", code);
		Until(() => h.Lobby.hostSucceeded, h);
		c.Lobby.Join(code.ToLowerInvariant());
		// The pair is ready once both sides list two players and the host has the seed accepted.
		Until(() => h.Players.ListOfPlayers.Count == 2 && c.Players.ListOfPlayers.Count == 2 && h.Lobby.seedAccepted, h, c);
		return new[] { h, c };
	}

	// The peer shows both rounds (host 7, first friend 42; round and tournament score) as finished.
	static bool RoundShown(Peer p) {
		// Serialize must end in ",7,7" for the host and ",42,42" for the first friend, and both
		// players must be marked finished.
		return p.Players.ListOfPlayers[0].Serialize().EndsWith(",7,7") && p.Players.ListOfPlayers[1].Serialize().EndsWith(",42,42") && p.Lobby.playerFinished[0] && p.Lobby.playerFinished[1];
	}

	[Fact]
	public void FriendsJoinWithTheCodeAndTheLobbyPassesSeedPlayersReadyGameRoundEndsAndList() {
		Peer[] pair = Pair();
		Peer h = pair[0], c = pair[1];
		dynamic hostGame = h.Get("GameController", "Instance"), clientGame = c.Get("GameController", "Instance");
		Assert.True((bool)c.Lobby.seedAccepted);
		Assert.Equal((int)hostGame.randomSeed, (int)clientGame.randomSeed);
		// Each peer sees itself as the local player: the host at index 0, and the friend at index
		// 1 with playerId 1.
		Assert.True(h.Players.ListOfPlayers[0].local && !h.Players.ListOfPlayers[1].local);
		Assert.True(!c.Players.ListOfPlayers[0].local && c.Players.ListOfPlayers[1].local);
		Assert.Equal(1, (int)c.Players.currentPlayer.playerId);

		// A third peer joins with the host's own code after the pair is made, and must get the
		// same seed.
		Peer late = NewPeer(master.Port);
		late.Lobby.Join((string)h.Lobby.lobby);
		Until(() => late.Lobby.seedAccepted && late.Players.ListOfPlayers.Count == 3, h, c, late);
		Assert.Equal((int)hostGame.randomSeed, (int)late.Get("GameController", "Instance").randomSeed);

		c.Lobby.SetPlayerReady();
		Until(() => h.Lobby.playerIsReady[1], h, c, late);

		h.Lobby.StartGame(1);
		Until(() => (int)clientGame.currentGameState == (int)GameState.State_GameIntro, h, c, late);
		Assert.Equal(1, (int)clientGame.currentGame.gameId);

		hostGame.SetCurrentGame(1);
		// The host reports 7 and the friend 42; RoundShown waits until every peer, the late one
		// included, shows both.
		hostGame.MiniGameEnded(7, 0);
		clientGame.MiniGameEnded(42, 0);
		Until(() => RoundShown(h) && RoundShown(c) && RoundShown(late), h, c, late);

		// A second network controller, as a scene that holds one brings, leaves the lobby connected.
		h.Add("MultiplayerConnector");
		h.Step();
		Assert.Equal("ConnectedAsServer", h.Get("Daltara.MS.MasterServerLobbyConnector", "Instance").state.ToString());

		// The list order 2, 1 must arrive unchanged.
		h.Lobby.SendTournamentGameList(new List<int> { 2, 1 });
		Until(() => clientGame.tournamentList.Count == 2, h, c, late);
		Assert.Equal(new List<int> { 2, 1 }, (List<int>)clientGame.tournamentList);

		// The host leaves, so the friend shows its disconnect popup and its connector reports
		// Disconnected.
		h.Lobby.Disconnect();
		Until(() => c.Gui.DisconnectPopup.gameObject.activeSelf, h, c, late);
		Assert.Equal("Disconnected", c.Get("Daltara.MS.MasterServerLobbyConnector", "Instance").state.ToString());
	}

	[Fact]
	public void JoiningWithAnUnknownCodeShowsUnableToJoin() {
		Peer h = NewPeer(master.Port), c = NewPeer(master.Port);
		h.Lobby.Host();
		Until(() => h.Lobby.hostSucceeded, h);
		// 00000 cannot be a lobby code, because codes use 1-9 and never 0, so no lobby matches.
		c.Lobby.Join("00000");
		Until(() => c.Gui.FailedToConnectPopup.gameObject.activeSelf, h, c);
		Assert.Equal("Could not find that lobby.", (string)c.Gui.FailedToConnectText.text);
		Assert.True((bool)c.Lobby.joinFailed);
	}

	[Fact]
	public void WithNoMasterServerJoinAsksThreeTimesThenFails() {
		int port = master.Port;
		// The master server stops before the peer exists, so nothing is listening on its port.
		master.Stop();
		Peer c = NewPeer(port);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		// Console output is captured to count the polling lines, and the finally restores it even
		// if Until times out.
		Console.SetOut(log);
		try {
			c.Lobby.Join("ABCDE");
			Until(() => c.Gui.FailedToConnectPopup.gameObject.activeSelf, c);
		}
		finally {
			Console.SetOut(console);
		}
		// Three "Polling: WBB" lines mean three attempts before the failure message appears.
		Assert.Equal(3, Regex.Matches(log.ToString(), "Polling: WBB").Count);
		Assert.Equal("Could not reach the lobby server.", (string)c.Gui.FailedToConnectText.text);
	}

	[Fact]
	public void MalformedCommandsAreIgnored() {
		Peer[] pair = Pair();
		Peer h = pair[0], c = pair[1];
		dynamic clientGame = c.Get("GameController", "Instance");
		int seed = clientGame.randomSeed;
		// The strings cover non-numeric fields, a lone 4 with no argument, a list with a bad item
		// and an unknown code 99.
		foreach (string bad in new[] { "x;1", "3;x", "0;y", "4", "8;2,z", "99;1" }) {
			h.Get("Daltara.MS.MasterServerLobbyConnector", "Instance").SendData(bad);
		}
		// A valid list sent after them still arrives. Seed, game state, current game and connector
		// state must all be unchanged by the malformed commands.
		h.Lobby.SendTournamentGameList(new List<int> { 1 });
		Until(() => clientGame.tournamentList.Count == 1, h, c);
		Assert.Equal(seed, (int)clientGame.randomSeed);
		Assert.Equal((int)GameState.State_Title, (int)clientGame.currentGameState);
		Assert.Null(clientGame.currentGame);
		Assert.Equal("ConnectedAsClient", c.Get("Daltara.MS.MasterServerLobbyConnector", "Instance").state.ToString());
	}
}
