using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchMB : PlayerSession
{
	readonly ITestOutputHelper log;
	public ScratchMB(ITestOutputHelper l) { log = l; }

	[Fact]
	public void Explore()
	{
		player.Start("MountBounce", true);
		var game = Camera.main.GetComponent<DoodleJumpGame>();
		for (int i = 0; i < 40; i++)
		{
			if (i == 10) Input.SetKey(KeyCode.D, true);
			if (i == 14) Input.SetKey(KeyCode.D, false);
			Seconds(0.25f);
			var rb = game.player.GetComponent<Rigidbody2D>();
			log.WriteLine(i + " pos " + game.player.transform.localPosition + " v " + rb.velocity + " score " + game.scoreNumber.text + " dead " + game.GameDeathTriggered() + " plats " + game.GetUsedPlatforms().Count);
		}
		foreach (var e in EngineLoop.Exceptions.Take(3)) log.WriteLine(e.InnerException?.ToString() ?? e.ToString()); log.WriteLine("exc " + EngineLoop.Exceptions.Count);
	}
}
