using System;

/// <summary>
/// The start: does what the engine's player does with the scene files. It registers the scenes and
/// prefabs, loads the first scene (or the one named on the command line) and runs the loop, reading
/// one command a line from standard input.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string scene = args.Length > 0 ? args[0] : Player.FirstScene;
		var player = new Player(Console.Out);
		if (!player.Start(scene, args.Length > 0)) return 1;
		string line;
		while (!player.Ended && (line = Console.ReadLine()) != null)
			player.Execute(line);
		return 0;
	}
}
