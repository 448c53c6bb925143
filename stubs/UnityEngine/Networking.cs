// Stand-in for the Unity engine's legacy networking (UnityEngine): declarations only, replaced by the networking stand-in.
using System;

namespace UnityEngine
{
	public enum NetworkConnectionError { AlreadyConnectedToAnotherServer = -1, NoError = 0, ConnectionFailed = 15, TooManyConnectedPlayers = 18, NATTargetNotConnected = 69 }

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
		public string ipAddress { get { return "127.0.0.1"; } }
		public int port { get { return 0; } }
	}

	public sealed class HostData
	{
		public string[] ip;
		public int port;
		public string gameName;
		public int connectedPlayers;
	}

	public sealed class NetworkView : Behaviour
	{
		public bool isMine { get { return true; } }
		public void RPC(string name, RPCMode mode, params object[] args) { }
	}

	public static class Network
	{
		public static string natFacilitatorIP;
		public static int natFacilitatorPort;
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
		public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
		public static bool isServer { get { return false; } }
		public static bool HavePublicAddress() { return false; }
		public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat) { return NetworkConnectionError.ConnectionFailed; }
		public static NetworkConnectionError Connect(HostData hostData) { return NetworkConnectionError.ConnectionFailed; }
		public static void Disconnect() { }
		public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) { return Object.Instantiate(prefab, position, rotation); }
		public static void RemoveRPCs(NetworkPlayer player) { }
		public static void RemoveRPCsInGroup(int group) { }
	}

	public static class MasterServer
	{
		public static string ipAddress;
		public static int port;
		public static void RegisterHost(string gameTypeName, string gameName) { }
		public static void RegisterHost(string gameTypeName, string gameName, string comment) { }
		public static void UnregisterHost() { }
		public static void RequestHostList(string gameTypeName) { }
		public static HostData[] PollHostList() { return new HostData[0]; }
	}
}
