/*
 * Keeps a list of levels parsed from a JSON text asset and mirrors it as a scrollable column of
 * buttons, so the editor can pick, load, delete or save levels. LoadLevelsFile rebuilds the list
 * and the buttons from levelsFile and clears the selection. SaveLevelsFile writes the list as JSON
 * under the project's Resources folder and puts the written text in levelsFile, so a following
 * LoadLevelsFile reads back what was just saved. Delete and save each call save then load. Levels
 * are found by name, taken from the label text, so names act as keys, and saving refuses a name
 * that already exists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// LitJson reads and writes these public fields, so their names form the level file's JSON format.
/// </summary>
[System.Serializable]
public class InsAndOutsLevel
{
	public string name;
	public int width;
	public int height;
	public int[] grid;
	public int minPath;
	public int minBlocks;
	public int theme;
}

public class LoadSaveLevels : MonoBehaviour 
{

	public TextAsset levelsFile;
	/// <summary>
	/// This stays null until the first LoadLevelsFile, and the getters below load on demand when it
	/// is null.
	/// </summary>
	List<InsAndOutsLevel> levels;
	InsAndOutsLevel selectedLevel;

	public string currentLevelName = string.Empty;
	public InputField currentLevelNameInput;
	string levelJSON;

	public InsAndOutsGameManager manager;

	public Button saveCurrentLevelButton;

	public Button loadLevelButton;
	public Button deleteLevelButton;
	public Transform levelsScrollContent;
	public GameObject levelLabelPrefab;
	public Text levelToLoadLabel;

	List<Button> levelNameButtons;


	void Awake()
	{
		currentLevelName = string.Empty;
		selectedLevel = null;

	}

	public void LoadLevelsFile()
	{
		Debug.LogWarning("Loading levels from levels file");

		if(levels == null)
			levels = new List<InsAndOutsLevel>();

		if(levelNameButtons == null)
			levelNameButtons = new List<Button>();

		levels.Clear();
		// The old buttons are destroyed first so that reloading does not duplicate entries.
		foreach(Button b in levelNameButtons)
			Destroy(b.gameObject);
		levelNameButtons.Clear();


		//Load levels from JSON file
		levels = JsonMapper.ToObject<List<InsAndOutsLevel>>(levelsFile.text);
		Debug.Log("Levels list contains " + levels.Count.ToString() + " levels");

		foreach(InsAndOutsLevel l in levels)
		{
			Debug.LogWarning("Loaded level: " + l.name);

			GameObject newLevelName = GameObject.Instantiate(levelLabelPrefab);
			Button newLevelNameButton = newLevelName.GetComponent<Button>();
			// Clicking a button makes its level the selection and enables Load and Delete.
			newLevelNameButton.onClick.AddListener(delegate{ SetLevelToLoad(l); });

			Text newlevelNameButtonText = newLevelName.transform.Find("Text").GetComponent<Text>();
			// For example, a 5 by 4 level named A shows as "A ( 5x4 )".
			newlevelNameButtonText.text = l.name + " ( " + l.width + "x" + l.height + " )";
			newLevelName.transform.SetParent(levelsScrollContent, false);
			newLevelName.name = l.name;

			levelNameButtons.Add(newLevelNameButton);
		}
		// The list was just replaced, so any earlier selection is dropped. Load and Delete stay
		// disabled until a button is clicked.
		selectedLevel = null;
		levelToLoadLabel.text = "<none>";
		loadLevelButton.interactable = deleteLevelButton.interactable = false;
	}

	public void SetLevelToLoad(InsAndOutsLevel l)
	{
		selectedLevel = l;
		levelToLoadLabel.text = l.name;
		loadLevelButton.interactable = true;
		deleteLevelButton.interactable = true;

	}


	public void LoadSelectedLevel()
	{
		InsAndOutsLevel l = null;
		Debug.LogWarning("Number of levels in list: " + levels.Count.ToString());
		foreach(InsAndOutsLevel level in levels)
		{
			Debug.LogWarning("Checking level: " + level.name);
			// The level is matched by the label text, not by selectedLevel, and the first level
			// with that name wins.
			if(levelToLoadLabel.text == level.name)
			{
				Debug.LogWarning("Found level to load in list");
				l = level;
				break;
			}
		}

		if(l!=null)
		{	
			Debug.LogWarning("Loading Selected Level");
			manager.LoadLevel(l);
		}
		else
		{
			Debug.LogWarning("Can't find level to load");
		}

		// The file loader is toggled whether or not a level was found.
		manager.ToggleFileLoader();
	}

	public void DeleteSelectedLevel()
	{
		InsAndOutsLevel l = null;
		Debug.LogWarning("Number of levels in list: " + levels.Count.ToString());
		foreach(InsAndOutsLevel level in levels)
		{
			Debug.LogWarning("Checking level: " + level.name);
			if(levelToLoadLabel.text == level.name)
			{
				Debug.LogWarning("Found level to load in list");
				l = level;
				break;
			}
		}

		if(l!=null)
		{	
			levels.Remove(l);
			Debug.LogWarning("Deleting Selected Level");
			// Saving persists the removal, and reloading rebuilds the buttons and clears the
			// selection.
			SaveLevelsFile();
			LoadLevelsFile();
		}
		else
		{
			Debug.LogWarning("Can't find level to delete");
		}
	}

	//returns a level from the list based on name
	public InsAndOutsLevel GetLevel(string name)
	{
		// Loads on first use. Returns the first level with this name, or null if none matches.
		if(levels == null)
			LoadLevelsFile();

		foreach(InsAndOutsLevel l in levels)
		{
			if(name == l.name)
			{
				Debug.LogWarning("Got level");
				return l;
			}
		}
		Debug.LogWarning("failed to get level");
		return null;
	}

	public void SaveCurrentLevel()
	{
		Debug.LogWarning("save current level");
		if(manager!=null)
		{

			//check if name exists first in the levels list
			foreach(InsAndOutsLevel l in levels)
			{
				// A duplicate name blocks the save. The input is cleared, the placeholder shows
				// the error, and Save is disabled until the name is edited again.
				if(l.name == currentLevelName)
				{
					//found exisitng level
					//put error on text box

					Transform placeholder = currentLevelNameInput.gameObject.transform.Find("Placeholder");
					if(placeholder)
					{
						Text ph = placeholder.gameObject.GetComponent<Text>();
						if(ph)
						{
							ph.text = "Name already exists!";
						}
						placeholder.gameObject.SetActive(true);
					}

					currentLevelNameInput.text = string.Empty;
					saveCurrentLevelButton.interactable = false;

					return;
				}
			}

			InsAndOutsLevel newLevel = manager.GetCurrentLevelData();
			if(newLevel!=null)
			{
				for(int i = 0; i < newLevel.grid.Length; i++)
				{
					Debug.Log("from manager: " + newLevel.grid[i]);
				}

				// The manager supplies the grid data, and the name comes from the input field.
				newLevel.name = currentLevelName;
				levels.Add(newLevel);

				SaveLevelsFile();

				LoadLevelsFile();
			}
			else
				Debug.LogWarning("manager returned null level data!");


		}
		else Debug.LogWarning("Can't get current level data from game manager");


	}

	public void SaveLevelsFile()
	{
		Debug.LogWarning("Saving levels to levels file");

		//Save levels as JSON where the levels file lives, and read them back from what was written
		levelJSON = JsonMapper.ToJson(levels);
		// Application.dataPath is the project's Assets folder when running in the editor.
		System.IO.File.WriteAllText(Application.dataPath + "/Resources/Games/InsAndOuts/InsAndOutsLevels.json", levelJSON);
		levelsFile = new TextAsset(levelJSON);
	}

	public void OnCurrentLevelNameEdit()
	{
		currentLevelName = currentLevelNameInput.text;
		Debug.LogWarning(currentLevelName + " set");

		// Save is enabled only for a non-empty name. Clearing the name does not disable it here.
		if(currentLevelName != string.Empty && currentLevelName != string.Empty)
		{
			saveCurrentLevelButton.interactable = true;
		}
	}



	public void OnEnable()
	{
		// Each time the panel is enabled, Save starts disabled and the name field is filled with
		// the manager's current grid name before the list reloads.
		saveCurrentLevelButton.interactable = false;
		currentLevelName = string.Empty;

		//if the current grid has a name, put it in the text box
		if(manager!=null)
		{
			currentLevelName = manager.GetCurrentGridName();
			currentLevelNameInput.text = currentLevelName;
		}

		LoadLevelsFile();
	}

	public InsAndOutsLevel GetLevelNumber(int index)
	{
		if(levels == null)
			LoadLevelsFile();

		// An index at or past the count returns null.
		if(index < levels.Count)
			return levels[index];

		return null;
	}

	public int GetNumberOfLevels()
	{
		if(levels == null)
			LoadLevelsFile();

		return levels.Count;
	}


	public InsAndOutsLevel GetSelectedLevel()
	{
		// This is null after each reload until a level button is clicked.
		return selectedLevel;
	}
}
