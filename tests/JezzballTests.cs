using System.Linq;
using System.Text.RegularExpressions;
using Jezzball;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Spike Ball (scene Jezzball) played through GameBase: walls, cover, lives and levels.</summary>
public class JezzballTests : PlayerSession
{
	// The open pitch in screen pixels, which the scene makes world units: laid out for 1920x1080 and
	// scaled to the window.
	static float K { get { return Screen.width / 1920f; } }
	static Rect pitch { get { return new Rect(160 * K, 100 * K, 1600 * K, 800 * K); } }

	static GameManager Manager { get { return Camera.main.GetComponent<GameManager>(); } }
	static WallController Walls { get { return UnityEngine.Object.FindObjectOfType<WallController>(); } }
	static Wall[] WallHalves { get { return UnityEngine.Object.FindObjectsOfType<Wall>(); } }
	static Ball FirstBall { get { return Manager.balls[0].GetComponent<Ball>(); } }

	/// <summary>The number that digit images show, from their sprites' names.</summary>
	static int Digits(params string[] images)
	{
		return int.Parse(string.Concat(images.Select(n => Object(n).GetComponent<Image>().sprite.name)));
	}

	static string Title { get { return Object("GameOverCanvas/Title").GetComponent<TextMeshProUGUI>().text; } }

	void StartLevelOne()
	{
		OpenGame("Spike Ball", "Jezzball");
		Do("click Level~1", "wait 0.5");
		Assert.True(Manager.started);
	}

	void Swipe(Vector2 from, Vector2 by)
	{
		Do(Mouse(from), "down", Mouse(from + by), "up");
	}

	/// <summary>Runs until no wall half is growing.</summary>
	static void WaitForWalls()
	{
		Assert.True(EngineLoop.RunUntil(() => WallHalves.All(w => w.animComplete), 5));
		Seconds(0.1f);
	}

	/// <summary>Starts a wall pair ahead of the ball, across its path, where the ball meets it while it grows.</summary>
	void BlockBall()
	{
		Vector2 at = Vector2.zero;
		bool across = false;
		Rect inner = new Rect(pitch.x + 40 * K, pitch.y + 40 * K, pitch.width - 80 * K, pitch.height - 80 * K);
		Assert.True(EngineLoop.RunUntil(() =>
		{
			Vector3 d = FirstBall.currentDir;
			across = Mathf.Abs(d.x) > Mathf.Abs(d.y);
			at = (Vector2)FirstBall.transform.position + (across ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y))) * (Ball.speed * 0.8f + 20) * K;
			return inner.Contains(at);
		}, 10));
		Swipe(at, across ? new Vector2(0, 30) : new Vector2(30, 0));
		Assert.Equal(2, WallHalves.Length);
		WaitForWalls();
	}

	/// <summary>
	/// Builds a wall across the open part beside the first ball, as far from it as the ball can go
	/// while the wall grows, on the side that leaves the ball the least room; the open part shrinks
	/// to the ball's side.
	/// </summary>
	Rect Cut(Rect open)
	{
		Vector2 b = FirstBall.transform.position;
		float upright = Ball.speed * (open.height * 0.5f / Wall.speed + 0.2f) + 40;
		float level = Ball.speed * (open.width * 0.5f / Wall.speed + 0.2f) + 40;
		var cuts = new[]
		{
			new { x = b.x - upright, y = open.center.y, vertical = true, left = (open.xMax - b.x + upright) * open.height },
			new { x = b.x + upright, y = open.center.y, vertical = true, left = (b.x + upright - open.xMin) * open.height },
			new { x = open.center.x, y = b.y - level, vertical = false, left = (open.yMax - b.y + level) * open.width },
			new { x = open.center.x, y = b.y + level, vertical = false, left = (b.y + level - open.yMin) * open.width },
		}.Where(c => c.x > open.xMin + 30 && c.x < open.xMax - 30 && c.y > open.yMin + 30 && c.y < open.yMax - 30).OrderBy(c => c.left).ToArray();
		if (cuts.Length == 0)
		{
			Seconds(0.5f);
			return open;
		}
		var cut = cuts[0];
		Swipe(new Vector2(cut.x, cut.y), cut.vertical ? new Vector2(0, 30) : new Vector2(30, 0));
		WaitForWalls();
		if (cut.vertical && b.x > cut.x) open.xMin = cut.x + 10;
		else if (cut.vertical) open.xMax = cut.x - 10;
		else if (b.y > cut.y) open.yMin = cut.y + 10;
		else open.yMax = cut.y - 10;
		return open;
	}

	void WinLevel()
	{
		Rect open = pitch;
		for (int i = 0; i < 20 && Manager.started; i++) open = Cut(open);
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 5));
		Assert.Equal("Level complete", Title);
	}

	[Fact]
	public void APressAndASwipeOfMoreThanTwentyPixelsStartsAWallPairAtThePress()
	{
		StartLevelOne();
		Assert.Null(Object("DebugControls"));
		// The ball starts near the middle; the press is 300 pixels above it.
		Vector2 press = pitch.center + new Vector2(0, 300 * K);
		Swipe(press, new Vector2(15, 0));
		Assert.Empty(WallHalves);
		Swipe(press, new Vector2(-30, 0));
		Do("wait 0.5");
		Assert.Equal(2, WallHalves.Length);
		foreach (Wall w in WallHalves)
		{
			Assert.Equal((Vector3)press, w.transform.position);
			Assert.True(w.GetComponent<RectTransform>().sizeDelta.y > 100 * K);
		}
		Assert.Equal(new[] { 90f, 270f }, WallHalves.Select(w => Mathf.Round(w.transform.localEulerAngles.z)).OrderBy(z => z));
	}

	[Fact]
	public void ShowPrintsABallWhereAPressOfTheMouseLandsOnIt()
	{
		StartLevelOne();
		Do("show");
		Match at = Regex.Match(output.ToString(), @"click Canvas/Balls/Ball\(Clone\) \((\d+), (\d+)\)");
		Do("mouse " + at.Groups[1] + " " + at.Groups[2], "down");
		Assert.Equal(FirstBall.GetComponent<Collider2D>(), Physics2D.OverlapPoint(Input.mousePosition));
	}

	[Fact]
	public void AFinishedWallClosesOffThePartWithoutABallAndThePercentageRises()
	{
		StartLevelOne();
		Assert.Equal(0, Digits("PercentTens", "PercentOnes"));
		float ballX = FirstBall.transform.position.x;
		float wallX = ballX > pitch.center.x ? ballX - 250 * K : ballX + 250 * K;
		Swipe(new Vector2(wallX, pitch.center.y), new Vector2(0, 30));
		WaitForWalls();

		// The wall and the fill beside it, on the side away from the ball.
		Assert.Equal(2, Walls.coverObjects.Count);
		RectTransform fill = Walls.coverObjects[0];
		Assert.True(Mathf.Sign(fill.position.x - wallX) != Mathf.Sign(FirstBall.transform.position.x - wallX));
		Assert.True(fill.rect.width > 300 * K);
		Assert.Equal((int)Walls.coverPercent, Digits("PercentTens", "PercentOnes"));
		Assert.InRange(Walls.coverPercent, 20, 60);
		// The two footballers on the closed side show, and no wall starts there.
		Assert.Equal(2, Walls.footballerObjs.Count(f => f.activeSelf));
		Swipe(new Vector2(fill.position.x, pitch.center.y), new Vector2(0, 30));
		Assert.Empty(WallHalves.Where(w => !w.animComplete));

		// A sideways swipe's wall, once merged, lies across at the height of the press.
		float wallY = FirstBall.transform.position.y > pitch.center.y ? pitch.yMin + 60 * K : pitch.yMax - 60 * K;
		Swipe(new Vector2(FirstBall.transform.position.x, wallY), new Vector2(30, 0));
		WaitForWalls();
		RectTransform across = Walls.coverObjects.Last();
		Assert.Equal(0f, across.localEulerAngles.z, 1);
		Assert.InRange(across.position.y, wallY - 10 * K, wallY + 10 * K);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ABallThatHitsAGrowingWallCostsALifeAndTheLastLifeEndsTheGame()
	{
		StartLevelOne();
		Assert.Equal(3, Digits("LivesOnes"));
		BlockBall();
		Assert.Empty(WallHalves);
		Assert.Equal(2, Digits("LivesOnes"));
		BlockBall();
		Assert.Equal(1, Digits("LivesOnes"));
		BlockBall();
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 3));
		Assert.Equal("Level failed", Title);
		Assert.False(Object("GameOverCanvas/NextButton").GetComponent<Button>().interactable);
	}

	[Fact]
	public void PassingTheTargetCompletesTheLevelAndLaterLevelsHaveMoreBalls()
	{
		StartLevelOne();
		Assert.Equal(70, Digits("TargetTens", "TargetOnes"));
		WinLevel();
		Do("click GameOverCanvas/NextButton", "wait 0.5");
		Assert.Equal(2, Digits("LevelTens", "LevelOnes"));
		Assert.Single(Manager.balls);
		WinLevel();
		Do("click GameOverCanvas/NextButton", "wait 0.5");
		Assert.Equal(3, Digits("LevelTens", "LevelOnes"));
		Assert.Equal(69, Digits("TargetTens", "TargetOnes"));
		Assert.Equal(2, Manager.balls.Count);
		Assert.Empty(Walls.coverObjects);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void DebugControlsSetTheSpeedsSizeAndBallsAndInvincibilityKeepsTheLives()
	{
		MCP.isDebug = true;
		StartLevelOne();
		Assert.Equal("WALL SPEED: 300.00", Object("WallSpeed/Label").GetComponent<Text>().text);
		Object("WallSpeed/Slider").GetComponent<Slider>().value = 50;
		Object("BallSize/Slider").GetComponent<Slider>().value = 6;
		Object("BallSpeed/Slider").GetComponent<Slider>().value = 10;
		Do("click AddBall", "click AddBall");
		Assert.Equal("WALL SPEED: 500.00", Object("WallSpeed/Label").GetComponent<Text>().text);
		Assert.Equal("BALL SIZE: 30.00", Object("BallSize/Label").GetComponent<Text>().text);
		Assert.Equal("BALL SPEED: 100.00", Object("BallSpeed/Label").GetComponent<Text>().text);
		Assert.Equal("BALLS: 3", Object("DebugControls/Balls").GetComponent<Text>().text);
		Assert.Equal(new Vector2(30, 30), FirstBall.GetComponent<RectTransform>().sizeDelta);

		Do("click Invincible");
		BlockBall();
		Assert.Empty(WallHalves);
		Assert.Equal(3, Digits("LivesOnes"));
	}

	[Fact]
	public void ADragOnTheBallSpeedSliderSetsTheBallsSpeed()
	{
		MCP.isDebug = true;
		StartLevelOne();
		// From the slider's middle to three quarters along: 22.5 of 30.
		Rect slider = EngineLoop.ScreenRect((RectTransform)Object("BallSpeed/Slider").transform);
		Swipe(slider.center, new Vector2(slider.width / 4, 0));
		Assert.Equal("BALL SPEED: 225.00", Object("BallSpeed/Label").GetComponent<Text>().text);
	}
}
