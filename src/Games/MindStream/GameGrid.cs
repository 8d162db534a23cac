/*
 * Runs one board of a path-connecting puzzle in Unity. It lays out a pool of GameBlock quads from
 * an MSGrid model and turns press, drag and release on those blocks into a path for one
 * color-and-shape pair, keeping the model (cLevel) and the drawn quads in step. StartWalk opens,
 * resumes or cuts a path; PathWalk extends or backtracks it one cell or one straight run at a
 * time; StopWalk commits it when it ends on the matching second source, and otherwise leaves it
 * for the next press. Extending or cutting a path calls RedrawPath, which rebuilds segment quads,
 * corner quads and an arrow head. These quads are found again by names built from the pair, so
 * path_color and path_shape decide what each redraw and removal touches. The static
 * masterGameParent must be set before Awake, and UpdateGrid must run before any walk, removal or
 * export call.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Games.MindStream
{
	/// <summary>
	/// Every quad it creates is parented under masterGameParent, so that static must already point
	/// at a live object when this component wakes.
	/// </summary>
	public class GameGrid : MonoBehaviour {

	    /// <summary>
	    /// Set in StopWalk from IsLevelComplete right after a pair is connected; it decides whether
	    /// the score is computed.
	    /// </summary>
	    private bool levelFinished = false;
		/// <summary>
		/// One-shot guard for the "all connected but blanks remain" toast. UpdateGrid resets it, so
		/// the toast appears at most once per loaded level.
		/// </summary>
		private bool toastHasBeenShown = false;
		/// <summary>
		/// Straight-line texture loaded in Start and applied to every segment quad in RedrawPath.
		/// </summary>
		private Texture2D whiteLine;

		/// <summary>
		/// The level model that every rule check reads and writes. It is null until UpdateGrid
		/// assigns it.
		/// </summary>
		private MSGrid cLevel;
		/// <summary>
		/// Pool of cell blocks that only ever grows. After UpdateGrid the first
		/// Map_width*Map_height entries are laid out row by row, so cell (x,y) is quads[x +
		/// Map_width*y]. Loops over the list also visit any extra pooled blocks.
		/// </summary>
		public List<GameBlock> quads;

		public GameManager myGM;

		public GameObject gridHolder;
		public GameObject gridBackground;
		public GameObject gridBackgroundLight;
		/// <summary>
		/// True from an accepted press in StartWalk until StopWalk. PathWalk ignores drags while it
		/// is false.
		/// </summary>
		private bool walking = false;

		/// <summary>
		/// Cells of the path being drawn, in order from the source it started on. StopWalk sets it
		/// to null after a connection, or leaves it empty after a press that drew no path.
		/// </summary>
		public List<GameBlock> path   = null;
		/// <summary>
		/// Pair of the current path. It is baked into the names of segment and turn quads, which is
		/// how they are found later.
		/// </summary>
		public PositionColor   path_color = PositionColor.None;
		public PositionShape   path_shape = PositionShape.None;

		/// <summary>
		/// Straight segment quads named "&lt;color&gt;_&lt;shape&gt;_path". The list is null until
		/// UpdateGrid creates it.
		/// </summary>
		private List<GameObject> path_renderers = null;
		/// <summary>
		/// Corner quads named "Round_corner_&lt;color&gt;_&lt;shape&gt;"; RemoveTurns matches on
		/// that name.
		/// </summary>
		private List<GameObject> path_turns;

		/// <summary>
		/// Count of model cells erased when a path was restarted or overwritten. StopWalk halves it
		/// and turns it into the win percentage.
		/// </summary>
		private int blocks_failed = 0;
		private int fails = 0;
		/// <summary>
		/// World size of one cell, derived from the board width and Map_width in UpdateGrid; all
		/// path quads scale from it.
		/// </summary>
		private float tile_size = 0.0f;

		/// <summary>
		/// Arrow quad drawn on the last cell of the current path. UpdateGrid creates it once and
		/// reuses it across levels.
		/// </summary>
		public GameObject path_head = null;
		public bool paused;
		private GameObject toastMessagePrefab;
		/// <summary>
		/// Shared parent for the background, the cells, the path quads, the turns and the head.
		/// BlockFactory also copies it into GameBlock.masterGameParent.
		/// </summary>
		public static GameObject masterGameParent;

		/// <summary>
		/// Creates the board background quad under masterGameParent. UpdateGrid later scales and
		/// places it.
		/// </summary>
		public void Awake() {
			quads = new List<GameBlock>();
			path_turns = new List<GameObject>();
			gridBackground = GameObject.CreatePrimitive(PrimitiveType.Quad);
			gridBackground.name = "GridBackground";
			gridBackground.transform.SetParent(masterGameParent.transform);
			gridBackground.GetComponent<Renderer>().material = new Material(GameBase.Instance.unlitTransparentShader);
			Material gridBackgroundMaterial = gridBackground.GetComponent<Renderer>().material;
			gridBackgroundMaterial.mainTexture = Resources.Load<Texture2D>("Games/MindStream/Textures/board");;
			gridBackgroundMaterial.color = Color.white;
		}
		
		// Use this for initialization
		public void Start () {

			// Resources.Load returns null if the path does not resolve; segments then get a null
			// texture.
			whiteLine = Resources.Load("Games/MindStream/Materials/018-straight_line") as Texture2D;
			toastMessagePrefab = (GameObject)Resources.LoadAsync("Prefabs/GUI Elements/ToastMessage").asset;
		}

		/// <summary>
		/// Picks the tint of a path quad from the pair stored in the block's color_fill_path. Only
		/// the listed color/shape combinations get a color, for example Blue+Star gives RGB
		/// 232,221,20. Every other pair falls back to black. A null block returns before the
		/// material is touched.
		/// </summary>
		private void SetMaterialColor(Material mat, GameBlock gb) {

			// Black stays in place for any pair that none of the branches below names.
			Color color = Color.black;

			if (gb == null) {

				return;
			}

			if (gb.color_fill_path.color == PositionColor.Blue && gb.color_fill_path.shape == PositionShape.Square) {
				
				color = SolriVioUtility.ConvertColor(135,196,234);
			} else {
				if (gb.color_fill_path.color == PositionColor.Blue && gb.color_fill_path.shape == PositionShape.Star) {
					
					color = SolriVioUtility.ConvertColor(232,221,20);
				} else {
					if (gb.color_fill_path.color == PositionColor.Blue && gb.color_fill_path.shape == PositionShape.Circle) {
						
						color = SolriVioUtility.ConvertColor(66,147,197);
					} else {
						if (gb.color_fill_path.color == PositionColor.Green && gb.color_fill_path.shape == PositionShape.Circle) {
							
							color = SolriVioUtility.ConvertColor(54,168,30);
						} else {
							if (gb.color_fill_path.color == PositionColor.Green && gb.color_fill_path.shape == PositionShape.Hexagon) {
								
								color = SolriVioUtility.ConvertColor(169,215,42);
							} else {
								// 238,105,105, hexagon magenta # EE6969
								if (gb.color_fill_path.color == PositionColor.Magenta && gb.color_fill_path.shape == PositionShape.Hexagon) {
									
									color = SolriVioUtility.ConvertColor(238,105,105);
								} else {
									// 197,45,45, square magenta # C52D2D
									if (gb.color_fill_path.color == PositionColor.Magenta && gb.color_fill_path.shape == PositionShape.Square) {
										
										color = SolriVioUtility.ConvertColor(197,45,45);
									} else {
										if (gb.color_fill_path.color == PositionColor.Orange && gb.color_fill_path.shape == PositionShape.Circle) {
											
											color = SolriVioUtility.ConvertColor(228,119,19);
										} else {
											// 242,171,106 pentagon orange  # F2AB6A
											if (gb.color_fill_path.color == PositionColor.Orange && gb.color_fill_path.shape == PositionShape.Pentagon) {

												color = SolriVioUtility.ConvertColor(242, 171, 106);
											} else {
												if (gb.color_fill_path.color == PositionColor.Purple && gb.color_fill_path.shape == PositionShape.Star) {

													color = SolriVioUtility.ConvertColor(163, 65, 200);
												}
												else {
													// 208,120,241 pentagon purple # D078F1
													if (gb.color_fill_path.color == PositionColor.Purple &&
														gb.color_fill_path.shape == PositionShape.Pentagon) {

														color = SolriVioUtility.ConvertColor(208, 120, 241);
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// Assigned with the material's existing alpha replaced by the opaque value from
			// ConvertColor or black.
			mat.color = color;
		}


		/// <summary>
		/// Colors a material from a color alone, at 25% opacity. Blue depends on the
		/// MCP.appTypeVanity string: "1", "4" and "5" pick their own colors, and anything else uses
		/// color_primary.
		/// </summary>
		private void SetMaterialColor(Material mat, PositionColor col) {
			
			// Black covers None and any value without a case. Because alpha is set afterwards, it
			// is also drawn at 25%.
			Color color = Color.black;
			switch (col) {
			case PositionColor.Blue:
				switch (MCP.appTypeVanity) {
				case "1":
					color = Color.green;
					break;
				case "4":
					color = Color.blue;
					break;
				case "5":
					color = SolriVioUtility.color_extra;
					break;
				default:
					color = SolriVioUtility.color_primary;
					break;
				}
				
				break;
				case PositionColor.Green:
					color = Color.green;
					break;
				case PositionColor.Red:
					color = Color.red;
					break;
				case PositionColor.Yellow:
					color = Color.yellow;
					break;
				case PositionColor.Magenta:
					color = SolriVioUtility.color_greyDark;
					break;
				case PositionColor.Black:
					color = Color.black;
					break;
				case PositionColor.Gray:
					color = Color.gray;
					break;
				case PositionColor.Cyan:
					color = Color.cyan;
					break;
				case PositionColor.Orange:
					color = SolriVioUtility.color_secondaryDark;
					break;
				case PositionColor.Purple:
					color = Color.cyan;
					break;
				case PositionColor.Brown:
					// 130, 95, 0
					color = new Color(0.50980395f,0.37254903f, 0.0f);
					break;
			}

			// Applied after the switch, so every case, including the default black, ends up
			// translucent.
			color.a = 0.25f;

			mat.color = color;
			
		}

		/// <summary>
		/// Lays out a new level. It resets the per-level counters, sizes the cells from the map
		/// width, grows the block pool if needed, places and configures each cell from the map, and
		/// stores the map as cLevel. It also empties the path quads and hides the head. Call it
		/// before any input or export method.
		/// </summary>
		public void UpdateGrid(MSGrid grid_map) {

			toastHasBeenShown = false;

			blocks_failed = 0;
			fails = 0;

			float MIN_BOARD_WIDTH = 6f;
			float MIN_BOARD_HEIGHT = 6f;

			float board_width = MIN_BOARD_WIDTH;
			float board_height = MIN_BOARD_HEIGHT;

			// Cells are sized from the width only. Rows use the same tile_size, so a map taller
			// than it is wide extends past the 6-unit board.
			this.tile_size = Constants.GetTileSizeByWidth (MIN_BOARD_WIDTH, grid_map.Map_width);

			// A 0.36 margin is kept out of the 6-unit board, so cells are centred in 5.64 units.
			float quads_grid_width = (board_width - 0.36f);
			float quads_grid_height = (board_height - 0.36f);

			gridBackground.gameObject.SetActive (true);

			gridBackground.transform.SetParent (masterGameParent.transform);
			// The background is drawn 10% larger than the board (6.6 units square) so it frames
			// the cells.
			gridBackground.transform.localScale = new Vector3(MIN_BOARD_WIDTH * 1.1f, MIN_BOARD_HEIGHT * 1.1f);
			// The world position is set first. The local position is then raised by 0.5 to match
			// the 0.5 shift applied to every cell, and pushed to z 1 so it sits behind cells at z
			// 0.
			gridBackground.transform.position = new Vector3 (0, 0, 0.2f);
			gridBackground.transform.localPosition = new Vector3(gridBackground.transform.localPosition.x, gridBackground.transform.localPosition.y + 0.5f, 1.0f);
			gridBackground.name = "grid_background";

			int total_count = grid_map.Map_width * grid_map.Map_height;

			// The pool grows only by the shortfall. Blocks left from a larger earlier map are kept
			// and simply not addressed by this layout.
			if (total_count > quads.Count) {
				BlockFactory (total_count - quads.Count);
			}
			


			// Row-major fill order. PathWalk depends on it when it indexes quads by x +
			// Map_width*y.
			int index = 0;
			for (int y = 0; y < grid_map.Map_height; y++) {
				for (int x = 0; x < grid_map.Map_width; x++) {

					GameBlock grid_quad = quads [index++];
					MapPosition c_pos = grid_map.GetPosition (x, y);
					
					
					// Centre of cell x, with row 0 at the top and y growing downward. With
					// tile_size 1, cell (0,0) gets x = -2.82 + 0.5 = -2.32 and y = 2.82 - 0.5 =
					// 2.32, which the 0.5 lift below turns into 2.82.
					float pos_x = x * tile_size - (quads_grid_width / 2) + (tile_size / 2);
					float pos_y = -1 * y * tile_size + (quads_grid_height / 2) - (tile_size / 2);
					
					grid_quad.grid_x = x;
					grid_quad.grid_y = y;
					grid_quad.transform.localPosition = new Vector3(pos_x, pos_y + 0.5f, 0f);
					
					grid_quad.gameObject.SetActive (true); 
					
					grid_quad.transform.localScale = new Vector2(tile_size, tile_size);
					
					// Sources start unconnected so that their wobble can be switched on by Resume
					// or after a path is removed.
					if (c_pos.Type == PositionType.ColorSource) {
						grid_quad.SetColorSource (true, c_pos.Color, c_pos.Shape);
						grid_quad.isConnected = false;
					} else {
						grid_quad.SetColorSource(false, PositionColor.None, PositionShape.None);
					}
					
					grid_quad.myGrid = this;
					// Clears any background tint left from the previous level on this pooled
					// block.
					grid_quad.SetColorBackground(PositionColor.None);
				}
			}
			
			this.cLevel = grid_map;
			// A fresh list is created before RemoveAllPaths, so that call finds no segment quads
			// to destroy and only clears turns and cell tints.
			path_renderers = new List<GameObject> ();
			
			RemoveAllPaths ();
			
			
			
			// The head is built only once. Its collider is disabled so it takes no hits meant for
			// the cells beneath it.
			if (path_head == null) {
				path_head = GameObject.CreatePrimitive (PrimitiveType.Quad);
				path_head.name = "PathHead";
				path_head.GetComponent<MeshCollider> ().enabled = false;
				path_head.transform.SetParent (masterGameParent.transform);
			}
			
			path_head.transform.localScale = new Vector3 (tile_size, tile_size);
			// The head stays hidden until RedrawPath or PathWalk shows it for a path of more than
			// one cell.
			path_head.SetActive (false);
		}

		/// <summary>
		/// Turns the wobble back on only for sources still unconnected, because
		/// AddColorSourceWobble skips connected ones.
		/// </summary>
		public void Resume(){
			paused = false;
			foreach( GameBlock item in quads){
				if(item.IsColorSource()){
					AddColorSourceWobble(item);
				}
			}
		}
		/// <summary>
		/// Stops the wobble on every source, connected or not.
		/// </summary>
		public void Pause(){
			paused = true;
			foreach( GameBlock item in quads){
				if(item.IsColorSource()){
					RemoveColorSourceWobble(item);
				}
			}
		}

		/// <summary>
		/// Resets only the visuals of the block at (posx,posy). The cLevel model is left unchanged.
		/// </summary>
		public void BlankGridElement(int posx, int posy){

			foreach (GameBlock b in quads) {

				if (b.grid_x == posx && b.grid_y == posy) {

					b.UpdateVisuals(global::PositionColor.None, PositionType.Blank);
				}
			}
		}

		/// <summary>
		/// Handles a press on a block. If an unfinished path from an earlier drag still exists, the
		/// press either erases it (on any source or on a fill of another pair), resumes it (on its
		/// last cell), or cuts it back to the pressed fill. With no such path, a press on a fill or
		/// source erases that pair's drawn path and fills. Finally a press on a source starts a new
		/// path from that block.
		/// </summary>
		public void StartWalk(GameBlock block) {
			myGM.SoundSelectLine();
			

			MapPosition pos = cLevel.GetPosition (block.grid_x, block.grid_y);

			if (path != null && path.Count > 0) {

				// user has started again
				MapPosition last_pos = cLevel.GetPosition (path [0].grid_x, path [0].grid_y);

				// walk into another endpoint
				if (pos.Type == PositionType.ColorSource || (pos.Type == PositionType.ColorFill && (pos.Color != last_pos.Color || pos.Shape != last_pos.Shape))) {
				
					// clear the previous path
					RemovePath (pos.Color, pos.Shape);
					// RemoveAllFillsWithColorAndShape returns how many cells it erased; these add
					// to the penalty used for scoring.
					blocks_failed += cLevel.RemoveAllFillsWithColorAndShape (pos.Color, pos.Shape);

					RemovePath (last_pos.Color, last_pos.Shape);

					// The model is cleared from the path's cells before the list is emptied,
					// because ClearGridPath needs the blocks to find the cells.
					cLevel.ClearGridPath (path);
					path.Clear ();
					blocks_failed += cLevel.RemoveAllFillsWithColorAndShape (last_pos.Color, last_pos.Shape);

					fails++;

					// no movement
				} else if (pos.Type == PositionType.ColorFill && pos.PosX == path [path.Count - 1].grid_x && pos.PosY == path [path.Count - 1].grid_y) {
				
					// Pressing the last cell of the pending path simply lets dragging continue
					// from there.
					walking = true;
				} else {
					// it would be a fill
					if (pos.Type == PositionType.ColorFill) {
						// Index of the pressed cell in the path; 0 means it was not found after
						// the start. Once it is found, every later cell is blanked in the model.
						// For a path [S,a,b,c,d] with b pressed, this gives 2: c and d are
						// blanked, and RemoveRange(3, 2) leaves [S,a,b].
						int pad_to_remove = 0;
                        for (int c = 1; c < path.Count; c++)
						{

							MapPosition l = cLevel.GetPosition(path[c].grid_x, path[c].grid_y);
							if (l.PosX == pos.PosX && l.PosY == pos.PosY)
							{
								pad_to_remove = c;
							}
							else if (pad_to_remove > 0)
							{
								cLevel.SetPosition(l.PosX, l.PosY, PositionType.Blank, PositionColor.None, PositionShape.None);
							}
						}
						
						if (pad_to_remove > 0) {
							path.RemoveRange (pad_to_remove + 1, path.Count - 1 - pad_to_remove);
							RedrawPath ();
						}

						// Walking resumes even when the pressed fill was not in the path, in which
						// case the path stays as it was.
						walking = true;
					}
				}
			} else {
				
				// it would be a fill
				if (pos.Type == PositionType.ColorFill || pos.Type == PositionType.ColorSource) {

					
					RemovePath (pos.Color, pos.Shape);
					// Only a restart that actually erased cells counts as a fail; pressing a
					// source with no drawn path costs nothing.
					int to_remove =  cLevel.RemoveAllFillsWithColorAndShape(pos.Color, pos.Shape);
					blocks_failed += to_remove;
					if (to_remove > 0) {
						fails++;
					}
				}
			}
			
			
			
			// A press on a source always replaces the path with a new one that holds just this
			// block and takes its pair, whatever the branches above did.
			if (pos.Type == PositionType.ColorSource) {
				walking = true;
				
				this.path = new List<GameBlock> {block};
				path_color = pos.Color;
				path_shape = pos.Shape;

				// The block records the path pair so that SetMaterialColor and RemovePath can
				// recognise it later.
				block.color_fill_path = new ColorShapePair(path_color, path_shape);
			}
		}

		/// <summary>
		/// Handles the pointer entering a block during a drag. Entering an earlier cell of the path
		/// cuts the path back to that cell. Entering a blank cell, or the matching source, next to
		/// the last cell adds it. A straight jump of several cells adds blank cells from the last
		/// cell toward the target, stopping at the first non-blank one. The head's visibility is
		/// then reset from the new last cell.
		/// </summary>
		public void PathWalk(GameBlock block) {
			if (walking) {
				// minimum rules:
				// it must be a colorsource
				// only empty spaces are allowed
				// path must be adjacent to previous path
				// no crossing lines
				
				MapPosition current_pos = cLevel.GetPosition (block.grid_x, block.grid_y);
				GameBlock prev_block = path[path.Count - 1];
				MapPosition prev_pos = cLevel.GetPosition (prev_block.grid_x, prev_block.grid_y);
				
				
				// remove path if its the same
				if (current_pos.Type != PositionType.Blank && current_pos.Color == this.path_color && current_pos.Shape == this.path_shape) {
					
					// When the block is not in the path, the loop ends with path_index equal to
					// path.Count. The cut below is then skipped and the normal extension rules
					// apply.
					int path_index = 0;
					
					for(path_index = 0; path_index < path.Count; path_index++) {
						if (path[path_index] == block) {
							break;
						}
					}  
					
					if (path_index < path.Count - 1) {
						
						for(int c_index = path_index + 1; c_index < path.Count; c_index++) {
							
							MapPosition remove_pos = cLevel.GetPosition (path[c_index].grid_x, path[c_index].grid_y);
							
							// Sources inside the cut tail keep their model state; only fills are
							// blanked.
							if (remove_pos.Type != PositionType.ColorSource) {
								cLevel.SetPosition (remove_pos.PosX, remove_pos.PosY, PositionType.Blank, PositionColor.None, PositionShape.None);
							}
							
						}
						
						path.RemoveRange(path_index + 1, path.Count - path_index - 1);
						this.RedrawPath();
						
						
						return;
					} 
					
				}
				
				// it can override a color source
				if ((current_pos.Type == PositionType.Blank) || (current_pos.Type == PositionType.ColorSource && current_pos.Color == this.path_color && current_pos.Shape == this.path_shape)) {
					
					// dont allow going over color sources
					if (prev_pos.Type == PositionType.ColorSource && prev_pos.Color == this.path_color && prev_pos.Shape == this.path_shape && path.Count > 1) {
						return;
					}
					
					//find if (X or Y) difference is 1
					int dif_x = Mathf.Abs(current_pos.PosX - prev_block.grid_x);
					int dif_y = Mathf.Abs (current_pos.PosY - prev_block.grid_y);
					
					// An orthogonal neighbour: exactly one of the two differences is 1 and the
					// other is 0. Diagonal moves give 2 and are ignored here.
					if (dif_x + dif_y == 1) {
						
						
						path.Add (block);
						
						block.color_fill_path = new ColorShapePair(path_color, path_shape);				
						
						PositionType type = PositionType.ColorFill;
						
						if (current_pos.Type == PositionType.ColorSource) {
							type = PositionType.ColorSource;
						}
						cLevel.SetPosition (current_pos.PosX, current_pos.PosY, type,  this.path_color, this.path_shape);
						this.RedrawPath();
					}
					
					// A vertical jump is filled one cell at a time. (current - prev)/dif_y is +1
					// or -1, so going from y 2 to y 5 checks y 3, 4 and 5 in turn. A filled cell
					// at y 4 stops the run after y 3. Because a source is not Blank, a jump never
					// lands on one.
					if (dif_x == 0 && dif_y > 1) {
						// check if block is filled!
						for(int c = 1; c <= dif_y; c++) {
							MapPosition next_pos = cLevel.GetPosition (prev_block.grid_x, prev_block.grid_y + (current_pos.PosY-prev_block.grid_y)/dif_y*c); // check empty position
							if (next_pos.Type == PositionType.Blank) {
								// Relies on the row-major layout from UpdateGrid to map grid
								// coordinates back to the pooled block.
								GameBlock  next_game_cell = quads [next_pos.PosX + cLevel.Map_width * next_pos.PosY ];
								path.Add (next_game_cell);
								
								next_game_cell.color_fill_path = new ColorShapePair(path_color, path_shape);				
								
								PositionType type = PositionType.ColorFill;
								
								if (next_pos.Type == PositionType.ColorSource) {
									type = PositionType.ColorSource;
								}
								cLevel.SetPosition (next_pos.PosX, next_pos.PosY, type,  this.path_color, this.path_shape);
								this.RedrawPath();
							} else {
								break;
							}
						}
					}
					// Horizontal counterpart of the vertical jump, stepping by +1 or -1 in x.
					if (dif_y == 0 && dif_x > 1) {
						//check blank path to previous cell
						for(int c = 1; c <= dif_x; c++) {
							MapPosition next_pos = cLevel.GetPosition (prev_block.grid_x + (current_pos.PosX-prev_block.grid_x)/dif_x*c, prev_block.grid_y); // check empty position
							if (next_pos.Type == PositionType.Blank) {
								GameBlock  next_game_cell = quads [next_pos.PosX + cLevel.Map_width * next_pos.PosY ];
								path.Add (next_game_cell);
								
								next_game_cell.color_fill_path = new ColorShapePair(path_color, path_shape);				
								
								PositionType type = PositionType.ColorFill;
								
								if (next_pos.Type == PositionType.ColorSource) {
									type = PositionType.ColorSource;
								}
								cLevel.SetPosition (next_pos.PosX, next_pos.PosY, type,  this.path_color, this.path_shape);
								this.RedrawPath();
							} else {
								break;
							}
						}
					}
				}
				
				// Re-read after any extension so the head check uses the path's new last cell.
				prev_block = path[path.Count - 1];
				prev_pos = cLevel.GetPosition (prev_block.grid_x, prev_block.grid_y);
				
				
				
				// RedrawPath always shows the head, so this check runs after it. It hides the head
				// again when the path is a single cell or already ends on the matching source.
				if (path.Count > 1) {
					if ((prev_pos.Type != PositionType.ColorSource || prev_pos.Color != this.path_color || prev_pos.Shape != this.path_shape)) {
						path_head.SetActive (true);
					} else {
						path_head.SetActive (false);
					}
				} else {
					path_head.SetActive (false);
				}
			}
		}
		
		/// <summary>
		/// True when any of the four orthogonal neighbours inside the map has the same Color as
		/// pos. Shape is not compared.
		/// </summary>
		private bool HasAdjacentPoint(MapPosition pos) {
			// check all connected (Up Right Down Left)
			// x-1 
			if (pos.PosX > 0 && cLevel.GetPosition (pos.PosX - 1, pos.PosY).Color == pos.Color) {
				return true;
			}
			
			if (pos.PosY > 0 && cLevel.GetPosition (pos.PosX, pos.PosY - 1 ).Color == pos.Color) {
				return true;
			}
			
			if (pos.PosX < cLevel.Map_width - 1 && cLevel.GetPosition (pos.PosX + 1, pos.PosY ).Color == pos.Color) {
				return true;
			}
			
			if (pos.PosY < cLevel.Map_height - 1 && cLevel.GetPosition (pos.PosX , pos.PosY + 1).Color == pos.Color) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Only checks that each endpoint has at least one same-colored neighbour; it does not
		/// trace a route between the two. Two sources that each touch any cell of their color pass.
		/// </summary>
		public bool PathBetweenPoints(MapPosition firstPos, MapPosition lastPos) {
			bool firstOk = HasAdjacentPoint (firstPos);
			bool lastOk = HasAdjacentPoint (lastPos);
			if(firstOk && lastOk) {
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Returns true only when every pair with sources passes PathBetweenPoints and the model
		/// has no blank cells. If all pairs pass but blanks remain, it shows the hint toast once
		/// per level and returns false. It always returns false while the GameManager on the main
		/// camera is in the level editor state.
		/// </summary>
		public bool IsLevelComplete() {

			// If we are testing through the level editor we don't need to evaluate the game
			if (Camera.main.GetComponent<GameManager>().gameState == GS.LevelEditor) {
				return false;
			}

			List<MapPosition> positions = new List<MapPosition>();
			// The colour loop is exclusive at Brown, which no pair uses. Each pair is assumed to have
			// exactly two sources when any are present.
			for (int c = (int)PositionColor.Blue; c < (int)PositionColor.Brown; c++) { // color
				for (int s = (int)PositionShape.Circle; s < (int)PositionShape.None; s++) { // shape
					positions = cLevel.GetColorSourceByColor ((PositionColor)c, (PositionShape) s);
					if (positions != null && positions.Count > 0) {
						
						if ( !PathBetweenPoints (positions [0], positions [1])) {
							
							return false;
						}
					}
				}
			}
			// Reached only when every present pair passed the neighbour check.
			if (!cLevel.HasBlanks ()) {
				return true;
			}
			if (!toastHasBeenShown)
			{
				toastHasBeenShown = true;
				GameObject toast = UnityEngine.Object.Instantiate(toastMessagePrefab, myGM.localCanvas.transform);
				toast.GetComponent<RectTransform>().localPosition = new Vector3(0f,265f, 0f);
				StartCoroutine(toast.GetComponent<ToastMessage>().SetMessage(MCP.Text("games_toast_game02_test01"), string.Empty));
				toast.GetComponent<ToastMessage>().Appear();
				Debug.LogWarning("AllConnected");
			}
			return false;
		}
		
		/// <summary>
		/// Waits one frame and then plays the line-complete sound, but only when the level is not
		/// complete. This call to IsLevelComplete can also raise the toast if it has not been shown
		/// yet.
		/// </summary>
		IEnumerator DoPathAnimation (List<GameBlock> path) {
			yield return null;

			if (!IsLevelComplete()) {
				myGM.SoundLineComplete ();
			}
			
		}
		
		/// <summary>
		/// Handles release. A path of fewer than two cells is wiped from the model and the view. A
		/// path that ends on a different source with the same pair is committed: both sources stop
		/// wobbling, completion and score are evaluated, the cells are tinted, and path is reset to
		/// null. Any other path is kept, with its quads, for StartWalk to resume, cut or erase.
		/// </summary>
		public void StopWalk(GameBlock block) {
			
			walking = false;
			
			
			if (path == null || path.Count < 2) {
				RemovePath (path_color, path_shape);
				
				if (path != null) {
					// path is left as an empty list rather than null, so the next StartWalk takes
					// its no-path branch.
					cLevel.ClearGridPath(path);
					path.Clear ();
				}
				path_head.SetActive (false);
				
				return;
			}
			GameBlock start_path = path [0];
			GameBlock end_path = path [path.Count - 1];
			
			MapPosition start_pos = cLevel.GetPosition (start_path.grid_x, start_path.grid_y);
			MapPosition end_pos = cLevel.GetPosition (end_path.grid_x, end_path.grid_y);
			
			// The path counts as connected only when its last cell is a source with the path's
			// pair whose MapPosition differs from the start's, so returning to the starting source
			// does not count.
			if (end_pos != start_pos && end_pos.Type == PositionType.ColorSource && end_pos.Color == path_color && end_pos.Shape == path_shape) {
				
				// The wobble is disabled only on sources that carry a MonsterWobble. isConnected
				// is set only in that case too, and Resume and AddColorSourceWobble read it later.
				MonsterWobble mw = start_path.colorSource.GetComponent<MonsterWobble>();
				if (mw != null) {
					start_path.isConnected = true;
					mw.enabled = false;
				}

				mw = end_path.colorSource.GetComponent<MonsterWobble>();
				if (mw != null) {
					end_path.isConnected = true;
					mw.enabled = false;
				}

				
				levelFinished = IsLevelComplete();

				StartCoroutine  (DoPathAnimation (path));
				
				if (levelFinished) {
					int total_count = cLevel.Map_width * cLevel.Map_height;
					// The penalty is halved before scoring. With 25 cells and blocks_failed 4, the
					// value becomes 2, giving 2/25 = 0.08 and "Win total percentage 92% GOOD".
					blocks_failed = blocks_failed / 2;
					float percentage = ((float)blocks_failed) / ((float)total_count);
                    
					Debug.Log ("Calling level finished.");
					
					// LevelComplete is called before GameManager.message is set, so it cannot read
					// the win text here.
					Camera.main.GetComponent<GameManager>().LevelComplete(); 
					GameManager.message = "Win total percentage " + ((1f - percentage) * 100).ToString() + "% " + GetLevelStatus(1f - percentage);
				}
				
				for (int c_path = 0; c_path < path.Count; c_path++) {
					
					path [c_path].SetColorBackground (path_color);
				}
				
				// The split result is only logged; the committed path keeps the segment quads
				// RedrawPath already made.
				List<List<GameBlock>> paths_to_decorate = QuadLineRenderer.SplitToStraigthLines(path);
				
				Debug.Log ("Paths to decorate :" + paths_to_decorate.Count);
				
				// Resetting the pair to None means later RedrawPath and GetCurrentPathRenderers
				// calls no longer match this path's "<color>_<shape>_path" quads, so they stay on
				// screen.
				path = null;
				path_color = PositionColor.None;
				path_shape = PositionShape.None;
				
			}
			
			if (path == null || path.Count == 0) {
				path_head.SetActive (false);
			}
		}

		/// <summary>
		/// Maps the kept fraction of cells to a label: exactly 1 gives PERFECT, above 0.8 GOOD,
		/// above 0.6 OKAY, and anything lower COMPLETE. For example, 0.7 gives OKAY.
		/// </summary>
		public string GetLevelStatus(float percent)
		{
			if (percent == 1)
				return "PERFECT";


			if (percent > 0.8f)
				return "GOOD";


			if (percent > 0.6)
				return "OKAY";

			Debug.Log("LevelComplete!");

			return "COMPLETE";

		}
		
		/// <summary>
		/// Rebuilds the visuals of the current path. It splits the path into straight runs, makes
		/// the number of segment quads for this pair equal to the number of runs, and recreates
		/// every corner between runs. Each run is then placed, sized, rotated and tinted, and the
		/// head is put on the path's last cell. It finds quads by path_color and path_shape, so it
		/// must run while those still name the path.
		/// </summary>
		public void RedrawPath() {
			
			List<List<GameBlock>> paths = QuadLineRenderer.SplitToStraigthLines (path);
			var current_path_renderers = GetCurrentPathRenderers ();
			
			// The difference in count creates or removes quads. With 3 runs and 2 existing quads,
			// one is created. A negative difference goes through RemovePath, which also resets
			// cell tints and source wobble for this pair.
			AddRemovePathRenderers (paths.Count - current_path_renderers.Count);
			
			// Fetched again because the previous call may have added or destroyed quads.
			current_path_renderers = GetCurrentPathRenderers ();
			// All turns of this pair are destroyed and recreated below, rather than reused.
			RemoveTurns (path_color, path_shape);
			
			for(int index_path = 0; index_path < paths.Count; index_path++) {
				
				var block_list = paths[index_path];
				var path_render = current_path_renderers[index_path];
				
				GameBlock block_start = block_list[0];
				GameBlock block_end = block_list[block_list.Count - 1];
				
				bool isHorizontal = block_start.grid_y == block_end.grid_y;
				
				float path_size = 0;
				
				// Adds half a tile for each end of the run that sits on a source, so the line
				// reaches into the source cell.
				var color_extra = (block_start.IsColorSource() ? tile_size / 2.0f : 0.0f) + (block_end.IsColorSource() ? tile_size / 2.0f : 0.0f);
				
				var x_dif = Mathf.Abs(block_start.grid_x - block_end.grid_x);
				var y_dif = Mathf.Abs(block_start.grid_y - block_end.grid_y);
				
				
				// Every run except the last gets a corner at its end cell. The corner's shape is
				// chosen from the run's first cell and the next run's last cell.
				var is_not_last = (paths.Count > 1 && index_path != paths.Count - 1);
				
				if (is_not_last) {
					
					
					var next_block_list = paths[index_path + 1];
					var next_block = next_block_list[next_block_list.Count - 1];
					
					CreateTurn (block_end, block_start, next_block);
				}
				
				if (isHorizontal && x_dif > 0) {
					
					
					var middlePointHorizontal = FindMiddlePointHorizontal(block_start.transform.localPosition, block_end.transform.localPosition);
					
					// Length in tiles between the end cells' edges plus source extras. For a run
					// from a source at x 0 to a fill at x 3 with tile_size 1, this gives 2 + 0.5 =
					// 2.5.
					path_size = ((x_dif - 1) * tile_size) + color_extra;
					
					
					// Shifts the centre a quarter tile toward each source end. In the 0 to 3
					// example the midpoint 1.5 moves to 1.25, so the 2.5-long line covers 0 to 2.5
					// and stops half a tile short of the end cell, where the turn or head is
					// drawn.
					float center_adjust_pos = 0.0f;
					
					
					if (block_start.IsColorSource() && IsLeft(block_start, block_end)) {
						
						center_adjust_pos -= tile_size / 4.0f;
						
					}
					if (block_start.IsColorSource() && !IsLeft(block_start, block_end)) {
						
						center_adjust_pos += tile_size / 4.0f;
						
					}
					
					if (block_end.IsColorSource() && IsLeft(block_end, block_start)) {
						
						center_adjust_pos -= tile_size / 4.0f;
						
					}
					if (block_end.IsColorSource() && !IsLeft(block_end, block_start)) {
						
						center_adjust_pos += tile_size / 4.0f;
						
					}
					
					path_render.transform.localScale = new Vector3 (path_size, tile_size);
					path_render.transform.localPosition = new Vector3 (middlePointHorizontal.x + center_adjust_pos, middlePointHorizontal.y, -0.15f);
					path_render.transform.localEulerAngles = Vector3.zero;
					path_render.GetComponent<Renderer> ().material.mainTexture = whiteLine;
					
					// A GetComponent call on a GameBlock returns that same component. The tint
					// comes from the run's first block's color_fill_path.
					GameBlock game_block = block_start.GetComponent<GameBlock>();
					
					SetMaterialColor( path_render.GetComponent<Renderer> ().material, game_block);
					
				}
				// Vertical runs use the same length and offset rules as horizontal ones. Because
				// row 0 is at the top, a source above the other end moves the centre up by a
				// quarter tile.
				if (isHorizontal == false && y_dif > 0) {
					
					// this is the vertical points
					var middlePointVertical = FindMiddlePointVertical (block_start.transform.localPosition, block_end.transform.localPosition);
					
					path_size = ((y_dif - 1) * tile_size) + color_extra;
					
					float center_adjust_pos = 0.0f;
					
					
					if (block_start.IsColorSource() && IsTop(block_start, block_end)) {
						
						center_adjust_pos += tile_size / 4.0f;
						
					}
					if (block_start.IsColorSource() && !IsTop(block_start, block_end)) {
						
						center_adjust_pos -= tile_size / 4.0f;
						
					}
					
					if (block_end.IsColorSource() && IsTop(block_end, block_start)) {
						
						center_adjust_pos += tile_size / 4.0f;
						
					}
					if (block_end.IsColorSource() && !IsTop(block_end, block_start)) {
						
						center_adjust_pos -= tile_size / 4.0f;
						
					}
					
					path_render.transform.localScale = new Vector3 (path_size, tile_size);
					// Vertical segments sit at z -1, closer than horizontal ones at -0.15, and are
					// rotated 90 degrees to turn the horizontal line texture upright.
					path_render.transform.localPosition = new Vector3 (middlePointVertical.x, middlePointVertical.y + center_adjust_pos, -1.0f);
					path_render.transform.localEulerAngles = new Vector3 (0.0f, 0.0f, 90.0f);
					path_render.GetComponent<Renderer> ().material.mainTexture = whiteLine;
					
					GameBlock game_block = block_start.GetComponent<GameBlock>();
					SetMaterialColor( path_render.GetComponent<Renderer> ().material, game_block);
				}
				
				// The head sits on the last run's end cell, one unit in front of it, and is
				// rotated to face the run's direction.
				if (index_path == paths.Count - 1) { // last
					
					
					ApplyHead(block_start, block_end);
					path_head.SetActive (true);
					path_head.transform.localPosition = block_end.transform.localPosition + new Vector3 (0.0f, 0.0f, -1.0f);
				}
			}
		}
		
		
		/// <summary>
		/// Strict comparison, so blocks in the same column return false.
		/// </summary>
		private bool IsLeft (GameBlock block_one, GameBlock block_two) {
			if (block_one.grid_x < block_two.grid_x) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Smaller grid_y means higher on screen, since UpdateGrid places row 0 at the top.
		/// </summary>
		private bool IsTop (GameBlock block_one, GameBlock block_two) {
			if (block_one.grid_y < block_two.grid_y) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Midpoint of the two positions in x and y. z is taken from the first point only.
		/// </summary>
		private Vector3 FindMiddlePointHorizontal(Vector3 point_one, Vector3 point_two) {
			
			
			
			float x_point = ((point_one.x + point_two.x) / 2.0f);
			float y_point = ((point_one.y + point_two.y) / 2.0f);
			float z_point = ((point_one.z));
			return new Vector3 (x_point, y_point, z_point);
		}
		
		
		/// <summary>
		/// Keeps the first point's x and averages only y, since both ends of a vertical run share a
		/// column.
		/// </summary>
		private Vector3 FindMiddlePointVertical(Vector3 point_one, Vector3 point_two) {
			
			float x_point = point_one.x;
			float y_point = (point_one.y / 2.0f + point_two.y / 2.0f);
			float z_point = point_one.z;
			
			return new Vector3 (x_point, y_point, z_point);
			
		}
		
		/// <summary>
		/// Retextures the head with the end-line texture and rotates it from where the run's start
		/// lies relative to its end: a start to the left keeps 0 degrees, above gives 270, to the
		/// right 180, and below 90. An "Undefined" result leaves the previous rotation. A new
		/// material is created on every call.
		/// </summary>
		private void ApplyHead(GameBlock start_path, GameBlock end_path) {
			var relative_position = CompareBlocks(start_path, end_path);
			// white to path
			path_head.GetComponent<Renderer>().material = new Material(GameBase.Instance.customUnlitColoredAlphaShader);
			Material pathRendererMaterial = path_head.GetComponent<Renderer>().material;
			pathRendererMaterial.mainTexture = Resources.Load<Texture2D>("Games/MindStream/Materials/020-end_line");
			switch (relative_position.ToUpper()) {
			case "TOP": 
				path_head.transform.localEulerAngles = new Vector3(0, 0, 270);
				break;
			case "RIGHT":
				path_head.transform.localEulerAngles = new Vector3(0, 0, 180);
				break;
			case "BOTTOM":
				path_head.transform.localEulerAngles = new Vector3(0, 0, 90);
				break;
			case "LEFT":
				path_head.transform.localEulerAngles = new Vector3(0, 0, 0);
				break;
			}
			SetMaterialColor( pathRendererMaterial, start_path.GetComponent<GameBlock>());
			
		}
		
		/// <summary>
		/// Builds a corner quad on the cell where two runs meet. Its rotation comes from the sides
		/// that the previous run's start and the next run's end lie on. Pairs not listed keep the
		/// new quad's zero rotation. The name encodes the current pair so that RemoveTurns can find
		/// it.
		/// </summary>
		private void CreateTurn(GameBlock block_for_turn, GameBlock start_curve_path, GameBlock end_curve_path) {
			var start_relative_position = CompareBlocks(start_curve_path, block_for_turn);
			var end_relative_position = CompareBlocks(end_curve_path, block_for_turn);
			string turn_name = "Round_corner_" + path_color + "_" + path_shape;
			
			string resource_file_name = "019-corner_line";
			
			
			GameObject turn_quad = GameObject.CreatePrimitive (PrimitiveType.Quad);
			turn_quad.name = "QuadTurn";
			switch (start_relative_position.ToUpper()) {
			case "TOP":
				
				if (end_relative_position.ToUpper() == "LEFT") {
					turn_quad.transform.localEulerAngles = Vector3.zero;
				} else {
					
					if (end_relative_position.ToUpper() == "RIGHT") {
						turn_quad.transform.localEulerAngles = new Vector3(0, 0, 270);
					}
					
				}
				break;
			case "BOTTOM": 
				if (end_relative_position.ToUpper() == "LEFT") {
					turn_quad.transform.localEulerAngles = new Vector3(0, 0, 90);
					
				} else {
					
					if (end_relative_position.ToUpper() == "RIGHT") {
						
						turn_quad.transform.localEulerAngles = new Vector3(0, 0, 180);
					}
					
				}
				break;
			case "LEFT":
				if (end_relative_position.ToUpper() == "TOP") {
					
					turn_quad.transform.localEulerAngles = Vector3.zero;
					
				} else {
					
					if (end_relative_position.ToUpper() == "BOTTOM") {
						
						turn_quad.transform.localEulerAngles = new Vector3(0, 00, 90);
					}
				}
				break;
			case "RIGHT":
				if (end_relative_position.ToUpper() == "TOP") {
					
					turn_quad.transform.localEulerAngles = new Vector3(0, 0, 270);
					
					
				} else {
					
					if (end_relative_position.ToUpper() == "BOTTOM") {
						
						turn_quad.transform.localEulerAngles = new Vector3(0, 00, 180);
						
					}
				}
				break;
			}
			
			// Scale and position are set while the quad has no parent. SetParent keeps the world
			// transform by default, so these values act in world space.
			Vector3 block_scale = block_for_turn.transform.localScale;
			turn_quad.transform.localScale = new Vector3(block_scale.x, block_scale.y, block_scale.z);
			turn_quad.name = turn_name;
			Vector3 position_for_turn = block_for_turn.transform.localPosition;
			turn_quad.transform.localPosition = new Vector3 (position_for_turn.x, position_for_turn.y, 84);
			
			turn_quad.transform.SetParent(masterGameParent.transform);
			
			path_turns.Add (turn_quad);
			
			
			turn_quad.GetComponent<Renderer> ().material = new Material(GameBase.Instance.customUnlitColoredAlphaShader);
			Material renderMaterial = turn_quad.GetComponent<Renderer>().material;
			
			
			
			renderMaterial.mainTexture = Resources.Load<Texture2D>("Games/MindStream/Materials/" + resource_file_name);

			SetMaterialColor(renderMaterial, block_for_turn.GetComponent<GameBlock>()); 
			
			turn_quad.GetComponent<MeshCollider> ().enabled = false;
		}
		
		/// <summary>
		/// Returns where one lies relative to two. Same column gives "Top" if one has the smaller
		/// y, otherwise "Bottom"; the same cell also yields "Bottom". Same row gives "Left" or
		/// "Right". Anything else gives "Undefined".
		/// </summary>
		private string CompareBlocks(GameBlock one, GameBlock two) {
			if (one.grid_x == two.grid_x) {
				if (one.grid_y < two.grid_y) {
					return "Top";
				} else {
					return "Bottom";
				}
				
			} else if (one.grid_y == two.grid_y) {
				if (one.grid_x < two.grid_x) {
					return "Left";
				} else {
					return "Right";
				}
			}
			return "Undefined";
		}
		
		
		/// <summary>
		/// Matching turns are collected first and destroyed afterwards, because removing from
		/// path_turns inside its own foreach would throw.
		/// </summary>
		public void RemoveTurns(PositionColor color, PositionShape shape) {
			List<GameObject> turn_renderers_remove = new List<GameObject> ();
			
			foreach (GameObject turn in path_turns) {
				if (turn.name == "Round_corner_" + color + "_" + shape) {
					turn_renderers_remove.Add (turn);
				}
			}
			
			foreach (GameObject remove_turn in turn_renderers_remove) {
				path_turns.Remove (remove_turn);
				UnityEngine.Object.Destroy (remove_turn);
			}
		}
		
		/// <summary>
		/// Positive count adds that many white segment quads named for the current pair. Negative
		/// count removes that many through RemovePath, with that method's side effects on cell
		/// tints and source wobble. Zero does nothing.
		/// </summary>
		public void AddRemovePathRenderers(int count) {
			
			if (count == 0) {
				return;
			}
			if (count > 0) {
				for(int index = 0; index < count; index++) {
					GameObject path_renderer = GameObject.CreatePrimitive (PrimitiveType.Quad);
					
					path_renderer.name = path_color + "_" +  path_shape + "_path";
					path_renderer.transform.localScale = new Vector3(tile_size, tile_size * 1.0f, 1.0f);
					path_renderer.transform.localPosition = new Vector3(0, 0, -1);
					
					path_renderer.transform.SetParent(masterGameParent.transform);
					
					
					path_renderer.GetComponent<Renderer>().material = new Material(GameBase.Instance.customUnlitColoredAlphaShader);
					path_renderer.GetComponent<Renderer>().material.SetColor ("_Color", Color.white);
					path_renderer.GetComponent<MeshCollider>().enabled = false;
					this.path_renderers.Add (path_renderer);
				}
			} else {
				RemovePath(path_color, path_shape, Mathf.Abs(count));
			}
		}
		
		/// <summary>
		/// Maps the current path color to an opaque RGB, with grey for None or any value without a
		/// case.
		/// </summary>
		private Color GetColorByCurrentPath() {
			
			switch (path_color) {
			case PositionColor.Blue:
				
				return new Color(103/255.0f, 191/255.0f, 244/255.0f);
				
			case PositionColor.Green:
				return new Color(141/255.0f, 222/255.0f, 54/255.0f);
				
			case PositionColor.Red:
				return Color.red;
				
			case PositionColor.Yellow:
				return Color.yellow;
			case PositionColor.Magenta:
				return new Color(245/255.0f, 54/255.0f, 132/255.0f);
				
			case PositionColor.Black:
				return Color.black;

			case PositionColor.Gray:
				return Color.gray;
				
			case PositionColor.Cyan:
				return Color.cyan;
				
			case PositionColor.Orange:
				return new Color(255/255.0f, 150/255.0f, 72/255.0f);

			case PositionColor.Purple:
				return new Color(185/255.0f, 63/255.0f, 199/255.0f);
				
			case PositionColor.Brown:
				return new Color(130/255.0f, 95/255.0f, 0/255.0f);
			default:
				return Color.grey;
			}
			
			 
		}
		
		/// <summary>
		/// Erases everything of the pair found in the model at this block: its drawn path, its
		/// fills, and, through RemoveBothSources, both of its sources.
		/// </summary>
		public void RemovePathAndSources(GameBlock gameBlock) {
			 
			MapPosition cPos = cLevel.GetPosition (gameBlock.grid_x, gameBlock.grid_y);
			
			RemovePath (cPos.Color, cPos.Shape);
			
			
			
			// Second we need to remove all things(shadows) 
			cLevel.RemoveAllFillsWithColorAndShape (cPos.Color, cPos.Shape);
			
			RemoveBothSources(gameBlock);
			
			// After RemoveBothSources has stripped the sources of this pair, this runs only if the
			// block still reports being a source.
			if (gameBlock.IsColorSource()) {
				gameBlock.isConnected = false;
				AddColorSourceWobble(gameBlock);
			}
			
		}
		// Ok we can clear the path on default
		// Now we need to remove all color sources
		public void RemoveBothSources(GameBlock gameBlock) {
			MapPosition cPos = cLevel.GetPosition (gameBlock.grid_x, gameBlock.grid_y);
			
			cLevel.RemoveAllFillsWithColorAndShape (cPos.Color, cPos.Shape);
			
			PositionColor color = PositionColor.None;
			PositionShape shape = PositionShape.None;
			
			if (gameBlock.IsColorSource()) {
				color = gameBlock.color_shape.color; shape = gameBlock.color_shape.shape;
				


				gameBlock.isConnected = false;
				AddColorSourceWobble(gameBlock);
			} else {
				color = gameBlock.color_fill_path.color; shape = gameBlock.color_fill_path.shape;
			}
			
			foreach (GameBlock b in quads) {
				
				// Blocks with no source have a null color_shape and are skipped before its fields
				// are read.
				if (b.color_shape == null) {
					continue;
				}
				
				if (b.color_shape.color == color && b.color_shape.shape == shape) {
					
					
					b.SetColorBackground(PositionColor.None);
					b.RemoveColorSource();
					MapPosition posOfB = cLevel.GetPosition(b.grid_x, b.grid_y);
					// The MapPosition from GetPosition is changed in place to mark the cell blank
					// in the model.
					posOfB.SetType(PositionType.Blank, PositionColor.None, PositionShape.None);
					b.color_fill_path = null;
					b.color_shape = null;
				}
			}
		}
		
		/// <summary>
		/// A block counts as empty unless its model cell is a fill or a source. If no pooled block
		/// has these coordinates, it also reports empty.
		/// </summary>
		public bool IsEmpty(GameBlock gameBlock) {
			foreach (GameBlock b in quads) {
				
				if (b.grid_x == gameBlock.grid_x && b.grid_y == gameBlock.grid_y) {
					
					MapPosition pos = cLevel.GetPosition(b.grid_x, b.grid_y);
					
					return (pos.Type != PositionType.ColorFill && pos.Type != PositionType.ColorSource);
				}
			}
			return true;
		}

		/// <summary>
		/// Only unconnected sources are set wobbling, so a connected pair keeps still after a
		/// Resume.
		/// </summary>
		private void AddColorSourceWobble(GameBlock source) {
			MonsterWobble mw1 = source.colorSource.GetComponent<MonsterWobble>();
			if (mw1 != null && !source.isConnected) {
				mw1.enabled = true;
			}
		}

		private void RemoveColorSourceWobble(GameBlock source) {
			MonsterWobble mw1 = source.colorSource.GetComponent<MonsterWobble>();
			if (mw1 != null) {
				mw1.enabled = false;
			}
		}
		
		/// <summary>
		/// Undraws a pair. It destroys its turns, resets the tint of every block whose fill path
		/// has the pair, marks those that are sources as unconnected and wobbling, and destroys
		/// segment quads with the pair's name. count 0 removes all matching quads; otherwise only
		/// the first count are removed. The model and the blocks' color_fill_path are left
		/// unchanged.
		/// </summary>
		public void RemovePath(PositionColor color, PositionShape shape, int count = 0) {
			
			RemoveTurns (color, shape);
			
			
			// A color source may be related to this path
			List<GameBlock> colorSourcesToCheck = new List<GameBlock>();

			foreach (GameBlock b in quads) {
				if (b.color_fill_path != null) {
					
					if (b.color_fill_path.color == color && b.color_fill_path.shape == shape) {
 						b.SetColorBackground(PositionColor.None);
						if (b.IsColorSource()) {
							colorSourcesToCheck.Add (b);
						}
					}
				}
			}

			foreach (GameBlock cs in colorSourcesToCheck) {
				
				cs.isConnected = false;
				AddColorSourceWobble(cs);

			}
			
			
			List<GameObject> path_renderers_remove = new List<GameObject> ();
			
			foreach (GameObject pathRenderer in path_renderers) {
				if (pathRenderer.name == color + "_" +  shape + "_path") {
					path_renderers_remove.Add (pathRenderer);
				}
			}
			
			int count_to_remove = 0;
			foreach (GameObject remove_path in path_renderers_remove) {
				// With count 2 and three matching quads, the first two are destroyed and the third
				// is kept because count_to_remove has reached 2.
				if (count == 0 || count_to_remove < count) {
					UnityEngine.Object.Destroy (remove_path);
					path_renderers.Remove (remove_path);
				}
				
				count_to_remove++;
			}
		}
		
		
		public void RemoveAllPaths() {
			// path_renderers is null before the first UpdateGrid, so this guard lets the method
			// run from Terminate or HideAndDisable at any time.
			if (path_renderers != null) {
				foreach (GameObject path_renderer in path_renderers) {
					UnityEngine.Object.Destroy (path_renderer);
				}
				path_renderers.Clear ();
			}
			
			foreach (GameObject turn in path_turns) {
				UnityEngine.Object.Destroy (turn);
			}
			path_turns.Clear ();
			
			foreach (GameBlock b in quads) {
				b.SetColorBackground(PositionColor.None);
			}
		
		}
		
		public void RemoveAllColorSources() {
			foreach (GameBlock b in quads) {
				b.RemoveColorSource();
			}
		}
		
		/// <summary>
		/// Returns segment quads named for the current pair. While the pair is None, only quads
		/// named "None_None_path" match.
		/// </summary>
		public List<GameObject> GetCurrentPathRenderers() {
			List<GameObject> output = new List<GameObject> ();
			foreach (GameObject pathRenderer in path_renderers) {
				if (pathRenderer.name == path_color + "_" +  path_shape + "_path") {
					output.Add (pathRenderer);
				}
			}
			return output;
		}
		
		/// <summary>
		/// Only active blocks are locked, so inactive pooled blocks keep their can_click value.
		/// </summary>
		public void DisableGrid() {
			foreach ( GameBlock item in quads){
				if(item.gameObject.activeInHierarchy)
				item.can_click = false;
			}
		}
		
		public void Terminate() {
			RemoveAllPaths ();
			RemoveAllColorSources ();
		}

		public void HideAndDisable(){
			foreach ( GameBlock item in quads){
				item.gameObject.SetActive(false);
			}
			this.gridBackground.SetActive(false);
			RemoveAllPaths ();
			RemoveAllColorSources ();
		}
		
		/// <summary>
		/// A solution is exported only when the model has no blank cells; otherwise only the
		/// message is set.
		/// </summary>
		public void ExportSolutionToClipBoard() {
			if (cLevel.HasBlanks ()) {
				GameManager.message = "invalid solution";
			} else {
				GameManager.ClipBoard = cLevel.ExportForServer();
				GameManager.message = "copied to clipboard";
			}
		}
		
		/// <summary>
		/// Allows at most Map_width-1 pairs (two sources each). Export receives the number of
		/// placed pairs, and the integer division rounds an odd source count down. For width 5, up
		/// to 8 sources pass.
		/// </summary>
		public void ExportToClipboard() {
			int max_colors = this.MaxColors ();
			int color_sources = GetColorSourceCount();
			
			int sources_left = max_colors * 2 - color_sources;
			
			if (sources_left >= 0) {
				
                string levelpoints = cLevel.Export(color_sources / 2);
				GameManager.ClipBoard = levelpoints;

				GameManager.message = "copied to clipboard";
			} else {
				GameManager.message = "invalid level";
			}
		}
		
		/// <summary>
		/// Editor placement of a source. When the source quota is full it does nothing. Otherwise
		/// it uses the first predefined pair that does not yet have exactly two sources and puts a
		/// source of that pair on this block and in the model. If every pair is complete, nothing
		/// is placed.
		/// </summary>
		public void RequestColorSourceInput(GameBlock gameBlock) {
			myGM.SoundSelectLine ();
			int max_colors = this.MaxColors ();
			int color_sources = GetColorSourceCount();
			
			int sources_left = max_colors * 2 - color_sources; 
			
			
			Debug.Log (sources_left);
			
			if (sources_left == 0)
				return;
			
			PositionColor color = PositionColor.None; 
			PositionShape shape = PositionShape.None;;
			
			
			// try to add a color source to it
			foreach (var p in cLevel.predef_sequences) {
				if (!HasColorSourceStartAndEnd(p)) {
					color = p.color;
					shape = p.shape;
					break;
				}
			}
			if (color != PositionColor.None  && shape != PositionShape.None) {
				// add a color sources at this level so we can build a path from now!
				gameBlock.SetColorSource(true, color, shape);
				cLevel.SetPosition(gameBlock.grid_x, gameBlock.grid_y, PositionType.ColorSource, color, shape);
			}
		}

		/// <summary>
		/// Same placement rule as RequestColorSourceInput, but only when the clicked block lies on
		/// the current path. The source is placed on the path's last block, not on the clicked one.
		/// </summary>
		public void RequestColorSourceInputAtTheEnd(GameBlock gameBlock) {
			if (path == null)
				return;
			// check if this quad is part of the path
			bool isSource = false;
			foreach (GameBlock b in path) {
				if (b.grid_x == gameBlock.grid_x && b.grid_y == gameBlock.grid_y) {
					isSource = true;
					break;
				}
			}
			if (!isSource) {
				return;
			}
			int max_colors = MaxColors ();
			int color_sources = GetColorSourceCount();
			
			int sources_left = max_colors * 2 - color_sources; 
			
			
			Debug.Log (sources_left);
			
			if (sources_left == 0)
				return;
			
			PositionColor color = PositionColor.None; 
			PositionShape shape = PositionShape.None;;
			
			
			// try to add a color source to it
			foreach (var p in cLevel.predef_sequences) {
				if (!HasColorSourceStartAndEnd(p)) {
					color = p.color;
					shape = p.shape;
					break;
				}
			}
			if (path == null)
				return;
			if (path.Count == 0)
				return;
			if (color != PositionColor.None  && shape != PositionShape.None) {
				// add a color sources at this level so we can build a path from now!
				var lastBlock = path[Mathf.Max(0, path.Count-1)];
				
				lastBlock.SetColorSource(true, color, shape);
				cLevel.SetPosition(lastBlock.grid_x, lastBlock.grid_y, PositionType.ColorSource, color, shape);
			}
		}
		
		/// <summary>
		/// True only for exactly two sources of the pair. One or three both count as incomplete.
		/// </summary>
		public bool HasColorSourceStartAndEnd( ColorShapePair pair ) {
			
			int sources = 0;
			
			foreach (GameBlock b in quads) {
				if (b.IsColorSource() && b.color_shape.color == pair.color && b.color_shape.shape == pair.shape) {
					sources++;
				}
			}
			return sources == 2;
		}
		
		/// <summary>
		/// The pair limit is one less than the map width.
		/// </summary>
		private int MaxColors() {
			return cLevel.Map_width - 1;
		}
		
		private int GetColorSourceCount() {
			int color_sources = 0;
			foreach (GameBlock b in quads) {
				if (b.IsColorSource()) {
					color_sources++;
				}
			}
			return color_sources;	
		}
		
		/// <summary>
		/// Blanks the cell in the model only; the block's visuals are left unchanged.
		/// </summary>
		public void UpdateLevelState(GameBlock quad) {
			cLevel.SetPosition (quad.grid_x, quad.grid_y, PositionType.Blank, PositionColor.None, PositionShape.None);
		}
		
		/// <summary>
		/// Exports with the pair limit from MaxColors, whereas ExportToClipboard passes the number
		/// of placed pairs.
		/// </summary>
		public string Save() {
			return cLevel.Export (MaxColors());
		}
		
		
		/// <summary>
		/// Removes the drawn paths and every source, then blanks the whole model.
		/// </summary>
		public void Clear() {
			RemoveAllPaths ();
			RemoveAllColorSources ();
			cLevel.SetBlank ();
		}
		
		/// <summary>
		/// Logs coordinates, type and flipped state of each active block.
		/// </summary>
		private void PrintGrid() {
			foreach (GameBlock gquad in quads) {
				if (gquad.gameObject.activeInHierarchy) {
					Debug.Log (gquad.grid_x + "x" + gquad.grid_y + " =?" +  gquad.blockType + " " + gquad.flipped);
				}
				
				
			}
		}
		
		
		/// <summary>
		/// Adds to_create new cell blocks to the pool. Each is an unlit quad with its collider
		/// replaced by a BoxCollider, a GameBlock linked back to this grid, and that component
		/// disabled. UpdateGrid positions and activates them afterwards.
		/// </summary>
		private void BlockFactory(int to_create) {
			
			for (int counter = 0; counter < to_create; counter++) {
				
				GameObject quad = GameObject.CreatePrimitive (PrimitiveType.Quad);
				quad.name = "CellQuad";
				quad.GetComponent<Renderer>().material = new Material(GameBase.Instance.unlitTransparentShader);
				
				// Destroy takes effect at the end of the frame, so the mesh collider and the new
				// BoxCollider briefly exist together.
				Destroy(quad.GetComponent<Collider>());
				
				quad.AddComponent<BoxCollider>();
				quad.transform.SetParent(masterGameParent.transform);
				
				// Assigned before AddComponent, since AddComponent runs the new component's Awake
				// at once.
				GameBlock.masterGameParent = masterGameParent;
				GameBlock new_game_element = quad.AddComponent<GameBlock>();
				new_game_element.GetComponent<Renderer>().material.mainTexture = Resources.LoadAsync("Games/MindStream/006-cell").asset as Texture2D;
				new_game_element.GetComponent<Renderer>().material.color = new Color(255.0f, 255.0f, 255.0f, 1.0f);
				
				new_game_element.myGrid = this;
				new_game_element.enabled = false;
				
				this.quads.Add(new_game_element);
			}
			
		}
		
	}
}
