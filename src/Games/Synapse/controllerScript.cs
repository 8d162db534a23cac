/*
 * Runs a grid puzzle in Unity in which a neuron sphere slides cell by cell in one of four
 * directions until a grid edge or an uncrossable cell stops it, and it triggers crossable and
 * pickable cells as it enters them. Start finds the grid, loads sounds and runs SetupBase, which
 * waits for GameBase to initialise this game. StartGame then loads a level and sets doUpdate to
 * InitialiseGame. On the next FixedUpdate, InitialiseGame places the neuron, switches doUpdate to
 * RunningGame and starts the Repeat coroutine, which turns rotating deflectors once per interval.
 * neuronPosition and neuronMovement hold the logical state, and grid.neuronActualPosition holds
 * the rendered in-between position. In editor mode, clickable quads overlay each cell and
 * GridCheck tints the invalid ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Games.Synapse {
	/// <summary>
	/// GameBase drives this component through IGame, receiving it in Init and calling members such
	/// as StartGame, Restart and the Get* queries.
	/// </summary>
	public class controllerScript : MonoBehaviour, IGame {
		/// <summary>
		/// Scene object named "World", hidden in Start while this controller is alive and shown
		/// again in OnDestroy.
		/// </summary>
		GameObject worldObj;

		public enum CellType {
			Blocker,
			Deflector,
			Key,
			Teleport,
			RotatingDeflector,
			StartPos,
			EndPos
		}

		/// <summary>
		/// Signature of the per-physics-step handler stored in doUpdate.
		/// </summary>
		public delegate void updateFunction ();

		public GameObject localCanvas;
		public GameObject gameMasterParent;
		/// <summary>
		/// Flipped only by TogglePause, and mirrored into gamePaused there.
		/// </summary>
		public bool paused;
		public bool started;
		/// <summary>
		/// Last whole grid cell the neuron has committed to; the rendered position between cells
		/// lives in grid.neuronActualPosition.
		/// </summary>
		public Vector2 neuronPosition;
		/// <summary>
		/// Either zero (at rest) or one of the four unit axis vectors set by ArrowPressed.
		/// </summary>
		public Vector2 neuronMovement;
		/// <summary>
		/// Invoked from FixedUpdate; null stops all movement processing, as set by EndGame and
		/// RemoveLevel.
		/// </summary>
		public updateFunction doUpdate;
		public bool editor;
		/// <summary>
		/// Also set by EndGame and cleared by LoadLevel outside the editor; RunningGame halts on
		/// either pause flag, while Repeat waits on this one only.
		/// </summary>
		public bool gamePaused;
		public CellType selectedCell = 0;
		public int currentLevel;

		/// <summary>
		/// Counts direction changes accepted by ArrowPressed; reset to zero in LoadLevel.
		/// </summary>
		private int moves;

		public string minimumMovesString;
		public string minimumTimeString;

		public float speed;
		public float fastRotateSpeed;
		public float slowRotateSpeed;

		/// <summary>
		/// Tolerance so float rounding cannot make a step that lands exactly on a cell boundary
		/// count as falling short.
		/// </summary>
		const float EPSILON = 0.0001f;

		public GameObject quad;

		public Texture runningGameBackground;
		public ParticleSystem teleportParticle;

		bool isTouchControlEnabled = true;

		AudioClip pickup;
		AudioClip thud;
		AudioClip doorOpenSound;
		AudioClip levelCompleteSound;
		AudioClip swish;
		AudioClip teleport;

		public float offsetY = 0.5f;

		public bool gameInitialized;
		public bool levelComplete;

		public GameObject backPlane;
		const int MAX_DIFF = 2;
		gridScript grid;
		/// <summary>
		/// Scratch reference reused by the rotation loops in Repeat.
		/// </summary>
		RotatingDeflector r;
		Coroutine repeatCoroutine;
		/// <summary>
		/// Accumulates frame time in Repeat and is reset only after a rotation actually happens, so
		/// a blocked rotation retries every 0.1 s instead of waiting a full interval.
		/// </summary>
		float repeatTimer;
		float repeatInterval = 1.0f;
		/// <summary>
		/// Kept so StartGame and GoToMenu can cancel the end-of-level shrink and restore the
		/// sphere's scale.
		/// </summary>
		Coroutine scalePlayerAtEnd = null;

		/// <summary>
		/// Editor validation over every "Finish"-tagged overlay inside the grid bounds. An overlay
		/// is tinted red at alpha 0.3 when its cell is a deflector or rotating deflector that
		/// NeedToSkip, or a teleport whose colour is not matched exactly twice; every other
		/// in-bounds overlay is tinted near-transparent.
		/// </summary>
		public void GridCheck ()
		{
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("Finish")) {
				Vector2 pos = go.GetComponent<ClickAble> ().position;
				if (pos.x < grid.width && pos.y < grid.height) {
					if (grid.grid[(int)pos.x, (int)pos.y].GetComponent<Cell> () is Deflector deflector) {
						if (deflector.NeedToSkip ()) {
							go.GetComponent<Renderer> ().material.color = new Color (1, 0, 0, 0.3f);
						} else {
							go.GetComponent<Renderer> ().material.color = new Color (0, 0, 0, 0.05f);
						}
					} else if (grid.grid[(int)pos.x, (int)pos.y].GetComponent<Cell> () is RotatingDeflector rotatingDeflector) {
						if (rotatingDeflector.NeedToSkip ()) {
							go.GetComponent<Renderer> ().material.color = new Color (1, 0, 0, 0.3f);
						} else {
							go.GetComponent<Renderer> ().material.color = new Color (0, 0, 0, 0.05f);
						}
					} else if (grid.grid[(int)pos.x, (int)pos.y].GetComponent<Cell> () is Teleport) {
						// Tallies every teleport in Teleport.positions with this colour; a valid
						// pair gives exactly 2, and in that case the two teleports are linked to
						// each other. For example, two red entries give 2 and link them, and a
						// third red teleport makes 3 and turns the overlay red.
						int count = 0;
						Teleport other = grid.grid[(int)pos.x, (int)pos.y].GetComponent<Cell> () as Teleport;
						// Starts as the teleport itself, so if no other position matches, the link
						// would point back to its own cell.
						Teleport otherCounter = other;
						foreach (Vector2 otherPos in Teleport.positions) {
							Teleport otherComp = (grid.grid[(int)otherPos.x, (int)otherPos.y].GetComponent<Cell> ()) as Teleport;
							if (other.colour == otherComp.colour) {
								if (other.position != otherComp.position) {
									otherCounter = otherComp;
								}
								count++;
							}
						}
						if (count != 2) {
							go.GetComponent<Renderer> ().material.color = new Color (1, 0, 0, 0.3f);
						} else {
							go.GetComponent<Renderer> ().material.color = new Color (0, 0, 0, 0.05f);
							other.target = otherCounter.position;
							otherCounter.target = other.position;
						}
					} else {
						go.GetComponent<Renderer> ().material.color = new Color (0, 0, 0, 0.05f);
					}
				}
			}
			// (-1,-1) marks an unset start or end; this is only logged and does not block play.
			if (grid.startPosition == new Vector2 (-1, -1)) {
				Debug.Log ("Start position not set!");
			}
			if (grid.endPosition == new Vector2 (-1, -1)) {
				Debug.Log ("End position not set!");
			}
		}

		public Vector2 GetNeuronPosition ()
		{
			return grid.GetNeuronPosition ();
		}

		public void PlaySoundPickup (int soundstep)
		{
			// The pitch steps through a minor scale with 523.25 as the base; soundstep modulo 12
			// wraps the step, so 13 plays like 1.
			SoundManager.Instance.PlaySFX (pickup, 1f, SoundManager.Instance.GetPitchForScale (soundstep % 12, SoundManager.ScaleMode.Minor, 523.25f));
		}

		public void PlaySoundThud ()
		{
			SoundManager.Instance.PlaySFX (thud, 1f, 1f);
		}

		public void PlaySoundUnlock ()
		{
			SoundManager.Instance.PlaySFX (doorOpenSound, 1.25f, 0.4f);
		}

		public void PlaySoundSwish ()
		{
			SoundManager.Instance.PlaySFX (swish, 1f, 1f);
		}

		public void PlaySoundTeleport ()
		{
			SoundManager.Instance.PlaySFX (teleport, 1f, 1f);
		}

		/// <summary>
		/// Accepts a direction only when at rest or reversing the current one, so perpendicular
		/// turns while moving are ignored. For example, while moving right, Left is accepted and Up
		/// does nothing. Each accepted press increments moves.
		/// </summary>
		public void ArrowPressed (KeyCode k)
		{
			switch (k) {
				case KeyCode.UpArrow:
					if (neuronMovement.Equals (-Vector2.up) || neuronMovement.magnitude == 0) {
						neuronMovement = Vector2.up;
						moves++;
					}
					break;
				case KeyCode.DownArrow:
					if (neuronMovement.Equals (Vector2.up) || neuronMovement.magnitude == 0) {
						neuronMovement = -Vector2.up;
						moves++;
					}
					break;
				case KeyCode.LeftArrow:
					if (neuronMovement.Equals (Vector2.right) || neuronMovement.magnitude == 0) {
						neuronMovement = -Vector2.right;
						moves++;
					}
					break;
				case KeyCode.RightArrow:
					if (neuronMovement.Equals (-Vector2.right) || neuronMovement.magnitude == 0) {
						neuronMovement = Vector2.right;
						moves++;
					}
					break;
			}
		}

		void Start ()
		{
			// Requires a scene object named "Plane" with a gridScript, and it lifts the grid by
			// offsetY.
			gameMasterParent.name = "GameMasterParent";
			grid = GameObject.Find ("Plane").GetComponent<gridScript> ();
			grid.transform.position = new Vector3 (grid.transform.position.x, grid.transform.position.y + offsetY, 87f);
			grid.transform.SetParent (gameMasterParent.transform);
			pickup = Resources.LoadAsync ("Games/Synapse/Audio/EthnicTrail1").asset as AudioClip;
			thud = Resources.LoadAsync ("Audio/GamesShared/Thud1").asset as AudioClip;
			doorOpenSound = Resources.LoadAsync ("Audio/GamesShared/StoneDrag1").asset as AudioClip;
			swish = Resources.LoadAsync ("Games/Synapse/Slingshot").asset as AudioClip;
			teleport = Resources.LoadAsync ("Audio/GamesShared/teleport_mono").asset as AudioClip;
			levelCompleteSound = Resources.LoadAsync ("Games/Synapse/Audio/CollectedAllKeys").asset as AudioClip;

			worldObj = GameObject.Find ("World");

			if(worldObj) {
				worldObj.SetActive (false);
			}

			// Key counters are static and would otherwise carry over from an earlier session.
			Key.numberOfKeys = 0;
			Key.numberOfKeysCollected = 0;

			StartCoroutine (SetupBase ());
		}

		void Update ()
		{
			// Before the game starts, and while both the transition manager and GameBase are
			// active, GameBase's pause button is disabled; in every other case it is enabled.
			if (!started && SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive ()) {
				if (GameBase.GetCurrentInstance () != null) {
					GameBase.Instance.SetPauseButtonInteractable (false);
				}
			} else {
				if (GameBase.GetCurrentInstance () != null) {
					GameBase.Instance.SetPauseButtonInteractable (true);
				}
			}

			// P or Escape toggles pause only after start and, when GameBase is active, only while
			// its pause button is interactable.
			if (Input.GetKeyDown (KeyCode.P) || Input.GetKeyDown (KeyCode.Escape)) {
				if (started) {
					if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive ()) {
						if (GameBase.Instance.IsPauseButtonInteractable ()) {
							TogglePause ();
						}
					} else {
						TogglePause ();
					}
				}
			}
		}

		void OnApplicationFocus (bool focus)
		{
			// Auto-pauses on focus loss outside the editor, and only during Gameplay while the
			// pause button is usable.
			if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive () && !focus && !paused && !Application.isEditor) {
				if (GameBase.Instance.GetCurrentState () == GameBase.InternalState.Gameplay && GameBase.Instance.IsPauseButtonInteractable ()) {
					TogglePause ();
				}
			}
		}

		#region BaseImplementations
		/// <summary>
		/// GameBase.Init must finish before level 0 is selected and TogglePause is registered as
		/// GameBase's in-game pause action.
		/// </summary>
		IEnumerator SetupBase ()
		{
			yield return StartCoroutine (GameBase.Instance.Init (this));

			ChangeLevel (0);

			GameBase.Instance.SetGameBaseInGamePauseAction (TogglePause);
		}

		public void ChangeDifficulty (int _value)
		{
		}

		public void ChangeLevel (int _value)
		{
			// Only records the index; the level is built later by LoadLevel.
			currentLevel = _value;
		}

		/// <summary>
		/// Runs once as doUpdate after LoadLevel. It resets the neuron to the start cell at rest
		/// and restarts Repeat, stopping any earlier instance first so only one rotation loop runs.
		/// </summary>
		void InitialiseGame ()
		{
			neuronPosition = grid.startPosition;
			neuronMovement = Vector2.zero;
			doUpdate = RunningGame;
			if (repeatCoroutine != null) {
				StopCoroutine (repeatCoroutine);
				repeatCoroutine = null;
			}

			repeatCoroutine = StartCoroutine (Repeat ());
			gameInitialized = true;
		}

		/// <summary>
		/// One physics step of motion, done in two phases. First, if this step reaches the next
		/// cell boundary, that cell is checked and committed, and Cross or PickUp runs on it.
		/// Second, a look-ahead checks whether the cell beyond the committed one blocks the way,
		/// and stops with a thud if so. The sphere is moved after both phases.
		/// </summary>
		void RunningGame ()
		{
			if (!started || paused || gamePaused) {
				return;
			}

			// The next boundary is the ceiling or floor of the actual position along the direction
			// of travel; for example, x 2.3 moving right targets 3 and moving left targets 2.
			Vector2 neuronNextPosition = new Vector2 (grid.neuronActualPosition.x, grid.neuronActualPosition.y);
			Vector2 neuronFullMovement = new Vector2 (neuronMovement.x, neuronMovement.y);

			if (neuronMovement.magnitude > 0) {
				if (neuronMovement.x > 0) {
					neuronNextPosition.x = Mathf.Ceil (grid.neuronActualPosition.x);
				} else if (neuronMovement.x < 0) {
					neuronNextPosition.x = Mathf.Floor (grid.neuronActualPosition.x);
				}
				if (neuronMovement.y > 0) {
					neuronNextPosition.y = Mathf.Ceil (grid.neuronActualPosition.y);
				} else if (neuronMovement.y < 0) {
					neuronNextPosition.y = Mathf.Floor (grid.neuronActualPosition.y);
				}
				// When the neuron sits exactly on its committed cell, the boundary equals the
				// current cell, so the target advances one cell.
				if (grid.neuronActualPosition == neuronNextPosition && neuronPosition == neuronNextPosition) {
					neuronNextPosition += neuronMovement;
				}
				// Caps the target at one cell beyond neuronPosition.
				if ((neuronNextPosition - neuronPosition).magnitude > 1) {
					neuronNextPosition = neuronPosition + neuronMovement;
				}

				// The boundary counts as reached if this step, plus EPSILON, covers the remaining
				// distance; for example, speed 10 at deltaTime 0.02 gives a step of 0.2, which
				// reaches a boundary 0.15 away.
				if (((neuronMovement) * Time.deltaTime * speed).magnitude + EPSILON >= (neuronNextPosition - grid.neuronActualPosition).magnitude) {
					// Leaving the grid stops the neuron and snaps it back to its last committed
					// cell.
					if ((int)neuronNextPosition.x < 0 || (int)neuronNextPosition.y < 0 || (int)neuronNextPosition.x >= grid.width || (int)neuronNextPosition.y >= grid.height) {
						neuronMovement = Vector2.zero;
						neuronFullMovement = Vector2.zero;
						grid.SetNeutronPosition (neuronPosition);
						return;
					}
					if (grid.getGridCell (neuronNextPosition) != null && !grid.getGridCell (neuronNextPosition).IsCrossable (neuronNextPosition, neuronMovement)) {
						neuronMovement = Vector2.zero;
						neuronFullMovement = Vector2.zero;
						grid.SetNeutronPosition (neuronPosition);
						return;
					}
					// Commit happens only after the bounds and crossability checks pass.
					neuronPosition = neuronNextPosition;
					if (grid.getGridCell (neuronPosition) != null) {
						if (grid.getGridCell (neuronPosition) is ICrossable) {
							grid.SetNeutronPosition (neuronPosition);
							// neuronFullMovement is refreshed after the call, so a direction the
							// cell writes back to neuronMovement applies to this step.
							grid.getGridCell (neuronPosition).Cross (neuronPosition, neuronMovement);
							neuronFullMovement = neuronMovement;
						}
						// Pickups are skipped in the editor.
						if (grid.getGridCell (neuronPosition) is IPickable && !editor) {
							grid.SetNeutronPosition (neuronPosition);
							grid.getGridCell (neuronPosition).PickUp (neuronPosition, neuronMovement);
							neuronFullMovement = neuronMovement;
						}
					}
				}
				// The boundary is recomputed, because Cross or PickUp may have changed the
				// direction.
				neuronNextPosition = new Vector2 (grid.neuronActualPosition.x, grid.neuronActualPosition.y);
				if (neuronMovement.x > 0) {
					neuronNextPosition.x = Mathf.Ceil (grid.neuronActualPosition.x);
				} else if (neuronMovement.x < 0) {
					neuronNextPosition.x = Mathf.Floor (grid.neuronActualPosition.x);
				}
				if (neuronMovement.y > 0) {
					neuronNextPosition.y = Mathf.Ceil (grid.neuronActualPosition.y);
				} else if (neuronMovement.y < 0) {
					neuronNextPosition.y = Mathf.Floor (grid.neuronActualPosition.y);
				}
				// Look-ahead: if this step reaches the boundary, the cell after neuronPosition is
				// checked, so the neuron stops with a thud in front of an edge or a blocker
				// instead of entering it.
				if (((neuronMovement) * Time.deltaTime * speed).magnitude + EPSILON >= (neuronNextPosition - grid.neuronActualPosition).magnitude) {
					Vector2 nextCollision = neuronPosition + neuronMovement;
					if ((int)nextCollision.x < 0 || (int)nextCollision.y < 0 || (int)nextCollision.x >= grid.width || (int)nextCollision.y >= grid.height) {
						neuronMovement = Vector2.zero;
						neuronFullMovement = Vector2.zero;
						grid.SetNeutronPosition (neuronPosition);
						PlaySoundThud ();
						return;
					}
					if (grid.getGridCell (nextCollision) != null && !grid.getGridCell (nextCollision).IsCrossable (nextCollision, neuronMovement)) {
						neuronMovement = Vector2.zero;
						neuronFullMovement = Vector2.zero;
						PlaySoundThud ();
						grid.SetNeutronPosition (neuronPosition);
						return;
					}
				}
				// When the scaled step would exceed one unit, only a unit-sized portion is passed
				// to MoveNeutron; otherwise the whole movement is passed.
				if ((neuronFullMovement * Time.deltaTime * speed).magnitude > 1) {
					grid.MoveNeutron (neuronFullMovement.normalized / (Time.deltaTime * speed));
					neuronFullMovement -= neuronFullMovement.normalized / (Time.deltaTime * speed);
				} else {
					grid.MoveNeutron (neuronFullMovement);
					neuronFullMovement = Vector2.zero;
				}
			} else {
				// At rest, the sphere spins slowly in place.
				grid.neuronSphere.transform.Rotate (0, 0, Time.deltaTime * slowRotateSpeed * -1f);
			}
		}

		/// <summary>
		/// Over 2 s, the scale is lerped from 1 to 0.1 (at 1 s it is 0.55), and then the sphere is
		/// hidden and its scale restored.
		/// </summary>
		IEnumerator ScalePlayerAtEnd ()
		{
			float scaleTimer = 0.0f;
			float scaleInterval = 2.0f;
			while (scaleTimer < scaleInterval) {
				yield return null;
				scaleTimer += Time.deltaTime;
				float percent = scaleTimer / scaleInterval;
				float newScale = Mathf.Lerp (1.0f, 0.1f, percent);
				grid.neuronSphere.transform.localScale = Vector3.one * newScale;
			}

			ResetPlayerSize ();
		}

		private void ResetPlayerSize ()
		{
			grid.neuronSphere.GetComponent<MeshRenderer> ().enabled = false;
			grid.neuronSphere.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Freezes the timer, starts the shrink and the completion sequence, stops movement updates
		/// and disables the "Player" colliders.
		/// </summary>
		public void EndGame ()
		{
			GameBase.Instance.TogglePauseTimer (true, true);
			scalePlayerAtEnd = StartCoroutine (ScalePlayerAtEnd ());
			LevelComplete ();
			doUpdate = null;
			gamePaused = true;

			foreach (GameObject pl in GameObject.FindGameObjectsWithTag ("Player")) {
				pl.GetComponent<MeshCollider> ().enabled = false;
			}
		}

		/// <summary>
		/// Yields one frame before unlocking the end cell; the end position must hold an EndPos.
		/// </summary>
		IEnumerator DoorOpenCoroutine ()
		{
			yield return null;
			EndPos endPosition = grid.grid[(int)grid.endPosition.x, (int)grid.endPosition.y].GetComponent<Cell> () as EndPos;
			endPosition.Unlock ();
			PlaySoundUnlock ();
		}

		public void CollectedAllKeys ()
		{
			StartCoroutine (DoorOpenCoroutine ());
		}

		/// <summary>
		/// Movement runs on the physics step, where Time.deltaTime is the fixed timestep.
		/// </summary>
		void FixedUpdate ()
		{
			if (doUpdate != null) {
				doUpdate ();
			}
		}

		/// <summary>
		/// Every repeatInterval seconds, all rotating deflectors are turned once. Any deflector
		/// that then NeedToSkip is turned up to 5 more times in each pass, and passes repeat while
		/// any turn happened. Outside the editor the passes are unbounded; in the editor they stop
		/// at 100, and GridCheck then refreshes the overlays.
		/// </summary>
		IEnumerator Repeat ()
		{
			while (true) {
				while (repeatTimer < repeatInterval) {
					repeatTimer += Time.deltaTime;
					yield return null;
				}

				bool pause = false;
				for (int a = 0; a < RotatingDeflector.positions.Count; a++) {
					// Rotation is held while the neuron is heading into, sitting on, or within one
					// unit of any rotating deflector.
					if (((neuronPosition + neuronMovement) == RotatingDeflector.positions[a]) ||
										(neuronPosition == RotatingDeflector.positions[a]) ||
										((Vector2.Distance (grid.neuronActualPosition, RotatingDeflector.positions[a])) < 1)) {
						pause = true;
						break;
					}
				}

				if (pause || gamePaused) {
					yield return new WaitForSeconds (0.1f);
					continue;
				}

				for (int a = 0; a < RotatingDeflector.positions.Count; a++) {
					if (grid.getGridCell (RotatingDeflector.positions[a]) is RotatingDeflector) {
						r = grid.getGridCell (RotatingDeflector.positions[a]) as RotatingDeflector;
						r.Rotate ();
					}
				}

				int attempts = 0;
				bool needToRepeat;

				do {
					if (editor) {
						attempts++;
					}
					needToRepeat = false;
					for (int a = 0; a < RotatingDeflector.positions.Count; a++) {
						if (grid.getGridCell (RotatingDeflector.positions[a]) is RotatingDeflector) {
							r = grid.getGridCell (RotatingDeflector.positions[a]) as RotatingDeflector;
							for (int i = 0; r.NeedToSkip () && i < 5; i++) {
								r.Rotate ();
								needToRepeat = true;
							}
						}
					}
				} while (needToRepeat && (!editor || attempts < 100));

				if (editor) {
					GridCheck ();
				}

				repeatTimer = 0.0f;
			}
		}

		/// <summary>
		/// Stops every coroutine on this component, including Repeat and the shrink. It then
		/// destroys all cells and background cells, clears the grid array, hides the sphere and the
		/// plane, removes "Respawn"-tagged objects and stops updates.
		/// </summary>
		public void RemoveLevel ()
		{
			StopAllCoroutines ();

			for (int a = 0; a < grid.width; a++) {
				for (int b = 0; b < grid.height; b++) {
					if (grid.getGridCell (new Vector2 (a, b)) != null) {
						grid.grid[a, b].GetComponent<Cell> ().Destroy ();
					}
					grid.grid[a, b] = null;
				}
			}

			for (int a = 0; a < grid.backgroundCells.Count; a++) {
				Destroy (grid.backgroundCells[a]);
			}

			grid.backgroundCells.Clear ();

			if (grid.neuronSphere != null) {
				Debug.LogWarning ("2");
				grid.neuronSphere.GetComponent<MeshRenderer> ().enabled = false;
			}
			GameObject.Find ("Plane").GetComponent<MeshRenderer> ().enabled = false;
			foreach (GameObject go in GameObject.FindGameObjectsWithTag ("Respawn")) {
				Destroy (go);
			}
			doUpdate = null;
		}

		public void GoToMenu ()
		{
			started = false;
			// Cancels an in-progress shrink so the sphere returns to full scale.
			if (scalePlayerAtEnd != null) {
				StopCoroutine (scalePlayerAtEnd);
				ResetPlayerSize ();
			}
			RemoveLevel ();
			// Debug mode returns to level select once and clears the flag; otherwise play goes to
			// the instructions.
			if (GameBase.Instance.debug) {
				GameBase.Instance.debug = false;
				GameBase.Instance.GoToLevelSelect ();
			} else {
				GameBase.Instance.GoToInstructions ();
			}
		}

		public void StartGame ()
		{
			SoundManager.Instance.CrossFadeMusic ("AnaAnaILoop", 2.5f, 0.94f, false);
			SoundManager.Instance.SetSFXReverbLevel (1.0f);

			// A shrink left over from the previous level is cancelled first.
			if (scalePlayerAtEnd != null) {
				StopCoroutine (scalePlayerAtEnd);
				ResetPlayerSize ();
			}
			if (paused) {
				TogglePause ();
			}

			GameBase.Instance.ChangeState (GameBase.InternalState.Gameplay);
			LoadLevel ();
			levelComplete = false;
			GameBase.Instance.StartTimer (false, 0f);
			// Set last; until it is true, RunningGame returns immediately.
			started = true;
		}

		public void LoadLevel ()
		{
			moves = 0;
			grid.DefineCells ();
			// Defers placement to the next FixedUpdate through InitialiseGame.
			doUpdate = InitialiseGame;
			// The editor clears GUI focus, copies the level minimums into the edit strings,
			// rebuilds the overlays and disables the player colliders. Play mode unpauses, and its
			// colliders follow isTouchControlEnabled.
			if (editor) {
				GUI.FocusControl (string.Empty);
				minimumMovesString = grid.minimumMoves.ToString ();
				minimumTimeString = grid.minimumTime.ToString ();
				RemoveAllClickables ();
				GenerateClickables ();
				foreach (GameObject pl in GameObject.FindGameObjectsWithTag ("Player")) {
					pl.GetComponent<MeshCollider> ().enabled = false;
				}
			} else {
				gamePaused = false;
				if (isTouchControlEnabled) {
					foreach (GameObject pl in GameObject.FindGameObjectsWithTag ("Player")) {
						pl.GetComponent<MeshCollider> ().enabled = true;
					}
				} else {
					foreach (GameObject pl in GameObject.FindGameObjectsWithTag ("Player")) {
						pl.GetComponent<MeshCollider> ().enabled = false;
					}
				}
			}
		}

		IEnumerator LevelCompleteCoroutine ()
		{
			started = false;
			SoundManager.Instance.PlaySFXDuck (levelCompleteSound, 1f, 1f);
			yield return new WaitForSeconds (1);
			// Guards against a repeated completion: if two of these coroutines overlap, only the
			// first changes state. StartGame clears the flag.
			if (!levelComplete) {
				if (GameBase.Instance.debug) {
					GoToMenu ();
				} else {
					GameBase.Instance.ChangeState (GameBase.InternalState.GameOver);
				}
				levelComplete = true;
			}
		}

		public void LevelComplete ()
		{
			StartCoroutine (LevelCompleteCoroutine ());
		}

		public void TogglePause ()
		{
			// Passes itself to GameBase as the callback, so GameBase's own pause control toggles
			// through the same path.
			SoundManager.Instance.PlaySFX (SoundManager.buttonClick);

			paused = !paused;


			if (SolriVioUtility.IsSceneTransitionManagerAndGameBaseActive ()) {
				GameBase.Instance.ToggleGamePause (paused,TogglePause);
			}

			if (paused) {
				gamePaused = paused;
			} else {
				gamePaused = paused;
			}
		}

		public void NextLevel ()
		{
			started = false;
			currentLevel++;
			// After the last level, play wraps to 0 and returns to the menu; for example, with 5
			// levels, advancing from 4 gives 5 > 4, which wraps.
			int level = grid.numberOfLevels - 1;
			if (currentLevel > level) {
				currentLevel = 0;
				GoToMenu ();
			} else {
				StartGame ();
			}
		}

		private void RemoveAllClickables ()
		{
			foreach (GameObject go in GameObject.FindGameObjectsWithTag ("Finish")) {
				Destroy (go);
			}
		}

		/// <summary>
		/// Creates one translucent quad per cell, centred on the origin. For width 4, column 0 sits
		/// at x -1.5 and column 3 at x 1.5. Each quad is placed at z -2.
		/// </summary>
		private void GenerateClickables ()
		{
			for (int a = 0; a < grid.width; a++) {
				for (int b = 0; b < grid.height; b++) {
					GameObject go = GameObject.CreatePrimitive (PrimitiveType.Quad);
					go.GetComponent<MeshRenderer> ().material = new Material (GameBase.Instance.customUnlitColoredAlphaShader);
					Material m = go.GetComponent<MeshRenderer> ().material;
					go.tag = "Finish";
					m.color = new Color (0f, 0f, 0f, 0.1f);
					go.transform.Rotate (new Vector3 (0, 0, 0));
					go.transform.localScale = new Vector2 (0.95f, 0.95f);
					go.transform.position = new Vector3 ((a - (grid.width / 2f)) + 0.5f, (b - (grid.height / 2f)) + 0.5f, -2);
					// This cell index is what GridCheck reads to find the underlying cell.
					go.AddComponent<ClickAble> ().position = new Vector2 (a, b);
				}
			}
		}

		///	Returns game title.
		/// 	Can be localised
		public string GetGameTitle ()
		{
			return MCP.Text ("games_title_game01_maintitle01");
		}

		///	Returns game database name.
		public string GetGameDatabase ()
		{
			return "synapse";
		}

		///	Returns game instruction text.
		///	Can be localised.
		public string GetGameInstruction ()
		{
			return MCP.Text ("games_title_game01_bodytext01");
		}

		///	Gets the current game difficulty.
		public int GetDifficulty ()
		{
			// Difficulty is fixed at 0, matching the single label below.
			return 0;
		}

		///	Gets game difficulty's level button labels.
		public List<string> GetDifficultyLabels ()
		{
			List<string> list = new List<string> ();
			list.Add ("SYNAPSE");
			return list;
		}

		///	Gets the current game level.
		public int GetLevelNumber ()
		{
			return currentLevel;
		}

		///	Gets the number of levels in a game difficulty level.
		public int GetNumberOfLevels ()
		{
			return grid.numberOfLevels;
		}

		///	Gets the number of levels in a game difficulty level.
		public int GetNumberOfLevels (int _difficulty)
		{
			return grid.numberOfLevels;
		}

		///	Restarts the game
		public void Restart ()
		{
			StartGame ();
		}

		///	Gets the score for the current level of game.
		public int GetScore ()
		{
			return -1;
		}

		/// <summary>
		/// Shows "World" again if it was found in Start.
		/// </summary>
		void OnDestroy ()
		{
			if (worldObj != null) {
				worldObj.SetActive (true);
			}
		}

		#endregion

		public void CleanUp ()
		{
		}
	}
}
