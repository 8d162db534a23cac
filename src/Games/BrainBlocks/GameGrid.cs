/*
 * Lays out one Brain Blocks board from pooled correct and incorrect blocks, shows the solution,
 * hides it again, rotates the board and then lets the player click. UpdateGrid resets the holder,
 * grows the two pools as needed, picks the correct cells with a seeded generator, places every
 * block and starts the EnableGrids coroutine. EnableGrids flips the correct blocks up and back,
 * then calls StartRotations, whose steps Update animates one at a time through NextRotation. After
 * the rotation wait it makes the active blocks clickable, and OpenTile reports each click to the
 * GameManager. Pause and Resume gate both the rotation in Update and the waits in EnableGrids.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Object=UnityEngine.Object;

namespace Games.BrainBlocks
{
	public class GameGrid : MonoBehaviour
	{	
		/// <summary>
		/// Pools of blocks made by the factories; they only grow, and each level reuses them from
		/// index 0.
		/// </summary>
		public ArrayList correct;
		public ArrayList incorrect;
		/// <summary>
		/// Cells, as Vector2, that hold a correct block on the current level; filled by
		/// GenerateBoardLogic and searched by getCorrect.
		/// </summary>
		private ArrayList correct_solution; // Reset with each level load
		private BrainBlocksLevel cLevel; // Reset with each level load
		/// <summary>
		/// Count of correct blocks opened on this level; the level is complete when it reaches
		/// blocks_to_guess.
		/// </summary>
		private int total_guessed = 0;
		public GameManager myGM;
		public bool isRotating = false;
		/// <summary>
		/// Holds ROTATE_LEFT or ROTATE_RIGHT while a step runs; NextRotation picks it from the sign
		/// of the step.
		/// </summary>
		public int rotationType = 0;
		const int ROTATE_LEFT = 3;
		const int ROTATE_RIGHT = 4;
		private int speed_rotation = 180;
		/// <summary>
		/// rotation_target is the final z angle of the current step, rotation_value the signed step
		/// in degrees, rotation_progress the degrees turned so far, and c_rotation the index of the
		/// next step to run.
		/// </summary>
		private float rotation_target = -1;
		private float rotation_value = 0;
		private float rotation_progress = 0;
		private int c_rotation = -1;
		public GameObject gridHolder;
		public GameObject gridBG;
		public int fps_counter=0;

		public bool paused = false;

		// grid id ( for RNG purposes )
		public int id = 0;

		// Coroutine enableGrid
		Coroutine enableGrid;
		void Update()
		{
			// Rotation advances only while the manager has started and neither the manager nor
			// this grid is paused, so a pause freezes the board mid-turn.
			if (isRotating && myGM.started && !myGM.paused && !paused)
			{
				fps_counter++;
				// Progress always grows at 180 degrees per second, so a 90 degree step takes about
				// half a second.
				rotation_progress += speed_rotation * Time.deltaTime;
				Vector3 rotation_current = gridHolder.transform.localEulerAngles;
				if (rotationType == ROTATE_LEFT)
				{
					gridHolder.transform.Rotate (Vector3.forward * (speed_rotation * Time.deltaTime));
					// Once the full step is turned, the angle snaps to rotation_target, dropping
					// the overshoot of the last frame.
					if ( rotation_progress >= rotation_value )
					{
						rotation_current.z = rotation_target;
						gridHolder.transform.localEulerAngles = rotation_current;
						isRotating = false;
						myGM.StopRotateBoardSound();
						// c_rotation already points past the finished step, so this is true only
						// while steps remain; after the last one each block is turned by minus the
						// board angle so it stands upright again.
						if (cLevel.rotation_steps.Length > c_rotation)
						{
							NextRotation();
						}
						else
						{
							// final rotation, rotate blocks back
							foreach(GameBlock gb in GetAllBlocks())
							{
								// rotate cube backwards
								gb.transform.Rotate(0f,0f,-(gridHolder.transform.localEulerAngles.z ));
							}
						}
					}
					else 
					{
						myGM.StartRotateBoardSound();
					}
				}
				else if (rotationType == ROTATE_RIGHT)
				{
					gridHolder.transform.Rotate (Vector3.back * (speed_rotation * Time.deltaTime));
					// For a right turn rotation_value is negative, so its negation is the distance
					// to cover; a step of -180 ends once progress reaches 180.
					if ( rotation_progress >= -rotation_value)
					{
						
						rotation_current.z = rotation_target;
						gridHolder.transform.localEulerAngles = rotation_current;
						isRotating = false;
						myGM.StopRotateBoardSound();
						if (cLevel.rotation_steps.Length > c_rotation)
						{
							NextRotation();
						}
						else
						{
							// final rotation, rotate blocks back
							foreach(GameBlock gb in GetAllBlocks())
							{
								// rotate cube backwards
								gb.transform.Rotate(0f,0f,-(gridHolder.transform.localEulerAngles.z));
							}
						}
					}
				}

			}
		}

		public void Pause()
		{
			paused = true;
		}

		public void Resume()
		{
			paused = false;
		}

		public void Reset()
		{
			isRotating = false;
			myGM.StopRotateBoardSound();
			// Only the angle and the rotation flag are cleared; the step index and progress are
			// set again by StartRotations.
			gridHolder.transform.localEulerAngles = Vector3.zero;
		}

		public void UpdateGrid(BrainBlocksLevel level, GameObject CubeCorrect, GameObject CubeIncorrect, int num_grid, int total_grids, bool initialLoad = true){
			Reset();


			// The background quad is built once per grid and parented to the holder so it turns
			// with the board; it must exist before HideAndDisable runs below.
			if (gridBG == null)
			{
				gridBG = GameObject.CreatePrimitive(PrimitiveType.Quad);
				gridBG.transform.parent = gridHolder.transform;
				gridBG.GetComponent<Renderer>().material = new Material(GameBase.Instance.unlitTransparentShader);
				Material tmp = gridBG.GetComponent<Renderer>().material;
				tmp.mainTexture = Resources.Load<Texture2D>("Games/Brain-Blocks/Textures/grid_bg_spaceblocks");
			}
			cLevel = level;

			// Instantiate vectors if they do not exist
			if (correct == null)
			{
				correct = new ArrayList();
			}
			if (incorrect == null)
			{
				incorrect = new ArrayList();
			}
			
			// Generate more blocks if necessary 
			// (Blocks are pooled across entire session)
			if (correct.Count < cLevel.blocks_to_guess)
			{
				// Only the shortfall is created, so the pools keep their largest size across
				// levels.
				int blocks_to_create = cLevel.blocks_to_guess - correct.Count;
				BlockFactoryCorrect(blocks_to_create,CubeCorrect);
			}
			// Every cell not in the solution needs an incorrect block; a 4x4 level with 5 to guess
			// needs 11.
			int num_incorrect = cLevel.width * cLevel.height;
			num_incorrect = num_incorrect - cLevel.blocks_to_guess;
			if (num_incorrect > incorrect.Count)
			{
				int blocks_to_create = (num_incorrect-incorrect.Count);
				BlockFactoryIncorrect(blocks_to_create,CubeIncorrect);
			}

			total_guessed = 0;
		
			// Set up new Board for this level
			// START INITIALIZE BOARD PARAMETERS
		
			// Disable grid temporarily
			HideAndDisable();
			
			// All pooled blocks were just hidden, so those this level does not use stay hidden;
			// the cells are picked before the layout loop asks getCorrect about each one.
			GenerateBoardLogic(cLevel.blocks_to_guess);
			int c_c = 0;
			int c_inc = 0;
		
			// Each block is 0.82 wide with a 0.05 gap, so a 4-wide board is 3.28 + 0.15 = 3.43
			// units.
			float grid_width = (0.82f*cLevel.width + (0.05f*(cLevel.width-1)));
			float grid_height = (0.82f*cLevel.height + (0.05f*(cLevel.height-1)));
			
			// Grids sit side by side with 1 unit between them and num_grid is this grid's index;
			// the holder is shifted so the row of total_grids boards is centred on the parent.
			float grid_BG_x = (grid_width+1)*num_grid;
			float total_width = (grid_width+1)*total_grids;

			gridHolder.transform.localPosition = new Vector3(grid_BG_x - (total_width/2)+grid_width/2+0.82f,-0.25f,85);
			gridBG.gameObject.SetActive(true);
			gridBG.transform.localScale = new Vector3(grid_width+0.3f,grid_height+0.3f,1);

			ArrayList correct_blocks = new ArrayList();
			for (int xx=0 ; xx<cLevel.width ; xx++)
			{
				for (int yy=0 ; yy<cLevel.height ; yy++)
				{
					bool amCorrect = getCorrect(xx,yy);
					GameBlock goTile=null;
					if (amCorrect)
					{
						// Blocks are taken from each pool in the order the cells are visited,
						// column by column; the counts worked out above make both pools large
						// enough.
						goTile = correct[c_c] as GameBlock;
						c_c++;
					}
					else 
					{
						goTile = incorrect[c_inc] as GameBlock;
						c_inc++;
					}
					
					// Centres the block in its cell around the board's middle; on a 4-wide board
					// xx=0 gives -1.305 and xx=3 gives 1.305.
					float newLocationX = (xx*0.82f) + (xx*0.05f) - (grid_width/2) + 0.41f;
					float newLocationY = (yy*0.82f) + (yy*0.05f) - (grid_height/2) + 0.41f;
					
					goTile.transform.localPosition = new Vector3(newLocationX,newLocationY,0);
					goTile.transform.localEulerAngles = Vector3.zero;
					// Blocks stay unclickable until EnableGrids finishes the show-and-rotate
					// sequence.
					goTile.can_click = false;
					goTile.grid_x = xx;
					goTile.grid_y = yy;
					goTile.SetActive(true);
					goTile.rotations = level.rotation_steps;
					goTile.transform.localScale = new Vector3(0.82f,0.82f,0.082f);
					goTile.myGrid = this;
					goTile.ResetShadow();
					if (amCorrect)
					{
						correct_blocks.Add(goTile);
					}
				}
			}

			gridHolder.transform.localScale = new Vector3(0.9f,0.9f,1);

			// COROUTINE time of flip and waitseconds to flip back
			enableGrid = StartCoroutine(EnableGrids(correct_blocks,initialLoad));

		}

		// Do rotations
		public void StartRotations()
		{
			// Starts from the first step; each NextRotation call consumes one step and Update
			// calls it again until none remain.
			c_rotation = 0;
			NextRotation();
		}

		private void NextRotation()
		{
			// EnableGrids only starts rotations when the steps add up to more than zero seconds,
			// so index 0 exists on the first call.
			rotation_value = cLevel.rotation_steps[c_rotation];
			rotation_progress = 0;

			// A step of zero falls to ROTATE_RIGHT, and its end check in Update passes on the
			// first frame.
			if (rotation_value > 0)
			{
				// rotate left
				rotationType = ROTATE_LEFT;
			}
			else 
			{
				// rotate right
				rotationType = ROTATE_RIGHT;
			}

			// The target is relative to the current angle, which is rounded to a whole degree.
			// For example, at 90 with a step of -180 the target is -90.
			rotation_target = Mathf.Round(gridHolder.transform.localEulerAngles.z) + rotation_value;
			isRotating = true;
			c_rotation++;
		}
		/// <summary>
		/// Waits 0.5 s, shows the solution, holds it, hides it, rotates the board and then enables
		/// clicks. Pause is checked only between these waits, so a wait already running still
		/// completes.
		/// </summary>
		public IEnumerator EnableGrids(ArrayList correct_blocks, bool initialLoad=true)
		{
			Debug.LogWarning("Enabling Grid - showing solution");
			yield return new WaitForSeconds(0.5f);
			foreach (GameBlock gb in correct_blocks)
			{
				// Flip each block up
				gb.Flip();
			}
			myGM.SoundShowSolution();
			while (paused)
			{
				yield return new WaitForSeconds(0.25f);
			}
			// The two waits add up to GetWaitSecondsForDifficulty, so the solution stays up for
			// that long plus any paused time.
			yield return new WaitForSeconds(0.5f);
			while (paused)
			{
				yield return new WaitForSeconds(0.25f);
			}
			yield return new WaitForSeconds(GetWaitSecondsForDifficulty() - 0.5f);
			while (paused)
			{
				yield return new WaitForSeconds(0.25f);
			}
			// Get the blocks we want to flip back
			ArrayList all_blocks = GetAllBlocks();
			
			myGM.SoundHideSolution();
			foreach (GameBlock gb in correct_blocks)
			{
				// Flip each block down
				gb.FlipBack();
			}
			yield return new WaitForSeconds(0.5f);

			// Calculate how long the board rotations last.
			float seconds = 0;
			if (cLevel.rotation_steps != null)
			{
				for(int x=0 ; x<cLevel.rotation_steps.Length ; x++)
				{
					int cur = cLevel.rotation_steps[x];
					// The wait comes from Constants.DEGREE_TO_SECONDS, not from speed_rotation;
					// steps of 90 and -180 give 270 divided by that constant.
					seconds += Mathf.Abs(cur)/Constants.DEGREE_TO_SECONDS;
				}
			}
			if (seconds > 0)
			{
				StartRotations();
			}
			// Wait for the board rotations to finish
			while (paused)
			{
				yield return new WaitForSeconds(0.25f);
			}
			yield return new WaitForSeconds(seconds);

			// Only the first load of a level starts the game timer; a call with initialLoad false
			// leaves it alone.
			if (initialLoad)
			{
				GameBase.Instance.StartTimer(false, 0);
			}
			foreach (GameBlock gb in all_blocks)
			{
				// Pooled blocks that this level does not use are inactive and are skipped.
				if (gb.gameObject.activeInHierarchy)
				{
					// enable interactions AFTER delay completes
					gb.can_click = true;
				}
			}
		}

		// Handle when user clicks on a tile
		public void OpenTile(int tileType)
		{
			myGM.SoundRotate();
			Debug.LogWarning("Opening Tile");
			if (tileType == Constants.BLOCK_TYPE_CORRECT)
			{
				// SoundSuccess gets the count before this hit, so the first correct block passes
				// 0.
				myGM.SoundSuccess(total_guessed);
				total_guessed++;
				
				myGM.AddScore();
				// Equality, not >=, so the completion coroutine starts once per level, when the
				// last correct block is opened.
				if (total_guessed == cLevel.blocks_to_guess)
				{
					StartCoroutine(myGM.GridComplete ());
					
				}
			}
			else
			{
				// Any type other than correct counts as a fail.
				myGM.GridFail();
			}
		}

		/// <summary>
		/// Same as DisableGrid plus the negative sound; no block is flipped here.
		/// </summary>
		public void DisableGridAndShowAllCorrect()
		{
			ArrayList all_blocks = GetAllBlocks();
			myGM.SoundNegative();
			foreach (GameBlock gb in all_blocks)
			{
				if (gb.gameObject.activeInHierarchy)
				{
					gb.can_click = false;
				}
			}
		}

		public void DisableGrid()
		{
			ArrayList all_blocks = GetAllBlocks();
			foreach (GameBlock gb in all_blocks)
			{
				if (gb.gameObject.activeInHierarchy)
				{
					gb.can_click = false;
				}
			}
		}

		public void Terminate()
		{
			// Stops the show-and-rotate sequence so it cannot later enable clicks or start the
			// timer.
			if (enableGrid!=null)
			{
				StopCoroutine(enableGrid);
			}
			Reset();
		}

		public void FlipBackAllFlipped()
		{
			ArrayList all_blocks = GetAllBlocks();
			myGM.SoundHideSolution();
			foreach (GameBlock gb in all_blocks)
			{
				// Only active blocks that are currently flipped are turned back.
				if (gb.gameObject.activeInHierarchy && gb.flipped)
				{
					// Flip all blocks back that were supposed to be flipped back
					gb.FlipBack();
				}
			}
		}

		// Hide and disable all found in Correct/Incorrect members
		public void HideAndDisable()
		{
			ArrayList all_blocks = GetAllBlocks();
			foreach (GameBlock gb in all_blocks)
			{
				// Every pooled block is hidden and reset, not just those the current level uses.
				gb.SetActive(false);
				gb.Reset();
			}
			gridBG.gameObject.SetActive(false);
		}

		private void PrintSolution()
		{
			foreach (Vector2 coordinate in correct_solution)
			{
				Debug.Log(coordinate.x+" "+coordinate.y);
			}
		}

		private void PrintGrid()
		{
			ArrayList gb_all = GetAllBlocks();
			foreach (GameBlock gb in gb_all)
			{
				if (gb.gameObject.activeInHierarchy)
				{
					Debug.Log(gb.grid_x + "x" + gb.grid_y + " =?" + gb.blockType + " " + gb.flipped);
				}
				
			}
		}

		/// <summary>
		/// Builds a new list on each call, incorrect blocks first, so callers can loop over it
		/// freely.
		/// </summary>
		private ArrayList GetAllBlocks()
		{
			ArrayList all_blocks = new ArrayList();
			all_blocks.AddRange (incorrect);
			all_blocks.AddRange (correct);
			return all_blocks;
		}

		private void GenerateBoardLogic(int tiles_to_guess)
		{
			correct_solution = new ArrayList();
			// Save any existing random number generator state
			Random.State current_state = Random.state;
			// The seed mixes the parsed key, the level number and the grid id, so a level lays out
			// the same cells each time while grids on one level differ.
			Random.InitState(int.Parse(MCP.secretKey) + myGM.GetLevelNumber() + id);
			// Duplicates are drawn again, so the loop ends only once tiles_to_guess distinct cells
			// exist; tiles_to_guess must be at most width*height.
			while (correct_solution.Count < tiles_to_guess)
			{
				int candidate_x = Random.Range(0,cLevel.width);
				int candidate_y = Random.Range(0,cLevel.height);
				if (!getCorrect(candidate_x, candidate_y))
				{
					correct_solution.Add(new Vector2(candidate_x,candidate_y));
				}
			}
			// Restore to saved random state
			Random.state = current_state;
		}

		/// <summary>
		/// Linear scan of the solution, so the layout loop makes cells times blocks_to_guess
		/// comparisons.
		/// </summary>
		private bool getCorrect(int x, int y)
		{
			foreach (Vector2 p in correct_solution)
			{
				if (p.x == x && p.y == y)
				{
					return true;
				}
			}
			return false;
		}

		private void BlockFactoryCorrect(int to_create, GameObject CubeCorrect)
		{
			for (int x=0 ; x<to_create ; x++)
			{
				GameObject newMesh = (GameObject) Object.Instantiate(CubeCorrect);
				GameBlock newGameBlock = newMesh.AddComponent<GameBlock>();
				newGameBlock.blockType = Constants.BLOCK_TYPE_CORRECT;
				newGameBlock.myGrid = this;
				// New blocks are parented to this grid's transform, not the holder; UpdateGrid
				// then places them by localPosition.
				newGameBlock.transform.parent = transform;
				correct.Add(newGameBlock);
			}
		}

		private void BlockFactoryIncorrect(int to_create, GameObject CubeIncorrect)
		{
			for (int x=0 ; x<to_create ; x++)
			{
				GameObject newMesh = (GameObject) Object.Instantiate(CubeIncorrect);
				GameBlock newGameBlock = newMesh.AddComponent<GameBlock>();
				newGameBlock.blockType = Constants.BLOCK_TYPE_INCORRECT;
				newGameBlock.myGrid = this;
				newGameBlock.transform.parent = transform;
				incorrect.Add(newGameBlock);
			}
		}
		
		private float GetWaitSecondsForDifficulty()
		{
			// Each difficulty's open time is stretched by 1.35, so 2 s becomes 2.7 s; any other
			// difficulty returns 0.
			float multiplier = 1.35f;
			switch(cLevel.difficulty)
			{
			case Constants.BRAIN_BLOCKS_DIFFICULTY_EASY:
				return Constants.DIFFICULTY_EASY_OPEN_TIME * multiplier;
			case Constants.BRAIN_BLOCKS_DIFFICULTY_MEDIUM:
				return Constants.DIFFICULTY_MEDIUM_OPEN_TIME * multiplier;
			case Constants.BRAIN_BLOCKS_DIFFICULTY_HARD:
				return Constants.DIFFICULTY_HARD_OPEN_TIME * multiplier;
			}
			return 0;
		}
	}
}
