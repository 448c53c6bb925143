// Stand-in for the Unity master server, as a console program: dotnet run --project stubs/MasterServer -- <port>
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		MasterServerStandIn server = new MasterServerStandIn();
		server.Start(args.Length > 0 ? int.Parse(args[0]) : 23466);
		Console.WriteLine("Master server stand-in listening on 127.0.0.1:" + server.Port);
		Thread.Sleep(Timeout.Infinite);
	}
}
