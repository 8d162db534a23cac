/*
 * Shows a scrollable list of the subfolders and ".txt" files in currentFilePath as instantiated
 * buttons, and lets the player move through folders and pick one. Update lists the directory every
 * frame, but it only rebuilds the buttons when both button lists are empty. RefreshFileList
 * destroys the buttons and empties those lists, so OpenFolder and GoUpFolder change folder by
 * setting the path and letting the next Update repopulate. Picking a file either sends its text to
 * GenerateLevel.SetNewLevel (Load) or passes its path to LE_HexController.SetFolder (Save). Close
 * then hides the canvas and unblocks hex clicks.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using HexConnect;

public class FileBrowser : MonoBehaviour
{
	/// <summary>
	/// Both prefabs need a Button and a TextMeshProUGUI on child 1, where Update writes the entry's
	/// name.
	/// </summary>
	public GameObject fileButtonPrefab;
	public GameObject folderButtonPrefab;
	public GameObject mainCanvas;
	public GameObject localCanvas;
	public GameObject currentPathObject;
	/// <summary>
	/// Its child(0).child(0) is the content RectTransform that rows are parented to, child(2) holds
	/// the Scrollbar, and the object itself holds the ScrollRect.
	/// </summary>
	public GameObject folderScrollArea;
	public GameObject selectButton;
	public GameObject noFilesFoundLabel;

	public GameObject leParent;

	public string currentFilePath = "C:\\Users\\player\\Documents\\puzzle_games\\Assets\\Resources\\Games\\HexConnect\\Levels\\";

	/// <summary>
	/// Save shows the select button and makes a file click call SetFolder; Load makes a file click
	/// load the level text.
	/// </summary>
	public AccessType accessType = AccessType.Save;

	private List<GameObject> fileBrowserObjects = null;
	
	private enum FileType
	{
		File,
		Folder
	};

	/// <summary>
	/// A struct, so Update fills in gameObject and rect on a local copy before adding it to
	/// currentFolderObjects.
	/// </summary>
	private struct FolderObject
	{
		public string path;
		public FileType fileType;
		public Rect rect;
		public GameObject gameObject;

		public FolderObject(string p, FileType ft){path = p; fileType = ft; rect = new Rect(0, 0, 0, 0); gameObject = null;}
	};
	/// <summary>
	/// Both lists being empty is the signal for Update to rebuild the listing.
	/// </summary>
	private List<GameObject> currentFolders;
	private List<GameObject> currentFiles;
	/// <summary>
	/// Folders first, then files, in the same order the rows are laid out; Open(int) indexes into
	/// it.
	/// </summary>
	private List<FolderObject> currentFolderObjects;
	/// <summary>
	/// Set after a rebuild so the following frame nudges the scroll velocity and resets the
	/// scrollbar size.
	/// </summary>
	private bool updateVelocity = false;
	public enum AccessType
	{
		Save,
		Load
	};

	public string upPathLimit;

	void Start ()
	{
		currentFolders = new List<GameObject>();
		currentFiles = new List<GameObject>();
		currentFolderObjects = new List<FolderObject>();
		fileBrowserObjects = new List<GameObject>();

		clickTimer = 0.0f;

		// Normalized so later string use never meets null.
		if (upPathLimit == null)
			upPathLimit = string.Empty;

		RefreshFileList();        
	}

	/// <summary>
	/// Does not list the directory itself; emptying the lists makes the next Update rebuild from
	/// currentFilePath.
	/// </summary>
	public void RefreshFileList()
	{
		foreach(GameObject go in currentFiles)
		{
			DestroyImmediate(go);
		}

		currentFiles = new List<GameObject>();
        
		foreach(GameObject go in currentFolders)
		{
			DestroyImmediate(go);
		}

		currentFiles = new List<GameObject>();
		currentFolders = new List<GameObject>();
		currentFolderObjects = new List<FolderObject>();
		// Destroyed objects compare equal to null in Unity, so this prunes their stale references.
		fileBrowserObjects.RemoveAll(item => item == null);

		//Update the current path label.
		if (currentFilePath.Length <= 32)
		{
			currentPathObject.GetComponent<Text> ().text = currentFilePath;
		}
		else
		{
			currentPathObject.GetComponent<Text> ().text = "..." + currentFilePath.Substring (currentFilePath.Length - 32);
		}

		// Resets the content height to 70% of the screen until Update sizes it to the new rows.
		folderScrollArea.transform.GetChild(0).GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(folderScrollArea.GetComponent<RectTransform>().sizeDelta.x, Screen.height * 0.7f);
		folderScrollArea.GetComponent<ScrollRect>().velocity = new Vector2(0, -100);
	}

	/// <summary>
	/// Drops the last path segment and rejoins the rest with '/'. "C:\a\b" becomes "C:/a/", which
	/// OpenFolder trims to "C:/a". With two or fewer segments, as in "C:\a", nothing happens.
	/// </summary>
	public void GoUpFolder()
	{
		// Keeps the leading '/' of rooted Unix-style paths, which Split would otherwise discard.
		string rtn = currentFilePath.StartsWith("/") ? "/" : string.Empty;

		string[] _paths = currentFilePath.Split(new char[] {'/', '\\'}, StringSplitOptions.RemoveEmptyEntries);

		if (_paths.Length <= 2)
		{
			return;
		}
		for (int i = 0; i < _paths.Length - 1; i++)
		{
			rtn += _paths[i] + "/";
		}

		OpenFolder(rtn);
	}

	private byte[] LoadFileData(string path)
	{
		var fileStream = new FileStream(path,FileMode.OpenOrCreate, FileAccess.Read);
		BinaryReader reader = new BinaryReader(fileStream);
		byte[] loadFile = reader.ReadBytes((int)reader.BaseStream.Length);
		reader.Close();
		fileStream.Close();
		return loadFile;
	}

	/// <summary>
	/// Reads the whole file as one string through a StreamReader.
	/// </summary>
	private string LoadTextFileData(string path)
	{
		var fileStream = new FileStream (path, FileMode.OpenOrCreate, FileAccess.Read);
		var reader = new System.IO.StreamReader(fileStream);
		string aText = reader.ReadToEnd();
		reader.Close ();
		fileStream.Close ();
		return aText;
	}

	public void SelectFolder()
	{
		leParent.GetComponent<LE_HexController>().SetFolder(currentFilePath, false);
		Close();
	}

	/// <summary>
	/// The name logged is the last '/'-separated segment, which works because Update rewrites file
	/// paths to use '/'.
	/// </summary>
	private void OpenFile(string path)
    {
        var data = LoadTextFileData(path);
        if (accessType == AccessType.Load)
        {
            var splitNames = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            Debug.LogWarning("Level: " + splitNames[splitNames.Length - 1]);

            Camera.main.gameObject.GetComponent<HexConnect.GenerateLevel>().SetNewLevel(data);
        }
        else
        {
            leParent.GetComponent<LE_HexController>().SetFolder(path, true);
        }

        Close();
    }

    /// <summary>
    /// Trailing separators are removed so every stored path has the same form before the rebuild.
    /// </summary>
    private void OpenFolder(string path)
	{
		string rtn = path;

		rtn = rtn.TrimEnd(new char[] {'/', '\\'});

		currentFilePath = rtn;

		RefreshFileList();
	}

	/// <summary>
	/// -1 means no entry and returns false; otherwise it opens either a folder or a file by its
	/// position in currentFolderObjects.
	/// </summary>
	private bool Open(int index)
	{
		if(index != -1)
		{
			if(currentFolderObjects[index].fileType == FileType.Folder)
			{
				OpenFolder(currentFolderObjects[index].path);
				return true;
			}
			else
			{
				OpenFile (currentFolderObjects [index].path);
			}

			return true;
		}

		return false;
	}

	public void Close()
	{
		localCanvas.SetActive (false);
		// Lets the game board accept hex clicks again once the browser is gone.
		RotateHex.blockHexClick = false;
	}

	private float clickTimer;
	void Update()
	{
		// Accumulates frame time but is capped at 2 seconds.
		clickTimer += Time.deltaTime;
		if (clickTimer > 2.0f)
		{
			clickTimer = 2.0f;
		}

		selectButton.SetActive (accessType == AccessType.Save);

		var subDir = Directory.GetDirectories(currentFilePath);
		string[] files = Directory.GetFiles(currentFilePath);

		// Folder paths keep backslashes with doubled ones collapsed, while file paths are
		// converted to '/' below; both are later split on either separator.
		for (int i = 0; i < subDir.Length; i++)
		{
			subDir[i] = subDir[i].Replace("//", "/");
			subDir[i] = subDir[i].Replace(@"\\", @"\");
		}
        for (int i = 0; i < files.Length; i++)
        {
            files[i] = files[i].Replace("//", "/");
            files[i] = files[i].Replace(@"\", @"/");
            files[i] = files[i].Replace(@"\\", @"/");
        }
        GameObject scrollViewContent = folderScrollArea.transform.GetChild(0).GetChild(0).gameObject;

		if (currentFolders.Count <= 0 && currentFiles.Count <= 0)
		{
			// Rows start 2% of screen height below the top and step down 12% each, at 7% height.
			// On a 1000 px screen they sit at -20, -140, -260, and so on.
			float yVal = -Screen.height * 0.02f;

			int count = 0;

			foreach (string folderPath in subDir)
			{
				var folder = new FolderObject(folderPath, FileType.Folder);
				folder.gameObject = Instantiate(folderButtonPrefab) as GameObject;
				folder.gameObject.transform.SetParent(scrollViewContent.transform);
				// The foreach variable is a fresh variable per iteration in current C#, so each
				// button opens its own path.
				folder.gameObject.GetComponent<Button>().onClick.AddListener(() => { OpenFolder(folderPath); });

				Rect rect = new Rect(Screen.width * 0.39f, yVal, Screen.width * 0.78f, Screen.height * 0.07f);
				folder.rect = rect;
				folder.gameObject.GetComponent<RectTransform>().localPosition = new Vector3(rect.x, rect.y);
				
				var splitNames = folderPath.Split(new char[] {'/', '\\'}, StringSplitOptions.RemoveEmptyEntries);
				var printName = splitNames[splitNames.Length - 1];
				folder.gameObject.transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text = printName;

				currentFolders.Add(folder.gameObject);
				currentFolderObjects.Add(folder);

				yVal -= Screen.height * 0.12f;

				++count;
			}
			foreach (string filePath in files)
			{
				// Only the text after the last '.' is tested, so "a.txt" passes. A name with no
				// '.' is tested as the whole path.
				var splitExtension = filePath.Split(new char[] {'.'}, StringSplitOptions.RemoveEmptyEntries);

				//For now just looking for txt files.
				bool validFile = false;
				if(splitExtension[splitExtension.Length - 1].Contains("txt"))
				{
					validFile = true;
				}
				
				if(validFile)
				{
					var folder = new FolderObject(filePath, FileType.File);
					folder.gameObject = Instantiate(fileButtonPrefab) as GameObject;
					folder.gameObject.transform.SetParent(scrollViewContent.transform);
					folder.gameObject.GetComponent<Button>().onClick.AddListener(() => { OpenFile (filePath); });

					Rect rect = new Rect(Screen.width * 0.39f, yVal, Screen.width * 0.78f, Screen.height * 0.07f);
					folder.rect = rect;
					folder.gameObject.GetComponent<RectTransform>().localPosition = new Vector3(rect.x, rect.y);
                    
					var splitNames = filePath.Split(new char[] {'/', '\\'}, StringSplitOptions.RemoveEmptyEntries);
					var printName = splitNames[splitNames.Length - 1];
					folder.gameObject.transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text = printName;

					currentFiles.Add(folder.gameObject);
					currentFolderObjects.Add(folder);

					yVal -= Screen.height * 0.12f;

					++count;
				}
			}

			//Set panel heights.
			if (count > 0)
			{
				//Size to fit content.
				if (-yVal > Screen.height * 0.6f)
				{
					scrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(folderScrollArea.GetComponent<RectTransform>().sizeDelta.x, -yVal);
				}
				else
				{
					scrollViewContent.GetComponent<RectTransform>().sizeDelta = new Vector2(folderScrollArea.GetComponent<RectTransform>().sizeDelta.x, Screen.height * 0.6f);
				}

				
				if (-yVal >= Screen.height * -0.3f)
				{
					scrollViewContent.GetComponent<RectTransform>().transform.localPosition = new Vector2(0, Mathf.Abs(yVal) * -4f - Screen.height * 0.3f*1000f);
				}
				else
				{
					scrollViewContent.GetComponent<RectTransform>().transform.localPosition = new Vector2(0, Screen.height * -0.3f);
				}
				
				updateVelocity = true;
				count = 0;
			}

			yVal = 0;					
		}
		else if (updateVelocity)
		{
			folderScrollArea.GetComponent<ScrollRect>().velocity = new Vector2(0, -100);
			folderScrollArea.transform.GetChild(2).gameObject.GetComponent<Scrollbar>().size = 1;

			updateVelocity = false;
		}

		// When the directory has no listable entries, the lists stay empty and Update keeps
		// retrying the rebuild each frame.
		noFilesFoundLabel.SetActive (currentFolders.Count + currentFiles.Count == 0);
	}
}
