/*
 * Plays games through the shared GameBase frame with scripted clicks and waits, then checks the
 * outcome through GameBase.Instance, scene objects found by path, and EngineLoop. StartLevelOne
 * opens HexConnect from the menu and enters level 1. The main test then turns hexes by clicking
 * and checks power, the toast, the game-over screen and the next level's row count against its
 * level file. Other tests cover pause, resume and quit. They also cover games started alone that
 * hand over to GameBase or run without it, and a Desert Rush score that reaches the highscore
 * table only once.
 */
using HexConnect;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>GameBase, the frame every game runs in, with HexConnect played through it.</summary>
public class GameBaseTests : PlayerSession
{
	// Level 1: one click on hex (0,1) lights the bulb but leaves a tile unpowered; then one on (1,0),
	// four on (1,1) and five on the battery (2,1) solve it.
	static readonly string[] hintClick = { "0, 1" };
	static readonly string[] solveClicks = { "1, 0", "1, 1", "1, 1", "1, 1", "1, 1", "2, 1", "2, 1", "2, 1", "2, 1", "2, 1" };

	/// <summary>
	/// Checking that Level~2 is not interactable pins that only level 1 is open before play starts.
	/// </summary>
	void StartLevelOne()
	{
		OpenGame("Robolink", "HexConnect");
		Assert.Equal("Robolink", GameBase.Instance.titleText.text);
		Assert.True(Object("Level~1").GetComponent<Button>().interactable);
		Assert.False(Object("Level~2").GetComponent<Button>().interactable);
		Do("click Level~1", "wait 1");
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
	}

	void ClickHexes(params string[] hexes)
	{
		// Each click is followed by 0.4 of waiting, so its effect has settled before the next
		// click or check.
		foreach (string h in hexes) Do("click HexConnect: " + h, "wait 0.4");
	}

	static ProcessHex Hex(string at) { return Object("HexConnect: " + at).GetComponent<ProcessHex>(); }

	[Fact]
	public void HexConnectIsPlayedThroughGameBaseFromTheMenuToTheNextLevel()
	{
		StartLevelOne();
		float before = Object("HexConnect: 0, 1").GetComponent<RotateHex>().currentRot;
		Assert.False(Hex("0, 0").IsPowered());
		ClickHexes(hintClick);
		// Each click turns the hex 60 degrees, wrapping at 360: from 300 one click gives 0.
		Assert.Equal((before + 60) % 360, Object("HexConnect: 0, 1").GetComponent<RotateHex>().currentRot);
		Assert.True(Hex("0, 0").IsPowered());
		Assert.False(Hex("1, 0").IsPowered());
		Assert.Contains(MCP.Text("games_toast_game05_text01"), Object("ToastMessage(Clone)/Text").GetComponent<TextMeshProUGUI>().text);

		ClickHexes(solveClicks);
		// Game over need not come on the last click, so the loop runs until the state changes,
		// with a limit of 5.
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 5));
		Assert.Equal("Level complete", Object("GameOverCanvas/Title").GetComponent<TextMeshProUGUI>().text);
		// A solved puzzle level shows no score line, so the Score object must not exist.
		Assert.Null(Object("GameOverCanvas/Score"));

		Do("click GameOverCanvas/NextButton", "wait 1");
		Assert.Equal(GameBase.InternalState.Gameplay, GameBase.Instance.GetCurrentState());
		Assert.Equal(1, Camera.main.GetComponent<HexConnect.GameManager>().GetLevelNumber());
		// Rows in a level file are separated by '-', so splitting "a-\nb" gives 2 parts. That
		// count must equal the rows built from level002.txt.
		Assert.Equal(System.IO.File.ReadAllText(System.IO.Path.Combine(EngineLoop.ResourcesPath, "Games/HexConnect/Levels/level002.txt")).Split('-').Length, GameManager.levelObjects.Count);
	}

	[Fact]
	public void PauseStopsTheTimerResumeGoesOnAndQuitReturnsToTheMenu()
	{
		StartLevelOne();
		Do("wait 1");
		string time = Object("GameplayCanvas/Timer").GetComponent<TextMeshProUGUI>().text;
		// While paused, the timer text must stay the same over 3 of waiting. After Resume it must
		// move on.
		Do("click PauseButton", "wait 3");
		Assert.True(GameBase.Instance.IsPaused());
		Assert.Equal(time, Object("GameplayCanvas/Timer").GetComponent<TextMeshProUGUI>().text);
		Do("click ResumeButton", "wait 2");
		Assert.False(GameBase.Instance.IsPaused());
		Assert.NotEqual(time, Object("GameplayCanvas/Timer").GetComponent<TextMeshProUGUI>().text);
		Do("click PauseButton", "click QuitButton");
		Assert.True(WaitFor("Games_Screen"));
		Do("wait 1");
		Assert.False(Loaded("GameBase") || Loaded("HexConnect"));
		// Quitting from pause must leave timeScale back at 1 and the games screen at full scale,
		// or the menu would stay frozen or shrunk.
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Vector3.one, Object("GamesScreen").transform.localScale);
	}

	[Theory]
	[InlineData("BlockPairs")]
	[InlineData("InsAndOuts")]
	[InlineData("PlatformPlanet")]
	public void AGameThatNeedsGameBaseHandsOverToItWhenStartedAlone(string game)
	{
		// These games need GameBase. Started alone, they must bring it up, shown by its
		// instruction screen's PlayButton, and throw nothing.
		StartAlone(game);
		Assert.NotNull(Object("InstructionCanvas/PlayButton"));
		Assert.Empty(EngineLoop.Exceptions);
	}

	/// <summary>Plays Desert Rush's first level from the menu until the cube, standing still, meets a wall; gives the score.</summary>
	string DesertRushScore()
	{
		OpenGame("Desert Rush", "DesertRush");
		Do("click Level~1");
		// No input is given, so the limit of 15 lets the level end on its own.
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance.GetCurrentState() == GameBase.InternalState.GameOver, 15));
		return Object("GameOverCanvas/Score").GetComponent<TextMeshProUGUI>().text;
	}

	/// <summary>
	/// Rows are numbered from 1, matching the rank they show.
	/// </summary>
	static string Row(int row, string label) { return Object("HighscoreCanvas/Row" + row + "/" + label).GetComponent<TextMeshProUGUI>().text; }

	[Fact]
	public void TheFirstVisitToTheHighscoresShowsTheLevelsScore()
	{
		string score = DesertRushScore();
		Do("click HighscoresButton");
		Assert.Equal("1", Row(1, "Rank"));
		Assert.Equal("You", Row(1, "Player"));
		Assert.Equal(score, Row(1, "Score"));
	}

	[Fact]
	public void BackFromTheHighscoresRecordsTheScoreNoMore()
	{
		string score = DesertRushScore();
		// The second visit after Back must not record the same score again, so row 2 stays "-".
		Do("click HighscoresButton", "click HighscoreCanvas/BackButton", "click HighscoresButton");
		Assert.Equal(score, Row(1, "Score"));
		Assert.Equal("-", Row(2, "Score"));
	}

	[Fact]
	public void HexConnectStartedAloneRunsWithoutGameBase()
	{
		// Unlike the games above, HexConnect alone must not bring up GameBase or the transition
		// manager.
		Assert.True(player.Start("HexConnect", true));
		Do("wait 1");
		Assert.True(Loaded("HexConnect"));
		Assert.False(SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive());
		Assert.Null(GameBase.Instance);
		Assert.Empty(EngineLoop.Exceptions);
	}
}
