// Stand-in for the Unity master server (the lobby's host list): keeps each registered host while its connection stays open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

// One JSON array of strings a line: ["register", type, name, port, players] -> ["registered"], ["unregister"],
// ["list", type] -> ["hosts", ip, port, name, players, ...]. The host's ip is the one its connection comes from.
public sealed class MasterServerStandIn
{
	class Host
	{
		public string type, name, ip, port, players;
	}

	TcpListener listener;
	Dictionary<TcpClient, Host> hosts = new Dictionary<TcpClient, Host>();

	public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

	public void Start(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Thread accept = new Thread(() =>
		{
			try
			{
				while (true)
				{
					TcpClient c = listener.AcceptTcpClient();
					Thread t = new Thread(() => Serve(c));
					t.IsBackground = true;
					t.Start();
				}
			}
			catch (SocketException) { }
		});
		accept.IsBackground = true;
		accept.Start();
	}

	public void Stop()
	{
		listener.Stop();
		lock (hosts)
		{
			foreach (TcpClient c in hosts.Keys) c.Close();
			hosts.Clear();
		}
	}

	void Serve(TcpClient c)
	{
		lock (hosts) hosts[c] = null;
		string ip = ((IPEndPoint)c.Client.RemoteEndPoint).Address.ToString();
		try
		{
			StreamReader reader = new StreamReader(c.GetStream());
			StreamWriter writer = new StreamWriter(c.GetStream());
			writer.AutoFlush = true;
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				string[] m = JsonSerializer.Deserialize<string[]>(line);
				List<string> reply = null;
				lock (hosts)
				{
					if (m[0] == "register")
					{
						hosts[c] = new Host { type = m[1], name = m[2], ip = ip, port = m[3], players = m[4] };
						reply = new List<string> { "registered" };
					}
					else if (m[0] == "unregister") hosts[c] = null;
					else if (m[0] == "list")
					{
						reply = new List<string> { "hosts" };
						foreach (Host h in hosts.Values)
							if (h != null && h.type == m[1]) reply.AddRange(new string[] { h.ip, h.port, h.name, h.players });
					}
				}
				if (reply != null) writer.WriteLine(JsonSerializer.Serialize(reply));
			}
		}
		catch (Exception) { }
		lock (hosts) hosts.Remove(c);
		c.Close();
	}
}
