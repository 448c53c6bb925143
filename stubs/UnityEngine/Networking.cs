// Stand-in for the Unity engine's legacy networking (UnityEngine): Network, NetworkView RPCs and the MasterServer client, over TCP on 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
	public enum NetworkConnectionError { CreateSocketOrThreadFailure = -2, AlreadyConnectedToAnotherServer = -1, NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18, NATTargetNotConnected = 69 }

	public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }

	public enum MasterServerEvent
	{
		RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4
	}

	public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute { }

	public struct NetworkPlayer
	{
		internal int id;
		string ip;
		int portNumber;

		internal NetworkPlayer(int id, string ip, int port) { this.id = id; this.ip = ip; portNumber = port; }
		public string ipAddress { get { return ip; } }
		public int port { get { return portNumber; } }
	}

	/// <summary>
	/// Only ip, port, gameName and connectedPlayers exist here; Unity's HostData also has comment,
	/// gameType, playerLimit, useNat and guid.
	/// </summary>
	public sealed class HostData
	{
		public string[] ip;
		public int port;
		public string gameName;
		public int connectedPlayers;
	}

	public sealed class NetworkView : Behaviour
	{
		internal string viewID;
		internal int group;
		internal bool mine;

		public bool isMine { get { return mine; } }

		public void RPC(string name, RPCMode mode, params object[] args) { Network.RPC(this, name, mode, args); }

		// Calls the [RPC] method of that name on this object's scripts, the texts converted to its parameter types.
		internal void Invoke(string name, string[] args)
		{
			foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
				foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					ParameterInfo[] ps = m.GetParameters();
					// Unity also matches an [RPC] method that has an extra last NetworkMessageInfo
					// parameter; here the parameter count must equal the argument count, so such a
					// method is never found.
					if (m.Name != name || !m.IsDefined(typeof(RPC), true) || ps.Length != args.Length) continue;
					object[] values = new object[args.Length];
					// Arguments arrive as invariant-culture text and go back through
					// Convert.ChangeType, so only convertible types such as int, float, bool and
					// string come through, while Unity also carries Vector3, Quaternion,
					// NetworkPlayer and NetworkViewID.
					for (int i = 0; i < args.Length; i++) values[i] = Convert.ChangeType(args[i], ps[i].ParameterType, CultureInfo.InvariantCulture);
					try { m.Invoke(mb, values); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
					return;
				}
			Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + gameObject.name + "'");
		}
	}

	// Messages are JSON arrays of strings, one a line: ["hello", id], ["full"],
	// ["inst", view, owner, group, prefab, x, y, z, qx, qy, qz, qw], ["rpc", view, sender, group, mode, name, args...],
	// ["remove", field, value]. The server is player 0; it keeps buffered ones for later joiners.
	public static class Network
	{
		public static string natFacilitatorIP;
		public static int natFacilitatorPort;
		static TcpListener listener;
		static Link server;
		static bool connected;
		static List<Link> clients = new List<Link>();
		static List<string[]> buffer = new List<string[]>();
		static Dictionary<string, NetworkView> views = new Dictionary<string, NetworkView>();
		static int maxClients, nextPlayer, nextView;
		static NetworkPlayer me = new NetworkPlayer(0, "127.0.0.1", 0);

		public static NetworkPlayer player { get { return me; } }
		public static NetworkPlayer[] connections
		{
			get { return connected ? new NetworkPlayer[] { server.player } : clients.ConvertAll(l => l.player).ToArray(); }
		}
		public static bool isServer { get { return listener != null; } }
		// Only loopback addresses are used.
		public static bool HavePublicAddress() { return false; }

		/// <summary>
		/// The useNat argument is ignored and the listener accepts only loopback connections,
		/// whereas Unity with useNat set goes through the NAT facilitator and listens on all
		/// interfaces.
		/// </summary>
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
		{
			if (listener != null || server != null) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			TcpListener l = new TcpListener(IPAddress.Loopback, listenPort);
			try { l.Start(); }
			catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
			listener = l;
			maxClients = connections;
			nextPlayer = 1;
			me = new NetworkPlayer(0, "127.0.0.1", ((IPEndPoint)l.LocalEndpoint).Port);
			Net.Post(null, () => EngineLoop.Broadcast("OnServerInitialized"));
			Net.Background(() =>
			{
				while (true)
				{
					TcpClient c = l.AcceptTcpClient();
					Net.Post(null, () => Accept(l, c));
				}
			});
			return NetworkConnectionError.NoError;
		}

		static void Accept(TcpListener l, TcpClient c)
		{
			if (l != listener)
			{
				c.Close();
				return;
			}
			IPEndPoint ep = (IPEndPoint)c.Client.RemoteEndPoint;
			Link link = new Link(c, new NetworkPlayer(nextPlayer++, ep.Address.ToString(), ep.Port), Receive, Lost);
			if (clients.Count >= maxClients)
			{
				link.Send("full");
				link.Close();
				return;
			}
			clients.Add(link);
			link.Send("hello", S(link.player.id));
			foreach (string[] m in buffer) link.Send(m);
			EngineLoop.Broadcast("OnPlayerConnected", link.player);
		}

		/// <summary>
		/// Unlike Unity, whose Connect returns at once and connects in the background, this one
		/// blocks for up to three seconds in Net.Dial, and it dials only the first address in
		/// hostData.ip.
		/// </summary>
		public static NetworkConnectionError Connect(HostData hostData)
		{
			if (listener != null || server != null) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
			TcpClient c = Net.Dial(hostData.ip[0], hostData.port);
			if (c == null) Net.Post(null, () => EngineLoop.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
			else server = new Link(c, new NetworkPlayer(0, hostData.ip[0], hostData.port), Receive, Lost);
			return NetworkConnectionError.NoError;
		}

		public static void Disconnect()
		{
			if (listener != null) listener.Stop();
			listener = null;
			foreach (Link l in clients) l.Close();
			clients.Clear();
			if (server != null) server.Close();
			server = null;
			connected = false;
			buffer.Clear();
			views.Clear();
			me = new NetworkPlayer(0, "127.0.0.1", 0);
		}

		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
		{
			if (!isServer && !connected)
			{
				Debug.LogError("Failed Network.Instantiate because we are not connected.");
				return null;
			}
			string path = null;
			foreach (KeyValuePair<string, Object> kv in Resources.cache)
				if (kv.Value == prefab) path = kv.Key.Substring(kv.Key.IndexOf(':') + 1);
			string[] m = { "inst", me.id + "." + (++nextView), S(me.id), S(group), path, S(position.x), S(position.y), S(position.z), S(rotation.x), S(rotation.y), S(rotation.z), S(rotation.w) };
			GameObject g = Spawn(m, true);
			Send(m);
			return g;
		}

		public static void RemoveRPCs(NetworkPlayer player) { Remove(2, player.id); }
		public static void RemoveRPCsInGroup(int group) { Remove(3, group); }

		static void Remove(int field, int value)
		{
			if (isServer) buffer.RemoveAll(m => m[field] == S(value));
			else if (connected) server.Send("remove", S(field), S(value));
		}

		internal static void RPC(NetworkView view, string name, RPCMode mode, object[] args)
		{
			string[] m = new string[6 + args.Length];
			m[0] = "rpc";
			m[1] = view.viewID;
			m[2] = S(me.id);
			m[3] = S(view.group);
			m[4] = S((int)mode);
			m[5] = name;
			for (int i = 0; i < args.Length; i++) m[6 + i] = S(args[i]);
			if (mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && isServer)) Call(m);
			Send(m);
		}

		static void Send(string[] m)
		{
			if (isServer) Pass(null, m);
			else if (connected) server.Send(m);
		}

		// On the server: keeps a buffered message for later joiners and passes it on to the clients but its sender.
		static void Pass(Link from, string[] m)
		{
			RPCMode mode = m[0] == "inst" ? RPCMode.OthersBuffered : (RPCMode)int.Parse(m[4]);
			if (mode == RPCMode.Server) return;
			if (mode == RPCMode.OthersBuffered || mode == RPCMode.AllBuffered) buffer.Add(m);
			foreach (Link l in clients)
				if (l != from) l.Send(m);
		}

		static void Receive(Link from, string[] m)
		{
			if (m[0] == "hello")
			{
				IPEndPoint ep = (IPEndPoint)from.tcp.Client.LocalEndPoint;
				me = new NetworkPlayer(int.Parse(m[1]), ep.Address.ToString(), ep.Port);
				connected = true;
				EngineLoop.Broadcast("OnConnectedToServer");
				return;
			}
			if (m[0] == "full")
			{
				Disconnect();
				EngineLoop.Broadcast("OnFailedToConnect", NetworkConnectionError.TooManyConnectedPlayers);
				return;
			}
			if (m[0] == "remove")
			{
				Remove(int.Parse(m[1]), int.Parse(m[2]));
				return;
			}
			if (isServer) Pass(from, m);
			if (m[0] == "inst") Spawn(m, false);
			else Call(m);
		}

		static void Lost(Link link, bool clean)
		{
			if (clients.Remove(link))
			{
				EngineLoop.Broadcast("OnPlayerDisconnected", link.player);
				return;
			}
			bool was = connected;
			Disconnect();
			if (was) EngineLoop.Broadcast("OnDisconnectedFromServer", clean ? NetworkDisconnection.Disconnected : NetworkDisconnection.LostConnection);
			else EngineLoop.Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
		}

		static GameObject Spawn(string[] m, bool mine)
		{
			Vector3 position = new Vector3(F(m[5]), F(m[6]), F(m[7]));
			GameObject g = (GameObject)Object.Instantiate(Resources.Load(m[4]), position, new Quaternion(F(m[8]), F(m[9]), F(m[10]), F(m[11])));
			NetworkView view = g.GetComponent<NetworkView>();
			view.viewID = m[1];
			view.group = int.Parse(m[3]);
			view.mine = mine;
			views[view.viewID] = view;
			return g;
		}

		static void Call(string[] m)
		{
			NetworkView view;
			string[] args = new string[m.Length - 6];
			Array.Copy(m, 6, args, 0, args.Length);
			if (views.TryGetValue(m[1], out view) && view != null) view.Invoke(m[5], args);
			else Debug.LogWarning("Could not invoke RPC '" + m[5] + "': no network view " + m[1]);
		}

		internal static string S(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }
		static float F(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }
	}

	// The client of the master server stand-in (stubs/MasterServer) at ipAddress:port, over one connection.
	public static class MasterServer
	{
		public static string ipAddress;
		public static int port;
		static Link link;
		static HostData[] hosts = new HostData[0];

		public static void RegisterHost(string gameTypeName, string gameName) { RegisterHost(gameTypeName, gameName, ""); }
		/// <summary>
		/// The comment argument is never sent, so listed hosts carry no comment, unlike hosts
		/// registered through Unity.
		/// </summary>
		public static void RegisterHost(string gameTypeName, string gameName, string comment)
		{
			if (Open()) link.Send("register", gameTypeName, gameName, Network.S(Network.player.port), Network.S(Network.connections.Length + 1));
			else Net.Post(null, () => EngineLoop.Broadcast("OnFailedToConnectToMasterServer", NetworkConnectionError.ConnectionFailed));
		}

		public static void UnregisterHost()
		{
			if (link != null) link.Send("unregister");
		}

		// With no master server a request gets no answer, as an unanswered request would.
		public static void RequestHostList(string gameTypeName)
		{
			if (Open()) link.Send("list", gameTypeName);
			else Debug.Log("MasterServer: no master server at " + ipAddress + ":" + port);
		}

		public static HostData[] PollHostList() { return hosts; }

		static bool Open()
		{
			TcpClient c = link == null ? Net.Dial(ipAddress, port) : null;
			if (c != null) link = new Link(c, new NetworkPlayer(), Receive, (l, clean) => { link = null; });
			return link != null;
		}

		// ["registered"] or ["hosts", ip, port, name, players, ...]
		static void Receive(Link from, string[] m)
		{
			if (m[0] == "registered")
			{
				EngineLoop.Broadcast("OnMasterServerEvent", MasterServerEvent.RegistrationSucceeded);
				return;
			}
			List<HostData> list = new List<HostData>();
			for (int i = 1; i + 3 < m.Length; i += 4)
				list.Add(new HostData { ip = new string[] { m[i] }, port = int.Parse(m[i + 1]), gameName = m[i + 2], connectedPlayers = int.Parse(m[i + 3]) });
			hosts = list.ToArray();
			EngineLoop.Broadcast("OnMasterServerEvent", MasterServerEvent.HostListReceived);
		}

		internal static void Close()
		{
			if (link != null) link.Close();
			link = null;
			hosts = new HostData[0];
		}
	}

	// One TCP connection; each line read reaches the main thread in order, unless this side closed it.
	internal sealed class Link
	{
		internal TcpClient tcp;
		internal NetworkPlayer player;
		internal bool closed;
		StreamWriter writer;

		internal Link(TcpClient tcp, NetworkPlayer player, Action<Link, string[]> received, Action<Link, bool> lost)
		{
			this.tcp = tcp;
			this.player = player;
			writer = new StreamWriter(tcp.GetStream());
			writer.AutoFlush = true;
			StreamReader reader = new StreamReader(tcp.GetStream());
			Net.Background(() =>
			{
				bool clean = false;
				try
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						string[] m = JsonSerializer.Deserialize<string[]>(line);
						Net.Post(this, () => received(this, m));
					}
					clean = true;
				}
				catch (Exception) { }
				Net.Post(this, () => { Close(); lost(this, clean); });
			});
		}

		internal void Send(params string[] m)
		{
			if (closed) return;
			try { writer.WriteLine(JsonSerializer.Serialize(m)); }
			catch (IOException) { }
		}

		internal void Close()
		{
			closed = true;
			tcp.Close();
		}
	}

	// Socket threads hand their work to the main thread, which does it at the start of the next frame.
	internal static class Net
	{
		static ConcurrentQueue<Action> inbox = new ConcurrentQueue<Action>();

		static Net()
		{
			EngineLoop.Frame += () =>
			{
				Action a;
				for (int n = inbox.Count; n > 0 && inbox.TryDequeue(out a); n--) a();
			};
			EngineLoop.Resetting += () =>
			{
				Network.Disconnect();
				MasterServer.Close();
				inbox.Clear();
			};
		}

		internal static void Post(Link link, Action action)
		{
			inbox.Enqueue(() => { if (link == null || !link.closed) action(); });
		}

		internal static void Background(Action work)
		{
			Thread t = new Thread(() => { try { work(); } catch (Exception) { } });
			t.IsBackground = true;
			t.Start();
		}

		internal static TcpClient Dial(string ip, int port)
		{
			TcpClient c = new TcpClient();
			try
			{
				if (c.ConnectAsync(ip, port).Wait(3000)) return c;
			}
			catch (AggregateException) { }
			c.Close();
			return null;
		}
	}
}
