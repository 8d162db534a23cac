/*
 * Resizes a tooltip panel every frame to fit its title and body, and places a pointer arrow on one
 * edge. Awake calls SetNewValues, which finds the Pointer, Title and Text children under
 * tooltipContainer, so that field must be set before Awake. Text heights are measured with an
 * IMGUI GUIStyle built from the utility's default fonts and the TMP font size. A specificPadding
 * of zero falls back to the static NORMAL_PADDING, which SetNormalPadding changes for every
 * instance. OnEnable moves the tooltip and its parent to the end of their sibling lists, so they
 * draw above their siblings.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ToolTipPopup : MonoBehaviour
{
    public enum PointerLocation
	{
		Left,
		Right,
		Top,
		Bottom
	}

	private Image			arrowImage;
	private TextMeshProUGUI	titleText, contentText;

	[Header("Pop-Up Publics")]
	public GameObject		tooltipContainer;
	public float			specificPadding 		= 0f;
	public float			specificHeightAdjustment= 0;
	/// <summary>
	/// Static and shared by all tooltips; it is used only when an instance's specificPadding is 0.
	/// </summary>
	private static float	NORMAL_PADDING			= 10;


	[Header("Pop-Up Location")]
	public PointerLocation 	pointerLocation			= PointerLocation.Bottom;
	public bool				overridePointerLocation = true;
	public Vector3 			overridePointerOffset	= Vector3.zero;

	// Use this for initialization
	void Awake ()
    {
        this.SetNewValues ();
	}

	private void OnEnable()
	{
		this.gameObject.transform.SetAsLastSibling();

		if(this.gameObject.transform.parent != null)
		{
			this.gameObject.transform.parent.transform.SetAsLastSibling();
		}
	}
	
	public void SetNewValues()
	{
		this.arrowImage		    = this.tooltipContainer.transform.Find ("Pointer").GetComponent<Image> ();
		this.titleText			= this.tooltipContainer.transform.Find ("Title").GetComponent<TextMeshProUGUI> ();
		this.contentText		= this.tooltipContainer.transform.Find ("Text").GetComponent<TextMeshProUGUI> ();
		
		this.SetPointerPosition (this.pointerLocation);
	}

	private GUIStyle GetStyleFromTextbox(TextMeshProUGUI text, bool bold){
		GUIStyle style = new GUIStyle {
			wordWrap	= true,
			font		= bold ? SolriVioUtility.defaultFontBold : SolriVioUtility.defaultFont,
			fontSize	= (int)text.fontSize
		};

		return style;
	}

	private float GetTextHeight(TextMeshProUGUI text, bool bold = false){
		GUIStyle style = this.GetStyleFromTextbox(text, bold);

		// Text wraps at the rect width minus 20. For example, a 300-wide rect is measured at 280.
		return style.CalcHeight(new GUIContent(text.text), text.rectTransform.rect.width - 20);
	}

	// Update is called once per frame
	void Update () {

		RectTransform rt 		= GetComponent<RectTransform>();
		RectTransform titleRT 	= titleText.GetComponent<RectTransform>();
		RectTransform textRT 	= contentText.GetComponent<RectTransform>();
		Vector2 size 			= titleRT.sizeDelta;
		size.y 					= GetTextHeight(titleText, true);
		titleRT.sizeDelta 		= size;

		Vector3 pos 			= textRT.localPosition;
		// Places the body directly below the title by subtracting the title's height from the
		// title's y.
		pos.y 					= titleRT.localPosition.y - titleRT.rect.height;
		textRT.localPosition	= pos;

		size 					= textRT.sizeDelta;
		// Body height is the measured text plus padding on both sides. For example, 40 of text
		// with the default padding of 10 gives 60.
		size.y 					= GetTextHeight(contentText, false) + (specificPadding == 0 ? NORMAL_PADDING : specificPadding) * 2;
		textRT.sizeDelta = size;
		

		// Panel height is 50 plus the adjustment plus the two measured text heights, without the
		// body padding. For example, 20 and 40 with no adjustment give 110.
		float height = 50 + specificHeightAdjustment + GetTextHeight(titleText, true) + GetTextHeight(contentText, false);
		size 					= rt.sizeDelta;
		size.y 					= height;
		rt.sizeDelta 			= size;

		if(specificPadding == 0){
			// A TMP margin is left, top, right, bottom, so no padding is applied below the text.
			titleText.margin 	= new Vector4(NORMAL_PADDING, NORMAL_PADDING, NORMAL_PADDING, 0);
			contentText.margin 	= titleText.margin;
		} else {
			titleText.margin 	= new Vector4(specificPadding, specificPadding, specificPadding, 0);
			contentText.margin 	= titleText.margin;
		}

		// Top is not re-placed each frame. A Top pointer keeps the position it was given by the
		// last SetPointerPosition call.
		if(pointerLocation == PointerLocation.Left || pointerLocation == PointerLocation.Right || pointerLocation == PointerLocation.Bottom) {
			this.SetPointerPosition(pointerLocation);
		}
	}

	public void SetPointerPosition (PointerLocation location)
	{
		this.pointerLocation = location;
		// The arrow is pivoted at its top centre, and the rotations below turn it to face outward
		// from each edge.
		this.arrowImage.GetComponent<RectTransform> ().pivot = new Vector2 (0.5f, 1f);
		
		RectTransform tR = tooltipContainer.GetComponent<RectTransform> ();
		
		switch (this.pointerLocation)
		{
			case PointerLocation.Bottom:
				// With overridePointerLocation, which is on by default, the offset is added to the
				// edge position. Without it, the arrow sits centred on the edge.
				arrowImage.transform.localPosition = this.overridePointerLocation ? new Vector3 (this.overridePointerOffset.x, tR.rect.yMin + this.overridePointerOffset.y, 0) : new Vector3 (0, tR.rect.yMin, 0);
				arrowImage.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
				break;

			case PointerLocation.Top:
				arrowImage.transform.localPosition = this.overridePointerLocation ? new Vector3 (this.overridePointerOffset.x, tR.rect.yMax + this.overridePointerOffset.y, 0) : new Vector3 (0, tR.rect.yMax, 0);				arrowImage.transform.localRotation = Quaternion.Euler(new Vector3(180, 0, 0));
				break;

			case PointerLocation.Left:
				arrowImage.transform.localPosition = this.overridePointerLocation ? new Vector3 (tR.rect.xMin + this.overridePointerOffset.x + 14.4f, this.overridePointerOffset.y, 0) : new Vector3 (tR.rect.xMin + 14.4f, 0, 0);
				arrowImage.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 270));
				break;

			case PointerLocation.Right:
				// Without override, the Right arrow is lowered by a quarter of the panel height.
				// For example, a panel 200 high puts it at y -50.
				arrowImage.transform.localPosition = this.overridePointerLocation ? new Vector3 (tR.rect.xMax + this.overridePointerOffset.x - 14.5f, this.overridePointerOffset.y, 0) : new Vector3 (tR.rect.xMax - 14.5f, tR.rect.height * -.25f, 0);
				arrowImage.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));
				break;
		}
	}

	public void SetTitle(string title) {
		this.titleText.text			= title;
	}

	public void SetContent(string content) {
		this.contentText.text		= content;
	}

	public static void SetNormalPadding(float par1NormalPadding) {
		ToolTipPopup.NORMAL_PADDING	= par1NormalPadding;
	}

	public void SetSpecificPadding(float par1SpecificPadding) {
		this.specificPadding 		= par1SpecificPadding;
	}
}
