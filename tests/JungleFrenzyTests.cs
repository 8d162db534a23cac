/*
 * Each test goes through Play, which opens the game from the menu, keeps the camera's GameManager
 * and GenerateLevel in fields and can force one segment before it clicks level 1. The later steps
 * read those fields for lives, score, distance and the runner's height. Input goes through Do, and
 * time goes forward through EngineLoop.RunUntil until a condition holds or its limit in seconds
 * passes. The debug test changes static state and puts it back in a finally block, because statics
 * stay set for the next test in the process.
 */
using System;
using System.Collections.Generic;
using JungleFrenzy;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jungle Frenzy, opened from the games menu and run through GameBase.</summary>
public class JungleFrenzyTests : PlayerSession
{
	// The platform segments, as the debug options number them.
	const int Platforms = 1, Water = 2, Spikes = 3;

	/// <summary>
	/// Both fields are null until Play has run, so every test calls Play first.
	/// </summary>
	GameManager manager;
	GenerateLevel level;

	/// <summary>Opens the game from the menu and starts its level, kept to one segment when one is given.</summary>
	void Play(int segment = 0)
	{
		OpenGame("Jungle Frenzy", "JungleFrenzy");
		manager = Camera.main.GetComponent<GameManager>();
		level = Camera.main.GetComponent<GenerateLevel>();
		// A segment of 0 leaves the flag off. The number is zero-based, so Platforms (1) forces
		// segment 0 and Spikes (3) forces segment 2.
		level.debugForceSegment = segment > 0;
		level.debugForceSegmentNumber = segment - 1;
		Do("click Level~1");
	}

	/// <summary>
	/// The countdown must end within 5 seconds, or the test fails here.
	/// </summary>
	void RunAfterCountdown() { Assert.True(EngineLoop.RunUntil(() => manager.started, 5)); }

	float Y { get { return manager.playerObj.transform.localPosition.y; } }

	/// <summary>
	/// Positive while rising, negative while falling and zero when resting on the ground. The jump
	/// test relies on these three cases.
	/// </summary>
	float Rising { get { return manager.playerObj.GetComponent<Rigidbody2D>().velocity.y; } }

	/// <summary>
	/// The newest ground column is last in the list, so a larger x here means more ground has been
	/// built ahead.
	/// </summary>
	float GroundEnd() { return level.groundObjects[level.groundObjects.Count - 1].transform.localPosition.x; }

	static string Text(string path) { return Object(path).GetComponent<TextMeshProUGUI>().text; }

	[Fact]
	public void TheCountdownRunsThenTheRunnerRunsOverGeneratedGroundAndPlatforms()
	{
		Play(Platforms);
		var shown = new List<string>();
		Assert.True(EngineLoop.RunUntil(() =>
		{
			TextMeshProUGUI countdown = manager.countdownText;
			// A text is added only when it differs from the last one recorded. A "3" shown for
			// many frames counts once, so the list holds one entry for each step of the countdown.
			if (countdown.gameObject.activeInHierarchy && (shown.Count == 0 || shown[shown.Count - 1] != countdown.text)) shown.Add(countdown.text);
			// Until the run starts, the level must not scroll at all.
			if (!manager.started) Assert.Equal(0, level.distanceTravelled);
			return manager.started && !countdown.gameObject.activeInHierarchy;
		}, 8));
		Assert.Equal(new[] { "3", "2", "1", "GO!" }, shown);

		GameObject firstColumn = level.groundObjects[0];
		float groundEnd = GroundEnd();
		Do("wait 8");
		Assert.True(level.distanceTravelled > 2500);
		Assert.False(firstColumn.activeSelf);
		Assert.True(GroundEnd() > groundEnd + 2000);
		Assert.NotEmpty(level.platformObjects);
		Assert.Equal(-190, Y, 0);
		Assert.Equal(3, manager.lives);
	}

	[Fact]
	public void SpaceOrAClickBelowTheTopJumpsAndASecondPressInTheAirJumpsAgain()
	{
		Play(Platforms);
		RunAfterCountdown();
		Do("wait 0.5");
		float ground = Y;
		Do("key Space", "wait 0.2");
		Assert.True(Y > ground + 100 && Rising > 0);
		// Waiting for the velocity to turn negative catches the top of the first jump, so the
		// second jump is measured from that peak.
		Assert.True(EngineLoop.RunUntil(() => Rising < 0, 1));
		float firstPeak = Y;
		Do("key Space", "wait 0.1");
		Assert.True(Rising > 0);
		Assert.True(EngineLoop.RunUntil(() => Rising < 0, 1));
		Assert.True(Y > firstPeak + 100);
		// A third press in the air does nothing.
		Do("key Space", "wait 0.1");
		Assert.True(Rising < 0);
		Assert.True(EngineLoop.RunUntil(() => Rising == 0, 3));
		Assert.Equal(ground, Y, 0);

		// Input y counts from the bottom of the screen, so this press lands near the top edge and
		// must not jump. The press at half the height must jump.
		Do("mouse 10 " + (Screen.height - 10), "down", "up", "wait 0.2");
		Assert.Equal(ground, Y, 0);
		Do("mouse 10 " + Screen.height / 2, "down", "up", "wait 0.2");
		Assert.True(Y > ground + 100);
	}

	[Fact]
	public void ACoinRaisesTheScoreAndTheShownScoreFollowsIt()
	{
		Play(Platforms);
		RunAfterCountdown();
		Assert.True(EngineLoop.RunUntil(() => manager.GetScore() > 0, 10));
		Assert.Equal(50, manager.GetScore());
		Assert.Equal("0", Text("HUD/Score"));
		Assert.True(EngineLoop.RunUntil(() => Text("HUD/Score") != "0", 1));
		Assert.Equal("50", Text("HUD/Score"));
	}

	[Fact]
	public void TheSignpostStandsAt500mAndPassingItOpensATreasureThatRaisesTheScore()
	{
		Play(Platforms);
		RunAfterCountdown();
		Assert.True(EngineLoop.RunUntil(() => Object("Signpost(Clone)") != null, 40));
		Assert.Equal("500", Text("Signpost(Clone)/Distance"));

		int score = 0;
		// The score is read on every frame until the highlight appears. It then holds the value
		// from the frame just before the treasure opened, so the treasure's gain must be exactly
		// 500.
		Assert.True(EngineLoop.RunUntil(() =>
		{
			if (Object("GameElements/Highlight") != null) return true;
			score = manager.GetScore();
			return false;
		}, 5));
		Assert.Equal(score + 500, manager.GetScore());
		Assert.Equal(10, Array.FindAll(UnityEngine.Object.FindObjectsOfType<Collectable>(), c => c.name == "TreasureCoin").Length);
	}

	/// <summary>Runs the segment without a jump until the runner has lost its first life.</summary>
	void RunUntilALifeIsLost(int segment)
	{
		Play(segment);
		RunAfterCountdown();
		// Asserting exactly 2 afterwards shows that the hazard took one life, not several at once.
		Assert.True(EngineLoop.RunUntil(() => manager.lives < 3, 15));
		Assert.Equal(2, manager.lives);
	}

	[Fact]
	public void AHazardCostsALifeAndKnocksTheRunnerUp()
	{
		RunUntilALifeIsLost(Spikes);
		Assert.True(Rising > 0);
		Do("wait 0.5");
		Assert.Equal(2, manager.lives);
		Assert.Same(manager.lifeSprite, manager.livesImages[1].sprite);
		Assert.Same(manager.lifeFadedSprite, manager.livesImages[2].sprite);
	}

	[Fact]
	public void FallingIntoWaterCostsALifeAndTheThirdShowsTheGameOverPageThenRestartPlaysAgain()
	{
		RunUntilALifeIsLost(Water);
		// A runner lower than its ground height of -190 has dropped into the water.
		Assert.True(Y < -190);

		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 40));
		Assert.True(manager.lives <= 0);
		Assert.Equal(manager.GetScore().ToString(), Text("GameOverCanvas/Score"));

		Do("wait 5", "click GameOverCanvas/RestartButton");
		RunAfterCountdown();
		Do("wait 0.5");
		Assert.Equal(3, manager.lives);
		Assert.Equal(0, manager.GetScore());
		Assert.Equal(-190, Y, 0);
	}

	[Fact]
	public void PauseStopsTheRunAndResumeGoesOn()
	{
		Play(Platforms);
		RunAfterCountdown();
		Do("key P");
		float distance = level.distanceTravelled;
		Do("wait 1");
		Assert.True(GameBase.Instance.IsPaused());
		Assert.Equal(distance, level.distanceTravelled);
		Do("click ResumeButton", "wait 1");
		Assert.False(GameBase.Instance.IsPaused());
		Assert.True(level.distanceTravelled > distance + 300);
	}

	[Fact]
	public void InADebugRunEachDebugOptionChangesWhatItNames()
	{
		MCP.isDebug = true;
		try
		{
			Play();
			RunAfterCountdown();
			PlayerController runner = manager.playerObj.GetComponent<PlayerController>();
			Assert.StartsWith("Dist: ", Text("DistText"));
			Do("click DebugButton");
			Assert.True(manager.paused);
			var steps = new Dictionary<string, Func<float>>
			{
				{ "MaxLives", () => manager.maxLives }, { "DistBetweenSigns", () => level.signpostDist },
				{ "PointsPerPickup", () => runner.pickupScore }, { "MinMoveSpeed", () => level.minMoveSpeed },
				{ "MaxMoveSpeed", () => level.maxMoveSpeed }, { "SpeedIncreaseAmount", () => level.xDistChangeMoveSpeed },
				{ "DistVanityMultiplier", () => manager.distToVanityMultiplier }, { "JumpStrength", () => runner.jumpStrength },
				{ "CatchUpSpeed", () => runner.catchUpSpeed }, { "StopRunningDist", () => runner.rayDist },
			};
			foreach (KeyValuePair<string, Func<float>> step in steps)
			{
				// For each option, Plus must raise the value and the label must show it as
				// float.ToString. Minus must then bring it back to within three decimals of where
				// it started.
				float before = step.Value();
				Do("click DebugPanel/" + step.Key + "/Plus");
				Assert.True(step.Value() > before, step.Key);
				Assert.Equal(step.Value().ToString(), Text("DebugPanel/" + step.Key + "/Value"));
				Do("click DebugPanel/" + step.Key + "/Minus");
				Assert.Equal(before, step.Value(), 3);
			}
			// Raising MaxLives during a run also raises the current lives, from 3 to 4. Minus puts
			// the maximum back.
			Do("click DebugPanel/MaxLives/Plus");
			Assert.Equal(4, manager.lives);
			Do("click DebugPanel/MaxLives/Minus");

			Object("DebugPanel/CatchUpPos").GetComponent<Slider>().value = 50;
			Assert.Equal(50, runner.catchUpXPos);
			Object("DebugPanel/ShowFlowerChance").GetComponent<Slider>().value = 0;
			Assert.Equal(0, ChanceToDisable.staticPercentToEnable);
			Object("DebugPanel/ForceSegmentNumber").GetComponent<Slider>().value = Spikes;
			Do("click DebugPanel/ForceSegment", "click DebugPanel/Invincibility", "click DebugKeysToggle");
			Assert.Equal("3", Text("DebugPanel/ForceSegmentNumberValue"));
			// The slider shows 3, but the level stores the zero-based number 2.
			Assert.True(level.debugForceSegment && level.debugForceSegmentNumber == Spikes - 1 && runner.debugForceInvincible);
			Assert.NotNull(Object("DebugKeysPanel"));
			// Four Minus clicks bring the signpost spacing down, so the first sign reads 100 and
			// the next one 200.
			for (int i = 0; i < 4; i++) Do("click DebugPanel/DistBetweenSigns/Minus");

			// Signs every 100 m over spikes that do no harm, on new grass without flowers (the column before
			// the newest: a flower decides when it starts).
			Do("click DebugButton");
			Assert.False(manager.paused);
			Assert.True(EngineLoop.RunUntil(() => Object("Signpost(Clone)") != null, 10));
			Assert.Equal("100", Text("Signpost(Clone)/Distance"));
			Assert.True(EngineLoop.RunUntil(() => Text("Signpost(Clone)/Distance") == "200", 10));
			Assert.Equal(3, manager.lives);
			Assert.False(level.groundObjects[level.groundObjects.Count - 4].transform.Find("Flower").gameObject.activeSelf);

			// The keys: D hits the runner once it is no longer invincible, F stops its physics.
			Do("key D");
			Assert.Equal(3, manager.lives);
			// Invincibility is switched off inside the debug panel, and the panel is closed again
			// before D is pressed, so the second hit costs a life.
			Do("click DebugButton", "click DebugPanel/Invincibility", "click DebugButton", "key D");
			Assert.Equal(2, manager.lives);
			Do("key F");
			Assert.False(manager.playerObj.GetComponent<Rigidbody2D>().simulated);
		}
		finally
		{
			// Both statics stay set across tests in this process, so they are put back even when
			// an assertion fails.
			MCP.isDebug = false;
			ChanceToDisable.staticPercentToEnable = 20;
		}
	}
}
