/*
 * Runs a lobby session over Unity's legacy MasterServer and Network APIs as a single component
 * that survives scene loads. A host starts a server on a random port and registers it under a game
 * type and lobby name. A joiner asks for the host list of that game type, picks the entry whose
 * name matches the lobby name, and connects to it. One shared `state` field gates every step: each
 * method checks for the state the previous step set, and if it differs it reports an
 * OnConnectionChanged failure and calls Disconnect. Unity network callbacks move the session
 * forward until a networked communicator exists, after which data is relayed through it. Update
 * counts down TimeOut to retry host-list requests, and Cleanup tears everything down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Daltara.MS
{
    public class MasterServerLobbyConnector : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake by the first connector that survives; any later connector destroys itself
        /// while this one is set.
        /// </summary>
        private static MasterServerLobbyConnector instance;
        public static MasterServerLobbyConnector Instance { get { return instance; } }

        /// <summary>
        /// Every step of hosting and joining checks this value, and Disconnect always returns it to
        /// Disconnected.
        /// </summary>
        public MasterServerState state;
        /// <summary>
        /// Countdown in seconds, decremented in Update. When it expires, only the Polling state on
        /// a joiner acts on it; in every other state it just logs.
        /// </summary>
        public float TimeOut;

        /// <summary>
        /// Reset by Initilize at each Host or Join. Traced through Update: the first request goes
        /// out at Join, then retries raise this to 1 and then 2, each after 5 seconds. At the third
        /// expiry (2 &gt; 1) the join fails, so three requests are sent over about 15 seconds
        /// unless a host list arrives first.
        /// </summary>
        public int RefreshHostListRetries = 0;

        /// <summary>
        /// Lobby name; on a joiner it is compared exactly against HostData.gameName in the received
        /// host list.
        /// </summary>
        string displayName;
        /// <summary>
        /// Game type that the host registers under and the joiner requests the list for.
        /// </summary>
        string serviceType;
        /// <summary>
        /// Local IP and the random port joined by an underscore; attached to every received data
        /// item.
        /// </summary>
        string peerID;

        bool isHost;
        HostData[] hostList;

        /// <summary>
        /// Passed to InitializeServer as the connection limit; OnPlayerConnected unregisters the
        /// host once this many peers are connected.
        /// </summary>
        int maxPeers = 1;
        /// <summary>
        /// Never changed here, so it stays 1. The host starts its communicator at this many
        /// connections, and WaitForCommunicator waits for this many client communicators.
        /// </summary>
        int minPeers = 1;
        /// <summary>
        /// Picked by Random.Range with int bounds, so it falls in 25000 to 49999. The host listens
        /// on it; for a joiner it only feeds peerID.
        /// </summary>
        int port;

        /// <summary>
        /// Marks a connector that Awake is removing as a duplicate, so its OnDestroy skips Cleanup
        /// and leaves the live session's network objects alone.
        /// </summary>
        bool forcingDestroyBecauseDuplicate = false;

        /// <summary>
        /// Recreated by Host and Join. The communicator objects instantiated in OnConnectedToServer
        /// and OnPlayerConnected are added here, so those callbacks rely on Host or Join having run
        /// first.
        /// </summary>
        List<GameObject> objectsToDestroy;

        #region Events
        /// <summary>
        /// Raised with a specific Type on each failure, with ConnectionLost from Cleanup, and with
        /// an event whose Type is left unset once the communicators are ready.
        /// </summary>
        public event System.Action<GlitchConnectionEvent> OnConnectionChanged;
        /// <summary>
        /// Raised for each string that MasterServerCommunicator reports, tagged with this
        /// connector's peerID.
        /// </summary>
        public event System.Action<GlitchData> OnReceiveData;
        #endregion

        #region Unity methods
        /// <summary>
        /// If a singleton already exists, this whole GameObject is destroyed at once. Otherwise any
        /// other connectors still in the scene are destroyed (deferred) and this one becomes the
        /// instance.
        /// </summary>
        void Awake()
        {
            if (instance != null)
            {
                forcingDestroyBecauseDuplicate = true;
                DestroyImmediate(this.gameObject);
                GlitchDebug.Log("[MS] Tried to create 2nd MS LobbyConnector, destroying", "MasterServer");
            }
            else
            {
                var toDestroy = FindObjectsOfType(typeof(MasterServerLobbyConnector));
                foreach (MasterServerLobbyConnector item in toDestroy)
                {
                    if (item != this)
                    {
                        Destroy(item.gameObject);
                    }
                }

                instance = this;
                DontDestroyOnLoad(this.gameObject);

                this.state = MasterServerState.Disconnected;
            }
        }

        /// <summary>
        /// Both flags last for the component's lifetime, so addresses are resolved once and the
        /// handler is subscribed once, however many times Host or Join is called.
        /// </summary>
        private bool hasInitializedAdresses = false;
        private bool hasInitializedEventHandler = false;

        /// <summary>
        /// Addresses are chosen in this order: values from AppInitializer once its JSON has loaded,
        /// then PlayerPrefs when all four keys exist, then built-in defaults. If the JSON loads
        /// only after an earlier call already resolved addresses, it is ignored.
        /// </summary>
        void Initilize()
        {
            RefreshHostListRetries = 0;

            if (AppInitializer.HasLoadedJSON && !hasInitializedAdresses)
            {
                MasterServer.ipAddress = AppInitializer.MasterServerIP;
                MasterServer.port = AppInitializer.MasterServerPort;

                Network.natFacilitatorIP = AppInitializer.FacilitatorIP;
                Network.natFacilitatorPort = AppInitializer.FacilitatorPort;

                hasInitializedAdresses = true;
            }
            else if (!hasInitializedAdresses)
            {
                if (PlayerPrefs.HasKey("MasterServerIP") && PlayerPrefs.HasKey("MasterServerPort") && PlayerPrefs.HasKey("FacilitatorIP") && PlayerPrefs.HasKey("FacilitatorPort"))
                {
                    MasterServer.ipAddress = PlayerPrefs.GetString("MasterServerIP");
                    MasterServer.port = PlayerPrefs.GetInt("MasterServerPort");

                    Network.natFacilitatorIP = PlayerPrefs.GetString("FacilitatorIP");
                    Network.natFacilitatorPort = PlayerPrefs.GetInt("FacilitatorPort");
                }
                else
                {
                    MasterServer.ipAddress = "203.0.113.10";
                    MasterServer.port = 5050;

                    Network.natFacilitatorIP = "203.0.113.10";
                    Network.natFacilitatorPort = 6050;
                }

                hasInitializedAdresses = true;
            }

            if (!hasInitializedEventHandler)
            {
                // Static event; the matching unsubscribe is in OnDestroy.
                MasterServerCommunicator.OnReceiveData += MasterServerCommunicator_OnReceiveData;
                hasInitializedEventHandler = true;
            }

            GlitchDebug.Log("[MS] ip: " + MasterServer.ipAddress + ":" + MasterServer.port, "warning");
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Called before the state check, so even a rejected call resets the retry counter. On
        /// success this only starts the chain: StartServer, then OnServerInitialized,
        /// RegisterServer, and RegistrationSucceeded in OnMasterServerEvent.
        /// </summary>
        public void Host(int maxPeerConnections, string gameName, string lobbyName)
        {
            Initilize();

            if (this.state != MasterServerState.Disconnected)
            {
                GlitchDebug.Log("[MS] Attempting to connect from a faulty state: " + this.state.ToString(), "error");
                return;
            }

            GlitchDebug.Log("[MS] Host", "MasterServer");

            isHost = true;
            objectsToDestroy = new List<GameObject>();
            // A fresh random port on every attempt, so repeated hosts on one machine rarely
            // collide.
            port = Random.Range(25000, 50000);

            serviceType = gameName;
            maxPeers = maxPeerConnections;
            displayName = lobbyName;
            peerID = Network.player.ipAddress + "_" + port;

            state = MasterServerState.Initializing;
            this.StartServer();
        }

        /// <summary>
        /// Moves straight to Polling and sends the first host-list request. The reply is handled in
        /// OnMasterServerEvent, and the 5-second TimeOut starts the retry countdown in Update.
        /// </summary>
        public void Join(string gameName, string lobbyName)
        {
            Initilize();

            if (this.state != MasterServerState.Disconnected)
            {
                GlitchDebug.Log("[MS] Attempting to connect from a faulty state: " + this.state.ToString(), "error");
                return;
            }

            GlitchDebug.Log("[MS] Join", "MasterServer");

            isHost = false;
            port = Random.Range(25000, 50000);
            objectsToDestroy = new List<GameObject>();

            serviceType = gameName;
            displayName = lobbyName;
            peerID = Network.player.ipAddress + "_" + port;
            TimeOut = 5f;

            state = MasterServerState.Polling;
            this.RefreshHostList();
        }
        #endregion
        #region Host

        /// <summary>
        /// The third argument to InitializeServer turns on NAT punch-through, which uses the
        /// facilitator set in Initilize. A NoError result only means setup began; success arrives
        /// through OnServerInitialized.
        /// </summary>
        void StartServer()
        {
            if (state != MasterServerState.Initializing)
            {
                GlitchDebug.Log("[MS] Attempting to Start a server from a faulty state: " + this.state.ToString(), "error");
                if (OnConnectionChanged != null)
                {
                    OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.ConnectionToMasterServerFailed });
                }
                Disconnect(false);
                return;
            }

            GlitchDebug.Log("[MS] Initializing Server, Has public IP: " + Network.HavePublicAddress(), "Masterserver");

            NetworkConnectionError error = Network.InitializeServer(maxPeers, port, true);

            if (error != NetworkConnectionError.NoError)
            {
                GlitchDebug.Log("[MS] Initialize Server failed, timeout.", "Masterserver");
                GlitchDebug.Log("ERROR: " + error.ToString(), "warning");
                // Disconnect below sets Disconnected, so when this countdown expires Update only
                // logs.
                TimeOut = 5f;

                GlitchDebug.Log("[MS] Failed to Start a server, ERROR: " + error.ToString(), "error");

                // Socket or connection errors are reported as a master-server failure; any other
                // error is reported as being unable to host.
                if (error == NetworkConnectionError.ConnectionFailed || error == NetworkConnectionError.CreateSocketOrThreadFailure)
                {
                    if (OnConnectionChanged != null)
                    {
                        OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.ConnectionToMasterServerFailed });
                    }
                }
                else
                {
                    if (OnConnectionChanged != null)
                    {
                        OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.UnableToHostGame });
                    }
                }

                this.Disconnect(false);
            }
        }

        /// <summary>
        /// Unity callback after InitializeServer succeeds; it moves the host on to registration.
        /// </summary>
        void OnServerInitialized()
        {
            if (state != MasterServerState.Initializing)
            {
                GlitchDebug.Log("[MS] OnServerInitialized from a faulty state: " + this.state.ToString(), "error");
                if (OnConnectionChanged != null) OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.UnableToHostGame });
                Disconnect(false);
                return;
            }

            GlitchDebug.Log("[MS] Server Initialized, registering host", "Masterserver");
            state = MasterServerState.WaitingToBeRegistered;
            this.RegisterServer();
        }

        /// <summary>
        /// Registration results arrive asynchronously as MasterServerEvent values in
        /// OnMasterServerEvent.
        /// </summary>
        void RegisterServer()
        {
            if (state != MasterServerState.WaitingToBeRegistered)
            {
                GlitchDebug.Log("[MS] Attempting to Register a server from a faulty state: " + this.state.ToString(), "error");
                if (OnConnectionChanged != null) OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.UnableToHostGame });
                Disconnect(false);
                return;
            }

            GlitchDebug.Log("[MS] Registering server", "important");
            MasterServer.RegisterHost(serviceType, displayName);
        }

        /// <summary>
        /// Public so callers can take the game off the host list without ending the session.
        /// </summary>
        public void UnregisterServer()
        {
            GlitchDebug.Log("[MS] Unregistering server", "important");
            MasterServer.UnregisterHost();
        }

        /// <summary>
        /// Returns without an event when already Disconnected, so a late failure after a teardown
        /// does not report a second error.
        /// </summary>
        void OnFailedToConnectToMasterServer(NetworkConnectionError info)
        {
            if (this.state == MasterServerState.Disconnected) return;
            GlitchDebug.Log("[MS] FailedToConnectToMasterServer from a faulty state: " + this.state.ToString(), "error");

            if (OnConnectionChanged != null)
            {
                OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.ConnectionToMasterServerFailed });
            }

            Disconnect(false);
        }

        /// <summary>
        /// The host's registration outcome and the joiner's host list both arrive here.
        /// </summary>
        void OnMasterServerEvent(MasterServerEvent msEvent)
        {
            GlitchDebug.Log("[MS] MasterServerEvent: " + msEvent.ToString(), "GCData");
            switch (msEvent)
            {
                // Both branches end in Polling. The host then waits in that state for players in
                // OnPlayerConnected; the 1-second TimeOut expires harmlessly because Update
                // ignores Polling on a host.
                case MasterServerEvent.RegistrationSucceeded:
                    if (state != MasterServerState.WaitingToBeRegistered && state != MasterServerState.Polling)
                    {
                        GlitchDebug.Log("[MS] RegistrationSucceeded arrived at faulty state: " + this.state.ToString(), "Masterserver");
                        state = MasterServerState.Polling;
                    }
                    else
                    {
                        GlitchDebug.Log("[MS] RegistrationSucceeded, nothing special " + this.state.ToString(), "Masterserver");
                        state = MasterServerState.Polling;
                    }
                    TimeOut = 1f;
                    break;
                // The two name and type rejections are treated as final: no retry, only
                // UnableToHostGame and a teardown.
                case MasterServerEvent.RegistrationFailedGameName:
                    GlitchDebug.Log("[MS] RegistrationFailedGameName. This is final.", "error");
                    if (OnConnectionChanged != null)
                    {
                        OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.UnableToHostGame });
                    }
                    Disconnect(false);
                    break;
                case MasterServerEvent.RegistrationFailedGameType:
                    GlitchDebug.Log("[MS] RegistrationFailedGameType. This is final.", "error");
                    if (OnConnectionChanged != null)
                    {
                        OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.UnableToHostGame });
                    }
                    Disconnect(false);
                    break;
                // Disconnect runs before the TimeOut assignment, so that countdown later expires
                // in Disconnected and only logs.
                case MasterServerEvent.RegistrationFailedNoServer:
                    if (OnConnectionChanged != null)
                    {
                        OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.UnableToHostGame });
                    }
                    Disconnect(false);

                    GlitchDebug.Log("[MS] RegistrationFailedNoServer, failed to register server.", "error");
                    TimeOut = 1f;
                    break;
                // Handled even outside Polling; the mismatch is only logged.
                case MasterServerEvent.HostListReceived:
                    if (state != MasterServerState.Polling)
                    {
                        GlitchDebug.Log("[MS] NOTE: HostListReceived arrived at faulty state: " + this.state.ToString(), "error");
                    }
                    hostList = MasterServer.PollHostList();
                    foreach (HostData hostListItem in hostList)
                    {
                        // HostData.ip is a string array, joined here with dots for the log.
                        GlitchDebug.Log("[MS] Host Found: " + string.Join(".", hostListItem.ip) + ":" + hostListItem.port + " (" + hostListItem.connectedPlayers + " connections)", "GCData");
                    }

                    HostData wantedHost = null;
                    // The first entry whose gameName equals displayName exactly (case-sensitive)
                    // wins. For example, with entries "Lobby A" and "lobby a" and displayName
                    // "lobby a", the second entry is chosen.
                    foreach (HostData hostListItem in hostList)
                    {
                        if (hostListItem.gameName.Equals(displayName))
                        {
                            GlitchDebug.Log("[MS] Found Host [" + displayName + "]: " + string.Join(".", hostListItem.ip) + ":" + hostListItem.port + " (" + hostListItem.connectedPlayers + " connections)", "MasterServer");
                            wantedHost = hostListItem;
                            break;
                        }
                    }

                    // A missing lobby ends the join at once with UnableToJoinGame. The state
                    // becomes Disconnected, so the retry branch in Update never runs for this
                    // attempt.
                    if (wantedHost != null)
                    {
                        GlitchDebug.Log("[MS] Joining Host  [" + displayName + "]: " + string.Join(".", wantedHost.ip) + ":" + wantedHost.port + " (" + wantedHost.connectedPlayers + " connections)", "MasterServer");

                        state = MasterServerState.Joining;
                        this.JoinServer(wantedHost);
                    }
                    else
                    {
                        TimeOut = 1f;
                        GlitchDebug.Log("[MS] Host NOT Found [" + displayName + "]", "MasterServer");

                        if (OnConnectionChanged != null)
                        {
                            OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.UnableToJoinGame });
                        }
                        Disconnect(false);
                    }

                    break;
            }
        }
        #endregion
        #region Join

        /// <summary>
        /// Only valid in Polling. The reply comes back as HostListReceived, and Update calls this
        /// again on timeout.
        /// </summary>
        void RefreshHostList()
        {

            if (state != MasterServerState.Polling)
            {
                GlitchDebug.Log("[MS] Attempting to RefreshHostListfrom a faulty state: " + this.state.ToString(), "error");
                return;
            }

            GlitchDebug.Log("[MS] Polling: " + serviceType, "GCData");
            MasterServer.RequestHostList(serviceType);
        }

        /// <summary>
        /// Network.Connect returning NoError only means the attempt started. The outcome arrives in
        /// OnConnectedToServer or OnFailedToConnect.
        /// </summary>
        void JoinServer(HostData hostData)
        {
            if (state != MasterServerState.Joining)
            {
                GlitchDebug.Log("[MS] Attempting to JoinServer a faulty state: " + this.state.ToString(), "error");
                return;
            }

            GlitchDebug.Log("[MS] Attempting to join Server", "Masterserver");
            NetworkConnectionError error = Network.Connect(hostData);
            if (error == NetworkConnectionError.NoError)
            {
                GlitchDebug.Log("[MS] Seemingly joined Server", "Masterserver");
                state = MasterServerState.WaitingToJoin;
            }
            else
            {
                GlitchDebug.Log("[MS] Join Server failed", "Masterserver");
                GlitchDebug.Log("ERROR: " + error.ToString(), "warning");

                // Uses the same error mapping as StartServer: socket or connection errors count as
                // a master-server failure, and anything else as being unable to join.
                if (error == NetworkConnectionError.ConnectionFailed || error == NetworkConnectionError.CreateSocketOrThreadFailure)
                {
                    if (OnConnectionChanged != null)
                    {
                        OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.ConnectionToMasterServerFailed });
                    }
                }
                else
                {
                    if (OnConnectionChanged != null)
                    {
                        OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.UnableToJoinGame });
                    }
                }

                this.Disconnect(false);
            }
        }

        /// <summary>
        /// Client-side success. It proceeds even from an unexpected state, spawns its client
        /// communicator over the network in group 0, and waits for the communicators.
        /// </summary>
        void OnConnectedToServer()
        {
            if (state != MasterServerState.WaitingToJoin)
            {
                GlitchDebug.Log("[MS] NOTE: OnConnectedToServer at a faulty state: " + this.state.ToString(), "error");
            }

            GlitchDebug.Log("[MS] Server Joined Successfully", "Masterserver");
            state = MasterServerState.ConnectedAsClientWaitForComm;
            objectsToDestroy.Add(Network.Instantiate(Resources.Load("_MasterServerCommunicatorClient"), Vector3.zero, Quaternion.identity, 0) as GameObject);
            StartCoroutine(WaitForCommunicator());
        }

        /// <summary>
        /// Every failure ends the session. The TimeOut set afterwards expires in Disconnected and
        /// only logs.
        /// </summary>
        void OnFailedToConnect(NetworkConnectionError error)
        {
            GlitchDebug.Log("[MS] OnFailedToConnect error: " + error.ToString(), "error");

            if (error == NetworkConnectionError.ConnectionFailed || error == NetworkConnectionError.CreateSocketOrThreadFailure)
            {
                if (OnConnectionChanged != null)
                {
                    OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.ConnectionToMasterServerFailed });
                }
            }
            else
            {
                if (OnConnectionChanged != null)
                {
                    OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.UnableToJoinGame });
                }
            }

            Disconnect(false);
            TimeOut = 5f;
        }
        #endregion
        #region Common
        /// <summary>
        /// Runs on the server for each new peer. The communicator starts only while the host is
        /// still in Polling (registered and waiting), so later connections do not spawn a second
        /// one.
        /// </summary>
        void OnPlayerConnected()
        {
            GlitchDebug.Log("[MS] Player Connected (" + Network.connections.Length + "/" + maxPeers + " connections)", "Masterserver");

            if (state == MasterServerState.Polling && Network.connections.Length >= minPeers)
            {
                GlitchDebug.Log("[MS] Starting Communicator", "Masterserver");
                state = MasterServerState.ConnectedAsServerWaitForComm;
                objectsToDestroy.Add(Network.Instantiate(Resources.Load("_MasterServerCommunicator"), Vector3.zero, Quaternion.identity, 0) as GameObject);
                StartCoroutine(WaitForCommunicator());
            }

            // A full server leaves the host list so no more joiners find it. For example, with
            // maxPeers 1 the first connection both starts the communicator and unregisters.
            if (Network.connections.Length >= maxPeers)
            {
                MasterServer.UnregisterHost();
            }
        }

        /// <summary>
        /// Buffered RPCs for the remaining connections are dropped before Cleanup, which raises
        /// ConnectionLost.
        /// </summary>
        void OnDisconnectedFromServer(NetworkDisconnection info)
        {
            GlitchDebug.Log("[MS] OnDisconnectedFromServer, reason: " + info.ToString(), "Masterserver");

            foreach (NetworkPlayer player in Network.connections)
            {
                Network.RemoveRPCs(player);
            }

            Cleanup(true);
            state = MasterServerState.Disconnected;
        }

        /// <summary>
        /// Any single peer leaving ends the whole session, with a ConnectionLost event.
        /// </summary>
        void OnPlayerDisconnected(NetworkPlayer player)
        {
            GlitchDebug.Log("[MS] OnPlayerDisconnected", "Masterserver");
            Network.RemoveRPCs(player);
            Disconnect(true);
        }
        #endregion
        #region Communicators

        /// <summary>
        /// Checks once per second. It finishes when the server communicator exists and at least
        /// minPeers client communicators are registered, then moves the waiting state to its
        /// connected state and raises OnConnectionChanged. Host and client wait on the same
        /// condition.
        /// </summary>
        IEnumerator WaitForCommunicator()
        {
            if (state != MasterServerState.ConnectedAsClientWaitForComm && state != MasterServerState.ConnectedAsServerWaitForComm)
            {
                GlitchDebug.Log("[MS] NOTE: WaitForCommunicator on a faulty state: " + this.state.ToString(), "error");
            }

            GlitchDebug.Log("[MS] Starting waitforcomm. loop", "masterserver");

            while (true)
            {
                if (MasterServerCommunicator.Instance != null && MasterServerCommunicatorClient.Instances.Count >= minPeers)
                {
                    GlitchDebug.Log("[MS] Finished Initializing Communicators", "Masterserver");
                    if (state == MasterServerState.ConnectedAsServerWaitForComm)
                    {
                        state = MasterServerState.ConnectedAsServer;
                    }

                    if (state == MasterServerState.ConnectedAsClientWaitForComm)
                    {
                        state = MasterServerState.ConnectedAsClient;
                    }

                    if (OnConnectionChanged != null)
                    {
                        OnConnectionChanged(new GlitchConnectionEvent());
                    }
                    break;
                }

                // Stops without an event if the state left the waiting states, for example after
                // Disconnect set it to Disconnected.
                if(state != MasterServerState.ConnectedAsClientWaitForComm && state != MasterServerState.ConnectedAsServerWaitForComm)
                {
                    GlitchDebug.Log("[MS] Was waiting in comm loop, but leaving, cause state =" + state.ToString(), "error");
                    break;
                }

                // The log compares the count with maxPeers, but the exit check above uses
                // minPeers.
                GlitchDebug.Log("[MS] Waiting (" + MasterServerCommunicatorClient.Instances.Count + "/" + maxPeers + " connections)", "Masterserver");
                yield return new WaitForSeconds(1f);
            }
        }
        #endregion

        /// <summary>
        /// TimeOut is clamped to 0 when it expires, so each value assigned elsewhere triggers at
        /// most one action.
        /// </summary>
        void Update()
        {
            if (TimeOut > 0)
            {
                TimeOut -= Time.deltaTime;
                if (TimeOut <= 0f)
                {
                    TimeOut = 0;
                    switch (state)
                    {
                        case MasterServerState.Polling:
                            if (!isHost)
                            {
                                if (RefreshHostListRetries > 1)
                                {
                                    if (OnConnectionChanged != null)
                                    {
                                        OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.ConnectionToMasterServerFailed });
                                    }
                                    this.Disconnect(false);
                                }
                                else
                                {
                                    TimeOut = 5;

                                    RefreshHostListRetries += 1;
                                    RefreshHostList();
                                }
                            }
                            break;
                        default:
                            GlitchDebug.Log("Timeout was set, but nothing happened at " + this.state.ToString(), "WARNING");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the real instance tears down the session here; every instance removes its own
        /// handler from the static event.
        /// </summary>
        void OnDestroy()
        {
            if (!forcingDestroyBecauseDuplicate)
            {
                state = MasterServerState.Disconnected;
                Cleanup(false);
            }

            MasterServerCommunicator.OnReceiveData -= MasterServerCommunicator_OnReceiveData;
        }

        /// <summary>
        /// Leaves state unchanged, so callers set Disconnected afterwards. The lost-connection
        /// event fires first, while the communicators still exist.
        /// </summary>
        void Cleanup(bool throwConnectionLostEvent)
        {
            GlitchDebug.Log("[MS] Cleanup", "MasterServer");

            if (throwConnectionLostEvent && OnConnectionChanged != null)
            {
                OnConnectionChanged(new GlitchConnectionEvent { Type = GlitchConnectionEvent.GlitchConnectionEventType.ConnectionLost });
            }

            if (isHost)
            {
                MasterServer.UnregisterHost();
                isHost = false;
            }

            // The communicator prefabs are network-instantiated in group 0, so their buffered RPCs
            // are removed here.
            Network.RemoveRPCsInGroup(0);

            if (MasterServerCommunicator.Instance != null)
            {
                MasterServerCommunicator.Instance.Destroy();
            }

            if (MasterServerCommunicatorClient.Instances != null)
            {
                foreach (var item in MasterServerCommunicatorClient.Instances)
                {
                    Destroy(item.gameObject);
                }

                MasterServerCommunicatorClient.Instances.Clear();
            }

            // Sweeps the scene for communicators that were not reachable through the static
            // references above.
            var instances = FindObjectsOfType<MasterServerCommunicator>();
            for (int i = 0; i < instances.Length; i++)
            {
                Destroy(instances[i].gameObject);
            }
            var instancesC = FindObjectsOfType<MasterServerCommunicatorClient>();
            for (int i = 0; i < instancesC.Length; i++)
            {
                Destroy(instancesC[i].gameObject);
            }
        }

        /// <summary>
        /// The default raises ConnectionLost. Internal failure paths pass false because they have
        /// already raised a more specific event. Handlers run inside Cleanup, before state becomes
        /// Disconnected.
        /// </summary>
        public void Disconnect(bool throwLostConnectionEvent = true)
        {
            GlitchDebug.Log("[MS] Disconnect", "Masterserver");
            Network.Disconnect();

            Cleanup(throwLostConnectionEvent);
            state = MasterServerState.Disconnected;
        }

        /// <summary>
        /// Nothing is built or logged when no one listens. PeerID is this connector's own ID, not
        /// one taken from the data.
        /// </summary>
        void MasterServerCommunicator_OnReceiveData(string data)
        {
            if (OnReceiveData != null)
            {
                GlitchData gData = new GlitchData { Data = data, PeerID = this.peerID };
                GlitchDebug.Log("[MS] Data received: " + gData.Data, "GCData");
                OnReceiveData(gData);
            }
        }

        public void SendData(string data)
        {
            // Nothing is sent while Disconnected, or before the communicator exists.
            if (state != MasterServerState.Disconnected && MasterServerCommunicator.Instance != null)
            {
                GlitchDebug.Log("[MS] SendData: " + data, "GCData");
                // The reliable path goes through the single MasterServerCommunicator on both host
                // and client.
                MasterServerCommunicator.Instance.SendData(data);
            }
        }

        /// <summary>
        /// Requires any state other than Disconnected; the route then depends on whether this peer
        /// runs the server.
        /// </summary>
        public void SendDataUnreliably(string data)
        {
            if (state != MasterServerState.Disconnected)
            {
                GlitchDebug.Log("[MS] SendDataUnreliably: " + data, "GCData");
                // The server streams through its single communicator. A client uses the
                // communicator whose NetworkView it owns. If none exists yet, the data is dropped
                // without notice.
                if (Network.isServer)
                {
                    if (MasterServerCommunicator.Instance != null)
                    {
                        MasterServerCommunicator.Instance.StreamData(data);
                    }
                }
                else
                {
                    // Picks the first client communicator whose NetworkView this peer owns, which
                    // is the one OnConnectedToServer spawned.
                    var comm = MasterServerCommunicatorClient.Instances.FirstOrDefault(item => item.GetComponent<NetworkView>().isMine);
                    if (comm != null)
                    {
                        comm.StreamData(data);
                    }
                }
            }
        }

        /// <summary>
        /// Another name for SendDataUnreliably; both go through the streaming path.
        /// </summary>
        public void SendDataStream(string data)
        {
            this.SendDataUnreliably(data);
        }

        /// <summary>
        /// Built anew on each read, one entry per current connection, using the same
        /// "&lt;ip&gt;_&lt;port&gt;" form as peerID.
        /// </summary>
        public IEnumerable<GlitchPeer> PeerList
        {
            get
            {
                return Network.connections.Select(item => new GlitchPeer { PeerID = item.ipAddress + "_" + item.port });
            }
            
        }
    }
}
