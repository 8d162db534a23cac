using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Games.Synapse {
	/// <summary>
	/// The grid of cells on the object "Plane". It reads the levels from Games/Synapse/Levels, builds
	/// the current level's cells, moves the spark for controllerScript and, in the editor, saves the
	/// level built with ClickAble.
	/// </summary>
	/// <remarks>
	/// Levels are separated by a blank line. A level's first line is "width height minimumMoves
	/// minimumTime"; each other line is a cell: its CellType name, x and y, then what its Init takes
	/// besides: a Deflector its facing, a RotatingDeflector its facing and spin, a Teleport its colour
	/// and its target's x and y. The exit is locked when the level has keys.
	/// </remarks>
	public class gridScript : MonoBehaviour {
		const string levelsPath = "Games/Synapse/Levels";

		public int width;
		public int height;
		public GameObject[,] grid;
		public Vector2 startPosition = new Vector2 (-1, -1);
		public Vector2 endPosition = new Vector2 (-1, -1);
		public Vector2 neuronActualPosition;
		public GameObject neuronSphere;
		public List<GameObject> backgroundCells = new List<GameObject> ();
		public int numberOfLevels;
		public int minimumMoves;
		public int minimumTime;

		List<string> levels = new List<string> ();
		controllerScript controller;

		void Awake ()
		{
			string text = Resources.Load<TextAsset> (levelsPath).text.Replace ("\r", string.Empty);
			levels.AddRange (text.Split (new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries));
			levels.RemoveAll (l => l.Trim ().Length == 0);
			numberOfLevels = levels.Count;
		}

		void Start ()
		{
			controller = Camera.main.GetComponent<controllerScript> ();
		}

		/// <summary>
		/// Removes the last level's cells and builds the current one. Each square has a background
		/// quad; a cell is added to its square's quad, and in the editor an empty square's slot holds
		/// the quad so that ClickAble can add a cell to it.
		/// </summary>
		public void DefineCells ()
		{
			if (grid != null) {
				controller.RemoveLevel ();
			}
			// The lists are static, and a level left for the menu keeps its entries.
			RotatingDeflector.positions.Clear ();
			Teleport.positions.Clear ();

			string[] lines = levels[controller.currentLevel].Trim ().Split ('\n');
			string[] size = lines[0].Split (' ');
			width = int.Parse (size[0]);
			height = int.Parse (size[1]);
			minimumMoves = int.Parse (size[2]);
			minimumTime = int.Parse (size[3]);
			grid = new GameObject[width, height];
			startPosition = new Vector2 (-1, -1);
			endPosition = new Vector2 (-1, -1);

			for (int a = 0; a < width; a++) {
				for (int b = 0; b < height; b++) {
					GameObject square = Instantiate (controller.quad, controller.gameMasterParent.transform);
					square.name = "Background";
					square.transform.position = new Vector3 (a - width / 2f + 0.5f, b - height / 2f + 0.5f + controller.offsetY, 86);
					backgroundCells.Add (square);
					if (controller.editor) {
						grid[a, b] = square;
					}
				}
			}

			bool locked = Array.Exists (lines, l => l.StartsWith (controllerScript.CellType.Key + " "));
			for (int i = 1; i < lines.Length; i++) {
				string[] p = lines[i].Trim ().Split (' ');
				Vector2 position = new Vector2 (int.Parse (p[1]), int.Parse (p[2]));
				GameObject go = backgroundCells[(int)position.x * height + (int)position.y];
				grid[(int)position.x, (int)position.y] = go;
				switch ((controllerScript.CellType)Enum.Parse (typeof (controllerScript.CellType), p[0])) {
					case controllerScript.CellType.Blocker:
						go.AddComponent<Blocker> ().Init (position, this, controller);
						break;
					case controllerScript.CellType.Deflector:
						go.AddComponent<Deflector> ().Init (position, (Deflector.facingDirection)Enum.Parse (typeof (Deflector.facingDirection), p[3]), this, controller);
						break;
					case controllerScript.CellType.Key:
						go.AddComponent<Key> ().Init (position, this, controller);
						break;
					case controllerScript.CellType.Teleport:
						go.AddComponent<Teleport> ().Init (position, new Vector2 (int.Parse (p[4]), int.Parse (p[5])), (Teleport.Colour)Enum.Parse (typeof (Teleport.Colour), p[3]), this, controller);
						break;
					case controllerScript.CellType.RotatingDeflector:
						go.AddComponent<RotatingDeflector> ().Init (position, (RotatingDeflector.facingDirection)Enum.Parse (typeof (RotatingDeflector.facingDirection), p[3]),
							(RotatingDeflector.rotatingDirection)Enum.Parse (typeof (RotatingDeflector.rotatingDirection), p[4]), this, controller);
						break;
					case controllerScript.CellType.StartPos:
						go.AddComponent<StartPos> ().Init (position, this, controller);
						startPosition = position;
						break;
					case controllerScript.CellType.EndPos:
						go.AddComponent<EndPos> ().Init (position, locked, this, controller);
						endPosition = position;
						break;
				}
			}

			GetComponent<MeshRenderer> ().enabled = true;
			neuronSphere.GetComponent<MeshRenderer> ().enabled = true;
			SetNeutronPosition (startPosition);
		}

		/// <summary>The cell at a grid position; null for an empty square.</summary>
		public Cell getGridCell (Vector2 _position)
		{
			GameObject go = grid[(int)_position.x, (int)_position.y];
			return go == null ? null : go.GetComponent<Cell> ();
		}

		/// <summary>Where the spark shows on the screen, in pixels.</summary>
		public Vector2 GetNeuronPosition ()
		{
			return Camera.main.WorldToScreenPoint (neuronSphere.transform.position);
		}

		/// <summary>
		/// Moves the spark by a movement in cells a second, for one step of the game at the
		/// controller's speed, spinning it fast as it goes.
		/// </summary>
		public void MoveNeutron (Vector2 _movement)
		{
			neuronSphere.transform.Rotate (0, 0, Time.deltaTime * controller.fastRotateSpeed * -1f);
			SetNeutronPosition (neuronActualPosition + _movement * Time.deltaTime * controller.speed);
		}

		public void SetNeutronPosition (Vector2 _position)
		{
			neuronActualPosition = _position;
			neuronSphere.transform.position = new Vector3 (_position.x - width / 2f + 0.5f, _position.y - height / 2f + 0.5f + controller.offsetY, 84);
		}

		/// <summary>
		/// Writes the level built in the editor as level _level, or as a new level past the last, to
		/// the levels file under Resources.
		/// </summary>
		public void SaveLevel (int _level)
		{
			int.TryParse (controller.minimumMovesString, out minimumMoves);
			int.TryParse (controller.minimumTimeString, out minimumTime);
			string level = width + " " + height + " " + minimumMoves + " " + minimumTime;
			for (int a = 0; a < width; a++) {
				for (int b = 0; b < height; b++) {
					Cell cell = getGridCell (new Vector2 (a, b));
					if (cell == null) {
						continue;
					}
					level += "\n" + cell.GetType ().Name + " " + a + " " + b;
					if (cell is Deflector) {
						level += " " + (cell as Deflector).direction;
					} else if (cell is RotatingDeflector) {
						level += " " + (cell as RotatingDeflector).direction + " " + (cell as RotatingDeflector).rotation;
					} else if (cell is Teleport) {
						level += " " + (cell as Teleport).colour + " " + (cell as Teleport).target.x + " " + (cell as Teleport).target.y;
					}
				}
			}

			if (_level < levels.Count) {
				levels[_level] = level;
			} else {
				levels.Add (level);
			}
			numberOfLevels = levels.Count;
			controller.currentLevel = _level;

			string path = Application.dataPath + "/Resources/" + levelsPath + ".txt";
			Directory.CreateDirectory (Path.GetDirectoryName (path));
			File.WriteAllText (path, string.Join ("\n\n", levels.ToArray ()) + "\n");
			Debug.Log ("Saved level " + (_level + 1) + " to " + path);
		}

		/// <summary>
		/// The editor's panel: in a debug build, before a level starts, a button turns the editor on;
		/// while a level is edited, the cell to place, the level's minimum moves and time, saving,
		/// and loading the level back from the saved data.
		/// </summary>
		void OnGUI ()
		{
			if (MCP.isDebug && !controller.editor && !controller.started) {
				if (GUI.Button (new Rect (10, 10, 200, 40), "Level editor")) {
					controller.editor = true;
				}
			}
			if (!controller.editor || !controller.started) {
				return;
			}

			string[] cellTypes = Array.ConvertAll (Enum.GetNames (typeof (controllerScript.CellType)), n => "Place " + n);
			controller.selectedCell = (controllerScript.CellType)GUI.SelectionGrid (new Rect (10, 10, 200, 30 * cellTypes.Length), (int)controller.selectedCell, cellTypes, 1);
			float y = 20 + 30 * cellTypes.Length;
			GUI.Label (new Rect (10, y, 120, 30), "Minimum moves");
			controller.minimumMovesString = GUI.TextField (new Rect (130, y, 80, 30), controller.minimumMovesString);
			GUI.Label (new Rect (10, y + 35, 120, 30), "Minimum time");
			controller.minimumTimeString = GUI.TextField (new Rect (130, y + 35, 80, 30), controller.minimumTimeString);
			if (GUI.Button (new Rect (10, y + 75, 200, 40), "Save level " + (controller.currentLevel + 1))) {
				SaveLevel (controller.currentLevel);
			}
			if (GUI.Button (new Rect (10, y + 120, 200, 40), "Save as new level " + (levels.Count + 1))) {
				SaveLevel (levels.Count);
			}
			if (GUI.Button (new Rect (10, y + 165, 200, 40), "Load level " + (controller.currentLevel + 1))) {
				controller.LoadLevel ();
			}
		}
	}
}
