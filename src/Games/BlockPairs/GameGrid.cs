/*
 * Runs one board of a pair-matching memory game: it builds two blocks for every cube type, deals a
 * shuffled prefix of them onto a rectangular grid or a fixed shape, and judges each pair of opened
 * blocks. setMaterials must be called once first to build the block pool, and UpdateGrid then lays
 * out each level; both assume gridHolder and myGM are assigned. Clicks reach StartPairCheck, whose
 * OpenTile coroutine keeps the first open block in lastOpen and compares the second against it.
 * Matches are scored through myGM, and mismatches are flipped back after a delay. When every pair
 * in the level is matched it reports a percentage grade to myGM, and Terminate stops the running
 * coroutines and hides the board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Games.BlockPairs
{
    public class GameGrid : MonoBehaviour
    {

    /// <summary>
    /// Time.time at which the current paired pulse began; PairedAnimationCoroutine measures its
    /// progress from this value.
    /// </summary>
    private float pairedAnimationTimer;
    private float pairedAnimationDuration = 1f;
    /// <summary>
    /// Holds the two blocks pulsed by PairedAnimationCoroutine, which reads this array every frame.
    /// It is allocated in Start, so no pair can be scored before Unity has run Start.
    /// </summary>
    private GameBlock[] pairedAnimationBlocks;
    public void Start(){
        pairedAnimationBlocks = new GameBlock[2];
    }

	/// <summary>
	/// Pool built by BuildCubes, with two consecutive blocks per cube type. It is kept across
	/// levels and reused rather than rebuilt.
	/// </summary>
	List<GameBlock> all_blocks;
	/// <summary>
	/// Blocks used by the current level: a shuffled copy of the first width*height entries of
	/// all_blocks. Their order here decides where each block is placed.
	/// </summary>
	List<GameBlock> level_blocks;

	/// <summary>
	/// Level currently laid out; its width, height and shape are read by later calls after
	/// UpdateGrid sets it.
	/// </summary>
	BlockPairsLevel cLevel;

	/// <summary>
	/// First block of the pair being opened, or null when no block is waiting for its partner.
	/// </summary>
	GameBlock lastOpen;

	public GameManager myGM;

	public bool isRotating;
	public int rotationType = 0;

	const int ROTATE_LEFT = 3;
	const int ROTATE_RIGHT = 4;

	public GameObject gridHolder;

	public int fps_counter = 0;

	List<Material> materials;
	List<CubeType> cube_types;

	/// <summary>
	/// total_pairs is width*height/2 with integer division, and total_paired counts the matches so
	/// far. The board is complete when total_paired reaches total_pairs.
	/// </summary>
	int total_pairs; 
	int total_paired;
	int scored;

	/// <summary>
	/// Must run before UpdateGrid or Terminate, since both walk all_blocks. materials[i] is used
	/// together with cube_types[i], so materials needs at least as many entries as cube_types.
	/// </summary>
	public void setMaterials (List<Material> m, List<CubeType> c, GameObject cube)
	{
		all_blocks = new List<GameBlock> ();
		materials = m;
		cube_types = c;
		Cube = cube;

		BuildCubes ();
	}

	GameObject Cube;
	public GameObject gridBG;
	
	/// <summary>
	/// Lays out a level in four steps: hide every pooled block, pick and shuffle the level's
	/// blocks, place them on a centred grid, and, for non-normal shapes, move them to the shape's
	/// table positions and resize the background. num_grid and total_grids are not read here.
	/// Clicks stay off during layout and are enabled for active blocks only at the end.
	/// </summary>
	public void UpdateGrid (BlockPairsLevel level, int num_grid, int total_grids)
	{
		// Clears any half-open pair, so the first click on the new board starts a fresh pair.
		lastOpen = null;
		// The background cube is created on the first call and reused afterwards. It must exist
		// before HideAndDisable runs, because that method deactivates it.
		if (gridBG == null) {
			gridBG = GameObject.CreatePrimitive (PrimitiveType.Cube);
			gridBG.transform.parent = gridHolder.transform;
			gridBG.GetComponent<Renderer> ().material = new Material (GameBase.Instance.unlitTransparentShader);
			Material gridMaterial = gridBG.GetComponent<Renderer> ().material;
			gridMaterial.mainTexture = Resources.Load<Texture2D> ("Games/Brain-Pairs/Textures/board");
			gridMaterial.color = Color.white;
		}

		cLevel = level;

		HideAndDisable ();
				
		// Precondition: width*height must not exceed all_blocks.Count, which is twice the number
		// of cube types, or GenerateBoardLogic reads past the end of the pool.
		GenerateBoardLogic (cLevel.width * cLevel.height);
		
		total_pairs = ((cLevel.width * cLevel.height) / 2); 
		total_paired = 0;

		// Overall board width and height in local units, with cells 1 unit wide and 0.2 gaps
		// between them. A width of 4 gives 4 + 0.6 = 4.6.
		float ow = (1f * cLevel.width + 0.2f * (cLevel.width - 1)); 
		float oh = (1f * cLevel.height + 0.2f * (cLevel.height - 1)); 

		gridBG.transform.localPosition = new Vector3 (0, -0.5f, 0);

		int index = 0;
		// level_blocks is consumed column by column with y varying fastest, so index = x*height +
		// y.
		for (int x = 0; x < cLevel.width; x++) {
			for (int y = 0; y < cLevel.height; y++) {
				GameBlock cell = level_blocks [index];
				
				// Cell centres step by 1.2 and are shifted by half the board size to centre the
				// board on the origin. With width 4 (ow 4.6), x = 0 gives -1.8 and x = 3 gives 3.6
				// - 2.3 + 0.5 = 1.8.
				float xPosition = ((x * 1f) + (x * 0.2f)) - (ow / 2) + 0.5f;
				float yPosition = ((y * 1f) + (y * 0.2f)) - (oh / 2) + 0.5f;
				//fix vertical parity
				yPosition += -0.5f;

				cell.transform.localPosition = new Vector3 (xPosition, yPosition, -1);
				
				//set roatation
				cell.transform.localEulerAngles = Vector3.zero;

				// Per-level reset. can_click stays false until EnableVisibleBlocks runs at the end
				// of this method. grid_x and grid_y record the rectangular cell even if a shape
				// later moves the block.
				cell.can_click = false;
				cell.paired = false;
				cell.grid_x = x;
				cell.grid_y = y;
				
				cell.gameObject.SetActive (true);
				cell.ResetShadow ();
				cell.myGrid = this;
				
				index++;
			}
		}

		//shape
		if(cLevel.shape != BlockPairsLevel.Shape.normal)
		{
			// Shaped levels overwrite the rectangular positions with the table from
			// GetPositionsInShape, sending entry i to level_blocks[i]. ow and oh are recomputed
			// from the shape's bounding box, so centring and background size follow the shape
			// rather than width and height.
			int numberOfBlocks = cLevel.width * cLevel.height;
			ow = (1f * GetShapeSize(numberOfBlocks,cLevel.shape)[0] + 0.2f * (GetShapeSize(numberOfBlocks,cLevel.shape)[0] - 1));
			oh = (1f * GetShapeSize(numberOfBlocks,cLevel.shape)[1] + 0.2f * (GetShapeSize(numberOfBlocks,cLevel.shape)[1] - 1));

			for(int i = 0; i < numberOfBlocks;i++)
			{
				GameBlock block = level_blocks[i];
				// The positions table is rebuilt on every iteration. Shape coordinates may be half
				// steps, which land between grid columns or rows after the 1.2 scaling.
				Vector2 gridPosition = GetPositionsInShape(numberOfBlocks,cLevel.shape)[i];
				
				float xPosition = ((gridPosition.x * 1f) + (gridPosition.x * 0.2f)) - (ow / 2) + 0.5f;
				float yPosition = ((gridPosition.y * 1f) + (gridPosition.y * 0.2f)) - (oh / 2) + 0.5f;

				// Shaped layouts use -0.4 instead of -0.5. The background is raised by the same
				// 0.1 at the end of this block, so blocks and background keep the same vertical
				// relation as in the rectangular case.
				yPosition -= 0.4f;
				
				Vector3 position = new Vector3();
				position.x = xPosition;
				position.y = yPosition;
				position.z = -1;
				
				block.transform.localPosition = position;
				
				block.ResetShadow ();
			}
		
			//move the gridBG up a bit for shape
			gridBG.transform.localPosition += new Vector3(0, 0.5f - 0.4f,0);
		}

		// The extra 1.2 leaves a 0.6 border on each side; for ow 4.6 the background is 5.8 wide.
		gridBG.transform.localScale = new Vector3 (ow + 1.2f, oh + 1.2f, 1);
		gridBG.gameObject.SetActive (true);

		// The holder's scale and position are set to fixed values on every call, so repeated
		// levels do not compound them.
		gridHolder.transform.localScale = new Vector3 (0.9f, 0.9f, 1);
		gridHolder.transform.localPosition = new Vector3 (0, 0, 85);

		// Only blocks active in the hierarchy become clickable, so pool blocks left hidden by
		// HideAndDisable stay inert.
		EnableVisibleBlocks ();
	}

	public void Pause ()
	{
		Debug.Log ("Grid pause called !");
		paused = true;
	}

	public void Resume ()
	{
		paused = false;
	}

	/// <summary>
	/// Turns on can_click for every active block, paired ones included. EnableVisibleNotPaired is
	/// the variant used after a mismatch.
	/// </summary>
	public void EnableVisibleBlocks ()
	{
		foreach (GameBlock g in all_blocks) {
			if (g.gameObject.activeInHierarchy == true) {
				g.can_click = true;
			}
		}
	}

	/// <summary>
	/// Used after a failed pair so that already matched blocks stay unclickable while the rest are
	/// reopened.
	/// </summary>
	public void EnableVisibleNotPaired ()
	{
		foreach (GameBlock g in all_blocks) {
			if (g.gameObject.activeInHierarchy == true && g.paired == false) {
				g.can_click = true;
			}
		}
	}

	private Coroutine openTile;

	/// <summary>
	/// Entry point for a click on a block. The handle in openTile is replaced on each call, so
	/// Terminate stops the check from the latest call.
	/// </summary>
	public void StartPairCheck (GameBlock block)
	{
		openTile = StartCoroutine (OpenTile (block));
	}

	/// <summary>
	/// Gets the horizontal pan position of block - -1 left to 1 right
	/// </summary>
	/// <returns>The pan position of block.</returns>
	/// <param name="block">Block.</param>
	private float GetPanPositionOfBlock (GameBlock block){
		//Calculate the viewport position
		Vector3 viewportPoint = Camera.main.WorldToViewportPoint(block.gameObject.transform.position);
		//Convert viewport point based on screen sizes
		var x = -1 + viewportPoint.x * 2;
		// Viewport x runs from 0 to 1 across the main camera's view and is mapped linearly to -1
		// to 1. A block at viewport 0.25 pans to -0.5, and a block off-screen can fall outside
		// that range.
		return x;
	}

	/// <summary>
	/// Starts a one-second pulse on a matched pair by filling the shared slots and start time that
	/// the coroutine reads each frame.
	/// </summary>
	private void DoPairedAnimation (GameBlock a, GameBlock b)
	{
		pairedAnimationBlocks[0] = a;
		pairedAnimationBlocks[1] = b;

		pairedAnimationDuration = 1f;
		pairedAnimationTimer = Time.time;
		StartCoroutine(PairedAnimationCoroutine());
	}
	
	/// <summary>
	/// Each frame the pair's x and y scale follow 1 + 0.25*sin(8t), swinging between 0.75 and 1.25
	/// with z fixed at 0.05. Once more than pairedAnimationDuration seconds have passed since
	/// pairedAnimationTimer, the loop exits and the scale is restored to (1, 1, 0.05).
	/// </summary>
	private IEnumerator PairedAnimationCoroutine(){
		while(true){
			// Because the yield comes first, the first scale change happens on the next frame.
			yield return null;
			float progress = (Time.time - pairedAnimationTimer)/pairedAnimationDuration;
			if(progress > 1f){
				break;
			}
			var scalef = 1f + Mathf.Sin(Time.time * 8f) * 0.25f;
			var scale = new Vector3(scalef, scalef, 0.05f);
			pairedAnimationBlocks[0].gameObject.transform.localScale = scale;
			pairedAnimationBlocks[1].gameObject.transform.localScale = scale;

		}
		pairedAnimationBlocks[0].gameObject.transform.localScale = new Vector3(1f,1f, 0.05f);
		pairedAnimationBlocks[1].gameObject.transform.localScale = new Vector3(1f,1f, 0.05f);

	}
	
	/// <summary>
	/// Only a 0.75-second pause; OpenTile waits on it before reporting the finished grid.
	/// </summary>
	private IEnumerator GridCompleteAnimation(){
		yield return new WaitForSeconds(0.75f);
	}
	
	/// <summary>
	/// Handles one opened block. With no block waiting, it stores this one as lastOpen. With one
	/// waiting, it compares cube_type: a match marks both paired, scores them and may finish the
	/// board, while a mismatch locks the grid and schedules both to flip back. The grid is not
	/// locked on the matching path, so other blocks stay clickable during its waits.
	/// </summary>
	public IEnumerator OpenTile (GameBlock block)
	{
		// The pan comes from the block's on-screen x, so the sound follows where the block sits.
		myGM.SoundRotate (GetPanPositionOfBlock (block));

		// Stops the same block from being clicked again and counted as its own partner.
		block.can_click = false;
		if (lastOpen != null) {
			if (lastOpen.cube_type == block.cube_type) {
				lastOpen.paired = true;
				block.paired = true;

				DoPairedAnimation(lastOpen, block);

				// The score depends on each block's click count, clamped in CalcScore, and the
				// result is also kept in the scored field.
				scored = CalcScore (lastOpen.clicks, block.clicks);
				myGM.GridScore (scored);

				// The success sound receives the count before this match is added, so the first
				// pair passes 0, the second 1, and so on.
				myGM.SoundSuccess (total_paired);
				total_paired++;

				block.gameObject.GetComponent<Animation> ().Play ();

				// Because total_pairs comes from integer division, a 12-cell board completes on
				// the 6th match.
				if (total_paired >= total_pairs) {
					//we won !!!

					myGM.started = false;

					// started is cleared at once, before the 0.3 s pause and the 0.75 s completion
					// wait, and GridComplete is called only after both.
					yield return new WaitForSeconds(0.3f);

					myGM.StopRotateSound ();
					yield return StartCoroutine(GridCompleteAnimation());
					myGM.GridComplete (GridPercentage ());
				} 
				// Cleared so the next click starts a new pair.
				lastOpen = null;
			} else {
				// Every block, paired or not, is made unclickable while the wrong pair stays
				// visible. FlipBackLastBlocks later re-enables the unpaired ones.
				DisableGrid ();

				yield return new WaitForSeconds(0.3f);

				myGM.StopRotateSound ();
				myGM.SoundFailure ();

				// lastOpen stays set here because FlipBackLastBlocks flips it back after its own
				// delay. The handle is kept so that Terminate can stop it.
				flipBackLastBlocks = StartCoroutine (FlipBackLastBlocks (block));
			}
		} else {
			// First block of a pair: it waits in lastOpen and stays open until its partner is
			// clicked.
			lastOpen = block;
			yield return new WaitForSeconds(0.3f);
			myGM.StopRotateSound ();
		}
		yield return new WaitForEndOfFrame ();
	}

	private Coroutine flipBackLastBlocks;

	/// <summary>
	/// Runs 0.4 s after the 0.3 s wait in OpenTile, so a wrong pair stays visible for about 0.7 s.
	/// Only then is lastOpen cleared and clicking restored for visible unpaired blocks. No click
	/// can change lastOpen meanwhile because the grid is disabled.
	/// </summary>
	IEnumerator FlipBackLastBlocks (GameBlock block)
	{
		yield return new WaitForSeconds(0.4f);

		lastOpen.FlipBack ();
		block.FlipBack ();
		lastOpen = null;
		EnableVisibleNotPaired ();
	}

	/// <summary>
	/// Clears can_click on every pooled block, hidden ones included.
	/// </summary>
	public void DisableGrid ()
	{
		foreach (GameBlock g in all_blocks) {
			g.can_click = false;
		}
	}

	/// <summary>
	/// Stops the stored pair-check and flip-back coroutines, then hides the board. A flip-back
	/// stopped here leaves lastOpen set until the next UpdateGrid clears it. gridBG must exist, so
	/// UpdateGrid must have run at least once.
	/// </summary>
	public void Terminate ()
	{
		if (openTile != null) {
			StopCoroutine (openTile);
		}
		if (flipBackLastBlocks != null) {
			StopCoroutine (flipBackLastBlocks);
		}

		HideAndDisable ();
	}
	
	/// <summary>
	/// Calls FlipBack on each active block whose flipped flag is set; ResetAllFlipped does the same
	/// but calls Reset.
	/// </summary>
	public void FlipBackAllFlipped ()
	{
		foreach (GameBlock g in all_blocks) {
			if (g.gameObject.activeInHierarchy == true && g.flipped == true) {
				g.FlipBack ();
			}
		}
	}
	
	public void ResetAllFlipped ()
	{
		foreach (GameBlock g in all_blocks) {
			if (g.gameObject.activeInHierarchy == true && g.flipped == true) {
				g.Reset ();
			}
		}
	}
	
	/// <summary>
	/// Deactivates and resets every pooled block, not just the current level's, then hides the
	/// background; gridBG must already exist.
	/// </summary>
	public void HideAndDisable ()
	{
		foreach (GameBlock g in all_blocks) {
			g.gameObject.SetActive (false);
			g.Reset ();
		}
		
		gridBG.gameObject.SetActive (false);
	}

	private void PrintGrid ()
	{
		foreach (GameBlock g in all_blocks) {
			if (g.gameObject.activeInHierarchy) {
				Debug.Log (g);
			}
		}
	}

	public bool paused = false;

	/// <summary>
	/// Fills level_blocks with the first total_blocks pool entries, clearing their click counts,
	/// then shuffles them deterministically. Because BuildCubes adds blocks in consecutive pairs,
	/// an even total_blocks takes whole pairs only.
	/// </summary>
	private void GenerateBoardLogic (int total_blocks)
	{
		//add "total_block" number of blocks to grid
		level_blocks = new List<GameBlock> ();
		for (int i = 0; i < total_blocks; i++) {
			GameBlock gb = all_blocks [i];
			// Click counts feed CalcScore and GridPercentage, so each level starts them from zero.
			gb.clicks = 0;
			level_blocks.Add (gb);
		}

		//seed the random state with the key and the level number
		Random.State prevState = Random.state;
		// The shuffle seed is the integer parsed from MCP.secretKey plus the level number, so the
		// same key and level always give the same board; int.Parse throws if the string is not an
		// integer. The previous random state is saved above and restored below, so this seeding
		// leaves other users of UnityEngine.Random unaffected.
		Random.InitState (int.Parse(MCP.secretKey) + myGM.GetLevelNumber());

		//jumble grid
		for (int i = 0; i < total_blocks * total_blocks; i++) {
			int p = UnityEngine.Random.Range (0, total_blocks);
			int ii = i % total_blocks;
			GameBlock gi = level_blocks [ii];
			GameBlock gp = level_blocks [p];
			// Reference comparison, which skips the swap when p equals ii.
			if (gi != gp) {
				level_blocks [p] = gi;
				level_blocks [ii] = gp;
			}			
		}

		Random.state = prevState;
	}

	bool getCorrect (int x, int y)
	{
		return false;
	}

	/// <summary>
	/// Creates two blocks per cube type sharing the same material, so all_blocks holds 2 *
	/// cube_types.Count blocks in pairs at indexes 2k and 2k+1.
	/// </summary>
	private void BuildCubes ()
	{
		for (int i = 0; i < cube_types.Count; i++) {
			Material m = materials [i];
			CubeType cube_type = cube_types [i];
			
			all_blocks.Add (GenerateBlock (m, cube_type));
			all_blocks.Add (GenerateBlock (m, cube_type));
		}		
	}

	/// <summary>
	/// Clones the Cube prefab under this grid's transform and attaches a new GameBlock. Only the
	/// child named CubeBack receives the type's material and the custom shader. block.cube_type is
	/// the value OpenTile compares to decide a match.
	/// </summary>
	private GameBlock GenerateBlock (Material m, CubeType t)
	{
		GameObject cube = GameObject.Instantiate (Cube);
		GameBlock block = cube.AddComponent<GameBlock> ();
		cube.transform.parent = transform;

		GameObject cubeBack = GameManager.getChildGameObject (cube, "CubeBack");
		cubeBack.GetComponent<Renderer> ().material = m;
		cubeBack.GetComponent<Renderer> ().material.shader = GameBase.Instance.customUnlitColoredAlphaShader;

		block.cube_type = t;

		return block;
	}

	private float GetWaitSecondsForDifficulty ()
	{
		float timeBonus = 1.35f;
		switch (cLevel.difficulty) {
		case Constants.BLOCK_PAIRS_DIFFICULTY_EASY:
			return Constants.DIFFICULTY_EASY_OPEN_TIME * timeBonus;
		case Constants.BLOCK_PAIRS_DIFFICULTY_MEDIUM:
			return Constants.DIFFICULTY_MEDIUM_OPEN_TIME * timeBonus;
		case Constants.BLOCK_PAIRS_DIFFICULTY_HARD:
			return Constants.DIFFICULTY_HARD_OPEN_TIME * timeBonus;
		}
		
		return Constants.DIFFICULTY_HARD_OPEN_TIME * timeBonus;
	}

	/// <summary>
	/// Each click count is clamped to the range 2 to 10 and costs 5 points, so scores run from 100
	/// (both counts 2 or fewer) down to 20 (both 10 or more). Counts of 3 and 7 give 120 - 15 - 35
	/// = 70.
	/// </summary>
	private int CalcScore (int clicks_A, int clicks_B)
	{
		if (clicks_A > 10){
			clicks_A = 10;
		}
		if (clicks_B > 10){
			clicks_B = 10;
		}
		if (clicks_A < 2){
			clicks_A = 2;
		}
		if (clicks_B < 2){
			clicks_B = 2;
		}
		return 120 - (clicks_A * 5) - (clicks_B * 5);
	}

	/// <summary>
	/// Grade for the finished board. It sums clicks - 1 over active blocks, subtracts width*height
	/// - 2 as an allowance, clamps the result at 0, and deducts 100/(3*cells) points per remaining
	/// extra click. On a 4x3 board the allowance is 10; if every block was clicked twice the sum is
	/// 12, extra is 2, and 100 - 2*100/36 = 94.4 floors to 94. The grade reaches 0 at 36 extra
	/// clicks.
	/// </summary>
	private int GridPercentage ()
	{
		int extra_clicks = 0;
		//figure out extra clicks
		int base_win = cLevel.width * cLevel.height - 2;
		foreach (GameBlock g in all_blocks) {
			// Only the current level's blocks are active, so hidden pool blocks are left out of
			// the count.
			if (g.gameObject.activeInHierarchy == false) {
				continue;
			}
			extra_clicks += (g.clicks - 1);
		}

		extra_clicks = extra_clicks - base_win;
		if (extra_clicks < 0) {
			extra_clicks = 0;
		}

		float gradePercentage = 100 - extra_clicks * (100f / (cLevel.width * cLevel.height * 3));
		if (gradePercentage < 0) {
			gradePercentage = 0;
		}

		return Mathf.FloorToInt(gradePercentage);
	}

	

	/// <summary>
	/// Returns hand-placed grid coordinates for a shape, one per block in level_blocks order, in
	/// cell units where 0.5 is half a cell step. The table is chosen by cLevel.shape; the shape
	/// argument is not read. A count with no table leaves every entry at (0, 0), so all blocks
	/// share one spot.
	/// </summary>
	private Vector2[] GetPositionsInShape(int numberOfBlocks, BlockPairsLevel.Shape shape)
	{
		Vector2[] positions = new Vector2[numberOfBlocks];

		// Z layouts: for 10, 12 and 18 blocks, a row at y = 0 and a last row are joined by
		// diagonal cells; the larger tables stack offset rows.
		if (cLevel.shape == BlockPairsLevel.Shape.z) {
						if (numberOfBlocks == 10) {
								positions [0] = new Vector2 (0, 0);
								positions [1] = new Vector2 (1, 0);
								positions [2] = new Vector2 (2, 0);
								positions [3] = new Vector2 (3, 0);
								positions [4] = new Vector2 (1, 1);
								positions [5] = new Vector2 (2, 2);
								positions [6] = new Vector2 (0, 3);
								positions [7] = new Vector2 (1, 3);
								positions [8] = new Vector2 (2, 3);
								positions [9] = new Vector2 (3, 3);
						} else if (numberOfBlocks == 12) {
								positions [0] = new Vector2 (0, 0);
								positions [1] = new Vector2 (1, 0);
								positions [2] = new Vector2 (2, 0);
								positions [3] = new Vector2 (3, 0);
								positions [4] = new Vector2 (0, 1);
								positions [5] = new Vector2 (1, 2);
								positions [6] = new Vector2 (2, 3);
								positions [7] = new Vector2 (3, 4);
								positions [8] = new Vector2 (3, 5);
								positions [9] = new Vector2 (2, 5);
								positions [10] = new Vector2 (1, 5);
								positions [11] = new Vector2 (0, 5);
						} else if (numberOfBlocks == 18) {
								positions [0] = new Vector2 (0, 0);
								positions [1] = new Vector2 (1, 0);
								positions [2] = new Vector2 (2, 0);
								positions [3] = new Vector2 (3, 0);
								positions [4] = new Vector2 (4, 0);
								positions [5] = new Vector2 (0, 1);
								positions [6] = new Vector2 (1, 2);
								positions [7] = new Vector2 (2, 3);
								positions [8] = new Vector2 (3, 4);
								positions [9] = new Vector2 (4, 5);
								positions [10] = new Vector2 (4, 6);
								positions [11] = new Vector2 (3, 6);
								positions [12] = new Vector2 (2, 6);
								positions [13] = new Vector2 (1, 6);
								positions [14] = new Vector2 (0, 6);
								positions [15] = new Vector2 (0, 5);
								positions [16] = new Vector2 (4, 1);
								positions [17] = new Vector2 (4, 2);
						} else if (numberOfBlocks == 28) {
								positions [0] = new Vector2 (0, 0);
								positions [1] = new Vector2 (1, 0);
								positions [2] = new Vector2 (2, 0);
								positions [3] = new Vector2 (3, 0);
								positions [4] = new Vector2 (4, 0);
								positions [5] = new Vector2 (5, 0);
								positions [6] = new Vector2 (1, 1);
								positions [7] = new Vector2 (2, 1);
								positions [8] = new Vector2 (3, 1);
								positions [9] = new Vector2 (4, 1);
								positions [10] = new Vector2 (5, 1);
								positions [11] = new Vector2 (6, 1);
								positions [12] = new Vector2 (2, 2);
								positions [13] = new Vector2 (3, 2);
								positions [14] = new Vector2 (3, 3);
								positions [15] = new Vector2 (4, 3);
								positions [16] = new Vector2 (0, 4);
								positions [17] = new Vector2 (1, 4);
								positions [18] = new Vector2 (2, 4);
								positions [19] = new Vector2 (3, 4);
								positions [20] = new Vector2 (4, 4);
								positions [21] = new Vector2 (5, 4);
								positions [22] = new Vector2 (1, 5);
								positions [23] = new Vector2 (2, 5);
								positions [24] = new Vector2 (3, 5);
								positions [25] = new Vector2 (4, 5);
								positions [26] = new Vector2 (5, 5);
								positions [27] = new Vector2 (6, 5);
						} else if (numberOfBlocks == 30) {
								positions [0] = new Vector2 (0, 0);
								positions [1] = new Vector2 (1, 0);
								positions [2] = new Vector2 (2, 0);
								positions [3] = new Vector2 (3, 0);
								positions [4] = new Vector2 (4, 0);
								positions [5] = new Vector2 (5, 0);
								positions [6] = new Vector2 (1, 1);
								positions [7] = new Vector2 (2, 1);
								positions [8] = new Vector2 (3, 1);
								positions [9] = new Vector2 (4, 1);
								positions [10] = new Vector2 (5, 1);
								positions [11] = new Vector2 (6, 1);
								positions [12] = new Vector2 (2, 2);
								positions [13] = new Vector2 (3, 2);
								positions [14] = new Vector2 (3, 3);
								positions [15] = new Vector2 (4, 3);
								positions [16] = new Vector2 (4, 4);
								positions [17] = new Vector2 (5, 4);
								positions [18] = new Vector2 (1, 5);
								positions [19] = new Vector2 (2, 5);
								positions [20] = new Vector2 (3, 5);
								positions [21] = new Vector2 (4, 5);
								positions [22] = new Vector2 (5, 5);
								positions [23] = new Vector2 (6, 5);
								positions [24] = new Vector2 (2, 6);
								positions [25] = new Vector2 (3, 6);
								positions [26] = new Vector2 (4, 6);
								positions [27] = new Vector2 (5, 6);
								positions [28] = new Vector2 (6, 6);
								positions [29] = new Vector2 (7, 6);
						}
				} else if (cLevel.shape == BlockPairsLevel.Shape.upArrow) {
						if (numberOfBlocks == 10) {
								positions [0] = new Vector2 (2, 0);
								positions [1] = new Vector2 (2, 1);
								positions [2] = new Vector2 (2, 2);
								positions [3] = new Vector2 (2, 3);
								positions [4] = new Vector2 (2, 4);
								positions [5] = new Vector2 (2, 5);
								positions [6] = new Vector2 (0, 3);
								positions [7] = new Vector2 (4, 3);
								positions [8] = new Vector2 (1, 4);
								positions [9] = new Vector2 (3, 4);
						} else if (numberOfBlocks == 22) {
								positions [0] = new Vector2 (2, 0);
								positions [1] = new Vector2 (3, 0);
								positions [2] = new Vector2 (4, 0);
								positions [3] = new Vector2 (2, 1);
								positions [4] = new Vector2 (3, 1);
								positions [5] = new Vector2 (4, 1);
								positions [6] = new Vector2 (0, 2);
								positions [7] = new Vector2 (1, 2);
								positions [8] = new Vector2 (2, 2);
								positions [9] = new Vector2 (3, 2);
								positions [10] = new Vector2 (4, 2);
								positions [11] = new Vector2 (5, 2);
								positions [12] = new Vector2 (6, 2);
								positions [13] = new Vector2 (1, 3);
								positions [14] = new Vector2 (2, 3);
								positions [15] = new Vector2 (3, 3);
								positions [16] = new Vector2 (4, 3);
								positions [17] = new Vector2 (5, 3);
								positions [18] = new Vector2 (2, 4);
								positions [19] = new Vector2 (3, 4);
								positions [20] = new Vector2 (4, 4);
								positions [21] = new Vector2 (3, 5);
						}
				} else if (cLevel.shape == BlockPairsLevel.Shape.rightArrow) {
						if (numberOfBlocks == 22) {
								positions [0] = new Vector2 (0, 3);
								positions [1] = new Vector2 (1, 3);
								positions [2] = new Vector2 (2, 3);
								positions [3] = new Vector2 (3, 3);
								positions [4] = new Vector2 (4, 3);
								positions [5] = new Vector2 (5, 3);
								positions [6] = new Vector2 (6, 3);
								positions [7] = new Vector2 (7, 3);
								positions [8] = new Vector2 (8, 3);
								positions [9] = new Vector2 (9, 3);
								positions [10] = new Vector2 (5, 0);
								positions [11] = new Vector2 (6, 0);
								positions [12] = new Vector2 (6, 1);
								positions [13] = new Vector2 (7, 1);
								positions [14] = new Vector2 (7, 2);
								positions [15] = new Vector2 (8, 2);
								positions [16] = new Vector2 (5, 6);
								positions [17] = new Vector2 (6, 6);
								positions [18] = new Vector2 (6, 5);
								positions [19] = new Vector2 (7, 5);
								positions [20] = new Vector2 (7, 4);
								positions [21] = new Vector2 (8, 4);
						} else if (numberOfBlocks == 34) {
								positions [0] = new Vector2 (0, 3);
								positions [1] = new Vector2 (1, 3);
								positions [2] = new Vector2 (2, 3);
								positions [3] = new Vector2 (3, 3);
								positions [4] = new Vector2 (4, 3);
								positions [5] = new Vector2 (5, 3);
								positions [6] = new Vector2 (6, 3);
								positions [7] = new Vector2 (7, 3);
								positions [8] = new Vector2 (8, 3);
								positions [9] = new Vector2 (9, 3);
								positions [10] = new Vector2 (0, 4);
								positions [11] = new Vector2 (1, 4);
								positions [12] = new Vector2 (2, 4);
								positions [13] = new Vector2 (3, 4);
								positions [14] = new Vector2 (4, 4);
								positions [15] = new Vector2 (5, 4);
								positions [16] = new Vector2 (6, 4);
								positions [17] = new Vector2 (7, 4);
								positions [18] = new Vector2 (8, 4);
								positions [19] = new Vector2 (0, 2);
								positions [20] = new Vector2 (1, 2);
								positions [21] = new Vector2 (2, 2);
								positions [22] = new Vector2 (3, 2);
								positions [23] = new Vector2 (4, 2);
								positions [24] = new Vector2 (5, 2);
								positions [25] = new Vector2 (6, 2);
								positions [26] = new Vector2 (7, 2);
								positions [27] = new Vector2 (8, 2);
								positions [28] = new Vector2 (6, 1);
								positions [29] = new Vector2 (6, 0);
								positions [30] = new Vector2 (6, 5);
								positions [31] = new Vector2 (6, 6);
								positions [32] = new Vector2 (7, 1);
								positions [33] = new Vector2 (7, 5);
						}
				} else if (cLevel.shape == BlockPairsLevel.Shape.hexagon) {
						if (numberOfBlocks == 6) {
								positions [0] = new Vector2 (0.5f, 0);
								positions [1] = new Vector2 (1.5f, 0);
								positions [2] = new Vector2 (0.0f, 1);
								positions [3] = new Vector2 (2.0f, 1);
								positions [4] = new Vector2 (0.5f, 2);
								positions [5] = new Vector2 (1.5f, 2);
						}  else if (numberOfBlocks == 18) {
								positions [0] = new Vector2 (1, 0);
								positions [1] = new Vector2 (2, 0);
								positions [2] = new Vector2 (3, 0);
								positions [3] = new Vector2 (0.5f, 1);
								positions [4] = new Vector2 (1.5f, 1);
								positions [5] = new Vector2 (2.5f, 1);
								positions [6] = new Vector2 (3.5f, 1);
								positions [7] = new Vector2 (0, 2);
								positions [8] = new Vector2 (1, 2);
								positions [9] = new Vector2 (3, 2);
								positions [10] = new Vector2 (4, 2);
								positions [11] = new Vector2 (0.5f, 3);
								positions [12] = new Vector2 (1.5f, 3);
								positions [13] = new Vector2 (2.5f, 3);
								positions [14] = new Vector2 (3.5f, 3);
								positions [15] = new Vector2 (1, 4);
								positions [16] = new Vector2 (2, 4);
								positions [17] = new Vector2 (3, 4);
						} else if (numberOfBlocks == 36) {
								positions [0] = new Vector2 (1.5f, 0);
								positions [1] = new Vector2 (2.5f, 0);
								positions [2] = new Vector2 (3.5f, 0);
								positions [3] = new Vector2 (4.5f, 0);
								positions [4] = new Vector2 (1, 1);
								positions [5] = new Vector2 (2, 1);
								positions [6] = new Vector2 (3, 1);
								positions [7] = new Vector2 (4, 1);
								positions [8] = new Vector2 (5, 1);
								positions [9] = new Vector2 (0.5f, 2);
								positions [10] = new Vector2 (1.5f, 2);
								positions [11] = new Vector2 (2.5f, 2);
								positions [12] = new Vector2 (3.5f, 2);
								positions [13] = new Vector2 (4.5f, 2);
								positions [14] = new Vector2 (5.5f, 2);
								positions [15] = new Vector2 (0, 3);
								positions [16] = new Vector2 (1, 3);
								positions [17] = new Vector2 (2, 3);
								positions [18] = new Vector2 (4, 3);
								positions [19] = new Vector2 (5, 3);
								positions [20] = new Vector2 (6, 3);
								positions [21] = new Vector2 (0.5f, 4);
								positions [22] = new Vector2 (1.5f, 4);
								positions [23] = new Vector2 (2.5f, 4);
								positions [24] = new Vector2 (3.5f, 4);
								positions [25] = new Vector2 (4.5f, 4);
								positions [26] = new Vector2 (5.5f, 4);
								positions [27] = new Vector2 (1, 5);
								positions [28] = new Vector2 (2, 5);
								positions [29] = new Vector2 (3, 5);
								positions [30] = new Vector2 (4, 5);
								positions [31] = new Vector2 (5, 5);
								positions [32] = new Vector2 (1.5f, 6);
								positions [33] = new Vector2 (2.5f, 6);
								positions [34] = new Vector2 (3.5f, 6);
								positions [35] = new Vector2 (4.5f, 6);
						}
				} else if (cLevel.shape == BlockPairsLevel.Shape.rhombus) {
						if (numberOfBlocks == 8) {
								positions [0] = new Vector2 (1.0f, 0);
								positions [1] = new Vector2 (2f, 0.5f);
								positions [2] = new Vector2 (3f, 1);
								positions [3] = new Vector2 (0.5f, 1);
								positions [4] = new Vector2 (2.5f, 2);
								positions [5] = new Vector2 (0f, 2);
								positions [6] = new Vector2 (1, 2.5f);
								positions [7] = new Vector2 (2f, 3);
						} else if (numberOfBlocks == 16) {
								positions [0] = new Vector2 (1.5f, 0);
								positions [1] = new Vector2 (2.5f, 0.5f);
								positions [2] = new Vector2 (3.5f, 1);
								positions [3] = new Vector2 (4.5f, 1.5f);
								positions [4] = new Vector2 (1, 1);
								positions [5] = new Vector2 (2f, 1.5f);
								positions [6] = new Vector2 (3, 2);
								positions [7] = new Vector2 (4, 2.5f);
								positions [8] = new Vector2 (0.5f, 2);
								positions [9] = new Vector2 (1.5f , 2.5f);
								positions [10] = new Vector2 (2.5f, 3);
								positions [11] = new Vector2 (3.5f, 3.5f);
								positions [12] = new Vector2 (0f, 3);
								positions [13] = new Vector2 (1, 3.5f);
								positions [14] = new Vector2 (2f, 4);
								positions [15] = new Vector2 (3, 4.5f);
						} else if (numberOfBlocks == 24) {
								positions [0] = new Vector2 (2, 0);
								positions [1] = new Vector2 (3, 0.5f);
								positions [2] = new Vector2 (4f, 1);
								positions [3] = new Vector2 (5f, 1.5f);
								positions [4] = new Vector2 (6f, 2);
								positions [5] = new Vector2 (1.5f, 1);
								positions [6] = new Vector2 (2.5f, 1.5f);
								positions [7] = new Vector2 (3.5f, 2);
								positions [8] = new Vector2 (4.5f, 2.5f);
								positions [9] = new Vector2 (5.5f, 3);
								positions [10] = new Vector2 (1, 2);
								positions [11] = new Vector2 (2, 2.5f);
								positions [12] = new Vector2 (4, 3.5f);
								positions [13] = new Vector2 (5, 4);
								positions [14] = new Vector2 (0.5f, 3);
								positions [15] = new Vector2 (1.5f, 3.5f);
								positions [16] = new Vector2 (2.5f, 4);
								positions [17] = new Vector2 (3.5f, 4.5f);
								positions [18] = new Vector2 (4.5f, 5);
								positions [19] = new Vector2 (0, 4);
								positions [20] = new Vector2 (1, 4.5f);
								positions [21] = new Vector2 (2f, 5);
								positions [22] = new Vector2 (3, 5.5f);
								positions [23] = new Vector2 (4, 6);
						}
				}

		return positions;
	}

	/// <summary>
	/// Bounding box of a shape in cells: the largest x and the largest y, each plus one, since the
	/// tables start at 0. The 10-block z table gives { 4, 4 }. UpdateGrid turns these into ow and
	/// oh the same way it does for width and height.
	/// </summary>
	private float[] GetShapeSize(int numberOfBlocks, BlockPairsLevel.Shape shape)
	{
		Vector2[] positions = GetPositionsInShape (numberOfBlocks, shape);
		
		float widest = 0;
		float tallest = 0;
		for (int i = 0; i < positions.Length; i++) {
			if (positions [i].x > widest) {
				widest = positions [i].x;
			}
			if (positions [i].y > tallest){
				tallest = positions[i].y;
			}
		}

		return new float[] { widest + 1, tallest + 1 };
	}
}
}
