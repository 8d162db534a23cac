/*
 * Drives the level editor screen. Start loads hex connection textures into the shared static
 * hexTextures table and fills a scroll list with selectable palette hexes. Update tracks the
 * mouse, so the user can press on a palette entry to pick a type, drag a translucent shadow image,
 * and release over a board tile to overwrite that tile's type and sprite. Other public methods,
 * called by UI, rebuild the board at a new size, randomise rotations, and serialise
 * GameManager.levelObjects into the same level string format that GenerateLevel reads. While the
 * save or load panel is open, RotateHex.blockHexClick suppresses input.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class LE_HexController : MonoBehaviour
{
	public GameObject hexPrefab = null;
	public GameObject localCanvas = null;
	public GameObject errorPanel = null;
	public GameObject savePanel = null;
	public GameObject fileBrowser = null;
	public GameObject shadowImageObj = null;
	public InputField saveFilepathInputField = null;
	public InputField saveFolderInputField = null;
	public InputField widthInputField = null;
	public InputField heightInputField = null;
	public ScrollRect editorScroll = null;
	public TextMeshProUGUI errorTextObj = null;

	/// <summary>
	/// Palette entries currently shown in the scroll content. They are rebuilt on every filter
	/// change.
	/// </summary>
	List<GameObject> editorSelectObjects = null;

	/// <summary>
	/// Height of the scroll content at start. It is restored before each rebuild and then replaced
	/// by the computed list height.
	/// </summary>
	float startScrollHeight = 0.0f;

	/// <summary>
	/// A fixed reference resolution of 1024×576 used to map mouse pixels to canvas-centred
	/// coordinates, regardless of the actual screen size.
	/// </summary>
	Rect screenSize = Rect.zero;
	Vector2 mousePosition = Vector2.zero;

	public static bool isInEditor = false;

	/// <summary>
	/// Sentinel meaning nothing is being dragged. It is distinct from -1, which is the blank
	/// palette entry.
	/// </summary>
	const int noTileSelectedVal = -10;
	public int currentHexType = noTileSelectedVal;

	/// <summary>
	/// Static so that LE_HexType.Init can look textures up by palette index. Only some of the 33
	/// slots are assigned below, and the rest stay null.
	/// </summary>
	public static Texture2D[] hexTextures = null;

	void Start()
	{
		// If the lookup gives a scene name, the editor object deactivates itself and reports that
		// it is not in the editor.
		if (SceneManager.GetSceneByName("GameBase").name != null)
		{
			gameObject.SetActive(false);
			isInEditor = false;
		}
		else
		{
			isInEditor = true;
		}

		screenSize = new Rect(0, 0, 1024, 576);

		startScrollHeight = editorScroll.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta.y;

		shadowImageObj.SetActive(false);
		editorSelectObjects = new List<GameObject>();

		hexTextures = new Texture2D[33];

		hexTextures[0] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexNone").asset;
		hexTextures[1] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexNone").asset;
		hexTextures[2] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexSingleCL").asset;
		hexTextures[3] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexSingleFL").asset;
		hexTextures[4] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexSingleS").asset;

		hexTextures[7] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexDoubleCL_FL").asset;
		hexTextures[8] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexDoubleCL_S").asset;
		hexTextures[9] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexDoubleCL_FR").asset;
		hexTextures[11] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexDoubleFL_S").asset;
		hexTextures[12] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexDoubleFL_FR").asset;

		hexTextures[17] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexTripleCL_FL_S").asset;
		hexTextures[18] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexTripleCL_FL_FR").asset;
		hexTextures[24] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexTripleFL_S_CR").asset;

		hexTextures[27] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexQuadCL_FL_S_FR").asset;

		hexTextures[32] = (Texture2D)Resources.LoadAsync("Games/HexConnect/HexagonDirections/HexFull").asset;

		// Shows the full palette: a blank entry followed by indices 0 to 32.
		CreateEditorSelectionObjects(0, hexTextures.Length - 1);
	}

	void DestroyCurrentEditorSelectionObjects()
	{
		for (int i = editorSelectObjects.Count - 1; i >= 0; i--)
		{
			Destroy(editorSelectObjects[i]);
			editorSelectObjects.RemoveAt(i);
		}
	}

	/// <summary>
	/// Always adds one extra blank entry (hexType -1) before the start..end range, placing entries
	/// 120 units apart from y = -34 downwards. For start 0 and end 1, three entries are made,
	/// currentY ends at -394, and the content height becomes |-394 + -34| = 428.
	/// </summary>
	void CreateEditorSelectionObjects(int start, int end)
	{
		DestroyCurrentEditorSelectionObjects();

		Vector2 currScrollSize = editorScroll.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta;
		currScrollSize.y = startScrollHeight;
		editorScroll.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = currScrollSize;

		float startY = -34;
		float currentY = startY;
		float increment = 120;
		for (int i = start - 1; i <= end; i++)
		{
			Vector3 currPos = new Vector3(80, currentY, 0);

			GameObject newEditorHex = Instantiate(hexPrefab, editorScroll.transform.GetChild(0).GetChild(0));
			newEditorHex.GetComponent<RectTransform>().localPosition = currPos;

			if (i < start)
			{
				newEditorHex.name = "HexBlank";
			}
			else
			{
				newEditorHex.name = "Hex" + i.ToString("d2");
			}

			LE_HexType newEditorHexType = newEditorHex.GetComponent<LE_HexType>();
			if (i < start)
			{
				newEditorHexType.hexType = -1;
			}
			else
			{
				newEditorHexType.hexType = i;
			}
			newEditorHexType.Init();

			editorSelectObjects.Add(newEditorHex);

			currentY -= increment;
		}

		float maxScrollHeight = Mathf.Abs((currentY) + startY);
		currScrollSize = editorScroll.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta;
		currScrollSize.y = maxScrollHeight;
		editorScroll.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = currScrollSize;
	}

	/// <summary>
	/// Picks a palette index range by connection count, where 0 means everything. Any other value
	/// leaves start and end at 0, which shows only the blank entry and index 0.
	/// </summary>
	public void FilterHexSelection(int numberOfEdges)
	{
		int start = 0;
		int end = 0;

		switch (numberOfEdges)
		{
			case 0:
				start = 0;
				end = hexTextures.Length - 1;
				break;
			//Blank, 1 connection
			case 1:
				start = 0;
				end = 1;
				break;
			//2 conenctions
			case 2:
				start = 2;
				end = 6;
				break;
			//3 connections
			case 3:
				start = 7;
				end = 16;
				break;
			//4 connections
			case 4:
				start = 17;
				end = 26;
				break;
			//5 connections
			case 5:
				start = 27;
				end = 31;
				break;
			//6 connections
			case 6:
				start = 32;
				end = 32;
				break;
		}

		CreateEditorSelectionObjects(start, end);
	}

	void Update()
	{
		// Shifts the mouse so that (0, 0) is near the centre of the 1024×576 reference area: x
		// minus 499.2, y minus 304.
		mousePosition = new Vector2(Input.mousePosition.x + screenSize.width * -0.4875f,
					       Input.mousePosition.y + screenSize.height * -0.5f - 16);

		ProcessInput();

		if (shadowImageObj.activeInHierarchy)
			shadowImageObj.GetComponent<RectTransform>().localPosition = mousePosition;

		// Scrolling the palette is disabled while a hex is being dragged, so the drag does not
		// also scroll the list.
		editorScroll.enabled = (currentHexType == noTileSelectedVal) ? true : false;

		// Moving this object to the end of its siblings makes its UI draw over the other siblings
		// every frame.
		transform.SetAsLastSibling();
	}

	/// <summary>
	/// The shadow shows the picked texture with half alpha. The blank type uses texture slot 0
	/// tinted black, and other types use their own slot tinted grey.
	/// </summary>
	void UpdateShadowImage(int _hexType)
	{
		if (_hexType == -1)
		{
			Texture2D bgTexture = (Texture2D)Resources.LoadAsync("Games/HexConnect/031-hexagon").asset;
			shadowImageObj.GetComponent<Image>().sprite = Sprite.Create(hexTextures[0]
					   , new Rect(0.0f, 0.0f, hexTextures[0].width, hexTextures[0].height), new Vector2(0.5f, 0.5f));
			shadowImageObj.GetComponent<Image>().color = new Color(0, 0, 0, 0.5f);
		}
		else
		{
			shadowImageObj.GetComponent<Image>().sprite = Sprite.Create(hexTextures[_hexType]
					   , new Rect(0.0f, 0.0f, hexTextures[_hexType].width, hexTextures[_hexType].height)
					   , new Vector2(0.5f, 0.5f));
			shadowImageObj.GetComponent<Image>().color = new Color(0.75f, 0.75f, 0.75f, 0.5f);
		}

	}

	void ProcessInput()
	{
		if (RotateHex.blockHexClick)
		{
			return;
		}

		Vector3 dir = Vector3.zero;
		// A zero-direction raycast only reports a collider that contains the mouse point itself.
		RaycastHit2D hit = Physics2D.Raycast(mousePosition, dir, 10000);

		if (Input.GetMouseButtonDown(0))
		{
			if ((hit.collider != null) && (hit.collider.GetComponent<LE_HexType>() != null))
			{
				// Pressing on a palette entry selects its type. Pressing anywhere else leaves the
				// selection unchanged.
				currentHexType = hit.collider.GetComponent<LE_HexType>().hexType;
				UpdateShadowImage(currentHexType);

				shadowImageObj.SetActive(true);
			}
		}

		if (Input.GetMouseButtonUp(0))
		{
			// Releasing always ends the drag, but only a hit on a "Player"-tagged collider that
			// has an Image modifies a tile.
			if (currentHexType != noTileSelectedVal)
			{
				bool isBlankType = (currentHexType == -1) ? true : false;

				if ((hit.collider != null) && (hit.collider.tag == "Player")
				    && (hit.collider.GetComponent<Image>() != null))
				{
					var clickedHex = hit.collider.GetComponent<ProcessHex>();
					// The board type is the palette index plus one. The blank entry (-1) writes 0,
					// and palette index 2 writes 3.
					clickedHex.hexType = currentHexType + 1;
					clickedHex.ProcessTopper();

					Image clickedHexImage = hit.collider.transform.GetChild(0).GetComponent<Image>();
					Image shadowHexImage = shadowImageObj.GetComponent<Image>();

					clickedHexImage.sprite = shadowHexImage.sprite;

					if (isBlankType)
					{
						clickedHexImage.color = Color.black;
					}
					else
					{
						clickedHexImage.color = Color.white;
					}
				}

				currentHexType = noTileSelectedVal;
				shadowImageObj.SetActive(false);
			}
		}

		// Tab toggles focus between the width and height fields. It does nothing if neither field
		// is focused.
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			if (widthInputField.isFocused)
			{
				heightInputField.Select();
			}
			else if (heightInputField.isFocused)
			{
				widthInputField.Select();
			}
		}
	}

	public void ApplyWidthHeight()
	{
		int parsedWidth = 0;
		int parsedHeight = 0;

		// Both values must parse and be at least 2; otherwise an error message is shown and the
		// board is left unchanged.
		if ((int.TryParse(widthInputField.text, out parsedWidth))
		    && (int.TryParse(heightInputField.text, out parsedHeight))
		    && (parsedWidth > 1)
		    && (parsedHeight > 1))
		{
			string newStartLevelString = string.Empty;
			for (int i = 0; i < parsedHeight; i++)
			{
				for (int j = 0; j < parsedWidth; j++)
				{
					newStartLevelString += "1_0,";
				}
				newStartLevelString = newStartLevelString.TrimEnd(new char[] { ',' });
				newStartLevelString += "-\n";
			}
			// Every cell is type 1 with the second field 0. For a width of 3 and a height of 2 the
			// result is "1_0,1_0,1_0-\n1_0,1_0,1_0".
			newStartLevelString = newStartLevelString.TrimEnd(new char[] { '-', ',', '\n' });

			Camera.main.GetComponent<HexConnect.GenerateLevel>().SetNewLevel(newStartLevelString);
		}
		else
		{
			errorPanel.SetActive(true);
			errorTextObj.text = "Error applying width/height. Minimum 2.";
		}
	}

	public void ShuffleRotation()
	{
		for (int i = 0; i < HexConnect.GameManager.levelObjects.Count; i++)
		{
			for (int j = 0; j < HexConnect.GameManager.levelObjects[i].Count; j++)
			{
				GameObject currObj = HexConnect.GameManager.levelObjects[i][j];

				if (currObj != null)
				{
					RotateHex currRH = currObj.GetComponent<RotateHex>();
					if (currRH != null)
					{
						// Random.Range with integer arguments excludes the maximum, so each tile
						// gets 0 to 5 steps of rotAngle. Power connectivity is recomputed once,
						// after every tile has been rotated.
						int shuffledRot = Random.Range(0, 6);
						currRH.SnapRotation(shuffledRot * RotateHex.rotAngle);
					}
				}
			}
		}

		Camera.main.GetComponent<HexConnect.GameManager>().UpdatePowerConnection();
	}

	/// <summary>
	/// Clicks on hexes stay blocked for as long as the save panel is open.
	/// </summary>
	public void OpenSavePanel(bool _enable)
	{
		RotateHex.blockHexClick = _enable;

		savePanel.SetActive(_enable);
	}

	public void OpenSaveFileBrowser()
	{
		fileBrowser.SetActive(true);
		fileBrowser.GetComponent<FileBrowser>().accessType = FileBrowser.AccessType.Save;
	}

	/// <summary>
	/// With a filename, splits on both slash kinds, keeps the text before the first '.' as the
	/// name, and rejoins the folders with '/', keeping a leading slash. For example,
	/// "C:\Levels\a.txt" gives the name "a" and the folder "C:/Levels".
	/// </summary>
	public void SetFolder(string currentFilePath, bool includesFilename)
	{
		if (includesFilename)
		{
			string[] pathSplit = currentFilePath.Split(new char[] { '/', '\\' },
				System.StringSplitOptions.RemoveEmptyEntries);

			saveFilepathInputField.text = pathSplit[pathSplit.Length - 1].Split(new char[] { '.' },
					System.StringSplitOptions.RemoveEmptyEntries)[0];

			string path = (currentFilePath.StartsWith("/") || currentFilePath.StartsWith("\\")) ? "/" : string.Empty;
			for (int i = 0; i < pathSplit.Length - 1; i++)
			{
				path += pathSplit[i] + "/";
			}

			path = path.TrimEnd(new char[] { '/' });
			saveFolderInputField.text = path;
		}
		else
		{
			saveFolderInputField.text = currentFilePath;
		}
	}

	/// <summary>
	/// Writes one "type_second-field" entry per grid slot, using "0_0" for empty slots, with rows
	/// joined by "-\n". Rows keep a trailing comma, which GenerateLevel's RemoveEmptyEntries split
	/// discards.
	/// </summary>
	public void SaveLevel()
	{
		string saveLevelString = string.Empty;

		for (int i = 0; i < HexConnect.GameManager.levelObjects.Count; i++)
		{
			for (int j = 0; j < HexConnect.GameManager.levelObjects[i].Count; j++)
			{
				if (HexConnect.GameManager.levelObjects[i][j] == null)
				{
					saveLevelString += "0_0,";
					continue;
				}

				ProcessHex currHP = HexConnect.GameManager.levelObjects[i][j].GetComponent<ProcessHex>();

				saveLevelString += currHP.hexType.ToString();
				saveLevelString += "_";
				saveLevelString += currHP.GetComponent<RotateHex>().currentRot;
				saveLevelString += ",";
			}
			saveLevelString += "-\n";
		}

		saveLevelString = saveLevelString.TrimEnd(new char[] { '-', ',', '\n' });

		try
		{
			string folderPath = saveFolderInputField.text.TrimEnd(new char[] { '/', '\\' });
			string filePath = folderPath + "/" + saveFilepathInputField.text + ".txt";

			string[] pathSplit = filePath.Split(new char[] { '/' },
				System.StringSplitOptions.RemoveEmptyEntries);

			// Creates each missing intermediate folder in turn, but not the first path component.
			// For "C:/Levels/New/a.txt", the folders "C:/Levels" and "C:/Levels/New" are checked
			// and created.
			string path = filePath.StartsWith("/") ? "/" + pathSplit[0] : pathSplit[0];
			for (int i = 1; i < pathSplit.Length - 1; i++)
			{
				path = path + "/" + pathSplit[i];
				if (!Directory.Exists(path)) Directory.CreateDirectory(path);
			}

			if (!File.Exists(filePath))
			{
				FileStream file = File.Create(filePath);
				file.Close();
			}

			File.WriteAllText(filePath, saveLevelString);

			// The panel closes only on success. Any exception in building the path or writing the
			// file shows the error panel and leaves the save panel open.
			OpenSavePanel(false);

			Debug.LogWarning("Saved " + saveFilepathInputField.text + ": " + saveLevelString);
		}
		catch
		{
			errorPanel.SetActive(true);
			errorTextObj.text = "Error saving level file.";
		}
	}

	public void OpenLoadPanel(bool _enable)
	{
		RotateHex.blockHexClick = _enable;

		fileBrowser.SetActive(_enable);
		// The access type is set to Load whether the panel is being opened or closed.
		fileBrowser.GetComponent<FileBrowser>().accessType = FileBrowser.AccessType.Load;
	}

	public void CloseErrorPopup()
	{
		errorPanel.SetActive(false);
	}
}
