/*
 * Swaps the mouse cursor while the pointer is over this UI element and enables a child
 * BobUIElement on hover. Cursor textures load from Resources in Start. Entering picks a hand
 * cursor for interactable buttons, toggles and sliders and for any scroll rect, or a text cursor
 * for interactable input fields. Exit, disable and destroy all restore the default cursor.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoverPointer : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IEventSystemHandler
{
	private Texture2D buttonTex;

	private Texture2D inputTex;

	private void Start()
	{
		ResourceRequest cursorButton = Resources.LoadAsync("Cursor/zingcursor_hand");
		buttonTex = (Texture2D)cursorButton.asset;
		ResourceRequest cursorInput = Resources.LoadAsync("Cursor/zingcursor_input");
		inputTex = (Texture2D)cursorInput.asset;
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (eventData == null)
		{
			return;
		}
		// Checks run in order without early exit, so the last matching control decides: an object
		// with both a Button and an input field gets the text cursor. The hotspot sits 8 pixels
		// right of the texture's top-left corner.
		Vector2 hotSpot = new Vector2(8f, 0f);
		if (GetComponent<Button>() != null && GetComponent<Button>().interactable)
		{
			Cursor.SetCursor(buttonTex, hotSpot, CursorMode.Auto);
		}
		if (GetComponent<Toggle>() != null && GetComponent<Toggle>().interactable)
		{
			Cursor.SetCursor(buttonTex, hotSpot, CursorMode.Auto);
		}
		if (GetComponent<Slider>() != null && GetComponent<Slider>().interactable)
		{
			Cursor.SetCursor(buttonTex, hotSpot, CursorMode.Auto);
		}
		if (GetComponent<ScrollRect>() != null)
		{
			Cursor.SetCursor(buttonTex, hotSpot, CursorMode.Auto);
		}
		if (GetComponent<InputField>() != null && GetComponent<InputField>().interactable)
		{
			Cursor.SetCursor(inputTex, hotSpot, CursorMode.Auto);
		}
		if (GetComponent<TMPro.TMP_InputField>() != null && GetComponent<TMPro.TMP_InputField>().interactable)
		{
			Cursor.SetCursor(inputTex, hotSpot, CursorMode.Auto);
		}
		if (GetComponentInChildren<BobUIElement>() != null)
		{
			GetComponentInChildren<BobUIElement>().enabled = true;
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
		if (GetComponentInChildren<BobUIElement>() != null)
		{
			GetComponentInChildren<BobUIElement>().enabled = false;
		}
	}

	private void OnDestroy()
	{
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
	}

	private void OnDisable()
	{
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
	}
}
