/*
 * Drives small pieces of game UI and holds shared data types. GUITextureRender shows a day count
 * on three digit quads by moving each quad's texture offset within a 4x4 glyph sheet every frame.
 * PurchasePopupScript closes its popup or opens a payment page chosen from the user's state.
 * MultiKeyDictionary offers two-key lookup over nested dictionaries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using UImage = UnityEngine.UI.Image;

public class GUITextureRender : MonoBehaviour
{
	
	// Update is called once per frame
	void Update ()
	{

        // Runs every frame with the current field value, so a change to day from the inspector or
        // other code appears on the next frame.
        SetDay(day);
	
	}
    public GameObject firstDigit;
    public GameObject secondDigit;
    public GameObject thirdDigit;


    public int day;
    private void SetDay(int _day)
    {
        day = _day;
        string _stringDay = day.ToString();

        // Left-pads to three characters: 7 becomes "007" and 42 becomes "042". Only the first
        // three characters are read below.
        if (_stringDay.Length == 2) _stringDay = "0" + _stringDay;
        else if (_stringDay.Length == 1) _stringDay = "00" + _stringDay;

        char[] _dayArray = _stringDay.ToCharArray();

        int _firstNumber = int.Parse(_dayArray[0].ToString());
        int _secondNumber = int.Parse(_dayArray[1].ToString());
        int _thirdNumber = int.Parse(_dayArray[2].ToString());
        //First Digit //
        int _x = _firstNumber % 4;
        // Maps a digit onto a 4x4 sheet read from the top row down, with column n % 4 and row 3 -
        // n / 4. So 7 gives offset (0.75, 0.5) and 0 gives (0, 0.75).
        int _y = 3 - _firstNumber / 4;

        // Renderer.material returns a per-renderer instance, so the offset changes only this quad.
        firstDigit.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.25f * _x, 0.25f * _y);

        //Second Digit//
        _x = _secondNumber % 4;
        _y = 3 - _secondNumber / 4;
        secondDigit.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.25f * _x, 0.25f * _y);

        //Third Digit//
        _x = _thirdNumber % 4;
        _y = 3 - _thirdNumber / 4;
        thirdDigit.GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.25f * _x, 0.25f * _y);

    }
}

public class PurchasePopupScript : MonoBehaviour
{
    public void closePurchasePop()
    {
        Destroy(gameObject);
    }

    public void openPurchasePage()
    {
        var message = MCP.userInfo;
        if (message != null)
        {
            string appLinkByID = MCP.GetAppLinkByID("paymentGatewayExtensionURL" + MCP.appType);
            if (message.nextProductType == "4")
            {
                appLinkByID = MCP.GetAppLinkByID("paymentGatewayMaintenanceURL" + MCP.appType);
            }
            // Checked last, so a negative tutorial step overrides the maintenance link chosen
            // above.
            if (int.Parse(message.memberProfile.tutorialStep) < 0)
            {
                appLinkByID = MCP.GetAppLinkByID("paymentGatewayMainURL" + MCP.appType);
            }
            Application.OpenURL(appLinkByID);
        }
    }
}

/// <summary>
/// Two-level dictionary addressed by a pair of keys
/// </summary>
public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public MultiKeyDictionary()
      : base()
    { }

    /// <summary>
    /// Reading a missing outer key adds an empty inner dictionary and returns it, so lookups grow
    /// the map and never return null.
    /// </summary>
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
                Add(key, new Dictionary<T2, T3>());

            Dictionary<T2, T3> ret;
            TryGetValue(key, out ret);
            return ret;
        }
    }

    /// <summary>
    /// Adds no entries. A missing outer key leaves the inner value null, which gives false.
    /// </summary>
    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> a;
        TryGetValue(key1, out a);
        if (a == null)
            return false;

        return a.ContainsKey(key2);
    }
}

/// <summary>
/// Serializable so the textures and skin can be assigned in the Unity inspector.
/// </summary>
[System.Serializable]
public class Images
{
    public Texture2D clearImage;
    public Texture2D collapseImage;
    public Texture2D clearOnNewSceneImage;
    public Texture2D showTimeImage;
    public Texture2D showSceneImage;
    public Texture2D userImage;
    public Texture2D showMemoryImage;
    public Texture2D softwareImage;
    public Texture2D dateImage;
    public Texture2D showFpsImage;
    public Texture2D showGraphImage;
    public Texture2D graphImage;
    public Texture2D infoImage;
    public Texture2D searchImage;
    public Texture2D closeImage;
    public Texture2D buildFromImage;
    public Texture2D systemInfoImage;
    public Texture2D graphicsInfoImage;
    public Texture2D backImage;
    public Texture2D cameraImage;
    public Texture2D logImage;
    public Texture2D warningImage;
    public Texture2D errorImage;
    public Texture2D barImage;
    public Texture2D button_activeImage;
    public Texture2D even_logImage;
    public Texture2D odd_logImage;
    public Texture2D selectedImage;
    public GUISkin reporterScrollerSkin;
};
