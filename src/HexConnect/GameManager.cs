/*
 * Runs the HexConnect puzzle. It loads the level texts from Resources at start, and starting a
 * level hands one of them to GenerateLevel, then waits until that component reports the level
 * initialized. After each rotation it recomputes power by flooding outward from the power-source
 * hexes through matching edges. The level is complete when every hex is powered and reports
 * allConnected; that blocks hex clicks, plays the robot animation and, outside the level editor,
 * runs GameOver, which destroys the board and moves GameBase to its game-over state. The static
 * hex grid, snapshots and rotation state are shared with other classes, and the pause and IGame
 * methods tie the game to GameBase when it is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using HexConnect;

namespace HexConnect
{
public class GameManager : MonoBehaviour, IGame {
	public static int numberOfMoves = 0;
	/// <summary>
	/// Rows of hex objects; slots may be null and every reader skips them.
	/// </summary>
	public static List<List<GameObject>> levelObjects;

	//UI
	public GameObject localCanvas;

	//Background Items.
	public GameObject backgroundObj;
	public static bool rotClockwise = false;
	public RectTransform toggleRotDirButton;
	/// <summary>
	/// Grid position of the hex being rotated; ProcessNewSnapshot plays the tile sound only for the
	/// hex at this position.
	/// </summary>
	public static Vector2 currentRotating = Vector2.zero;

	public UnityEngine.UI.Image robotObj;
	public Sprite sadRobot;
	public Sprite happyRobot, happyRobotLightOff;
	public Sprite[] robotEndAnimSprites;
	
	//Data
	private List<GameObject> allPoweredObjects;
	public int currentLevel = 0;
	string[] levels;

	/// <summary>
	/// Baseline taken by SetLevelSnapshot; ProcessNewSnapshot compares against it but never updates
	/// it.
	/// </summary>
	private static List<HexSnapshot> hexSnapshot;

	public class HexSnapshot
	{
		public int type;
		public bool powered;
		public Vector2 pos;
	}
	/// <summary>
	/// Reset in StartGame, so the hint toast appears at most once per attempt.
	/// </summary>
	private bool toastHasBeenShown = false;

	#region IGAME_ATTRIBS
	public GameObject toastMessagePrefab;

	public bool paused = false;
	public bool started = false;

	private AudioClip levelCompleteSound;
	#endregion


	void Start()
	{
		levelCompleteSound = Resources.Load("Games/HexConnect/RobotSound") as AudioClip;

		// The static clips are loaded only when still null, so they load once and are kept
		// afterwards.
		if (bulbPoweredSound == null)
			bulbPoweredSound = Resources.Load("Audio/GamesShared/ElectricZap") as AudioClip;

		if (tilePoweredSound == null)
			tilePoweredSound = Resources.Load("Audio/GamesShared/UITick") as AudioClip;

		hexSnapshot = new List<HexSnapshot>();
		allPoweredObjects = new List<GameObject>();
		//fill the array with the number of levels.
		levels = new string[numberOfLevels];

		for (int i = 0; i < numberOfLevels; i++)
		{
			// "d3" zero-pads the number, so i = 0 loads "level001" and i = 89 loads "level090".
			string levelFilepath = "Games/HexConnect/Levels/level" + (i + 1).ToString("d3");
			TextAsset levelFile = Resources.Load<TextAsset>(levelFilepath);

			levels[i] = levelFile.text;
		}

		//Init game base related things.------------------------------------------

		if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
			StartCoroutine(SetupBase());

		//------------------------------------------------------------------------
	}

	/// <summary>
	/// Clears the list, then walks the grid row by row, skipping null slots. Two reads of an
	/// unchanged grid therefore line up index by index. Each non-null hex must carry ProcessHex.
	/// </summary>
	public static void ReadHexSnapshot(ref List<HexSnapshot> list)
	{
		list.Clear();
		for (int i = 0; i < levelObjects.Count; i++)
		{
			for (int j = 0; j < levelObjects[i].Count; j++)
			{
				var obj = levelObjects[i][j];
				if (obj != null)
				{
					var h = obj.GetComponent<ProcessHex>();
					var hs = new HexSnapshot();
					hs.type = h.hexType;
					hs.powered = h.IsPowered();
					hs.pos = new Vector2(h.xPos, h.yPos);

					list.Add(hs);
				}
			}
		}
	}

	public static void SetLevelSnapshot()
	{
		ReadHexSnapshot(ref hexSnapshot);
	}

	private static AudioClip bulbPoweredSound;
	private static AudioClip tilePoweredSound;

	/// <summary>
	/// Entries are matched by index, so if the hex count changed since the baseline it returns
	/// without playing anything.
	/// </summary>
	public static void ProcessNewSnapshot()
	{
		List<HexSnapshot> newSnapshot = new List<HexSnapshot>();

		ReadHexSnapshot(ref newSnapshot);

		if (hexSnapshot.Count != newSnapshot.Count)
		{
			return;
		}

		for(int i = 0; i < newSnapshot.Count; i++)
		{
			// Type 2 plays the bulb sound on an off-to-on change, unless it is already playing, at
			// a random pitch of 1.1–1.25.
			if(newSnapshot[i].type == 2)
			{
				if(hexSnapshot[i].powered != newSnapshot[i].powered)
				{
					if(newSnapshot[i].powered)
					{
						if (!SoundManager.Instance.IsSoundPlaying(bulbPoweredSound))
							SoundManager.Instance.PlaySFX(bulbPoweredSound, 1.0f, UnityEngine.Random.Range(1.1f, 1.25f), 0.0f, false, false);
					}
				}
			}
			else if(newSnapshot[i].type > 2)
			{
				// Other types above 2 play the tick only for the hex being rotated and only when
				// it has just become powered.
				if(newSnapshot[i].pos.x == currentRotating.x && newSnapshot[i].pos.y == currentRotating.y)
				{
					if(newSnapshot[i].powered && (hexSnapshot[i].powered == false))
					{
						SoundManager.Instance.PlaySFX(tilePoweredSound, 1.0f, UnityEngine.Random.Range(0.98f, 1.025f), 0.0f, false, false);
					}
				}
			}
		}
	}

	void Update()
	{
		//Handle pausing for this game.
		if (!started && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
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
                GameBase.Instance.SetPauseButtonInteractable(true);
            }
		}
		


		// P or Escape pauses only once started. With GameBase active, its pause button must also
		// be interactable.
		if(Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape))
		{
			if (started)
			{
                if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
                {
                    if (GameBase.Instance.IsPauseButtonInteractable())
                        TogglePause();
                }
                else
                    TogglePause();
			}
		}
	}

	private void OnApplicationFocus(bool focus)
	{
		if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
        {
            if (!focus)
            {
                if(!paused)
                {
                    // Auto-pause on focus loss happens only in builds, only during Gameplay, and
                    // only if not already paused.
                    if (!Application.isEditor)
                    {
                        //Only enable this in build versions, not editor.
                        if (GameBase.Instance.GetCurrentState() == GameBase.InternalState.Gameplay && GameBase.Instance.IsPauseButtonInteractable())
                        {
                            TogglePause();
                        }
                    }
                }
            }
		}
	}

	IEnumerator SetupBase()
	{
		//Register this game's behaviors to base class.
		yield return StartCoroutine(GameBase.Instance.Init(this));

        //Handle GameBase's use of Pause page... We just want it to call our local Toggle pause function.
        GameBase.Instance.SetGameBaseInGamePauseAction(TogglePause);

        ChangeDifficulty(0);
		ChangeLevel(0);
		GameBase.Instance.levelCount[0] = numberOfLevels;
	}

	private const int numberOfLevels = 90;

	/// <summary>
	/// Power is recomputed first so IsPowered reflects the new rotation. allLightsPowered tracks
	/// only type-2 hexes, so it can be true while other hexes are unpowered.
	/// </summary>
	public void OnRotate()
	{
		bool completePuzzle = true;
		bool allPowered = true;
		bool allLightsPowered = true;
		bool allConnected = true;
		UpdatePowerConnection();
		for (int i = 0; i < levelObjects.Count; i++)
		{
			for (int j = 0; j < levelObjects[i].Count; j++)
			{
				if (levelObjects[i][j] != null)
				{
					ProcessHex hex = levelObjects[i][j].GetComponent<ProcessHex>();
					if (hex != null)
					{
						if (!hex.allConnected)
						{
							allConnected = false;
						}

						if (!hex.IsPowered())
						{
							allPowered = false;
							if (hex.hexType == 2)
							{
								allLightsPowered = false;
							}
						}
					}
				}
			}
		}

		completePuzzle = allPowered && allConnected;

		if (completePuzzle)
		{
			// Clicks are blocked as soon as the board is solved, even before the levelInit check.
			RotateHex.blockHexClick = true;
		}

		if (GetComponent<GenerateLevel>().levelInit)
		{
			if (completePuzzle)
			{
				StartCoroutine(FlickerRobotLightOn());
				if (!LE_HexController.isInEditor)
				{
					StartCoroutine(GameOver());
				}
			}
			else
			{
				robotObj.sprite = sadRobot;
				if (!LE_HexController.isInEditor)
				{
					// The hint toast shows when every light is lit but the puzzle is still
					// incomplete.
					if (allLightsPowered)
					{
						if (!toastHasBeenShown)
						{
							toastHasBeenShown = true;
                            
                            GameBase.Instance.ShowToastMessage(MCP.Text("games_toast_game05_text01"), false, localCanvas.transform, new Vector3(0, 200, 0), null);

							Debug.LogWarning ("AllLightsPowered");
						}					
					}
					else if (allPowered)
					{
						Debug.LogWarning ("AllPowered");
					}
				}
			}
		}
	}

	/// <summary>
	/// Steps through the end sprites at 0.03 s each, then flickers off and on over 0.7 s, ending
	/// with the light on.
	/// </summary>
	IEnumerator FlickerRobotLightOn()
	{
		for (int i = 0; i < robotEndAnimSprites.Length; ++i)
		{
			robotObj.sprite = robotEndAnimSprites[i];
			yield return new WaitForSeconds(0.03f);
		}

		robotObj.sprite = happyRobotLightOff;
		yield return new WaitForSeconds(0.1f);

		//Flicker back on.
		robotObj.sprite = happyRobot;
		yield return new WaitForSeconds(0.2f);

		robotObj.sprite = happyRobotLightOff;
		yield return new WaitForSeconds(0.15f);

		robotObj.sprite = happyRobot;
		yield return new WaitForSeconds(0.15f);

		robotObj.sprite = happyRobotLightOff;
		yield return new WaitForSeconds(0.1f);

		robotObj.sprite = happyRobot;
	}

	/// <summary>
	/// Does nothing until GenerateLevel reports the level initialized. Every non-source hex is
	/// first shown unpowered, so power is recomputed from scratch each time.
	/// </summary>
	public void UpdatePowerConnection()
	{
		if (!GetComponent<GenerateLevel>().levelInit)
		{
			return;
		}

		List<GameObject> startPoweredObjects = new List<GameObject>();
		allPoweredObjects.Clear();

		//Reset all hexes first.
		for (int i = 0; i < levelObjects.Count; i++)
		{
			for (int j = 0; j < levelObjects[i].Count; j++)
			{
				if (levelObjects[i][j] != null)
				{
					ProcessHex hex = levelObjects[i][j].GetComponent<ProcessHex>();
					if (hex != null)
					{
						if (hex.powerSource)
						{
							startPoweredObjects.Add(levelObjects[i][j]);
							hex.ShowPowered(true);
						}
						else
						{
							hex.ShowPowered(false);
						}
					}
				}
			}
		}

		AddPowerToConnected(startPoweredObjects);
	}

	/// <summary>
	/// Depth-first flood from the given hexes. A neighbour on an output edge is powered only if it
	/// also outputs on the opposite edge, e.g. edge 4 pairs with 1 (4 + 3 - 6). allPoweredObjects
	/// stops revisits, so the recursion ends.
	/// </summary>
	private void AddPowerToConnected(List<GameObject> poweredObjs)
	{
		for(int i = 0; i < poweredObjs.Count; i++)
		{
			var hexController = poweredObjs[i].GetComponent<ProcessHex>();
			
			List<GameObject> nextIteration = new List<GameObject>();
			
			for(int k = 0; k < hexController.outputEdge.Count; k++)
			{
				var connectedNeighbour = hexController.ConnectedNeighbor(hexController.outputEdge[k]);
				if (connectedNeighbour != null)
				{
					if (allPoweredObjects.Contains(connectedNeighbour) == false)
					{
						int oppositeInputEdge = hexController.outputEdge[k] + 3;
						if (oppositeInputEdge >= 6)
							oppositeInputEdge -= 6;
                        
						if (connectedNeighbour.GetComponent<ProcessHex>().HasOutputOnEdge(oppositeInputEdge))
						{
							connectedNeighbour.GetComponent<ProcessHex>().ShowPowered(true);
							allPoweredObjects.Add(connectedNeighbour);
							nextIteration.Add(connectedNeighbour);
						}
					}
				}
			}
			
			AddPowerToConnected(nextIteration);
		}
	}

	private void DestroyAllHexes()
	{
		// Walks backwards so RemoveAt never shifts an entry still to be visited; every row is
		// removed, leaving the grid empty.
		for (int i = levelObjects.Count - 1; i >= 0; i--)
		{
			for (int j = levelObjects[i].Count - 1; j >= 0; j--)
			{
				if (levelObjects[i][j] != null)
				{
					Destroy(levelObjects[i][j]);
					levelObjects[i].RemoveAt(j);
				}
			}
			levelObjects.RemoveAt(i);
		}
	}

	public void TogglePause()
	{
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1.0f, 1.0f, 0.0f, false, false);

        paused = !paused;

		if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive())
        {
            // Passes itself as the callback GameBase uses when its own pause controls are used.
            GameBase.Instance.ToggleGamePause(paused, TogglePause);
        }
	}

	public IEnumerator GameOver()
	{
		// Clearing started and levelInit first makes later rotations skip power updates and the
		// completion branch, so GameOver is not restarted.
		started = false;

		GetComponent<GenerateLevel> ().levelInit = false;

		yield return new WaitForSeconds(1);

		if(!SoundManager.Instance.IsSoundPlaying(levelCompleteSound))
			SoundManager.Instance.PlaySFX(levelCompleteSound, 0.6f, 1.0f, 0.0f, false, false);

        yield return new WaitForSeconds(0.5f);
        
        //Reset
        DestroyAllHexes();
		LevelComplete();
	}

	public void ToggleRotDir()
	{
		rotClockwise = !rotClockwise;
		// A negative x scale mirrors the arrow when rotation is clockwise.
		Vector3 arrowScale = new Vector3(rotClockwise ? -1 : 1, 1, 1);
		toggleRotDirButton.localScale = arrowScale;
	}

	public void ChangeDifficulty(int diff)
	{
	}

	//Called From Game Manager.
	public void ChangeLevel(int _value)
	{
		currentLevel = _value;
	}

	public void GoToMenu()
	{
		started = false;

		// Hexes are destroyed before the state change so none remain behind the level select
		// screen.
		DestroyAllHexes();

		GameBase.Instance.ChangeState(GameBase.InternalState.LevelSelect);

		backgroundObj.SetActive(false);
	}

	private void LoadLevel(int level)
	{
		var lvlGen = GetComponent<GenerateLevel>();
		lvlGen.SetNewLevel(levels[currentLevel]);
	}

	public void StartGame()
	{
        // Unpausing through TogglePause also plays its click sound.
        SoundManager.Instance.CrossFadeMusic("AbstractusLoop", 2.5f, 1.0f, false);
        if (paused)
			TogglePause();

		backgroundObj.SetActive(true);
		robotObj.sprite = sadRobot;
		toastHasBeenShown = false;
		RotateHex.blockHexClick = false;

		GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);
		// The level must be loaded before InitAfterLevelInit can see levelInit become true.
		LoadLevel(currentLevel);

		GameBase.Instance.StartTimer(false, 0f);

		StartCoroutine(InitAfterLevelInit());
	}

	/// <summary>
	/// Polls every 0.1 s until GenerateLevel has built the grid. It then sets power and connection
	/// state before started enables pausing.
	/// </summary>
	IEnumerator InitAfterLevelInit()
	{
		while (!GetComponent<GenerateLevel>().levelInit)
		{
			yield return new WaitForSeconds(0.1f);
		}

		UpdatePowerConnection();

		for (int i = 0; i < levelObjects.Count; i++)
		{
			for (int j = 0; j < levelObjects[i].Count; j++)
			{
				if (levelObjects[i][j] != null)
				{
					levelObjects[i][j].GetComponent<ProcessHex>().UpdateAllConnected();
				}
			}
		}

		started = true;
	}

	public void LevelComplete()
	{
		// In debug mode it goes straight back to level select instead of the game-over state.
		if(GameBase.Instance.debug)
		{
			GoToMenu();
		}
		else
		{
			GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);
		}
	}

	//Called form Scene Transition Controller from next level arrow action.
	public void NextLevel()
	{
		started = false;
		// currentLevel is zero-based, so moving past index 89 reaches 90 and returns to the menu.
		++currentLevel;
		
		if (currentLevel >= numberOfLevels)
		{
			GoToMenu(); //Game completed, back to initial screen.
		}
		else
		{
			StartGame();
		}
	}

	#region IGAME_INTERFACE_METHODS
	public string GetGameTitle()
	{
		return MCP.Text("games_title_game05_maintitle01");
	}

	public string GetGameDatabase()
	{
		return "hexconnect";
	}

	public string GetGameInstruction()
	{
		return MCP.Text("games_title_game05_bodytext01");
	}

	public int GetDifficulty()
	{
		return -1;
	}

	public List<string> GetDifficultyLabels()
	{
		var rtn = new List<string>();
		
		// A single entry, matching the one level list this game offers.
		rtn.Add("LEVELS");
		
		return rtn;
	}

	public int GetLevelNumber()
	{
		return currentLevel;
	}

	public int GetNumberOfLevels()
	{
		return numberOfLevels;
	}

	/// <summary>
	/// Returns the same 90 whatever difficulty is passed.
	/// </summary>
	public int GetNumberOfLevels(int _difficulty)
	{
		return numberOfLevels;
	}

	public void Restart()
	{
        // Replays the current level from scratch through StartGame.
        StartGame();
	}

	public int GetScore()
    {
        return -1;
	}

	public void CleanUp()
	{
		
	}
	#endregion
}
}
