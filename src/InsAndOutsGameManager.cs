/*
 * Runs a grid path puzzle. It builds boards from saved level data, or from random layouts on
 * number keys, then sizes the cameras and board to the grid. It also wires pause, sound and menu
 * flow into the shared game base. Start fills a ten-entry table of grid sizes with board positions
 * and scales, which the two lookup methods search. LoadLevel(int) fetches data from the file
 * manager and hands it to LoadLevel(InsAndOutsLevel), which replaces any existing grid. StartGame,
 * NextLevel and Restart all reload through currentLevel, and the static paused, mouseDown and
 * levelComplete flags are shared by every instance and any class that reads them.
 */
using UnityEngine;
using System.Collections;
using System;

public class InsAndOutsGameManager : MonoBehaviour, IGame
{
	// Object references
	public GameObject gridPrefab;
	/// <summary>
	/// The live grid object; null until the first load, then destroyed and replaced on every load.
	/// </summary>
	private GameObject grid;
	/// <summary>
	/// Component of grid; while null, GetCurrentLevelData returns null and GetCurrentGridName
	/// returns the text "null".
	/// </summary>
	private InsAndOutsGrid gridScript;
	private Camera cam;
	public static bool levelComplete;
	public static bool mouseDown = false;

	/// <summary>
	/// One row of the size table: grid dimensions plus the board position and scale used for
	/// exactly that size.
	/// </summary>
	private class IAOGridInfo
	{
		public int width;
		public int height;
		public Vector3 boardPosition;
		public Vector3 boardScale;

		public IAOGridInfo(int w, int h, Vector3 boardpos, Vector3 boardscale)
		{
			width = w;
			height = h;
			boardPosition = boardpos;
			boardScale = boardscale;
		}
	}
	
	/// <summary>
	/// Holds ten entries indexed 0 to 9, so the digit keys in Update index it directly.
	/// </summary>
	private IAOGridInfo[] gridInfo;

	public Color pathColor;
	public GameObject levelCompleteUI;
	public GameObject levelSaveCanvas;
	/// <summary>
	/// Flipped by TogglePause and ToggleFileLoader; while true, Update ignores the clear, mouse and
	/// digit keys.
	/// </summary>
	public static bool paused;
	public static bool editorMode;
	public LoadSaveLevels fileManager;
	public GameObject skyObject;
	private Material skyMaterial;
	public GameObject toastCanvas;

	/// <summary>
	/// Level index handed to the file manager; starts at 0, set by ChangeLevel, raised by
	/// NextLevel.
	/// </summary>
	private int currentLevel;

	public Camera backgroundCamera;
	public Camera pathCamera;

	public Transform boardTrans;

	/// <summary>
	/// Set true by LoadLevel(InsAndOutsLevel) even for a null level, and false by GoToMenu and
	/// NextLevel; gates Escape pausing.
	/// </summary>
	public bool started;

	private AudioClip wavesAmbience;

	public void OnDestroy()
	{
		// The ambience is stopped only when a sound manager still exists.
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.StopSound(wavesAmbience);
		}
	}

	public void TriggerToast(string message, bool debug, Action whenFinished = null)
	{
		// Without a game base no toast is shown and whenFinished is never passed on.
		if (GameBase.Instance != null)
		{
			// Change the scale of the toast if the screen is 4:3 or 3:2
			if (Mathf.Approximately(Camera.main.aspect, (4.0f / 3.0f)) || Mathf.Approximately(Camera.main.aspect, (3.0f / 2.0f)))
			{
				// 4:3 and 3:2 screens get a 1.3 toast scale, all others 1.1.
				toastCanvas.transform.Find("ToastObject").transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
			}
			else
			{
				toastCanvas.transform.Find("ToastObject").transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
			}

			GameBase.Instance.ShowToastMessage(message, debug, toastCanvas.transform.Find("ToastObject").transform, new Vector3(0.5f, 0.9f, 0.0f), whenFinished);
		}
	}

	// Use this for initialization
	void Start()
	{
		currentLevel = 0;

		// Renderer.material gives this renderer its own material instance, so the offset scrolling
		// in Update touches only this sky.
		skyMaterial = skyObject.GetComponent<Renderer>().material;

		// load waves audio clip
		wavesAmbience = Resources.Load("Games/InsAndOuts/Audio/WavesAmbience") as AudioClip;

		//creating grid info
		gridInfo = new IAOGridInfo[10];
		// Widths run from 3 to 14 and heights from 2 to 10; the lookups match only an exact width
		// and height pair.
		gridInfo[0] = new IAOGridInfo(3, 2, new Vector3(1, 0.5f, 2f), new Vector3(6.25f, 4.5f, 1f));
		gridInfo[1] = new IAOGridInfo(4, 3, new Vector3(1.5f, 1f, 2f), new Vector3(7, 6, 1));
		gridInfo[2] = new IAOGridInfo(5, 4, new Vector3(2.0f, 1.5f, 2f), new Vector3(8, 7, 1));
		gridInfo[3] = new IAOGridInfo(6, 4, new Vector3(2.5f, 1.5f, 2f), new Vector3(9.25f, 7.25f, 1));
		gridInfo[4] = new IAOGridInfo(7, 5, new Vector3(3f, 2f, 2f), new Vector3(10.5f, 8.25f, 1));
		gridInfo[5] = new IAOGridInfo(8, 6, new Vector3(3.5f, 2.5f, 2f), new Vector3(11.5f, 9.5f, 1));
		gridInfo[6] = new IAOGridInfo(9, 6, new Vector3(4f, 2.5f, 2f), new Vector3(13.25f, 10f, 1));
		gridInfo[7] = new IAOGridInfo(12, 8, new Vector3(5.5f, 3.5f, 2f), new Vector3(16.5f, 12.25f, 1));
		gridInfo[8] = new IAOGridInfo(13, 9, new Vector3(6, 4f, 2f), new Vector3(18f, 14f, 1f));
		gridInfo[9] = new IAOGridInfo(14, 10, new Vector3(6.5f, 4.5f, 2), new Vector3(18.5f, 14.5f, 1));
		
		grid = null;

		cam = GetComponent<Camera>();
		InsAndOutsPath.SetPathColor(pathColor);
		InsAndOutsPath.SetPathColor(pathColor);

		// Without an active scene transition manager and game base, SetupBase never runs and the
		// game works standalone.
		if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
		{
			StartCoroutine(SetupBase());
		}

		// Aspect Ratio Handler
		MCP.AspectRatioProcess();

		// Narrower screens get a wider background field of view, from 60 at 16:9 up to 75 at 4:3;
		// any other aspect keeps the inspector value.
		switch (MCP.screenAspect)
		{
			case MCP.ScreenAspect.SIXTEEN_BY_NINE:
				// Keep main camera
				backgroundCamera.fieldOfView = 60.0f;
				break;
			case MCP.ScreenAspect.SIXTEEN_BY_TEN:
				// Keep main camera
				backgroundCamera.fieldOfView = 66.0f;
				break;
			case MCP.ScreenAspect.THREE_BY_TWO:
				backgroundCamera.fieldOfView = 69.0f;
				break;
			case MCP.ScreenAspect.FOUR_BY_THREE:
				backgroundCamera.fieldOfView = 75.0f;
				break;
		}
	}

	/// <summary>
	/// If there is no file manager or no level at that index, nothing loads and started is left
	/// unchanged.
	/// </summary>
	public void LoadLevel(int level)
	{
		Debug.LogWarning("Loading level " + level);
		if (fileManager != null)
		{
			InsAndOutsLevel lvl = fileManager.GetLevelNumber(level);
			if (lvl != null)
			{
				LoadLevel(lvl);
			}
		}
	}

	public void SetComplete(string text)
	{
		TextMesh txt = levelCompleteUI.GetComponent<TextMesh>();
		txt.text = text;
		
		levelCompleteUI.SetActive(true);
	}

	/// <summary>
	/// Opens or closes the save canvas and sets paused to match, without calling TogglePause, so
	/// sound and the game base pause are untouched.
	/// </summary>
	public void ToggleFileLoader()
	{
		if (levelSaveCanvas.activeInHierarchy)
		{
			levelSaveCanvas.SetActive(false);
			paused = false;
		}
		else
		{
			levelSaveCanvas.SetActive(true);
			paused = true;
		}
	}
	
	public void ClearPath()
	{
		// Reads the component from grid rather than the field; does nothing before any grid
		// exists.
		InsAndOutsGrid gridScript = grid != null ? grid.GetComponent<InsAndOutsGrid>() : null;
		if (gridScript != null)
		{
			gridScript.ClearPath();
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		// With the base active, the pause button stays disabled until started; in every other case
		// it is enabled each frame.
		if (started == false && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() == true)
		{
			if (GameBase.GetCurrentInstance() != null)
			{
				GameBase.Instance.SetPauseButtonInteractable(false);
			}
		}
		else
		{
			if (GameBase.GetCurrentInstance() != null)
			{
				// Make sure can press it after you press the play button
				GameBase.Instance.SetPauseButtonInteractable(true);
			}
		}

		// Check if pausing game
		if (Input.GetKeyDown(KeyCode.P) || (Input.GetKeyDown(KeyCode.Escape) && started == true))
		{
			// With the base active, keys pause only while its pause button is interactable;
			// without it, P always toggles and Escape toggles once started.
			if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() == true)
			{
				if (GameBase.Instance.IsPauseButtonInteractable())
				{
					TogglePause();
				}
			}
			else
			{
				TogglePause();
			}
		}

		// Move sky
		if (skyMaterial != null)
		{
			// Scrolls 0.004 texture widths per second, e.g. one full width every 250 seconds; this
			// keeps running while paused.
			Vector2 offset = skyMaterial.GetTextureOffset("_MainTex");
			offset = offset + new Vector2(Time.deltaTime * 0.004f, 0.0f);
			skyMaterial.SetTextureOffset("_MainTex", offset);
		}

		if (paused == false)
		{
			//Testing key
			if (Input.GetKeyDown(KeyCode.Space))
			{
				ClearPath();
			}

			// Check for left mouse
			if (Input.GetMouseButtonDown(0))
			{
				// Press sets and release clears this flag; releases during a pause are missed, and
				// LoadLevel resets it.
				mouseDown = true;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				mouseDown = false;
			}

			//Testing keys for loading/initializing
			for (int i = 0; i < gridInfo.Length; i++)
			{
				// Key i builds a random grid of entry i's size, e.g. key 3 makes a 6 by 4 grid.
				if (Input.GetKeyDown(i.ToString()))
				{
					int width = gridInfo[i].width;
					int height = gridInfo[i].height;
				
					if (grid != null)
					{
						// Destroy takes effect at the end of the frame; the new grid is created
						// right away.
						Destroy(grid);
						gridScript = null;
					}
					
					levelCompleteUI.SetActive(false);
					
					grid = (GameObject)Instantiate(gridPrefab);
					gridScript = grid.GetComponent<InsAndOutsGrid>();
					
					Debug.LogWarning("Initializing a random " + width + "x" + height + " grid");
					gridScript.Initialize(width, height, this);
					
					// The camera sits at the grid's bounds centre, pulled back by 1.5 times the
					// height, e.g. z offset -6 for height 4.
					cam.transform.position = gridScript.GetBounds().center + new Vector3(0, 0, -(height * 1.5f));
					pathCamera.transform.position = cam.transform.position;

					// Orthographic size is half the view height, so the view is 1.1 times the row
					// count tall, e.g. 4.4 for height 4.
					cam.orthographicSize = height*0.5f * 1.1f;
					pathCamera.orthographicSize = cam.orthographicSize;
					
					// Makes width times 3 random picks with status -1, 0 or 1, since the integer
					// Range excludes 3; a cell picked twice keeps the last value.
					for (int j = 0; j < width*3; j++)
					{
						gridScript.SetBlockTargetStatus(UnityEngine.Random.Range(0, width), UnityEngine.Random.Range(0, height), -1 + UnityEngine.Random.Range(0, 3));
					}

					if (boardTrans)
					{
						boardTrans.position = GetBoardPositionForGridSize(width, height);
						boardTrans.localScale = GetBoardScaleForGridSize(width, height);
					}
				}
			}
		}
	}

	/// <summary>
	/// Linear search; a size missing from the table, e.g. 10 by 7, gets Vector3.one.
	/// </summary>
	public Vector3 GetBoardPositionForGridSize(int w, int h)
	{
		Vector3 ret = Vector3.one;
		for (int i = 0; i < gridInfo.Length; i++)
		{
			if (gridInfo[i].width == w && gridInfo[i].height == h)
			{
				return gridInfo[i].boardPosition;
			}
		}
		return ret;
	}

	public Vector3 GetBoardScaleForGridSize(int w, int h)
	{
		Vector3 ret = Vector3.one;
		for (int i = 0; i < gridInfo.Length; i++)
		{
			if (gridInfo[i].width == w && gridInfo[i].height == h)
			{
				return gridInfo[i].boardScale;
			}
		}
		return ret;
	}

	/// <summary>
	/// Snapshots the current grid into a new level object, or returns null when no grid exists.
	/// </summary>
	public InsAndOutsLevel GetCurrentLevelData()
	{
		InsAndOutsLevel ret = null;	
		
		if (gridScript != null)
		{
			ret = new InsAndOutsLevel();
			ret.name = gridScript.GetName();
			ret.width = gridScript.Width;
			ret.height = gridScript.Height;
			ret.grid = gridScript.GetGridData();
			ret.minPath = gridScript.GetMinPathCount();
			ret.minBlocks = gridScript.GetMinBlockCount();
			ret.theme = gridScript.GetThemeIndex();
		}
		return ret;
	}

	/// <summary>
	/// A null level leaves the current grid in place but still marks the game started.
	/// </summary>
	public void LoadLevel(InsAndOutsLevel level)
	{
		if (level != null)
		{
			if (grid)
			{
				Destroy(grid);
				gridScript = null;
			}
			
			grid = (GameObject)Instantiate(gridPrefab);
			gridScript = grid.GetComponent<InsAndOutsGrid>();

			gridScript.SetName(level.name);
			
			Debug.LogWarning("Initializing grid " + level.name + " from level file");
			gridScript.Initialize(level.width, level.height, this);
			
			gridScript.SetName(level.name);

			gridScript.SetTheme(level.theme);
			
			grid.name = level.name;
			
			cam.transform.position = gridScript.GetBounds().center + new Vector3(0, 0, -(level.height*1.5f));
			pathCamera.transform.position = cam.transform.position;
			
			cam.orthographicSize = level.height * 0.5f * 1.1f;
			pathCamera.orthographicSize = cam.orthographicSize;

			// Level data is stored row by row: index i maps to column i % width and row i / width,
			// e.g. width 5, i 7 gives column 2, row 1.
			for (int i = 0; i < level.grid.Length; i++)
			{
				int col = i % level.width;
				int row = i / level.width;
				gridScript.SetBlockTargetStatus(col, row, level.grid[i]);
			}

			if (boardTrans)
			{
				boardTrans.position = GetBoardPositionForGridSize(level.width, level.height);
				boardTrans.localScale = GetBoardScaleForGridSize(level.width, level.height);
			}

			gridScript.StartAnimation(new Vector3(0, 90, 0), Vector3.zero, 1f);

			// Clears the completion and mouse flags so nothing carries over from the previous
			// board.
			levelComplete = false;
			mouseDown = false;
		}

		started = true;
	}

	public string GetCurrentGridName()
	{
		string ret = "null";
		if (gridScript != null)
		{
			ret = gridScript.GetName();
		}
		return ret;
	}

	private void TogglePause()
	{
		// Toggle pause
		paused = !paused;

		if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive() == true)
		{
			GameBase.Instance.ToggleGamePause(paused, TogglePause);
		}

		SoundManager.Instance.PauseSound(wavesAmbience, paused);
	}

	private IEnumerator SetupBase()
	{
		// Waits for the base's Init coroutine to finish before registering the pause action and
		// setting canvas distances.
		yield return StartCoroutine(GameBase.Instance.Init(this));
		ChangeDifficulty(0);

		GameBase.Instance.SetGameBaseInGamePauseAction(TogglePause);
		
		// Set the canvas's plane distance
		GameBase.Instance.instructionCanvas.GetComponent<Canvas>().planeDistance = 1.0f;
		GameBase.Instance.levelSelectCanvas.GetComponent<Canvas>().planeDistance = 1.0f;
		GameBase.Instance.gameplayCanvas.GetComponent<Canvas>().planeDistance = 1.0f;
		GameBase.Instance.gameOverCanvas.GetComponent<Canvas>().planeDistance = 1.0f;
		GameBase.Instance.highscoreCanvas.GetComponent<Canvas>().planeDistance = 1.0f;
	}

	public void CleanUp()
	{
	}

	public void ChangeDifficulty(int difficulty)
	{
	}

	/// <summary>
	/// Only records the index; the level loads when StartGame runs.
	/// </summary>
	public void ChangeLevel(int level)
	{
		Debug.LogWarning("ChangeLevel: " + level);
		currentLevel = level;
	}

	/// <summary>
	/// In debug the base goes to level select, otherwise to the instructions.
	/// </summary>
	public void GoToMenu()
	{
		started = false;
		if (GameBase.Instance.debug)
		{
			GameBase.Instance.GoToLevelSelect();
		}
		else
		{
			GameBase.Instance.GoToInstructions();
		}
	}

	/// <summary>
	/// Unpauses if needed and starts the ambience only when it is not already playing, so restarts
	/// do not layer copies; then loads currentLevel.
	/// </summary>
	public void StartGame()
	{
		GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);
		Debug.LogWarning("Tropical Crush StartGame()");
		SoundManager.Instance.CrossFadeMusic("SteelDrumLullabyLoop", 2.5f, 1.0f, false);

		// Make sure the game is not pause
		if (paused == true)
		{
			TogglePause();
		}

		// Play waves
		if (SoundManager.Instance.IsSoundPlaying(wavesAmbience) == false)
		{
			SoundManager.Instance.PlaySFX(wavesAmbience, 0.25f, 1.0f, 0.0f, true, true);
		}

		LoadLevel(currentLevel);
	}

	public void StartLevelTimer()
	{
		GameBase.Instance.StartTimer(false, 0.0f);
	}

	public void StopLevelTimer()
	{
		GameBase.Instance.TogglePauseTimer(true, true);
	}

	/// <summary>
	/// In debug, returns to the menu instead of the game over screen.
	/// </summary>
	public void LevelComplete()
	{
		// Check for debug
		if (GameBase.Instance.debug == true)
		{
			// Go back to menu
			GoToMenu();
		}
		else
		{
			// Go to game over
			GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);
		}
	}

	public void NextLevel()
	{
		Debug.LogWarning("TC Next Level");
		// Cleared first; if StartGame loads a level, LoadLevel sets it true again.
		started = false;
		currentLevel++;
		// Returns to the menu once the index reaches the level count, e.g. with 5 levels,
		// index 5 goes to the menu.
		if (currentLevel >= GetNumberOfLevels())
		{
			GoToMenu();
		}
		else
		{
			StartGame();
		}
	}

	public string GetGameTitle()
	{
		return MCP.Text("games_title_game09_maintitle01");
	}

	public string GetGameDatabase()
	{
		return "tropicalcrush";
	}

	public string GetGameInstruction()
	{
		return MCP.Text("games_title_game09_bodytext01");
	}

	public int GetDifficulty()
	{
		return 0;
	}

	public System.Collections.Generic.List<string> GetDifficultyLabels()
	{
		System.Collections.Generic.List<string> labels = new System.Collections.Generic.List<string>();
		labels.Add("LEVELS");
		return labels;
	}

	public int GetScore()
	{
		return 0;
	}

	public int GetLevelNumber()
	{
		return currentLevel;
	}

	public int GetNumberOfLevels()
	{
		// Unity's object test also treats a destroyed file manager as absent.
		if (fileManager)
		{
			return fileManager.GetNumberOfLevels();
		}

		// Default to 1
		return 1;
	}

	/// <summary>
	/// The difficulty argument is ignored; every difficulty shares one level list.
	/// </summary>
	public int GetNumberOfLevels(int _difficulty)
	{
		return GetNumberOfLevels();
	}

	/// <summary>
	/// Rebuilds the current level from its file data, replacing the existing grid.
	/// </summary>
	public void Restart()
	{
		LoadLevel(currentLevel);
	}


}
