/*
 * Models a rectangular puzzle board as a flat list of MapPosition cells stored row by row. A level
 * string lists endpoint pairs as "x,y;x,y" tokens separated by spaces, and pair i is marked on the
 * board as two colour-source cells using the i-th colour and shape from predef_sequences. Gameplay
 * code then lays colour fills over the board, clears paths, and measures coverage through
 * GetPercentage and HasBlanks. Export writes the sources back in the same pair format.
 * ExportForServer instead writes every cell, separating cells with commas and rows with
 * semicolons.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Games.MindStream{
	public class MSGrid {

		/// <summary>
		/// Cells are kept in row-major order, so the cell at (x,y) sits at index y*map_width + x.
		/// </summary>
		List<MapPosition> map;
		int map_width;
		int map_height;
		/// <summary>
		/// Entry i gives the colour and shape of the i-th endpoint pair. Import,
		/// GetColorSourceByPair and Export all look pairs up by this index, so the order must not
		/// change.
		/// </summary>
		public List<ColorShapePair> predef_sequences;

		public MSGrid(int w,int h){
			
			map_width = w;
			map_height = h;
			
			map = new List<MapPosition>();
			
			// Filling rows in the outer loop produces the row-major order that GetPosition and the
			// export methods rely on.
			for(int y = 0; y < h; y++){
				for(int x = 0; x < w; x++){
					MapPosition pos = new MapPosition(x,y);
					map.Add(pos);
				}
			}

			predef_sequences = new List<ColorShapePair>(){
			new ColorShapePair(PositionColor.Blue,PositionShape.Square),
			new ColorShapePair(PositionColor.Green, PositionShape.Circle),
			new ColorShapePair(PositionColor.Magenta, PositionShape.Hexagon),
			new ColorShapePair(PositionColor.Orange, PositionShape.Pentagon),
			new ColorShapePair(PositionColor.Purple, PositionShape.Star),
			
			new ColorShapePair(PositionColor.Blue, PositionShape.Star),
			new ColorShapePair(PositionColor.Orange, PositionShape.Circle),
			new ColorShapePair(PositionColor.Green, PositionShape.Hexagon),
			new ColorShapePair(PositionColor.Magenta, PositionShape.Square),
			new ColorShapePair(PositionColor.Purple, PositionShape.Pentagon),
			new ColorShapePair(PositionColor.Blue, PositionShape.Circle),
			};
		}

		public int Map_width {
			get {
				return this.map_width;
			}
		}

		public int Map_height {
			get {
				return this.map_height;
			}
		}

		// Getter & setter
		
		public void SetPosition(int x, int y, PositionType type, PositionColor color, PositionShape shape){
			// Changes the existing cell object in place; nothing is added to or removed from the
			// map.
			MapPosition pos = GetPosition(x,y);
			pos.Color = color;
			pos.Type = type;
			pos.Shape = shape;
		}

		/// <summary>
		/// There is no range check, so callers must pass in-board coordinates. Example: on a 6x6
		/// board, (2,3) is index 3*6+2 = 20.
		/// </summary>
		public MapPosition GetPosition(int x, int y){
			return map[y * map_width + x];
		}

		public MapPosition GetPositionColor(int x, int y, PositionColor color){

			// Returns null outside the board or when the colour differs.
			if(x >= 0 && x < Map_width && y >= 0 && y < map_height)
			{
				MapPosition p = GetPosition(x,y);
				if(p.Color == color)
					return p;
			}

			return null;
		}

		public bool IsBlank(int x, int y){
			
			MapPosition pos = GetPosition(x,y);
			
			return pos.Type == PositionType.Blank;
		}

		/// <summary>
		/// Resets every cell, colour sources included, whereas ClearFills resets only the fill
		/// cells.
		/// </summary>
		public void SetBlank(){
			
			for(int i = 0; i < map.Count;i++){
				MapPosition pos = map[i];
				
				
				pos.SetType(PositionType.Blank, PositionColor.None, PositionShape.None);
			}
			
		}
		
		public float GetPercentage(){
			
			
			float all_positions = map_width * map_height;
			float blank_positions = 0f;
			
			foreach(MapPosition pos in map){
				if(pos.Type == PositionType.Blank){
					blank_positions++;
				}
			}
			
			
			// Example: a 5x5 board with 5 blank cells gives 1 - 5/25 = 0.8.
			return 1 - (blank_positions / all_positions);
		}


		public void ClearFills(){
			
			for(int i = 0; i < map.Count;i++){
				MapPosition pos = map[i];
				
				if(pos.Type == PositionType.ColorFill){
					pos.SetType(PositionType.Blank, PositionColor.None, PositionShape.None);
				}
			}
			
		}

		//Import & export
		
		//GameBlocks
		
		public void ImportFromGameBlocks(List<GameBlock> quads){
			// Only blocks that are colour sources are copied across; all other cells keep whatever
			// state they already had.
			foreach(GameBlock quad in quads){
				
				if(quad.IsColorSource()){
					
					
					SetPosition(quad.grid_x, quad.grid_y, PositionType.ColorSource, quad.color_shape.color, quad.color_shape.shape);
				}
			}
		}

		/// <summary>
		/// Example: "0,0;4,4 1,0;3,2" marks (0,0) and (4,4) with pair 0, and (1,0) and (3,2) with
		/// pair 1.
		/// </summary>
		public void ImportFromString(string gridExplained){
			
			char[] separator = {' '};
			char[] separatorOne = {';'};
			char[] separatorTwo = {','};
			// Tokens must be separated by exactly one space with none at either end, because an
			// empty token has no ';' and reading pairSplitted[1] then throws.
			string[] pairStrings = gridExplained.Split(separator);
			
			List<List<Vector2>> vectorMap = new List<List<Vector2>>();
			
			foreach(string pair in pairStrings){
				
				string[] pairSplitted = pair.Split(separatorOne);
				
				string start = pairSplitted[0];
				string end = pairSplitted[1];
				
				int start_x = int.Parse(start.Split(separatorTwo)[0]);
				int start_y = int.Parse(start.Split(separatorTwo)[1]);
				
				int end_x = int.Parse(end.Split(separatorTwo)[0]);
				int end_y = int.Parse(end.Split(separatorTwo)[1]);
				
				
				vectorMap.Add(new List<Vector2>{new Vector2(start_x,start_y),new Vector2(end_x,end_y)});
				
				
			}
			
			
			ImportFromVectors(vectorMap);
		}

		public void ImportFromVectors(List<List<Vector2>> vectorMap){
			
			// The board is not cleared first, so sources are laid over the current cells. Pair i
			// reads predef_sequences[i], which with the list as built allows at most 11 pairs.
			for(int i = 0; i < vectorMap.Count; i++){
				List<Vector2> vectors = vectorMap[i];
				ColorShapePair c_shape = predef_sequences[i];
				foreach(Vector2 t_pos in vectors){
					
					SetPosition((int)t_pos.x, (int)t_pos.y, PositionType.ColorSource, c_shape.color, c_shape.shape);
				}
			}
		}
		
		
		public static PositionColor GetPositionColorByCount(int count){
			
			// Counts 0 to 10 follow the same order as AllColors; any other count gives Undefined.
			switch(count){
				
			case 0: return PositionColor.Blue;
				
			case 1: return PositionColor.Green;
				
			case 2: return PositionColor.Red;
				
			case 3: return PositionColor.Yellow;
				
			case 4: return PositionColor.Magenta;
				
			case 5: return PositionColor.Gray;
				
			case 6: return PositionColor.Black;
				
			case 7: return PositionColor.Cyan;
				
			case 8: return PositionColor.Orange;
				
			case 9: return PositionColor.Purple;
				
			case 10: return PositionColor.Brown;
				
			}
			
			
			
			return PositionColor.Undefined;
			
		}
		
		public static List<PositionColor> AllColors(){
			
			return new List<PositionColor>(){
				
				PositionColor.Blue,
				PositionColor.Green,
				PositionColor.Red,
				PositionColor.Yellow,
				PositionColor.Magenta,
				PositionColor.Gray,
				PositionColor.Black,
				PositionColor.Cyan,
				PositionColor.Orange,
				PositionColor.Purple,
				PositionColor.Brown
			};
		}

		/// <summary>
		/// Returns every colour-source cell matching pair i's colour and shape, in row-major scan
		/// order.
		/// </summary>
		public List<MapPosition> GetColorSourceByPair(int i){

			ColorShapePair c_shape = predef_sequences[i];
			
			List<MapPosition> allPositions = new List<MapPosition>();
			
			foreach(MapPosition position in map){
				if(position.Color == c_shape.color && position.Shape == c_shape.shape && position.Type == PositionType.ColorSource){
					allPositions.Add(position);
				}
			}
			
			return allPositions;
			
		}
		
		public List<MapPosition> GetColorSourceByColor(PositionColor color, PositionShape shape){
			
			List<MapPosition> allPositions = new List<MapPosition>();
			
			foreach(MapPosition position in map){
				if(position.Type == PositionType.ColorSource && position.Color == color && position.Shape == shape){
					allPositions.Add(position);
				}
			}
			
			return allPositions;
		}

		/// <summary>
		/// Logs one line per row, using each MapPosition's string form.
		/// </summary>
		public void Print(){
			
			for(int y = 0; y < map_height; y++){
				string width_line = string.Empty;
				
				for(int x = 0; x < map_width; x++){
					int pos = y * map_width + x;
					
					MapPosition state = map[pos];
					width_line = width_line + state + " ";
				}
				
				Debug.Log(width_line);
			}
			
		}
		
		/// <summary>
		/// Each row becomes one string of ToExportString values, each followed by a space.
		/// </summary>
		List<string> ExportForInternalUsage(){
			
			List<string> matrix = new List<string>();
			
			for(int y = 0; y < map_height; y++){
				string width_line = string.Empty;
				
				for(int x = 0; x < map_width; x++){
					int pos = y * map_width + x;
					
					MapPosition state = map[pos];
					width_line = width_line + state.ToExportString() + " ";
				}
				
				matrix.Add(width_line);
			}
			
			return matrix;
		}

		/// <summary>
		/// Example: a 2x2 board gives "a,b;c,d", with no separator after the last cell or the last
		/// row.
		/// </summary>
		public string ExportForServer(){
			string export_string = string.Empty;
			
			for(int y = 0; y < map_height; y++){
				string width_line = string.Empty;
				
				for(int x = 0; x < map_width; x++){
					int pos = y * map_width + x;
					
					MapPosition state = map[pos];
					width_line =width_line + state.ToExportString();
					
					if(x != map_width - 1){
						width_line = width_line + ",";
					}
				}
				
				export_string = export_string + width_line;
				
				if(y != map_height - 1){
					export_string = export_string + ";";
				}
			}
			return export_string;
		}
		/// <summary>
		/// Each token is "type|colour": "_" marks a blank, "=" marks a fill, and anything else
		/// marks a source, with the colour number mapped through GetPositionColorByCount and the
		/// shape set to None. A token without exactly one '|' ends the whole import at that point.
		/// </summary>
		void ImportFromInternalString(List<string> import_string){
			
			int x = 0;
			int y = 0;
			
			foreach(string line in import_string){
				char[] separator = (" ").ToCharArray();
				char[] exportSeparator = ("|").ToCharArray();
				string[] positions = line.Split(separator);
				x = 0;
				
				foreach(string pos in positions){
					string[] pos_value = pos.Split(exportSeparator);
					
					
					
					if(pos_value.Length != 2){
						return;
					}
					
					string pos_type = pos_value[0];
					string pos_color = pos_value[1];
					
					if(pos_type == "_"){
						SetPosition(x,y, PositionType.Blank, PositionColor.None, PositionShape.None);
					}
					
					else{
						
						// Convert.ToInt32 throws a FormatException on text that is not a number.
						int ncolor = System.Convert.ToInt32(pos_color);
						
						
						PositionColor color = GetPositionColorByCount(ncolor);
						
						
						PositionType type;
						
						if(pos_type == "="){
							type = PositionType.ColorFill;
						}
						else{
							type = PositionType.ColorSource;
						}
						
						SetPosition(x,y,type,color,PositionShape.None);
					} 
					
					x++;
				}
				y++;
			}
		}

		/// <summary>
		/// Resets fill cells of the given colour and shape to blank and returns how many were
		/// reset; source cells are left as they are.
		/// </summary>
		public int RemoveAllFillsWithColorAndShape(PositionColor color, PositionShape shape){
			
			int removed = 0;
			
			foreach(MapPosition position in map){
				if(position.Type == PositionType.ColorFill && position.Color == color && position.Shape == shape){
					
					SetPosition(position.PosX, position.PosY, PositionType.Blank, PositionColor.None, PositionShape.None);
					removed++;
				}
			}
			
			
			return removed;
		}
		/// <summary>
		/// Blanks every cell on the path except colour sources, so the endpoints survive.
		/// </summary>
		public void RemovePath(List<MapPosition> path){
			
			foreach(MapPosition position in path){
				
				if(position.Type != PositionType.ColorSource){
					SetPosition(position.PosX, position.PosY, PositionType.Blank, PositionColor.None, PositionShape.None);
				}
			}
		}
		/// <summary>
		/// Works like RemovePath, but finds each cell through the block's grid coordinates.
		/// </summary>
		public void ClearGridPath(List<GameBlock> path){
			
			foreach(GameBlock block in path){
				MapPosition position = GetPosition(block.grid_x, block.grid_y);
				if(position.Type != PositionType.ColorSource){
					SetPosition(position.PosX, position.PosY, PositionType.Blank, PositionColor.None, PositionShape.None);
				}
			}
		}

		/// <summary>
		/// Each path entry is compared to point with ==.
		/// </summary>
		public bool TestPointWithPath(List<MapPosition> path, MapPosition point){
			foreach(MapPosition position in path){
				
				if(position == point){
					return true;
				}
			}
			
			return false;
		}
		
		
		void PrintSequence(List<int> sequence){
			
			string sequence_string = string.Empty;
			
			foreach(int num in sequence){
				sequence_string = sequence_string + num + " ";
			}
			
			
			Debug.Log(sequence_string);
		}


		/// <summary>
		/// Writes the first two source cells found for each of the first colors pairs, in the same
		/// format ImportFromString reads. Every exported pair must have at least two sources, or
		/// positions[1] throws. The endpoints come out in scan order, so (4,4);(0,0) on import is
		/// exported as "0,0;4,4".
		/// </summary>
		public string Export(int colors){
			string exportedString = string.Empty;
			
			for(int i = 0; i < colors; i++){
				
				List<MapPosition> positions = GetColorSourceByPair(i);
				
				MapPosition one = positions[0];
				MapPosition two = positions[1];
				
				exportedString = exportedString + one.PosX + "," + one.PosY + ";" + two.PosX + "," + two.PosY;
				
				if(i != colors -1){
					exportedString += " ";
				}
			}
			
			return exportedString;
		}
		
		bool hasInt(List<int> scenario,int value){
			
			foreach(int num in scenario){
				if(num == value){
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Returns true as soon as any blank cell is found, so a board counts as complete only once
		/// every cell is filled.
		/// </summary>
		public bool HasBlanks(){
			
			foreach(MapPosition position in map){
				if(position.Type == PositionType.Blank)
				{
					return true;
				}
			}
			
			return false;
		}

	}
}
