// Starts the speech stand-in on the port given as the first argument (default 8766).
using System;
using System.Threading;

public static class Program
{
	public static void Main(string[] args)
	{
		var server = new SpeechServer(int.Parse(args.Length > 0 ? args[0] : "8766"));
		server.Start();
		Console.WriteLine("Speech service listening on " + server.Url);
		Thread.Sleep(Timeout.Infinite);
	}
}
