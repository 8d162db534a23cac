/*
 * Gives a palette hex its sprite and tint from its hexType. Type -1 is a blank hexagon drawn
 * black, type 0 is a battery with a blue tint, type 1 is a light, and other types use
 * LE_HexController.hexTextures, which Start must fill first.
 */
using UnityEngine;
using UnityEngine.UI;

public class LE_HexType : MonoBehaviour
{
	public int hexType = -1;

	public void Init()
	{
		try
		{
			Texture2D currTexture = null;
			if (hexType == -1)
			{
				currTexture = (Texture2D)Resources.LoadAsync("Games/HexConnect/031-hexagon").asset;
			}
			else if (hexType == 0)
			{
				currTexture = (Texture2D)Resources.LoadAsync("Games/HexConnect/battery").asset;
			}
			else if (hexType == 1)
			{
				currTexture = (Texture2D)Resources.LoadAsync("Games/HexConnect/lightOn").asset;
			}
			else
			{
				currTexture = LE_HexController.hexTextures[hexType];
			}

			var sprite = Sprite.Create(currTexture, new Rect(0.0f, 0.0f, currTexture.width, currTexture.height), new Vector2(0.5f, 0.5f));
			GetComponent<Image>().sprite = sprite;

			if (hexType == -1)
			{
				GetComponent<Image>().color = Color.black;
			}
			else if (hexType == 0)
			{
				GetComponent<Image>().color = new Color32(102, 181, 200, 255);
			}
			else
			{
				GetComponent<Image>().color = Color.white;
			}
		}
		catch
		{
			// Any exception while building the sprite, including a texture slot that is null, is
			// logged with the type and leaves the image as it was.
			Debug.LogWarning("Error: " + hexType);
		}
	}
}
