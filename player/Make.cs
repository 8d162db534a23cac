using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Helpers that build the scenes' objects: canvases, panels, texts, buttons, toggles and input fields,
/// placed in canvas pixels from the parent's centre (a screen canvas is laid out at 1920x1080).
/// </summary>
public static class Make
{
	/// <summary>A screen-space canvas at the root of the scene being built.</summary>
	public static GameObject Canvas(string name)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.AddComponent<Canvas>();
		// Laid out at 1920x1080 and scaled to the window.
		var scaler = go.AddComponent<CanvasScaler>();
		scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		scaler.referenceResolution = new Vector2(1920, 1080);
		go.AddComponent<GraphicRaycaster>();
		return go;
	}

	public static GameObject Panel(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent, false);
		go.transform.localPosition = new Vector3(x, y, 0);
		((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
		go.SetActive(active);
		return go;
	}

	public static T Add<T>(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 40) where T : Component
	{
		return Panel(name, parent, x, y, w, h).AddComponent<T>();
	}

	public static TextMeshProUGUI Text(string name, Transform parent, string text = "", float x = 0, float y = 0, float w = 300, float h = 40)
	{
		TextMeshProUGUI t = Add<TextMeshProUGUI>(name, parent, x, y, w, h);
		t.text = text;
		t.raycastTarget = false;
		return t;
	}

	public static Image Image(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100)
	{
		Image i = Add<Image>(name, parent, x, y, w, h);
		i.sprite = Resources.Load<Sprite>("GUI/blank");
		return i;
	}

	/// <summary>A button with an image, and a child "Text" when it has a label.</summary>
	public static Button Button(string name, Transform parent, UnityAction onClick, string label = null, float x = 0, float y = 0, float w = 200, float h = 60)
	{
		Image image = Image(name, parent, x, y, w, h);
		var b = image.gameObject.AddComponent<Button>();
		b.targetGraphic = image;
		if (label != null) Text("Text", b.transform, label, 0, 0, w, h);
		if (onClick != null) b.onClick.AddListener(onClick);
		return b;
	}

	/// <summary>A slider with an image, which takes the mouse as a slider's graphics do.</summary>
	public static Slider Slider(string name, Transform parent, float x, float y, float w, float h)
	{
		return Image(name, parent, x, y, w, h).gameObject.AddComponent<Slider>();
	}

	public static Toggle Toggle(string name, Transform parent, float x = 0, float y = 0, bool on = false)
	{
		Image box = Image(name, parent, x, y, 40, 40);
		var t = box.gameObject.AddComponent<Toggle>();
		t.targetGraphic = box;
		t.graphic = Image("Checkmark", box.transform, 0, 0, 30, 30);
		t.SetIsOnWithoutNotify(on);
		return t;
	}

	/// <summary>An input field with its text component as a child "Text".</summary>
	public static TMP_InputField InputField(string name, Transform parent, float x = 0, float y = 0, bool password = false)
	{
		Image back = Image(name, parent, x, y, 400, 60);
		var field = back.gameObject.AddComponent<TMP_InputField>();
		field.targetGraphic = back;
		field.textComponent = Text("Text", back.transform, "", 0, 0, 380, 50);
		if (password) field.contentType = TMP_InputField.ContentType.Password;
		return field;
	}
}
