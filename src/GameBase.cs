using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The frame every game runs in: the singleton of scene "GameBase". It loads the game scene named by
/// sceneToLoad beside itself, and once the game registers through Init it shows the game's
/// instructions, its level select, the gameplay bar with the pause button and the level timer, the
/// game-over page and the high scores.
/// </summary>
public class GameBase : MonoBehaviour
{
	public enum InternalState
	{
		Intro,
		LevelSelect,
		Gameplay,
		GameOver,
		Highscores
	}

	public static GameBase Instance;
	public static string sceneToLoad = string.Empty;

	const int highscoreRows = 5;

	public GameObject instructionCanvas;
	public GameObject levelSelectCanvas;
	public GameObject gameplayCanvas;
	public GameObject gameOverCanvas;
	public GameObject highscoreCanvas;
	public GameObject pauseElements;

	public TextMeshProUGUI titleText;
	public TextMeshProUGUI instructionText;
	public Transform difficultyParent;
	public Transform levelButtonParent;
	public Transform difficultyButtonPrefab;
	public Transform levelButtonPrefab;
	public Button pauseButton;
	public TextMeshProUGUI timerText;
	public TextMeshProUGUI gameOverTitleText;
	public TextMeshProUGUI scoreText;
	public Button nextLevelButton;
	public HighScoreSlot[] highscoreSlots;

	public Shader unlitTransparentShader;
	public Shader customUnlitColoredAlphaShader;

	public bool debug;
	public bool levelFailed;
	public int[] levelCount = new int[1];

	IGame game;
	InternalState state = InternalState.Intro;
	Action inGamePauseAction;
	Action resumeAction;

	float timer;
	bool timerRunning;
	bool timerCountsDown;
	bool timerHeld;

	public static GameBase GetCurrentInstance()
	{
		return Instance;
	}

	public static void DestroyGameBase()
	{
		if (Instance != null)
		{
			Destroy(Instance.gameObject);
		}
		Instance = null;
	}

	void Awake()
	{
		Instance = this;
		unlitTransparentShader = Shader.Find("Unlit/Transparent");
		customUnlitColoredAlphaShader = Shader.Find("Custom/UnlitColoredAlpha");
		ShowOnly(null);
	}

	void Start()
	{
		if (!string.IsNullOrEmpty(sceneToLoad) && !SceneManager.GetSceneByName(sceneToLoad).isLoaded)
		{
			SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
			Time.timeScale = 1f;
		}
	}

	/// <summary>Registers the game and shows its instructions.</summary>
	public IEnumerator Init(IGame _game)
	{
		game = _game;
		titleText.text = game.GetGameTitle();
		instructionText.text = game.GetGameInstruction();
		ChangeState(InternalState.Intro);
		yield return null;
	}

	public void SetGameBaseInGamePauseAction(Action _pauseAction)
	{
		inGamePauseAction = _pauseAction;
		GameGizmoMenu.inGamePauseAction = _pauseAction;
	}

	public InternalState GetCurrentState()
	{
		return state;
	}

	/// <summary>Shows the canvas of the state; game over also records the result.</summary>
	public void ChangeState(InternalState _state)
	{
		state = _state;
		switch (_state)
		{
			case InternalState.Intro:
				ShowOnly(instructionCanvas);
				break;
			case InternalState.LevelSelect:
				ShowOnly(levelSelectCanvas);
				BuildLevelSelect();
				break;
			case InternalState.Gameplay:
				levelFailed = false;
				pauseElements.SetActive(false);
				ShowOnly(gameplayCanvas);
				break;
			case InternalState.GameOver:
				timerRunning = false;
				ShowGameOver();
				ShowOnly(gameOverCanvas);
				break;
			case InternalState.Highscores:
				ShowOnly(highscoreCanvas);
				StartCoroutine(ShowHighscores());
				break;
		}
	}

	void ShowOnly(GameObject _canvas)
	{
		foreach (GameObject c in new[] { instructionCanvas, levelSelectCanvas, gameplayCanvas, gameOverCanvas, highscoreCanvas })
		{
			c.SetActive(c == _canvas);
		}
	}

	public void GoToInstructions()
	{
		ChangeState(InternalState.Intro);
	}

	public void GoToLevelSelect()
	{
		ChangeState(InternalState.LevelSelect);
	}

	/// <summary>Leaves the game for the games menu.</summary>
	public void GoToMenu()
	{
		game.CleanUp();
		Time.timeScale = 1f;
		StartCoroutine(ZingUpUtility.LoadMenu("Games_Screen"));
	}

	public void ShowHighscoresPage()
	{
		ChangeState(InternalState.Highscores);
	}

	/// <summary>Shows the game-over page again; the result was recorded when the level ended.</summary>
	public void BackToGameOver()
	{
		state = InternalState.GameOver;
		ShowOnly(gameOverCanvas);
	}

	public void Restart()
	{
		ChangeState(InternalState.Gameplay);
		game.Restart();
	}

	public void NextLevel()
	{
		game.NextLevel();
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - //
	// Level select

	string ProgressKey(int _difficulty)
	{
		return "LevelsCompleted_" + game.GetGameDatabase() + "_" + _difficulty;
	}

	/// <summary>A difficulty button for each of the game's labels, and a tile for each level of the
	/// current difficulty; a level is open once the one before it is complete.</summary>
	void BuildLevelSelect()
	{
		foreach (Transform t in difficultyParent) Destroy(t.gameObject);
		foreach (Transform t in levelButtonParent) Destroy(t.gameObject);

		List<string> labels = game.GetDifficultyLabels();
		int difficulty = Mathf.Max(0, game.GetDifficulty());
		for (int i = 0; i < labels.Count; i++)
		{
			int d = i;
			Transform button = Instantiate(difficultyButtonPrefab, difficultyParent, false);
			button.name = "Difficulty~" + labels[i];
			button.GetComponentInChildren<TextMeshProUGUI>().text = labels[i];
			button.GetComponent<Button>().onClick.AddListener(() =>
			{
				game.ChangeDifficulty(d);
				BuildLevelSelect();
			});
		}

		int levels = game.GetNumberOfLevels(difficulty);
		int completed = PlayerPrefs.GetInt(ProgressKey(difficulty), 0);
		for (int i = 0; i < levels; i++)
		{
			int level = i;
			Transform tile = Instantiate(levelButtonPrefab, levelButtonParent, false);
			tile.name = "Level~" + (i + 1);
			LevelSelectButton select = tile.GetComponent<LevelSelectButton>();
			select.SetText((i + 1).ToString());
			select.SetLocked(i > completed);
			tile.GetComponent<Button>().interactable = i <= completed;
			tile.GetComponent<Button>().onClick.AddListener(() =>
			{
				game.ChangeLevel(level);
				game.StartGame();
			});
		}
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - //
	// Game over and high scores

	string HighscoreKey()
	{
		return "Highscores_" + game.GetGameDatabase();
	}

	List<int> LoadHighscores()
	{
		List<int> scores = new List<int>();
		foreach (string s in PlayerPrefs.GetString(HighscoreKey(), string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			scores.Add(int.Parse(s));
		}
		return scores;
	}

	void ShowGameOver()
	{
		gameOverTitleText.text = levelFailed ? "Level failed" : "Level complete";
		int score = game.GetScore();
		scoreText.gameObject.SetActive(score != -1);
		scoreText.text = score.ToString();
		nextLevelButton.interactable = !levelFailed && game.GetLevelNumber() + 1 < game.GetNumberOfLevels(Mathf.Max(0, game.GetDifficulty()));

		if (!levelFailed)
		{
			int difficulty = Mathf.Max(0, game.GetDifficulty());
			PlayerPrefs.SetInt(ProgressKey(difficulty), Mathf.Max(PlayerPrefs.GetInt(ProgressKey(difficulty), 0), game.GetLevelNumber() + 1));
		}
		if (score != -1)
		{
			List<int> scores = LoadHighscores();
			scores.Add(score);
			scores.Sort((a, b) => b.CompareTo(a));
			if (scores.Count > highscoreRows)
			{
				scores.RemoveRange(highscoreRows, scores.Count - highscoreRows);
			}
			PlayerPrefs.SetString(HighscoreKey(), string.Join(",", scores.ConvertAll(s => s.ToString()).ToArray()));
		}
	}

	/// <summary>Fills the rows a frame after the page shows: a row finds its labels in its Start, once active.</summary>
	IEnumerator ShowHighscores()
	{
		yield return null;
		List<int> scores = LoadHighscores();
		string player = MCP.userInfo != null ? MCP.userInfo.firstName : "You";
		for (int i = 0; i < highscoreSlots.Length; i++)
		{
			bool filled = i < scores.Count;
			highscoreSlots[i].SetRankText((i + 1).ToString());
			highscoreSlots[i].SetUsernameText(filled ? player : "-");
			highscoreSlots[i].SetScoreText(filled ? scores[i].ToString() : "-");
		}
	}

	/// <summary>Hides the game-over page and shows the gameplay bar again before the game starts again.</summary>
	public void CleanUpGameOver()
	{
		ChangeState(InternalState.Gameplay);
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - //
	// Pause and timer

	/// <summary>The pause button: it hands the press to the game, which calls back ToggleGamePause.</summary>
	public void PauseButtonPressed()
	{
		if (inGamePauseAction != null && IsPauseButtonInteractable())
		{
			inGamePauseAction();
		}
	}

	/// <summary>Shows or hides the pause page; its resume button runs the game's toggle again.</summary>
	public void ToggleGamePause(bool _paused, Action _togglePause)
	{
		resumeAction = _togglePause;
		pauseElements.SetActive(_paused);
		Time.timeScale = _paused ? 0f : 1f;
	}

	public void ResumeButtonPressed()
	{
		if (resumeAction != null)
		{
			resumeAction();
		}
	}

	public bool IsPaused()
	{
		return pauseElements.activeSelf;
	}

	public void SetPauseButtonInteractable(bool _interactable)
	{
		pauseButton.interactable = _interactable;
	}

	public bool IsPauseButtonInteractable()
	{
		return pauseButton.interactable;
	}

	/// <summary>Starts the level timer from the given seconds, counting up, or down when asked.</summary>
	public void StartTimer(bool _countDown = false, float _startTime = 0f)
	{
		timer = _startTime;
		timerCountsDown = _countDown;
		timerRunning = true;
		timerHeld = false;
	}

	/// <summary>Pauses or resumes the level timer; a hold keeps it stopped until the next StartTimer.</summary>
	public void TogglePauseTimer(bool _pause, bool _hold)
	{
		timerRunning = !_pause;
		timerHeld = _pause && _hold;
	}

	void Update()
	{
		// The timer runs in game time, so the pause (time scale 0) stops it.
		if (timerRunning && !timerHeld && state == InternalState.Gameplay)
		{
			timer += timerCountsDown ? -Time.deltaTime : Time.deltaTime;
			timer = Mathf.Max(0f, timer);
		}
		int seconds = Mathf.FloorToInt(timer);
		timerText.text = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
	}

	/// <summary>Shows a toast under the parent at the given local position; it calls back when it has gone.</summary>
	public void ShowToastMessage(string _message, bool _debug, Transform _parent, Vector3 _position, Action _onFinished)
	{
		if (_debug)
		{
			Debug.Log("Toast: " + _message);
		}
		GameObject toast = Instantiate(Resources.Load<GameObject>("Prefabs/GUI Elements/ToastMessage"), _parent, false);
		toast.GetComponent<RectTransform>().localPosition = _position;
		ToastMessage message = toast.GetComponent<ToastMessage>();
		StartCoroutine(message.SetMessage(_message));
		message.SetActionWhenFinished(_onFinished);
		message.Appear();
	}
}
