using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Games.MindStream {
	/// <summary>
	/// Runs the trail puzzle on the main camera: reads the six level files, one for each board size
	/// from 5x5 to 12x12, loads a level into the one GameGrid, and drives pause and level flow
	/// through GameBase. With MCP's debug setting on it also offers the level editor, whose results
	/// go to the clipboard or to the level files.
	/// </summary>
	public class GameManager : MonoBehaviour, IGame {

		public GameObject gameMasterParent;
		public GameObject localCanvas;

		public TextAsset file_5x5;
		public TextAsset file_6x6;
		public TextAsset file_7x7;
		public TextAsset file_8x8;
		public TextAsset file_9x9;
		public TextAsset file_12x12;

		public bool paused;
		public bool started;
		public GS gameState = GS.GamePlay;

		/// <summary>
		/// The last result to show: the win percentage of a finished level, or the editor's export
		/// outcome.
		/// </summary>
		public static string message = string.Empty;

		public static string ClipBoard {
			get { return GUIUtility.systemCopyBuffer; }
			set { GUIUtility.systemCopyBuffer = value; }
		}

		private Levels levels;
		private GameGrid grid;
		private int difficulty;
		private int current_level;

		private AudioClip selectLine;
		private AudioClip lineComplete;

		// Board width of each difficulty, in the order of the Constants difficulties.
		private static readonly int[] gridSizes = { 5, 6, 7, 8, 9, 12 };

		void Start() {
			levels = new Levels(this);

			selectLine = Resources.Load("Audio/GamesShared/UITick") as AudioClip;
			lineComplete = Resources.Load("Audio/GamesShared/Clink") as AudioClip;

			// The grid's quads take their shader from GameBase, so the board exists only with it.
			if (GameBase.Instance != null) {
				StartCoroutine(SetupBase());
			}
		}

		void Update() {
			if (!started && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive()) {
				if (GameBase.GetCurrentInstance() != null) {
					GameBase.Instance.SetPauseButtonInteractable(false);
				}
			} else {
				if (GameBase.GetCurrentInstance() != null) {
					GameBase.Instance.SetPauseButtonInteractable(true);
				}
			}

			if (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.Escape)) {
				if (started) {
					if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive()) {
						if (GameBase.Instance.IsPauseButtonInteractable()) {
							TogglePause();
						}
					} else {
						TogglePause();
					}
				}
			}
		}

		IEnumerator SetupBase() {
			GridFactory();
			yield return StartCoroutine(GameBase.Instance.Init(this));
			ChangeDifficulty(0);
			ChangeLevel(0);
			GameBase.Instance.SetGameBaseInGamePauseAction(TogglePause);
		}

		/// <summary>
		/// masterGameParent is set first, because the grid's Awake parents its background to it.
		/// </summary>
		private void GridFactory() {
			GameGrid.masterGameParent = gameMasterParent;
			GameObject gridObject = new GameObject("gridComponent");
			gridObject.transform.SetParent(gameMasterParent.transform);
			grid = gridObject.AddComponent<GameGrid>();
			grid.myGM = this;
		}

		/// <summary>
		/// The levels of one size, from the per-size lists that Levels reads.
		/// </summary>
		private List<string> SizeLevels(int _difficulty) {
			switch (_difficulty) {
			case Constants.MIND_STREAM_DIFFICULTY_6X6: return levels.levels_grid6x6;
			case Constants.MIND_STREAM_DIFFICULTY_7X7: return levels.levels_grid7x7;
			case Constants.MIND_STREAM_DIFFICULTY_8X8: return levels.levels_grid8x8;
			case Constants.MIND_STREAM_DIFFICULTY_9X9: return levels.levels_grid9x9;
			case Constants.MIND_STREAM_DIFFICULTY_12X12: return levels.levels_grid12x12;
			default: return levels.levels_grid5x5;
			}
		}

		private void LoadLevel(int number) {
			current_level = number;
			grid.UpdateGrid(levels.GetLevel(levels.CombinedIndex(difficulty, number)));
		}

		public void ChangeDifficulty(int _value) {
			difficulty = _value;
			ChangeLevel(0);
		}

		public void ChangeLevel(int _value) {
			current_level = _value;
		}

		public void StartGame() {
			if (paused) {
				TogglePause();
			}
			message = string.Empty;
			gameState = GS.GamePlay;
			GameBase.Instance.ChangeState(GameBase.InternalState.Gameplay);
			LoadLevel(current_level);
			GameBase.Instance.StartTimer();
			started = true;
		}

		public void Restart() {
			StartGame();
		}

		/// <summary>
		/// After the last level of a size play goes on with the next size; after the last size it
		/// returns to the menu.
		/// </summary>
		public void NextLevel() {
			started = false;
			current_level++;
			if (current_level >= SizeLevels(difficulty).Count) {
				difficulty++;
				current_level = 0;
				if (difficulty > Constants.MIND_STREAM_DIFFICULTY_12X12) {
					GoToMenu();
					return;
				}
			}
			StartGame();
		}

		public void LevelComplete() {
			started = false;
			grid.HideAndDisable();
			if (GameBase.Instance.debug) {
				GoToMenu();
			} else {
				GameBase.Instance.ChangeState(GameBase.InternalState.GameOver);
			}
		}

		public void GoToMenu() {
			started = false;
			grid.HideAndDisable();
			if (GameBase.Instance.debug) {
				GameBase.Instance.debug = false;
				GameBase.Instance.GoToLevelSelect();
			} else {
				GameBase.Instance.GoToInstructions();
			}
		}

		public void TogglePause() {
			SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0f, false, false);
			paused = !paused;
			if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive()) {
				GameBase.Instance.ToggleGamePause(paused, TogglePause);
			}
			if (paused) {
				Pause();
			} else {
				Resume();
			}
		}

		/// <summary>
		/// Acts only from GamePlay; a pause in the editor leaves the board and the state as they are.
		/// </summary>
		public void Pause() {
			if (gameState != GS.GamePlay) {
				return;
			}
			grid.Pause();
			gameState = GS.Pause;
		}

		public void Resume() {
			if (gameState != GS.Pause) {
				return;
			}
			grid.Resume();
			gameState = GS.GamePlay;
		}

		public void SoundSelectLine() {
			SoundManager.Instance.PlaySFX(selectLine, 1f, Random.Range(0.95f, 1.05f));
		}

		public void SoundLineComplete() {
			SoundManager.Instance.PlaySFX(lineComplete);
		}

		/// <summary>
		/// Shows the message; with the debug setting on, also the button into the level editor and,
		/// inside it, its tools.
		/// </summary>
		void OnGUI() {
			if (!string.IsNullOrEmpty(message)) {
				GUI.Label(new Rect(10, 10, 400, 30), message);
			}

			if (!MCP.isDebug || !started || paused) {
				return;
			}

			if (gameState != GS.LevelEditor) {
				if (GUI.Button(new Rect(10, 50, 160, 30), "Level Editor")) {
					gameState = GS.LevelEditor;
					grid.Clear();
				}
				return;
			}

			if (GUI.Button(new Rect(10, 50, 160, 30), "Export Level")) {
				grid.ExportToClipboard();
			}
			if (GUI.Button(new Rect(10, 90, 160, 30), "Export Solution")) {
				grid.ExportSolutionToClipBoard();
			}
			if (GUI.Button(new Rect(10, 130, 160, 30), "Import Level")) {
				MSGrid map = new MSGrid(gridSizes[difficulty], gridSizes[difficulty]);
				map.ImportFromString(ClipBoard);
				grid.UpdateGrid(map);
			}
			if (GUI.Button(new Rect(10, 170, 160, 30), "Clear")) {
				grid.Clear();
			}
			if (GUI.Button(new Rect(10, 210, 160, 30), "Save Level")) {
				levels.SaveLevel(difficulty, current_level, grid.Save());
				message = "level saved";
			}
			if (GUI.Button(new Rect(10, 250, 160, 30), "Exit Editor")) {
				gameState = GS.GamePlay;
				LoadLevel(current_level);
			}
		}

		public string GetGameTitle() {
			return MCP.Text("games_title_game02_maintitle01");
		}

		public string GetGameDatabase() {
			return "mindstream";
		}

		public string GetGameInstruction() {
			return MCP.Text("games_title_game02_bodytext01");
		}

		public int GetDifficulty() {
			return difficulty;
		}

		public List<string> GetDifficultyLabels() {
			List<string> labels = new List<string>();
			foreach (int size in gridSizes) {
				labels.Add(size + "x" + size);
			}
			return labels;
		}

		public int GetLevelNumber() {
			return current_level;
		}

		public int GetNumberOfLevels() {
			return levels.levels.Count;
		}

		public int GetNumberOfLevels(int _difficulty) {
			return SizeLevels(_difficulty).Count;
		}

		public int GetScore() {
			return -1;
		}

		public void CleanUp() {
		}
	}
}
