// Starts the server stand-in: the port from the first argument or the setting GAME_SERVER_PORT
// (default 8765), the data from the second argument or data.json beside the program.
using System;
using System.IO;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		string portSetting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "8765";
		string dataFile = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
		var server = new GameServer(int.Parse(portSetting), dataFile);
		server.Start();
		Console.WriteLine("Server listening on " + server.Url);
		Thread.Sleep(Timeout.Infinite);
	}
}
