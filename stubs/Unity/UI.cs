// Stand-in for the Unity engine's UI: events (UnityEvent), the event system's pointer handlers, the UI
// components (Text, Image, Button, Toggle, Slider, InputField, ScrollRect...) and the text components
// of the TMPro namespace. Nothing is drawn: each keeps its state and raises its events. A click is
// given by EngineLoop.Click, as the player's `click` command does, or by the mouse over the object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> calls = new List<Delegate>();
		public void RemoveAllListeners() { calls.Clear(); }
		protected void Call(params object[] args)
		{
			foreach (Delegate d in calls.ToArray())
			{
				try { d.DynamicInvoke(args); }
				catch (Exception e) { EngineLoop.Report(e); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void Invoke() { Call(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { Call(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public int clickCount { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public int index;
		public Vector2 screenPosition;
	}

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem first;
		public static EventSystem current
		{
			get
			{
				if (first == null) first = FindObjectOfType<EventSystem>();
				if (first == null) first = new GameObject("EventSystem").AddComponent<EventSystem>();
				return first;
			}
			set { first = value; }
		}
		public GameObject currentSelectedGameObject { get; private set; }
		public int pixelDragThreshold { get; set; } = 10;
		public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, null); }
		public void SetSelectedGameObject(GameObject selected, BaseEventData data)
		{
			if (currentSelectedGameObject == selected) return;
			GameObject old = currentSelectedGameObject;
			currentSelectedGameObject = selected;
			// This stub switches the selection before it sends deselect, and it calls every
			// handler component, enabled or not. Unity sends deselect while the old object is
			// still current and skips disabled components.
			if (old != null) foreach (IDeselectHandler h in old.GetComponents<IDeselectHandler>()) h.OnDeselect(new BaseEventData(this));
			if (selected != null) foreach (ISelectHandler h in selected.GetComponents<ISelectHandler>()) h.OnSelect(new BaseEventData(this));
		}

		/// <summary>The active UI graphics under the pointer, topmost first.</summary>
		public void RaycastAll(PointerEventData eventDataPointer, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			int i = 0;
			foreach (GameObject g in UIPointer.Under(eventDataPointer.position))
				raycastResults.Add(new RaycastResult { gameObject = g, index = i++, screenPosition = eventDataPointer.position });
		}
		internal static void Reset() { first = null; }
	}


	/// <summary>Finds UI objects on screen, from their RectTransforms and the canvas they are under.</summary>
	static class UIPointer
	{
		internal static Rect ScreenRect(RectTransform rt)
		{
			var corners = new Vector3[4];
			rt.GetWorldCorners(corners);
			Canvas canvas = rt.GetComponentInParent<Canvas>();
			if (canvas != null) canvas = canvas.rootCanvas;
			Camera cam = canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.worldCamera ?? Camera.main : null;
			if (canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				// An overlay canvas sits with its centre at the screen's centre.
				Vector3 offset = new Vector3(Screen.width / 2f, Screen.height / 2f) - canvas.transform.position;
				for (int i = 0; i < 4; i++) corners[i] += offset;
			}
			else if (cam != null) for (int i = 0; i < 4; i++) corners[i] = cam.WorldToScreenPoint(corners[i]);
			var r = new Bounds(corners[0], Vector3.zero);
			foreach (Vector3 c in corners) r.Encapsulate(c);
			return new Rect(r.min.x, r.min.y, r.size.x, r.size.y);
		}

		internal static IEnumerable<GameObject> Under(Vector2 point)
		{
			// Any raycast-target Graphic counts here, whether or not its canvas has a
			// GraphicRaycaster. Topmost is taken as the reverse of FindObjectsOfType order. Unity
			// needs a raycaster and sorts hits by canvas and depth.
			return UnityEngine.Object.FindObjectsOfType<UI.Graphic>()
				.Where(g => g.raycastTarget && g.transform is RectTransform && ScreenRect((RectTransform)g.transform).Contains(point))
				.Select(g => g.gameObject).Reverse().ToArray();
		}
	}

	/// <summary>
	/// Sends pointer enter and exit as the mouse moves, as the event system does: the topmost UI object
	/// under the mouse and its parents are entered, and what the mouse has left is exited. An object
	/// that a scripted click entered is exited when the mouse next moves.
	/// </summary>
	static class UIHover
	{
		static readonly List<GameObject> entered = new List<GameObject>();
		static Vector3 last;

		internal static void Reset() { entered.Clear(); last = Vector3.zero; }

		internal static void Entered(GameObject go) { if (!entered.Contains(go)) entered.Add(go); }

		internal static void Send()
		{
			if (Input.mousePosition == last) return;
			last = Input.mousePosition;
			var data = new PointerEventData(EventSystem.current) { position = last };
			var now = new List<GameObject>();
			GameObject top = UIPointer.Under(last).FirstOrDefault();
			for (Transform t = top != null ? top.transform : null; t != null; t = t.parent) now.Add(t.gameObject);
			foreach (GameObject go in entered.ToArray())
			{
				if (now.Contains(go)) continue;
				entered.Remove(go);
				if (go != null && go.activeInHierarchy) foreach (IPointerExitHandler h in go.GetComponents<IPointerExitHandler>()) h.OnPointerExit(data);
			}
			foreach (GameObject go in now)
			{
				if (entered.Contains(go)) continue;
				entered.Add(go);
				foreach (IPointerEnterHandler h in go.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(data);
			}
		}
	}

	/// <summary>
	/// Sends the left button to the topmost UI object under the mouse, as the event system does: a press
	/// selects what it lands on (nothing, when that takes no selection) and goes to the nearest handler up
	/// the hierarchy; a release over the pressed object clicks it; a move of the held button past the
	/// drag threshold begins a drag, which takes the click from a pressed object that is not dragged.
	/// </summary>
	static class UIPress
	{
		static PointerEventData data;
		static bool dragging;

		internal static void Reset() { data = null; dragging = false; }

		/// <summary>The handlers T of an object that take events: those of active objects and enabled components.</summary>
		static IEnumerable<T> Handlers<T>(GameObject go)
		{
			return go == null ? new T[0] : go.GetComponents<T>().Where(h => !(h is Behaviour) || ((Behaviour)(object)h).isActiveAndEnabled);
		}

		/// <summary>The nearest object from go up that has a handler T.</summary>
		static GameObject Handler<T>(GameObject go)
		{
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
			return null;
		}

		static void Send<T>(GameObject go, Action<T> call)
		{
			foreach (T h in Handlers<T>(go).ToArray()) call(h);
		}

		internal static void Send()
		{
			Vector2 at = Input.mousePosition;
			GameObject over = UIPointer.Under(at).FirstOrDefault();
			if (Input.GetMouseButtonDown(0))
			{
				data = new PointerEventData(EventSystem.current) { position = at, pressPosition = at, clickCount = 1 };
				dragging = false;
				EventSystem.current.SetSelectedGameObject(Handler<ISelectHandler>(over));
				data.pointerPress = Handler<IPointerDownHandler>(over);
				Send<IPointerDownHandler>(data.pointerPress, h => h.OnPointerDown(data));
				if (data.pointerPress == null) data.pointerPress = Handler<IPointerClickHandler>(over);
				data.pointerDrag = Handler<IDragHandler>(over);
			}
			if (data == null) return;
			data.delta = at - data.position;
			data.position = at;
			if (data.pointerDrag != null && !dragging && (at - data.pressPosition).magnitude >= EventSystem.current.pixelDragThreshold)
			{
				Send<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
				dragging = true;
			}
			if (dragging && data.delta != Vector2.zero)
			{
				if (data.pointerPress != data.pointerDrag)
				{
					Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
					data.pointerPress = null;
				}
				Send<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
			}
			if (Input.GetMouseButtonUp(0))
			{
				Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
				if (data.pointerPress != null && data.pointerPress == Handler<IPointerClickHandler>(over)) Send<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
				if (dragging) Send<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
				data = null;
			}
		}
	}
}

namespace UnityEngine
{
	public static partial class EngineLoop
	{
		/// <summary>Where a UI object shows on the screen, in pixels.</summary>
		public static Rect ScreenRect(RectTransform rt) { return UIPointer.ScreenRect(rt); }

		/// <summary>Clicks a UI object or collider as a user's click would: pointer down, up and click
		/// handlers, a Button's onClick, a Toggle's flip, an input field's focus, or OnMouseDown/Up on a
		/// collider. Returns false when the object is inactive or not interactable.</summary>
		public static bool Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			var sel = go.GetComponent<UI.Selectable>();
			if (sel != null && !sel.IsInteractable()) return false;
			var data = new PointerEventData(EventSystem.current) { position = go.transform is RectTransform ? UIPointer.ScreenRect((RectTransform)go.transform).center : (Vector2)Input.mousePosition, clickCount = 1, pointerPress = go };
			bool any = false;
			foreach (IPointerEnterHandler h in go.GetComponents<IPointerEnterHandler>()) { h.OnPointerEnter(data); }
			UIHover.Entered(go);
			foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) { h.OnPointerDown(data); any = true; }
			foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) { h.OnPointerUp(data); any = true; }
			foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) { h.OnPointerClick(data); any = true; }
			if (sel != null) { EventSystem.current.SetSelectedGameObject(go); any = true; }
			if (!any && (go.GetComponent<Collider>() != null || go.GetComponent<Collider2D>() != null))
			{
				foreach (string m in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
					foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Messages.Send(mb, m, null);
				any = true;
			}
			return any;
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		Material mat;
		public virtual Material material { get { return mat ?? defaultMaterial; } set { mat = value; } }
		/// <summary>
		/// Each read builds a new material with no shader. Unity returns one shared default UI
		/// material.
		/// </summary>
		public static Material defaultGraphicMaterial { get { return new Material((Shader)null); } }
		public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}

	public class RawImage : Graphic
	{
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
					selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f
				};
			}
		}
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite highlightedSprite;
	}

	public class Selectable : UIBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition { None, ColorTint, SpriteSwap }
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Transition transition = Transition.ColorTint;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
		public SpriteState spriteState;
		public Graphic targetGraphic;

		public virtual bool IsInteractable()
		{
			// Only the interactable flag counts here. Unity also treats a Selectable as not
			// interactable when a parent CanvasGroup is not interactable.
			return m_Interactable;
		}
		public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
		/// <summary>
		/// These handlers do nothing in the stub, so no colour tint or sprite swap from colors or
		/// spriteState is applied. Unity changes the selection state and its transition on enter,
		/// exit, select and deselect.
		/// </summary>
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		public virtual void OnSelect(BaseEventData eventData) { }
		public virtual void OnDeselect(BaseEventData eventData) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] bool m_IsOn;
		public Graphic graphic;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
		public void SetIsOnWithoutNotify(bool value) { Set(value, false); }
		void Set(bool value, bool notify)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			// The graphic is only enabled here, whether the toggle turns on or off, so it does not
			// reflect the state. Unity fades the graphic's alpha to 1 or 0.
			if (graphic != null) graphic.enabled = true;
			if (notify) onValueChanged.Invoke(value);
		}
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
	}

	public class Slider : Selectable, IPointerDownHandler, IDragHandler
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[SerializeField] float m_Value, m_MinValue, m_MaxValue = 1;
		public bool wholeNumbers;
		public Direction direction;
		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value, true); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value, true); } }
		public float value { get { return m_Value; } set { Set(value, true); } }
		public float normalizedValue { get { return Mathf.InverseLerp(m_MinValue, m_MaxValue, m_Value); } set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); } }
		void Set(float v, bool notify)
		{
			v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
			if (wholeNumbers) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}

		/// <summary>A press or a drag sets the value from where the pointer is along the slider.</summary>
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			Rect r = EngineLoop.ScreenRect((RectTransform)transform);
			bool vertical = direction == Direction.BottomToTop || direction == Direction.TopToBottom;
			float t = vertical ? Mathf.InverseLerp(r.yMin, r.yMax, eventData.position.y) : Mathf.InverseLerp(r.xMin, r.xMax, eventData.position.x);
			normalizedValue = direction == Direction.RightToLeft || direction == Direction.TopToBottom ? 1 - t : t;
		}
		public virtual void OnDrag(PointerEventData eventData) { OnPointerDown(eventData); }
	}

	public class Scrollbar : Selectable
	{
		public float size = 0.2f;
	}

	/// <summary>A drag moves the content with the mouse along the enabled axes; when no drag holds it, the
	/// content comes back to fill the view (or, when smaller, to its start by its pivot): at once when
	/// clamped, by a spring when elastic.</summary>
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public RectTransform content, viewport;
		public bool horizontal = true, vertical = true;
		public MovementType movementType = MovementType.Elastic;
		public float elasticity = 0.1f;
		public Scrollbar horizontalScrollbar, verticalScrollbar;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		public Vector2 velocity { get; set; }

		RectTransform View { get { return viewport != null ? viewport : transform as RectTransform; } }

		float Normalized(int axis)
		{
			if (content == null) return 0;
			Rect c = content.rect, v = View.rect;
			float hidden = c.size[axis] - v.size[axis];
			if (hidden <= 0) return 0;
			float contentMin = content.localPosition[axis] + c.min[axis];
			return Mathf.Clamp01((v.min[axis] - contentMin) / hidden);
		}

		void SetNormalized(float value, int axis)
		{
			if (content == null) return;
			Rect c = content.rect, v = View.rect;
			float hidden = Mathf.Max(0, c.size[axis] - v.size[axis]);
			Vector3 p = content.localPosition;
			p[axis] = v.min[axis] - value * hidden - c.min[axis];
			Move(p);
		}

		void Move(Vector3 p)
		{
			if (content.localPosition == p) return;
			content.localPosition = p;
			onValueChanged.Invoke(normalizedPosition);
		}

		bool dragging;
		Vector3 dragStart;

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive() || content == null) return;
			dragging = true;
			dragStart = content.localPosition;
		}

		/// <summary>Moves the content by the mouse's way from the press, from screen pixels to the view's units.</summary>
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!dragging || !IsActive()) return;
			Rect screen = EngineLoop.ScreenRect(View), v = View.rect;
			// The move is measured from the press point. Unity's ScrollRect measures from where
			// the pointer was when the drag began, past the drag threshold, so here the content
			// also takes up those first pixels.
			Vector2 by = eventData.position - eventData.pressPosition;
			Move(dragStart + new Vector3(horizontal ? by.x * v.width / screen.width : 0, vertical ? by.y * v.height / screen.height : 0));
		}

		public virtual void OnEndDrag(PointerEventData eventData) { dragging = false; }

		/// <summary>How far the content must move along the axis to fill the view, as the engine reckons it.</summary>
		float Offset(int axis)
		{
			Rect c = content.rect, v = View.rect;
			float min = content.localPosition[axis] + c.min[axis], size = c.size[axis];
			if (size < v.size[axis])
			{
				min -= (v.size[axis] - size) * content.pivot[axis];
				size = v.size[axis];
			}
			float toMin = v.min[axis] - min, toMax = v.max[axis] - (min + size);
			return toMin < -0.001f ? toMin : toMax > 0.001f ? toMax : 0;
		}

		void LateUpdate()
		{
			// There is no inertia: released content that is already inside its bounds stops at
			// once. Unity's default inertia keeps it moving and slows it down.
			if (content == null || dragging || movementType == MovementType.Unrestricted) return;
			Vector3 p = content.localPosition;
			Vector2 speed = velocity;
			for (int axis = 0; axis < 2; axis++)
			{
				float offset = (axis == 0 ? horizontal : vertical) ? Offset(axis) : 0;
				if (offset == 0) continue;
				float s = speed[axis];
				p[axis] = movementType == MovementType.Clamped ? p[axis] + offset : Mathf.SmoothDamp(p[axis], p[axis] + offset, ref s, elasticity);
				speed[axis] = s;
			}
			velocity = speed;
			Move(p);
		}

		public Vector2 normalizedPosition { get { return new Vector2(Normalized(0), Normalized(1)); } set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); } }
	}

	/// <summary>What the two input fields share: the text with its limit, the shown text, focus and the edit events.</summary>
	public abstract class InputFieldBase : Selectable, IPointerClickHandler
	{
		[SerializeField] string m_Text = "";
		public int characterLimit;
		public bool isFocused { get; private set; }
		internal abstract UnityEvent<string> Changed { get; }
		internal abstract UnityEvent<string> Ended { get; }
		internal abstract bool Hidden { get; }
		internal abstract void Show(string shown);
		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == m_Text) return;
				m_Text = v;
				Show(Hidden ? new string('*', v.Length) : v);
				Changed.Invoke(v);
			}
		}
		/// <summary>Focuses the field and selects it, which takes the focus from the field selected before.</summary>
		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			// Focus is set at once here. Unity's InputField defers activation to its next update,
			// so isFocused stays false until then.
			isFocused = true;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}
		public void DeactivateInputField() { if (isFocused) { isFocused = false; Ended.Invoke(m_Text); } }
		public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
		public override void OnSelect(BaseEventData eventData) { ActivateInputField(); }
		public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); }
	}

	public class InputField : InputFieldBase
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public enum ContentType { Standard, Password }
		public enum InputType { Standard, Password }
		public Text textComponent;
		public ContentType contentType;
		public InputType inputType;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		internal override UnityEvent<string> Changed { get { return onValueChanged; } }
		internal override UnityEvent<string> Ended { get { return onEndEdit; } }
		internal override bool Hidden { get { return contentType == ContentType.Password || inputType == InputType.Password; } }
		internal override void Show(string shown) { if (textComponent != null) textComponent.text = shown; }
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
		public float scaleFactor = 1;

		/// <summary>Places a root screen-overlay canvas at the screen's centre and scales it to the screen,
		/// as the engine does each frame: its world units are then screen pixels.</summary>
		void Update()
		{
			var canvas = GetComponent<Canvas>();
			if (canvas == null || canvas.renderMode != RenderMode.ScreenSpaceOverlay || transform.parent != null) return;
			float s = scaleFactor;
			if (uiScaleMode == ScaleMode.ScaleWithScreenSize)
			{
				float w = Mathf.Log(Screen.width / referenceResolution.x, 2), h = Mathf.Log(Screen.height / referenceResolution.y, 2);
				s = Mathf.Pow(2, Mathf.Lerp(w, h, matchWidthOrHeight));
			}
			canvas.scaleFactor = s;
			transform.localScale = new Vector3(s, s, s);
			transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		}
		void OnEnable() { Update(); }
	}

	public class GraphicRaycaster : UIBehaviour
	{
	}
}

namespace TMPro
{
	using UnityEngine.UI;

	[Flags]
	public enum FontStyles { Normal = 0, Bold = 1, Italic = 2 }

	public class TMP_FontAsset : UnityEngine.Object { }

	public class TMP_Text : Graphic
	{
		[UnityEngine.SerializeField] string m_text = "";
		public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
		public TMP_FontAsset font;
		public float fontSize = 36;
		public FontStyles fontStyle;
		public bool enableWordWrapping = true;
		public UnityEngine.Vector4 margin;
		public UnityEngine.Color32 outlineColor = UnityEngine.Color.black;
		public float outlineWidth;
		public float alpha { get { return color.a; } set { UnityEngine.Color c = color; c.a = value; color = c; } }
		/// <summary>
		/// Sizes are estimated as half the font size per character and one font size per
		/// newline-separated line, with no wrapping or glyph measurement as TextMesh Pro does.
		/// renderedWidth and renderedHeight repeat these values, GetPreferredValues always gives
		/// one line of height, and ForceMeshUpdate does nothing.
		/// </summary>
		public float preferredWidth { get { return text.Length * fontSize * 0.5f; } }
		public float preferredHeight { get { return (text.Count(c => c == '\n') + 1) * fontSize; } }
		public void SetText(string t) { text = t; }
		public void ForceMeshUpdate() { }
		public float renderedWidth { get { return preferredWidth; } }
		public float renderedHeight { get { return preferredHeight; } }
		public UnityEngine.Vector2 GetPreferredValues() { return GetPreferredValues(text); }
		public UnityEngine.Vector2 GetPreferredValues(string t) { return new UnityEngine.Vector2(t.Length * fontSize * 0.5f, fontSize); }
	}

	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text
	{
	}

	public class TMP_InputField : InputFieldBase
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		[Serializable] public class SelectionEvent : UnityEvent<string> { }
		public enum ContentType { Standard, Password }
		public enum InputType { Standard, Password }
		public TMP_Text textComponent;
		public ContentType contentType;
		public InputType inputType;
		public UnityEngine.Color caretColor = UnityEngine.Color.black;
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public SelectionEvent onSelect = new SelectionEvent();
		public SelectionEvent onDeselect = new SelectionEvent();
		internal override UnityEvent<string> Changed { get { return onValueChanged; } }
		internal override UnityEvent<string> Ended { get { return onEndEdit; } }
		internal override bool Hidden { get { return contentType == ContentType.Password || inputType == InputType.Password; } }
		internal override void Show(string shown) { if (textComponent != null) textComponent.text = shown; }
		public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); onSelect.Invoke(text); }
		public override void OnDeselect(BaseEventData eventData) { base.OnDeselect(eventData); onDeselect.Invoke(text); }
	}

	public class TMP_Dropdown : Selectable, IPointerClickHandler
	{
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		[Serializable]
		public class OptionData
		{
			public string text;
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}

		[UnityEngine.SerializeField] int m_Value;
		public List<OptionData> options = new List<OptionData>();
		public TMP_Text captionText;
		public DropdownEvent onValueChanged = new DropdownEvent();
		public int value { get { return m_Value; } set { Set(value, true); } }
		void Set(int v, bool notify)
		{
			v = options.Count == 0 ? 0 : UnityEngine.Mathf.Clamp(v, 0, options.Count - 1);
			if (v == m_Value) return;
			m_Value = v;
			RefreshShownValue();
			if (notify) onValueChanged.Invoke(v);
		}
		public void AddOptions(List<string> list) { options.AddRange(list.Select(s => new OptionData(s))); RefreshShownValue(); }
		public void RefreshShownValue() { if (captionText != null) captionText.text = m_Value < options.Count ? options[m_Value].text : ""; }
		/// <summary>Opens the list as the engine does: a child "Dropdown List" with a toggle "Item N: text"
		/// for each option; clicking one chooses it and closes the list.</summary>
		public void Show()
		{
			if (transform.Find("Dropdown List") != null) return;
			var list = new UnityEngine.GameObject("Dropdown List", typeof(UnityEngine.RectTransform));
			list.transform.SetParent(transform, false);
			for (int i = 0; i < options.Count; i++)
			{
				int index = i;
				var item = new UnityEngine.GameObject("Item " + i + ": " + options[i].text, typeof(UnityEngine.RectTransform));
				item.transform.SetParent(list.transform, false);
				item.transform.localPosition = new UnityEngine.Vector3(0, -40 * (i + 1), 0);
				((UnityEngine.RectTransform)item.transform).sizeDelta = ((UnityEngine.RectTransform)transform).sizeDelta;
				var toggle = item.AddComponent<Toggle>();
				toggle.SetIsOnWithoutNotify(i == m_Value);
				toggle.onValueChanged.AddListener(on => { value = index; Hide(); });
			}
		}
		public void Hide() { UnityEngine.Transform list = transform.Find("Dropdown List"); if (list != null) UnityEngine.Object.Destroy(list.gameObject); }
		public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
	}
}
