using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>PlatformPlanet: building the stack, cutting, snapping and the bonus, UFOs, the end and the developer panel.</summary>
public class PlatformPlanetTests : PlayerSession
{
	static PlatformPlanetGameManager Manager() { return Camera.main.GetComponent<PlatformPlanetGameManager>(); }

	/// <summary>A slab of the stack, counted from the top: 1 is the one sliding.</summary>
	static Transform Slab(int fromTop)
	{
		Transform stack = Object("StackHolder").transform;
		return stack.GetChild(stack.childCount - fromTop);
	}

	static float Accuracy() { return float.Parse(Object("HUDCanvas/Accuracy").GetComponent<Text>().text.Substring("Accuracy: ".Length), CultureInfo.InvariantCulture); }

	static int Slabs() { return Object("StackHolder").transform.childCount; }

	/// <summary>How far the sliding slab is from the centre of the one below.</summary>
	static float Offset()
	{
		Vector3 d = Slab(1).position - Slab(2).position;
		return new Vector2(d.x, d.z).magnitude;
	}

	/// <summary>Waits for the sliding slab to come within the distance of the centre below, then clicks.</summary>
	void DropWithin(float offset)
	{
		Assert.True(EngineLoop.RunUntil(() => Offset() <= offset, 3));
		Do("down", "up");
	}

	void Build()
	{
		StartAlone("PlatformPlanet");
		Do("key B");
	}

	[Fact]
	public void BOrTheStartButtonBeginsBuilding()
	{
		StartAlone("PlatformPlanet");
		Do("down", "up");
		Assert.Equal(0, Slabs());
		Do("key B");
		Assert.Equal(2, Slabs());
		Assert.Equal(new Vector3(0, 0.1f, 0), Slab(2).position);
		Assert.False(Object("StartButton").GetComponent<Button>().interactable);

		// A click at once drops the slab far off the base: the round ends and the button starts another.
		Do("down", "up");
		Assert.True(Manager().gameIsOver);
		Assert.True(Object("StartButton").GetComponent<Button>().interactable);
		Do("click StartButton", "wait 0.1");
		Assert.False(Manager().gameIsOver);
		Assert.Equal(2, Slabs());
		Vector3 at = Slab(1).position;
		Do("wait 0.5");
		Assert.NotEqual(at, Slab(1).position);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void AClickStopsTheSlabTheOverhangFallsOffAndTheScoreAddsTheAccuracy()
	{
		OpenGame("Platform Planet", "PlatformPlanet");
		Do("click Level~1", "wait 0.1");
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
		DropWithin(0.5f);
		Transform kept = Slab(2);
		float width = Mathf.Min(kept.localScale.x, kept.localScale.z);
		Assert.InRange(width, 1.45f, 1.55f);
		Assert.Equal(3, Slabs());

		// The accuracy is the share of the width kept; the score adds it.
		float accuracy = Accuracy();
		Assert.Equal(width * 50, accuracy, 3);
		Assert.Equal((int)accuracy, Manager().GetScore());

		// The cut-off piece lies beyond the edge of the base and falls.
		Transform piece = Object("PieceHolder/Piece").transform;
		Assert.Equal(2 - width, Mathf.Min(piece.localScale.x, piece.localScale.z), 3);
		Vector3 edge = piece.position - Slab(3).position;
		Assert.Equal(1f, Mathf.Max(Mathf.Abs(edge.x), Mathf.Abs(edge.z)) - (2 - width) / 2, 3);
		float y = piece.position.y;
		Do("wait 0.3");
		Assert.True(piece.position.y < y - 0.1f);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void DropsWithinTheThresholdSnapAndFourInARowGrowTheNextSlab()
	{
		Build();
		DropWithin(0.5f);
		float width = Mathf.Min(Slab(2).localScale.x, Slab(2).localScale.z);
		for (int i = 0; i < 4; i++)
		{
			DropWithin(0.1f);
			Transform snapped = Slab(2), below = Slab(3);
			Assert.Equal(below.position + new Vector3(0, 0.2f, 0), snapped.position);
			Assert.Equal(i < 3 ? below.localScale : below.localScale + new Vector3(0, 0, 0.4f), snapped.localScale);
			Assert.NotNull(Object("AccuracyMarker(Clone)"));
		}
		Assert.Equal(width + 0.4f, Slab(1).localScale.z, 3);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void UFOsComeOnceTheStackPassesTenSlabs()
	{
		Build();
		for (int i = 0; i < 8; i++) DropWithin(0.1f);
		Assert.Equal(10, Slabs());
		Assert.Empty(UnityEngine.Object.FindObjectsOfType<UFO>());
		DropWithin(0.1f);
		UFO ufo = Assert.Single(UnityEngine.Object.FindObjectsOfType<UFO>());
		Vector3 at = ufo.transform.position;
		Do("wait 1");
		Assert.NotEqual(at, ufo.transform.position);
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ASlabThatMissesEndsTheGameWithItsScoreAndRestartBuildsAgain()
	{
		OpenGame("Platform Planet", "PlatformPlanet");
		Do("click Level~1", "wait 0.1");
		DropWithin(0.3f);
		int score = Manager().GetScore();
		float accuracy = Accuracy();

		// Paused, the slab stands and a click drops nothing.
		Do("click PauseButton");
		Vector3 at = Slab(1).position;
		Do("wait 0.5", "down", "up");
		Assert.Equal(at, Slab(1).position);
		Assert.Equal(3, Slabs());
		Do("click ResumeButton");

		// At once the new slab is still at the end of its path, past the edge of the stack: it falls.
		Do("down", "up");
		Transform missed = Slab(1);
		Assert.NotNull(missed.GetComponent<Rigidbody>());
		Do("wait 0.5");
		Assert.True(missed.position.y < 0.4f);
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 3));
		Assert.Equal(score.ToString(), Object("GameOverCanvas/Score").GetComponent<TextMeshProUGUI>().text);
		Assert.Equal("Score: " + accuracy.ToString("F0"), Object("HUDCanvas/Score").GetComponent<TextMeshProUGUI>().text);

		Do("click RestartButton");
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
		Assert.NotNull(Object("GameplayCanvas/PauseButton"));
		Assert.Equal(2, Slabs());
		Assert.Equal(0, Manager().GetScore());
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void EachControlOfTheDeveloperPanelChangesWhatItNames()
	{
		MCP.isDebug = true;
		StartAlone("PlatformPlanet");
		Do("click OptionsButton", "type StartSpeed 1.2", "type SpeedDelta 0.5", "type MinSpeed 0.6", "type AccuracySteps 2", "type ColorSteps 3");
		PlatformPlanetGameManager manager = Manager();
		Assert.Equal(2, manager.accuracyBonusSteps);
		Assert.Equal(3, manager.colorSteps);
		Object("MoveCurve").GetComponent<Slider>().value = 2;
		Object("BonusSize").GetComponent<Slider>().value = 0.5f;
		Object("AccuracyThreshold").GetComponent<Slider>().value = 800;
		Assert.Equal(2, manager.curveFactor);
		Assert.Equal(0.5f, manager.accuracyBonusScale);
		Assert.Equal(80, manager.accuracyThreshold);
		Do("click SmoothStep", "click MagneticSnap", "click PiecesFall");
		Assert.True(manager.smoothStepMove);
		Assert.False(Object("MoveCurve").GetComponent<Slider>().interactable);
		Assert.False(manager.magneticSnap);
		Assert.False(manager.piecesBreak);
		Do("click ShowHideStack", "click ShowHidePieces");
		Assert.Null(Object("StackHolder"));
		Assert.Null(Object("PieceHolder"));
		Do("click ShowHideStack", "click ShowHidePieces");

		// While the panel is open a click drops nothing.
		Do("key B", "down", "up");
		Assert.Equal(2, Slabs());
		Do("click CloseButton");

		// The first sliding slab takes the start time less the change; the next one stops at the minimum.
		Assert.Equal(1.2f - 0.5f, LegTime(), 1);
		DropWithin(0.1f);
		Assert.Equal(0.6f, LegTime(), 1);
	}

	/// <summary>The seconds the sliding slab takes from one end of its path to the other.</summary>
	static float LegTime()
	{
		Text label = Object("ForwardBackward").GetComponent<Text>();
		Assert.True(EngineLoop.RunUntil(() => label.text.StartsWith("B "), 3));
		float start = Time.time;
		Assert.True(EngineLoop.RunUntil(() => label.text.StartsWith("F "), 3));
		return Time.time - start;
	}
}
