/*
 * Captures the screen when the object is enabled and uses it as the sprite of the Background
 * child. OnEnable starts a coroutine that waits for the end of the frame, so ReadPixels reads the
 * fully rendered frame, and then calls SetBackground. The doscreenshot flag limits SetBackground
 * to one capture per enable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LoadingBackground : MonoBehaviour
{
    private Texture2D screenshot;
    private Image backgroundImage;
    private bool doscreenshot;

    private bool saveLastImageInProjectFolder = true;

    public void OnEnable()
    {
        StartCoroutine(SetBackgroundScreenshot());
    }

    private IEnumerator SetBackgroundScreenshot()
    {
        doscreenshot = true;
        yield return new WaitForEndOfFrame();
        SetBackground();
    }

    public void SetBackground()
    {
        // A direct call while no capture is pending does nothing.
        if (doscreenshot == true)
        {
            if (backgroundImage == null)
            {
                backgroundImage = transform.Find("Background").gameObject.GetComponent<Image>();
                Debug.LogWarning("got bg image reference: " + (backgroundImage != null && backgroundImage.sprite != null ? backgroundImage.sprite.name : "none"));
            }

            if (screenshot == null || screenshot.width != Screen.width || screenshot.height != Screen.height)
            {
                // Rebuilt whenever the screen size differs from the size of the last capture.
                screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            }

            if (backgroundImage != null && screenshot != null)
            {
                Debug.LogWarning("SETTING BACKGROUND SCREENSHOT");
                // Reads the whole screen into the texture at its origin; the texture was sized to
                // match just above.
                screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
                screenshot.Apply();

                // The PNG is written to the folder above Application.dataPath; a failed write is
                // logged, and the sprite is still set.
                if (saveLastImageInProjectFolder)
                {
                    byte[] bytes = screenshot.EncodeToPNG();
                    string filePath = Application.dataPath + "/../BackgroundScreenshot.png";
                    Debug.LogWarning("Writing screenshot to: " + filePath);
                    try
                    {
                        System.IO.File.WriteAllBytes(filePath, bytes);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogWarning("Could not write screenshot: " + e.Message);
                    }
                }

                // The pivot (0, 0) puts the sprite's origin at its bottom-left corner.
                backgroundImage.sprite = Sprite.Create(screenshot, new Rect(0, 0, Screen.width, Screen.height), new Vector2(0, 0));
            }
            doscreenshot = false;
        }
    }
}
