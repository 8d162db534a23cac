/*
 * Drives one grid tile: it stores its grid coordinates and flags, draws optional source and
 * background quads under the shared masterGameParent, and forwards mouse input to its GameGrid. A
 * press starts a path walk, hovering extends it and a release stops it. When MCP.isDebug is set
 * inside the level editor, presses and releases first edit sources and paths. Colors come from
 * fixed allowed lists and reach quad materials through SetMaterialColor.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Games.MindStream {
	public class GameBlock : MonoBehaviour {

		public int blockType;
		public GameGrid myGrid ;
		public bool flipped ;
		public bool can_click; 
		public int grid_x;
		public int grid_y;
		public bool isSource ;
		public bool isConnected ;

		/// <summary>
		/// Filled on the first call to AllowedColors or AllowedShapes and shared by all blocks.
		/// Every caller gets the same list instance, so changing it changes it for everyone.
		/// </summary>
		private static List<PositionColor> all_allowed_colors = null;
		private static List<PositionShape> all_allowed_shapes = null;

		/** Configuration **/
		public Vector3 gridCenter;
		/** Visuals **/
		public GameObject colorSource;
		GameObject bg_color;
		public GameObject colorFill;
		public ColorShapePair color_shape;
		public ColorShapePair color_fill_path;

		// Utilities
		GameObject mainCamera;
		/// <summary>
		/// Shared parent for every quad a block creates. It must be assigned before SetColorSource
		/// or SetColorBackground runs, because both read its transform.
		/// </summary>
		public static GameObject masterGameParent;

		public static List<PositionColor> AllowedColors() {
			if ( all_allowed_colors == null ) {
				List<PositionColor> arr = new List<PositionColor>();
				
				arr.Add( PositionColor.Blue );
				arr.Add( PositionColor.Green );
				arr.Add( PositionColor.Red );
				arr.Add( PositionColor.Orange );
				arr.Add( PositionColor.Purple );
				
				all_allowed_colors = arr;
			}
			
			return all_allowed_colors;
		}

		public static List<PositionShape> AllowedShapes() {
			if ( all_allowed_shapes == null ) {
				List<PositionShape> arr = new List<PositionShape>();

				arr.Add( PositionShape.Circle );
				arr.Add( PositionShape.Hexagon );
				arr.Add( PositionShape.Pentagon );
				arr.Add( PositionShape.Square );
				arr.Add( PositionShape.Star );

				all_allowed_shapes = arr;
			}
			return all_allowed_shapes;
		}

		/// <summary>
		/// Maps a PositionColor to a display color and writes it to the main, specular and emission
		/// properties. Blue varies with MCP.appTypeVanity, and colors with no case, such as White
		/// or None, stay black.
		/// </summary>
		private void SetMaterialColor (Material mat, PositionColor col) {
			Color color = Color.black;
			
			switch (col)
			{
			case PositionColor.Blue :
				switch(MCP.appTypeVanity){
				case "1" :
					color = Color.green;
					break;
				case "4" :
					color = Color.blue;
					break;
				case "5" :
					color = SolriVioUtility.color_extra;
					break;
				default :
					color = SolriVioUtility.color_primary;
					break;
				}
				break;
			case PositionColor.Green :
				color = Color.green;
				break;
			case PositionColor.Red :
				color = Color.red;
				break;
			case PositionColor.Yellow :
				color = Color.yellow;
				break;
			case PositionColor.Magenta :
				color =SolriVioUtility.color_greyDark;
				break;
			case PositionColor.Black :
				color = Color.black;
				break;
			case PositionColor.Gray :
				color = Color.gray;
				break;
			case PositionColor.Cyan :
				color = Color.cyan;
				break;
			case PositionColor.Orange :
				color = SolriVioUtility.color_secondaryDark;
				break;
			case PositionColor.Purple :
				color = Color.cyan;
				break;
			case PositionColor.Brown :
				color = new Color(130/255.0f, 95/255.0f, 0);
				break;
			}


			mat.EnableKeyword( "_EmissionColor" );
			mat.SetColor("_Color", color);
			mat.SetColor("_SpecColor", color);
			mat.SetColor("_EmissionColor", color);
		}

		/// <summary>
		/// Turns the block into a color source or back into a plain tile. The source quad is
		/// created once and reused, so later calls only rename, move and re-texture it; passing
		/// false destroys it.
		/// </summary>
		public void SetColorSource(bool source, PositionColor color, PositionShape shape) {
			isSource = source;
			if (source) {
				
				if(colorSource == null){
					colorSource = GameObject.CreatePrimitive(PrimitiveType.Quad);
					colorSource.transform.localScale = new Vector2(this.transform.localScale.x * Constants.GRID_TILE_SIZE,this.transform.localScale.y * Constants.GRID_TILE_SIZE);
					colorSource.transform.SetParent(GameBlock.masterGameParent.transform);
					MonsterWobble mw = colorSource.AddComponent<MonsterWobble>();
					mw.rotMax = 6;
					mw.rotSpeed = 0.6000013f;

					mw.SetStartClockwise(Random.Range(0, 2) == 0);
				}
				
				colorSource.name = "Source"+color+"_"+shape;
				// Places the quad at the block's position with z at -2, one unit apart from the
				// background quad at -1.
				colorSource.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -2);

				color_shape = new ColorShapePair(color, shape);
				
				colorSource.GetComponent<Collider>().enabled = false;
				string texturePath = "Games/MindStream/Materials/Nodes/";
				// Produces a path such as Games/MindStream/Materials/Nodes/red_star from the
				// pair's lowercase key.
				texturePath += this.color_shape.ToString();
				
				Renderer rend = colorSource.GetComponent<Renderer>();
				rend.material = new Material(GameBase.Instance.unlitTransparentShader);
				rend.material.mainTexture = Resources.Load<Texture2D>(texturePath);
				rend.receiveShadows = false;

				SetMaterialColor(rend.material, color);

			} else {
				if (this.colorSource != null) this.RemoveColorSource();
			}
		}

		/// <summary>
		/// Shows or clears a colored fill behind the block. The quad is created lazily and is
		/// re-parented, moved and rescaled on every call.
		/// </summary>
		public void SetColorBackground(PositionColor c){
			if(bg_color == null){
				bg_color = GameObject.CreatePrimitive(PrimitiveType.Quad);
				bg_color.GetComponent<Collider>().enabled = false;
			}
			bg_color.transform.SetParent(GameBlock.masterGameParent.transform);
			bg_color.transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -1f);
			Vector3 localScale = this.transform.localScale;
			Vector3 newScale = new Vector3(localScale.x, localScale.y, -0.16f);
			bg_color.transform.localScale = newScale;

			// Blue, Green, Magenta and Purple fall through to the Orange case, so all five share
			// the white completion texture tinted by SetMaterialColor. None destroys the quad, and
			// any other color leaves its previous material in place.
			switch(c){
			case PositionColor.Blue:
				
			case PositionColor.Green:
				
			case PositionColor.Magenta:
				
			case PositionColor.Purple:
				
			case PositionColor.Orange:
				string white = PositionColor.White.ToString();
				bg_color.GetComponent<Renderer>().material = new Material(GameBase.Instance.unlitTransparentShader);
				Material mat = bg_color.GetComponent<Renderer>().material;
				mat.mainTexture = Resources.Load<Texture2D>("Games/MindStream/Materials/"+white+"_complete");
				SetMaterialColor(mat, c);
				bg_color.name = ""+c.ToString()+"_complete_fill_at"+grid_x+"_"+grid_y;
				break;

			case PositionColor.None:
				Destroy(bg_color);
				bg_color = null;
				break;
			}
		}

		public void RemoveColorSource () {
			if (this.colorSource != null) {
				Destroy (this.colorSource);
				this.colorSource = null;
			}

		}

		public bool IsColorSource() {
			return this.colorSource != null;
		}
		
		Color GetColorByPositionColor(PositionColor color)
		{
			Color out_color = new Color();
			switch (color)
			{
			case PositionColor.Blue :
				out_color = Color.blue;
				break;
			case PositionColor.Green :
				out_color = Color.green;
				break;
			case PositionColor.Red :
				out_color = Color.red;
				break;
			case PositionColor.Yellow :
				out_color = Color.yellow;
				break;
			case PositionColor.Magenta :
				out_color = Color.magenta;
				break;
			case PositionColor.Black :
				out_color = Color.black;
				break;
			case PositionColor.Gray :
				out_color = Color.gray;
				break;
			case PositionColor.Cyan :
				out_color = Color.cyan;
				break;
			case PositionColor.Orange :
				out_color = new Color(255/255.0f, 120/255.0f, 0);
				break;
			case PositionColor.Purple :
				out_color = new Color(108/255.0f, 42/255.0f, 132/255.0f);
				break;
			case PositionColor.Brown :
				out_color = new Color(130/255.0f, 95/255.0f, 0);
				break;
			}

			return out_color;
		}

		/// <summary>
		/// Only Blank tiles react: their fill object is destroyed, and other types leave the
		/// visuals unchanged.
		/// </summary>
		public void UpdateVisuals(PositionColor color, PositionType type)
		{
			// if block is neither of the sort - clean up
			if ((type == PositionType.Blank) && this.colorFill)
			{
				Destroy(this.colorFill);
			}
		}

		/// <summary>
		/// Unity calls this every frame the pointer stays over the collider, so the grid gets
		/// repeated PathWalk calls for the same block.
		/// </summary>
		void OnMouseOver () {
			myGrid.PathWalk(this);
		}

		void OnMouseUp() {
			
			// Camera.main is looked up once and cached. The camera must carry a GameManager for
			// the editor check below.
			if (mainCamera == null) {
				mainCamera = Camera.main.gameObject;
			}

			if (MCP.isDebug && mainCamera.GetComponent<GameManager>().gameState == GS.LevelEditor ) {
				// A path longer than one tile asks for a source at its end; otherwise, releasing
				// on a source removes both sources.
				if (myGrid.path != null) {
					if (myGrid.path.Count > 1) {
						myGrid.RequestColorSourceInputAtTheEnd(this);
					}else if(IsColorSource())
					{
						myGrid.RemoveBothSources(this);
					}
				}
			}

			// This runs in every mode and does not check the pause flag, so a walk always ends on
			// release.
			myGrid.StopWalk(this);
			
		}

		void OnMouseDown() {
			// While paused, a press neither edits nor starts a walk.
			if(myGrid.paused){
				return;
			}
			
			if (mainCamera == null) {
				mainCamera = Camera.main.gameObject;
			}
			if (MCP.isDebug && mainCamera.GetComponent<GameManager>().gameState == GS.LevelEditor ) {
				// Order matters here. A tile the grid reports as not empty loses its path and
				// sources, and next a lone source loses its pair; both cases return before any
				// walk. Only an empty non-source tile requests input, and it still falls through
				// to StartWalk.
				if (!myGrid.IsEmpty(this)) {
					Debug.Log("Remove path and sources");
					myGrid.RemovePathAndSources(this);
					myGrid.UpdateLevelState(this);
					return;
				} else if (IsColorSource()) {
					Debug.Log("Remove sources");
					myGrid.RemoveBothSources(this);
					myGrid.UpdateLevelState(this);
					return;
				} else {
					Debug.Log("Request color source");
					myGrid.RequestColorSourceInput(this);
				}
			}

			myGrid.StartWalk(this);
		}
	}
}
