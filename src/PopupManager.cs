using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Singleton that queues popups, lets them be dragged by the header and draws them with IMGUI over
/// a full-screen fade texture.
/// </summary>
public class PopupManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so the last PopupManager to wake is the one other code reaches.
	/// </summary>
	public static PopupManager instance;

	[SerializeField] public List<Popup> popups;

	Texture icon;
	Texture fadeBackground;
	GUISkin skin;
	float fadeduration = .5f;
	int movingIndex = -1;
	Vector2 clickOffset = Vector2.zero;

	[Serializable]
	public class Popup {
		public string message;
		public string title;
		public Texture icon;
		public bool remove;
		public Rect area;
		public Rect headerArea;
		public float startTime;
	}

	#region PublicMethods

	// Adds a popup to the screen; Pass in message body and header
	public void AddPopup(string msg, string title)
	{
		Popup p = new Popup { message = msg, title = title, remove = false };
		// Each popup is half the screen in both axes, placed at random so it is fully on screen;
		// e.g. 1024x768 gives 512x384 anywhere in x 0..512, y 0..384.
		p.area.width = Screen.width * .5f;
		p.area.height = Screen.height * .5f;
		p.area.x = UnityEngine.Random.Range(0f,Screen.width - p.area.width);
		p.area.y = UnityEngine.Random.Range(0f,Screen.height - p.area.height);

		// The header is the top 15% of the popup and must be moved together with area, since
		// dragging tests headerArea alone.
		p.headerArea = new Rect(p.area.x, p.area.y, p.area.width, p.area.height * .15f);
		p.startTime = Time.time;
		popups.Add(p);
	}

	public bool PopupsVisible 
	{
		get {
			// True while any popup is queued, including one marked for removal but not yet removed
			// in Update.
			if (popups != null && popups.Count > 0)
				return true;
			else
				return false;
		}
	}

	#endregion PublicMethods

	#region UnityMethods

	// Sets the static class
	void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization; Loads assets, set skin and create popup array
	void Start () 
	{
		// Replaces any list filled in the Inspector, so popups added before Start are lost.
		popups = new List<Popup>();
		ResourceRequest newsince = Resources.LoadAsync("news_info");
		ResourceRequest tbO = Resources.LoadAsync("GUI/textbox_overlay");
		ResourceRequest newSkin = Resources.LoadAsync("GUI/NewZingSkin");
	
		// The requests are read at once, so an asset that has not finished loading yet leaves its
		// field null.
		icon = (Texture)newsince.asset;
		fadeBackground = (Texture)tbO.asset;
		skin = (GUISkin)newSkin.asset;
	}
	
	// Drags popups by their header and safely destroys a popup after dismissing it
	void Update () 
	{
		int indexToDelete = -1;
		if (popups != null && popups.Count > 0)
		{
			// Stop dragging when the mouse is released
			if (Input.GetMouseButtonUp(0))
			{
				movingIndex = -1;
				clickOffset = Vector2.zero;
			}

			// Start dragging a popup when its header is clicked
			if (Input.GetMouseButtonDown(0))
			{
				Vector2 mousePos = Input.mousePosition;
				// Input.mousePosition has its origin at the bottom left while GUI rects use the
				// top left, so y is flipped before hit tests.
				mousePos.y = Screen.height - mousePos.y;
				// The first matching header in list order wins, which is the one drawn beneath any
				// overlapping popup.
				for (int i = 0; i < popups.Count; i++)
				{
					if (popups[i].headerArea.Contains(mousePos))
					{
						movingIndex = i;
						// The offset keeps the grab point fixed under the cursor instead of
						// snapping the corner to it.
						clickOffset = new Vector2(popups[i].area.x, popups[i].area.y) - mousePos;
						break;
					}
				}
			}

			// Only one dismissed popup is removed per frame; others wait for later frames.
			for (int i = 0; i < popups.Count; i++)
			{
				if (popups[i].remove)
				{
					indexToDelete = i;
					break;
				}
			}

			// Move the dragged popup along with the mouse
			if (movingIndex >= 0 && movingIndex < popups.Count)
			{
				Vector2 newPos = Input.mousePosition;
				newPos.y = Screen.height - newPos.y;
				newPos += clickOffset;
				popups[movingIndex].area.x = newPos.x;
				popups[movingIndex].area.y = newPos.y;
				popups[movingIndex].headerArea.x = newPos.x;
				popups[movingIndex].headerArea.y = newPos.y;
			}

			if (indexToDelete >= 0)
			{
				// Dragging is cancelled because removal shifts the indices and movingIndex could
				// point at another popup.
				popups.RemoveAt(indexToDelete);
				movingIndex = -1;
			}
		}
	}

	void OnGUI()
	{
		GUI.skin = skin;

		if (popups.Count > 0)
		{
			// Render a texture over the screen to fade out existing assets
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), fadeBackground);
		
			for (int i = 0; i < popups.Count; i++)
			{
				// Iterate through the array of popups and render them accordingly
				DrawPopup(popups[i]);
			}
		}
	}

	// Helper method for OnGUI; Draws the popup and checks for dismissal
	void DrawPopup(Popup p)
	{
		// Alpha rises from 0 to 1 over fadeduration; e.g. 0.25s after adding, per is 0.5. Values
		// past 1 are left unclamped.
		float per =  (Time.time - p.startTime) / fadeduration;
		GUI.color = new Color(1f,1f,1f,per);
		GUI.Box(p.area, string.Empty, "BackPanel");
		GUI.Box(p.headerArea, p.title, "PopupHeader");
		GUI.DrawTexture(new Rect(p.area.x,p.area.y,p.area.height * .15f, p.area.height * .15f), icon, ScaleMode.StretchToFill, true, 10f);
		GUI.Label(new Rect(p.area.x,p.area.y + p.headerArea.height * 1.25f,p.area.width,p.area.height * .8f - p.headerArea.height * 1.25f), p.message,"MainLabelCenter");
		if (GUI.Button(new Rect(p.area.x + p.area.width * .25f,p.area.y + p.area.height * .8f,p.area.width * .5f,p.area.height * .15f),"Dismiss","MainButton"))
		{
			p.remove = true;
		}
		// Restores the tint so later OnGUI code is not drawn faded.
		GUI.color = Color.white;
	}
		
	#endregion UnityMethods
}
