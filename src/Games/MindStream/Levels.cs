/*
 * Loads puzzle level strings from JSON text assets held by a GameManager, both into one combined
 * list and into one list per board size. GetLevel takes an index into the combined list, finds the
 * board size by checking which per-size list contains the same string, then builds an MSGrid and
 * imports the string into it. SaveLevel replaces one level in its size list and in the combined
 * list, then rewrites that size's JSON file. CombinedIndex depends on the combined list holding
 * the sizes in the same order the constructor loads them.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.IO;

namespace Games.MindStream{
	[System.Serializable]
	public class Level{
		
		[System.Serializable]
		public enum CustomOptionalDifficulty{
			one,
			two
		}
		
		public CustomOptionalDifficulty customDifficulty;
		public bool locked;
		public int numberOfLevel;


	}
	

	public class Levels {

		/// <summary>
		/// Holds the levels of all six sizes one after another, 5x5 first; CombinedIndex and
		/// GetLevel index into it.
		/// </summary>
		public List<string> levels;
		public List<string> levels_grid5x5;
		public List<string> levels_grid6x6;
		public List<string> levels_grid7x7;
		public List<string> levels_grid8x8;
		public List<string> levels_grid9x9;
		public List<string> levels_grid12x12;
		GameManager my_manager;

		public Levels(GameManager manager){
			my_manager = manager;
			// These six calls must stay in ascending size order, because CombinedIndex adds up the
			// per-size counts in that same order to find a level's place here.
			ReadFromVariable (ref levels, my_manager.file_5x5);
			ReadFromVariable (ref levels, my_manager.file_6x6);
			ReadFromVariable (ref levels, my_manager.file_7x7);
			ReadFromVariable (ref levels, my_manager.file_8x8);
			ReadFromVariable (ref levels, my_manager.file_9x9);
			ReadFromVariable (ref levels, my_manager.file_12x12);

			ReadFromVariable (ref levels_grid5x5, my_manager.file_5x5);
			ReadFromVariable (ref levels_grid6x6, my_manager.file_6x6);
			ReadFromVariable (ref levels_grid7x7, my_manager.file_7x7);
			ReadFromVariable (ref levels_grid8x8, my_manager.file_8x8);
			ReadFromVariable (ref levels_grid9x9, my_manager.file_9x9);
			ReadFromVariable (ref levels_grid12x12, my_manager.file_12x12);
		}


		/// <summary>
		/// The text asset must hold a JSON array of strings, and each element is appended in order.
		/// The list is created when it is null, which is why it is passed by ref: the call can then
		/// assign the field itself. Repeated calls on the same list add to it rather than replacing
		/// it.
		/// </summary>
		public void ReadFromVariable(ref List<string> levels_array, TextAsset data){

			JsonData jsonvale = JsonMapper.ToObject (data.ToString());
			
			if (levels_array == null) {
				levels_array = new List<string>();
			}
			
			for(int i = 0; i < jsonvale.Count; i++){
				levels_array.Add(((string)jsonvale[i]));
			}
		}


		/// <summary>
		/// Reads a JSON array of strings from a file under Application.dataPath and appends each
		/// element to levels_array, which must already exist because this method does not create
		/// it.
		/// </summary>
		public void ReadToFileArray(ref List<string> levels_array,string file_name){
			
			string file_path = (Application.dataPath + "/Resources/MindStream/JSON/" + file_name);
			StreamReader file = new StreamReader(file_path);
			
			string jsonString = file.ReadToEnd();
			
			JsonData jsonvale = JsonMapper.ToObject (jsonString);
			
			
			for(int i = 0; i < jsonvale.Count; i++){
				levels_array.Add(((string)jsonvale[i]));
			}
			
		}

		/// <summary>
		/// difficulty picks the board size, from 0 for 5x5 through 5 for 12x12, and level_num is
		/// the index within that size.
		/// </summary>
		public void SaveLevel(int difficulty, int level_num, string level){
			
			
			List<string> array = null;
			string file_name = string.Empty;
			
			switch(difficulty){
			case 0: 
				array = levels_grid5x5;
				file_name = "levels_grid_5x5";
				break;
			case 1: 
				array = levels_grid6x6;
				file_name = "levels_grid_6x6";
				break;
			case 2: 
				array = levels_grid7x7;
				file_name = "levels_grid_7x7";
				break;
			case 3: 
				array = levels_grid8x8;
				file_name = "levels_grid_8x8";
				break;
			case 4: 
				array = levels_grid9x9;
				file_name = "levels_grid_9x9";
				break;  
				
			case 5: 
				array = levels_grid12x12;
				file_name = "levels_grid_12x12";
				break;  
			}
			
			array[level_num] = level;
			// The combined list is updated as well, so that a later GetLevel returns the new
			// string without a reload.
			levels[CombinedIndex(difficulty, level_num)] = level;
			
			// The whole size list is written out as a JSON array, which overwrites that size's
			// file.
			string new_string = LitJson.JsonMapper.ToJson(array);

			// Writes to the folder that ReadToFileArray reads.
			string other_file_name = Application.dataPath + "/Resources/MindStream/JSON/" + file_name + ".txt";
			
			Debug.Log(Application.persistentDataPath);
			
			TextWriter tw = new StreamWriter(other_file_name);
			tw.WriteLine(new_string);
			tw.Close();
			
		}


		/// <summary>
		/// The combined list holds the sizes in order, so a level's index there is the count of the
		/// smaller sizes plus its number.
		/// </summary>
		public int CombinedIndex(int difficulty, int level_num){
			List<string>[] sizes = {levels_grid5x5, levels_grid6x6, levels_grid7x7, levels_grid8x8, levels_grid9x9, levels_grid12x12};
			// Example: with 10 levels of 5x5 and 12 of 6x6, difficulty 2 and level_num 3 give 3 +
			// 10 + 12 = 25.
			int index = level_num;
			for(int d = 0; d < difficulty; d++){
				index += sizes[d].Count;
			}
			return index;
		}


		/// <summary>
		/// Returns null when the index is outside the combined list. Otherwise the board size is
		/// worked out from the contents rather than from the index.
		/// </summary>
		public MSGrid GetLevel(int level){

			if(levels == null || level < 0 || level >= levels.Count){
				return null;
			}

			int w = 5;
			int h = 5;
			
			// The sizes are checked from 6x6 upward and the first list containing the string
			// decides the size; a string found in none of them is treated as 5x5.
			if(levels_grid6x6.Contains(levels[level])){
				w = 6;
				h = 6;
			}
			
			else if(levels_grid7x7.Contains(levels[level])){
				w = 7;
				h = 7;
			}
			else if(levels_grid8x8.Contains(levels[level])){
				w = 8;
				h = 8;
			}
			else if(levels_grid9x9.Contains(levels[level])){
				w = 9;
				h = 9;
			}
			else if(levels_grid12x12.Contains(levels[level])){
				w = 12;
				h = 12;
			}

			Debug.Log(levels[level]);
			
			MSGrid grid = new MSGrid(w,h);
			grid.ImportFromString(levels[level]);

			return grid;
		}
		
		
		/// <summary>
		/// The caller supplies the size, and the string is read by index from levels_grid6x6, so
		/// level must be a valid index into that list.
		/// </summary>
		public MSGrid GetLevel(int level, int width, int height){
			
			MSGrid grid = new MSGrid(width,height);
			grid.ImportFromString(levels_grid6x6[level]);
			
			grid.Print();
			
			return grid;
		}


		bool hasInt(List<int> scenario,int value){
			
			foreach(int num in scenario){
				if(num == value){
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
	}
}
