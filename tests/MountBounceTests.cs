/*
 * Exercises the climbing game by starting its scene alone through Start or from the menu through
 * GameBase, then laying platforms of chosen kinds straight from the game's pool so each test
 * decides what the climber meets. The game field must be set before Body, GameOverScore,
 * TakePlatforms, Lay or Settings are used, since they all read through it. Each test moves time on
 * with Do or EngineLoop.RunUntil and then checks the climber's velocity and position, the points,
 * or the UI text. Dispose turns the debug flag off again because one test turns it on.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using PlatformType = DoodleJumpPlatformSegmentSystem.PlatformType;

/// <summary>MountBounce: the climber, its platforms, power-ups and enemies, alone and through GameBase.</summary>
public class MountBounceTests : PlayerSession
{
	/// <summary>
	/// Null until Start or the menu test fetches the component from the main camera.
	/// </summary>
	DoodleJumpGame game;

	/// <summary>
	/// Fetched on each read rather than cached, so it always follows the game's current player.
	/// </summary>
	Rigidbody2D Body { get { return game.player.GetComponent<Rigidbody2D>(); } }

	string GameOverScore { get { return Object("UICanvas/GameOver/GameOverPanel/Score").GetComponent<TextMeshProUGUI>().text; } }

	/// <summary>Starts the game alone; with clear, the platforms it laid out go back to the pool, so
	/// that only the starting platform and those a test lays are in play.</summary>
	void Start(bool clear)
	{
		// Seeding Unity's generator before the scene loads makes any random choices made at
		// startup repeat from run to run.
		Random.InitState(7);
		Assert.True(player.Start("MountBounce", true));
		game = Camera.main.GetComponent<DoodleJumpGame>();
		// Without clear, the game's own generated layout stays, which the steering and rocket
		// tests rely on.
		if (clear) Clear();
	}

	/// <summary>Takes every platform away, as the destroyer below the screen does.</summary>
	void TakePlatforms()
	{
		foreach (Transform t in game.GetUsedPlatforms()) game.ResetPlatform(t);
	}

	/// <summary>Takes every platform away but one out of reach at the side: a run ends when no
	/// platform is near.</summary>
	void Clear()
	{
		TakePlatforms();
		Lay(PlatformType.NORMAL, -600, 0);
	}

	/// <summary>Platforms one above the other over the climber, a jump apart.</summary>
	void Ladder()
	{
		// With i from 0 to 5 this lays platforms at y -250, -100, 50, 200, 350 and 500, all at x
		// 0.
		for (int i = 0; i < 6; i++) Lay(PlatformType.NORMAL, 0, -250 + 150 * i);
	}

	/// <summary>Lays a platform of the kind from the pool, as the segment system does.</summary>
	Transform Lay(PlatformType type, float x, float y)
	{
		Transform platform = game.GetPlatformFromPool();
		// The platform comes out of the pool before it is set up, so it is counted among the used
		// platforms that TakePlatforms later returns.
		game.platformSegmentSpawnSystem.SetUpPlatform(platform, type, new Vector3(x, y, 0), 0);
		return platform;
	}

	/// <summary>The highest upward speed of the climber within the seconds.</summary>
	float TopSpeed(float seconds)
	{
		float top = 0;
		// The predicate always returns false, so RunUntil runs the full time and samples the
		// velocity every frame; a climber that only falls gives 0.
		EngineLoop.RunUntil(() => { top = Mathf.Max(top, Body.velocity.y); return false; }, seconds);
		return top;
	}

	/// <summary>The settings that the debug panel names, in its order.</summary>
	float[] Settings()
	{
		// The integer settings widen to float so the result compares directly with the literal
		// arrays in EachDebugControlChangesWhatItNames.
		return new float[] { game.GetSideMovementForceDesktop(), game.GetSideMovementForceMobile(), game.GetAccelerometerDeadZone(),
			game.GetMinNumberPlatformsInSegment(), game.GetMaxNumberPlatformsInSegment(), game.GetMinNumberAdditionalBrokenPlatformsInSegment(),
			game.GetMaxNumberAdditionalBrokenPlatformsInSegment(), game.GetScoreOffset(), game.GetMobileMovementLogicType() };
	}

	public override void Dispose()
	{
		// Cleared before base disposal so a later test does not start with the debug button shown.
		MCP.isDebug = false;
		base.Dispose();
	}

	[Fact]
	public void MountBounceIsPlayedFromTheMenuThroughGameBaseUntilTheClimberFalls()
	{
		OpenGame("Mount Bounce", "MountBounce");
		game = Camera.main.GetComponent<DoodleJumpGame>();
		// The game does not start until a level is chosen.
		Assert.False(game.started);
		Do("click Level~1");
		// Clearing after the level click removes the layout laid when the level started.
		Clear();
		Ladder();
		Do("wait 4");
		Assert.True(game.started);
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
		Assert.True(game.GetPoints() > 0);
		Assert.Null(Object("GameEventSystem"));

		// With every platform gone the climber falls, and GameBase moves to GameOver and shows the
		// game's own points.
		TakePlatforms();
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 3));
		Assert.Equal(game.GetPoints().ToString(), Object("GameOverCanvas/Score").GetComponent<TextMeshProUGUI>().text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void TheClimberBouncesOnPlatformsAndTheScoreRisesWithTheHeight()
	{
		Start(true);
		Ladder();
		float highest = 0;
		bool fell = false, rose = false;
		EngineLoop.RunUntil(() =>
		{
			// One pass samples every frame: fell turns true on the first downward speed, and rose
			// only on upward speed after that, so the first jump alone does not count as a bounce.
			highest = Mathf.Max(highest, game.player.transform.localPosition.y);
			fell |= Body.velocity.y < 0;
			rose |= fell && Body.velocity.y > 0;
			return false;
		}, 5);
		Assert.True(rose);
		Assert.True(highest > 600);
		// The cast truncates, so the points are the whole number of SCORE_DIVIDER units in the
		// highest height reached.
		Assert.Equal((int)(highest / DoodleJumpGame.SCORE_DIVIDER), game.GetPoints());
		Assert.Equal(game.GetPoints().ToString(), Object("UICanvas/ScoreArea/ScoreNumber").GetComponent<TextMeshProUGUI>().text);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AOrDAndTheArrowKeysSteerAndTheClimberWrapsAtTheEdges()
	{
		Start(false);
		foreach (string key in new[] { "D", "A", "RightArrow", "LeftArrow" })
		{
			float x = game.player.transform.localPosition.x;
			Do("key " + key + " 0.3");
			// D and RightArrow must push right (sign 1), A and LeftArrow left; both the speed and
			// the distance moved must point that way.
			float sign = key == "D" || key == "RightArrow" ? 1 : -1;
			Assert.True(sign * Body.velocity.x > 0, key);
			Assert.True(sign * (game.player.transform.localPosition.x - x) > 0, key);
		}

		// Holding D with no release keeps the climber pushing right until it crosses the edge.
		Input.SetKey(KeyCode.D, true);
		float last = game.player.transform.localPosition.x;
		// A wrap shows as one frame in which x drops by more than 1000; last is updated every
		// frame, so only that jump counts.
		Assert.True(EngineLoop.RunUntil(() => { bool wrapped = game.player.transform.localPosition.x < last - 1000; last = game.player.transform.localPosition.x; return wrapped; }, 10));
		Assert.True(last < -600);
	}

	[Fact]
	public void AClickOrSpaceShootsUpAndABulletKillsTheEnemyItHits()
	{
		Start(true);
		// The enemy stands above the climber, in the bullet's path.
		Lay(PlatformType.NORMAL_WITH_STATIC_ENEMY, 0, 300);
		DoodleJumpEnemy enemy = Object("GameCanvas/NormalEnemy").GetComponent<DoodleJumpEnemy>();
		Do("wait 0.5", "key Space");
		// Single also checks that exactly one live bullet exists after the key press.
		DoodleJumpBullet bullet = UnityEngine.Object.FindObjectsOfType<DoodleJumpBullet>().Single(b => b.name == "Bullet");
		Assert.Equal(Vector2.up, bullet.bulletDirection);
		float y = bullet.transform.localPosition.y;
		Do("wait 0.1");
		Assert.True(bullet.transform.localPosition.y > y + 90);
		Do("wait 1");
		Assert.Equal(0, enemy.GetHP());
		// A spent bullet is renamed, as taken platforms are renamed Platform-Unused.
		Assert.Equal("Bullet-Unused", bullet.name);

		// Two clicks at different screen points leave exactly one bullet named Bullet, and neither
		// ends the run.
		Do("mouse 960 500", "down", "up", "mouse 20 1070", "down", "up");
		Assert.Single(UnityEngine.Object.FindObjectsOfType<DoodleJumpBullet>(), b => b.name == "Bullet");
		Assert.False(game.GameDeathTriggered());
	}

	[Fact]
	public void ASpringThrowsTheClimberHigherThanAPlatform()
	{
		Start(true);
		// On the starting platform alone the top upward speed stays below JUMP_FORCE + 1.
		Assert.True(TopSpeed(1.5f) < DoodleJumpGame.JUMP_FORCE + 1);
		// The spring goes under the climber's current x so it lands on it.
		Lay(PlatformType.NORMAL_WITH_SPRING, game.player.transform.localPosition.x, -420);
		Assert.True(TopSpeed(1.5f) > DoodleJumpGame.JUMP_FORCE * 2);
	}

	[Fact]
	public void ARocketCarriesTheClimberForSevenSecondsThenFallsAwayAndIsDestroyed()
	{
		Start(false);
		Lay(PlatformType.NORMAL_WITH_ROCKET, 0, -430);
		Do("wait 0.5");
		Assert.True(game.player.IsRocketApplied());
		Transform rocket = Object("GameCanvas/Rocket").transform;
		Assert.True(rocket.Find("Flame").gameObject.activeSelf);
		// While the rocket carries it, the climber's collider is off.
		Assert.False(game.player.GetComponent<BoxCollider2D>().enabled);

		Do("wait 7");
		Assert.False(game.player.IsRocketApplied());
		Assert.True(game.player.GetComponent<BoxCollider2D>().enabled);
		// After seven seconds the collider is back and the flight has earned more than 2500
		// points.
		Assert.True(game.GetPoints() > 2500);
		Assert.NotNull(rocket.GetComponent<DoodleJumpDestroyAfterWait>());
		Do("wait 1");
		Assert.Null(Object("GameCanvas/Rocket"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ABrokenPlatformBreaksUnderTheClimberAndAVanishingOneBreaksAfterOneBounce()
	{
		Start(true);
		Transform broken = Lay(PlatformType.BROKEN, 0, -420);
		Assert.True(EngineLoop.RunUntil(() => !broken.gameObject.activeSelf, 1));
		// A broken platform gives no bounce: the climber is still not rising when it vanishes.
		Assert.True(Body.velocity.y <= 0);
		Assert.Equal("Platform-Unused", broken.name);
		Assert.NotNull(Object("GameCanvas/BrokenParticles:Player"));

		// Waits until the climber falls again while still above -300, so the vanishing platform
		// laid at -420 is below it.
		Assert.True(EngineLoop.RunUntil(() => Body.velocity.y < 0 && game.player.transform.localPosition.y > -300, 2));
		Transform vanishing = Lay(PlatformType.DISAPPEAR_BROKEN, 0, -420);
		Assert.True(EngineLoop.RunUntil(() => !vanishing.gameObject.activeSelf, 2));
		Assert.True(Body.velocity.y > 0);
	}

	[Fact]
	public void AnEnemyHitWithoutAShieldEndsTheRunWithTheScore()
	{
		Start(true);
		// The enemy sits in the climber's path; with no height gained yet, the game-over score
		// reads 0.
		Lay(PlatformType.NORMAL_WITH_STATIC_ENEMY, 0, -250);
		Do("wait 1");
		Assert.True(game.GameDeathTriggered());
		Assert.False(game.player.GetComponent<BoxCollider2D>().enabled);
		Do("wait 1");
		Assert.True(Object("UICanvas/GameOver").activeSelf);
		Assert.Equal("SCORE: 0", GameOverScore);

		// Restart removes the game-over panel and starts the game again.
		Do("click RestartButton", "wait 0.5");
		Assert.Null(Object("UICanvas/GameOver"));
		Assert.False(game.GameDeathTriggered());
		Assert.True(game.started);
	}

	[Fact]
	public void AShieldLetsTheClimberPassAnEnemy()
	{
		Start(true);
		// The shield platform, laid below the enemy, is reached first.
		Lay(PlatformType.NORMAL_WITH_SHIELD, 0, -440);
		Lay(PlatformType.NORMAL_WITH_STATIC_ENEMY, 0, -250);
		Do("wait 1.5");
		Assert.True(game.player.IsShieldApplied());
		Assert.False(game.GameDeathTriggered());
	}

	[Fact]
	public void AStompFromAboveKillsTheEnemyAndBouncesTheClimber()
	{
		Start(true);
		// Laid below the climber, the enemy is landed on from above.
		Lay(PlatformType.NORMAL_WITH_STATIC_ENEMY, 0, -460);
		DoodleJumpEnemy enemy = Object("GameCanvas/NormalEnemy").GetComponent<DoodleJumpEnemy>();
		Do("wait 0.5");
		Assert.Equal(0, enemy.GetHP());
		Assert.True(Body.velocity.y > 0);
		Assert.False(game.GameDeathTriggered());
	}

	[Fact]
	public void FallingBelowTheScreenEndsTheGameWithTheScore()
	{
		Start(true);
		Ladder();
		Do("wait 3");
		Assert.True(game.GetPoints() > 100);
		TakePlatforms();
		Do("wait 1");
		Assert.True(game.GameDeathTriggered());
		Assert.True(Object("UICanvas/GameOver").activeSelf);
		Assert.Equal("SCORE: " + game.GetPoints(), GameOverScore);
		Assert.False(game.started);
	}

	[Fact]
	public void EachDebugControlChangesWhatItNames()
	{
		Start(false);
		Do("wait 0.2");
		Assert.Null(Object("DebugButton"));
		MCP.isDebug = true;
		Do("wait 0.2", "click DebugButton");
		Assert.True(game.paused);
		Assert.NotNull(Object("DebugPanel"));

		Do("type DesktopMovement 12", "type MobileMovement 300", "type AccelerometerDeadzone 0.5", "type MinPlatforms 4",
			"type MaxPlatforms 6", "type MinBrokenPlatforms 1", "type MaxBrokenPlatforms 2", "type PointsOffset 1000",
			"click MobileMovementLogicButton");
		Assert.Equal(new float[] { 12, 300, 0.5f, 4, 6, 1, 2, 1000, 0 }, Settings());
		// Text that is not a number leaves the desktop force at 6, the value that ResetAllButton
		// restores, not at the 12 typed before.
		Do("type DesktopMovement fast");
		Assert.Equal(6, game.GetSideMovementForceDesktop());
		Do("click MinBrokenPlatformsReset", "click MaxBrokenPlatformsReset", "click ResetAllButton");
		// The reset values, in Settings order; the mobile movement logic goes back from 0 to 1.
		Assert.Equal(new float[] { 6, 450, 0.015f, 8, 10, 3, 5, 0, 1 }, Settings());

		// The dropdown item Item 4: Bird sets the dropdown value to 4.
		Do("click AddRocketButton", "click AddShieldButton", "click EnemyDropdown", "click Item 4: Bird", "click AddEnemyButton");
		Assert.Contains(game.GetUsedPlatforms(), p => p.Find("Rocket") != null);
		Assert.Contains(game.GetUsedPlatforms(), p => p.Find("Shield") != null);
		Assert.Equal(4, game.debugSystem.enemyDropdown.value);
		Assert.NotNull(Object("GameCanvas/MovingEnemy"));
		// A second press of the debug button closes the panel and unpauses the game.
		Do("click DebugButton");
		Assert.False(game.paused);
		Assert.Null(Object("DebugPanel"));
	}
}
