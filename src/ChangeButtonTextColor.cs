/*
 * Colours a UI button's background Image, its child "Text" (legacy Text or TextMeshProUGUI) and
 * its child "Icon" Image by state: disabled, hovered or normal. Colours come per skin from
 * SolriVioUtility colour types. Start finds the children and turns the Inspector arrays into
 * cached Color and FontStyle values by indexing them with currentSkinIndex, and ResetColors
 * repeats that caching later. Update, the pointer handlers, OnDisable and OnDestroy only read
 * these cached values, so Start must run before they have colours to apply. Update enforces the
 * disabled look and lifts it once the Button is interactable again, while pointer events switch
 * between normal and hover.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChangeButtonTextColor : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Both are read from the same child named "Text". Either, both or neither may be set, and
    /// every method checks each one separately.
    /// </summary>
    Text text;
    TMPro.TextMeshProUGUI textMP;
    Image icon;
    Image buttonImage;

    /// <summary>
    /// The colour type and alpha arrays are parallel and indexed by currentSkinIndex, so each must
    /// have an entry at that index. The range check in Start and ResetColors only looks at
    /// bgNormalColorType.Length.
    /// </summary>
    public SolriVioUtility.ColorType[] bgNormalColorType = new SolriVioUtility.ColorType[] { SolriVioUtility.ColorType.White };
    public float[] bgNormalAlpha = new float[] { 1.0f };
    public SolriVioUtility.ColorType[] bgHoverColorType = new SolriVioUtility.ColorType[1];
    public float[] bgHoverAlpha = new float[] { 1.0f };
    public SolriVioUtility.ColorType[] bgDisabledColorType = new SolriVioUtility.ColorType[] { SolriVioUtility.ColorType.White };
    public float[] bgDisabledAlpha = new float[] { 0.25f };

    public SolriVioUtility.ColorType[] fgNormalColorType = new SolriVioUtility.ColorType[1];
    public float[] fgNormalAlpha = new float[] { 1.0f };
    /// <summary>
    /// Only element 0 of each font style array is ever read, whatever the skin index.
    /// </summary>
    public FontStyle[] fgNormalFontStyles = new FontStyle[1];
    public SolriVioUtility.ColorType[] fgHoverColorType = new SolriVioUtility.ColorType[] { SolriVioUtility.ColorType.White };
    public float[] fgHoverAlpha = new float[] { 1.0f };
    public FontStyle[] fgHoverFontStyles = new FontStyle[1];
    public SolriVioUtility.ColorType[] fgDisabledColorType = new SolriVioUtility.ColorType[1];
    public float[] fgDisabledAlpha = new float[] { 0.25f };
    public FontStyle[] fgDisabledFontStyles = new FontStyle[1];
    /// <summary>
    /// Per skin: when true, the icon takes bgHoverColor in the normal state instead of the
    /// foreground colour. Start replaces an empty array with five false entries.
    /// </summary>
    public bool[] iconFollowHighlightWhenNormal = new bool[5];
    /// <summary>
    /// Per-skin alpha, combined with fgNormalColor's RGB, used for the icon when it does not follow
    /// the highlight.
    /// </summary>
    public float[] iconNormalAlpha = new float[] { 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };
    
    /// <summary>
    /// Optional sprite shown on the button Image while hovered. When it is null the sprite is never
    /// swapped in either direction.
    /// </summary>
    public Sprite bgHoverImage;

    /// <summary>
    /// Cached colours for the current skin. If bgNormalColorType is empty they stay at
    /// default(Color), all zero, and those zero colours are what Update and the handlers then
    /// apply.
    /// </summary>
    Color bgNormalColor;
    Color bgHoverColor;
    Color bgDisabledColor;
    Color fgNormalColor;
    Color fgHoverColor;
    Color fgDisabledColor;


    FontStyle fgNormalFontStyle;
    FontStyle fgHoverFontStyle;
    FontStyle fgDisabledFontStyle;

    /// <summary>
    /// The button Image's sprite, captured at the end of Start and put back on pointer exit when
    /// bgHoverImage is set.
    /// </summary>
    Sprite initialSprite;

    /// <summary>
    /// Build-specific icon colours for the disabled state. Each matching row is applied in turn at
    /// full alpha, so the last matching row wins.
    /// </summary>
    public ColorTypeMapper[] forceDisabledIconColours;

	/// <summary>
	/// Set once when the component is created. Start and ResetColors reset it to 0 when it is past
	/// the end of bgNormalColorType, and nothing else changes it.
	/// </summary>
	int currentSkinIndex = SolriVioUtility.GetBuildIndex();

    public void Start()
    {
        // transform.Find without a path searches direct children only, so the child objects must
        // be named exactly "Text" and "Icon".
        Transform textTransform = transform.Find("Text");
        if (textTransform != null)
        {
            text = textTransform.gameObject.GetComponent<Text>();
            textMP = textTransform.gameObject.GetComponent<TMPro.TextMeshProUGUI>();
        }
        Transform iconTransform = transform.Find("Icon");
        if (iconTransform != null)
        {
            icon = iconTransform.gameObject.GetComponent<Image>();
        }
        if (iconFollowHighlightWhenNormal.Length == 0)
        {
            iconFollowHighlightWhenNormal = new bool[5];
        }

        buttonImage = GetComponent<Image>();

        // With no background colour types nothing is cached and only a warning is logged. The
        // sprite capture at the end of Start still runs.
        if (bgNormalColorType.Length > 0)
        {
            // Example: with one entry per array and a skin index of 2, the index becomes 0, and
            // the first entry is used here and for every later lookup.
            if (currentSkinIndex >= bgNormalColorType.Length)
            {
                currentSkinIndex = 0;
                Debug.LogWarning("Skin index out of range, using default: " + gameObject.name);
            }

			bgNormalColor = SolriVioUtility.SetColorFromColorType(bgNormalColorType[currentSkinIndex], bgNormalAlpha[currentSkinIndex]);
			bgHoverColor = SolriVioUtility.SetColorFromColorType(bgHoverColorType[currentSkinIndex], bgHoverAlpha[currentSkinIndex]);
			bgDisabledColor = SolriVioUtility.SetColorFromColorType(bgDisabledColorType[currentSkinIndex], bgDisabledAlpha[currentSkinIndex]);
			fgNormalColor = SolriVioUtility.SetColorFromColorType(fgNormalColorType[currentSkinIndex], fgNormalAlpha[currentSkinIndex]);
			fgHoverColor = SolriVioUtility.SetColorFromColorType(fgHoverColorType[currentSkinIndex], fgHoverAlpha[currentSkinIndex]);
			fgDisabledColor = SolriVioUtility.SetColorFromColorType(fgDisabledColorType[currentSkinIndex], fgDisabledAlpha[currentSkinIndex]);
            fgNormalFontStyle = fgNormalFontStyles[0];
            fgHoverFontStyle = fgHoverFontStyles[0];
            fgDisabledFontStyle = fgDisabledFontStyles[0];

            // Without a Button component the element counts as enabled and gets the normal look.
            if (GetComponent<Button>() != null && !GetComponent<Button>().interactable)
            {
                if (text != null)
                {
                    text.color = fgDisabledColor;
                    text.fontStyle = fgDisabledFontStyle;
                }
                if (textMP != null)
                {
                    textMP.color = fgDisabledColor;
                    textMP.fontStyle = (TMPro.FontStyles)fgDisabledFontStyle;
                }
                if (icon != null)
                {
                    // fgDisabledColor is only the fallback, used when no row in
                    // forceDisabledIconColours matches the running build.
                    icon.color = fgDisabledColor;
                    if (forceDisabledIconColours != null)
                    { 
                        foreach (ColorTypeMapper map in forceDisabledIconColours)
                        {
                            if (BuildID.Is(map._BuildID))
                            {
                                icon.color = SolriVioUtility.SetColorFromColorType(map._ColorType, 1.0f);
                            }
                        }
                    }
                }
                if (buttonImage != null)
                {
                    buttonImage.color = bgDisabledColor;
                }
            }
            else
            {
                if (text != null)
                {
                    text.color = fgNormalColor;
                    text.fontStyle = fgNormalFontStyle;
                }
                if (textMP != null)
                {
                    textMP.color = fgNormalColor;
                    textMP.fontStyle = (TMPro.FontStyles)fgNormalFontStyle;
                }
                if (icon != null)
                {
                    // The normal icon colour is built the same way in Start, ResetColors, Update,
                    // OnPointerExit, OnDisable and OnDestroy, so any change to it must be made in
                    // all of them.
                    if (iconFollowHighlightWhenNormal[currentSkinIndex])
                    {
                        icon.color = bgHoverColor;
                    }
                    else
                    {
                        icon.color = new Color(fgNormalColor.r, fgNormalColor.g, fgNormalColor.b, iconNormalAlpha[currentSkinIndex]);
                    }
                }
                if (buttonImage != null)
                {
                    buttonImage.color = bgNormalColor;
                }
            }
        }
        else
        {
            Debug.LogWarning("Button colors not set!");
        }

        // Captured after the colours are applied, so it holds the sprite the Image had before any
        // hover swap.
        if(buttonImage != null)  initialSprite = buttonImage.sprite;
    }

    /// <summary>
    /// Re-reads the arrays at the current skin index and reapplies the disabled or normal look. It
    /// reuses the child references found by Start, so a call before Start leaves the text and icon
    /// untouched. It does not re-read the build index.
    /// </summary>
    public void ResetColors()
    {
        if (bgNormalColorType.Length > 0)
        {
            if (currentSkinIndex >= bgNormalColorType.Length)
            {
                currentSkinIndex = 0;
                Debug.LogWarning("Skin index out of range, using default: " + gameObject.name);
            }

            bgNormalColor = SolriVioUtility.SetColorFromColorType(bgNormalColorType[currentSkinIndex], bgNormalAlpha[currentSkinIndex]);
            bgHoverColor = SolriVioUtility.SetColorFromColorType(bgHoverColorType[currentSkinIndex], bgHoverAlpha[currentSkinIndex]);
            bgDisabledColor = SolriVioUtility.SetColorFromColorType(bgDisabledColorType[currentSkinIndex], bgDisabledAlpha[currentSkinIndex]);
            fgNormalColor = SolriVioUtility.SetColorFromColorType(fgNormalColorType[currentSkinIndex], fgNormalAlpha[currentSkinIndex]);
            fgHoverColor = SolriVioUtility.SetColorFromColorType(fgHoverColorType[currentSkinIndex], fgHoverAlpha[currentSkinIndex]);
            fgDisabledColor = SolriVioUtility.SetColorFromColorType(fgDisabledColorType[currentSkinIndex], fgDisabledAlpha[currentSkinIndex]);
            fgNormalFontStyle = fgNormalFontStyles[0];
            fgHoverFontStyle = fgHoverFontStyles[0];
            fgDisabledFontStyle = fgDisabledFontStyles[0];

            if (GetComponent<Button>() != null && !GetComponent<Button>().interactable)
            {
                if (text != null)
                {
                    text.color = fgDisabledColor;
                    text.fontStyle = fgDisabledFontStyle;
                }
                if (textMP != null)
                {
                    textMP.color = fgDisabledColor;
                    textMP.fontStyle = (TMPro.FontStyles)fgDisabledFontStyle;
                }
                if (icon != null)
                {
                    icon.color = fgDisabledColor;
                    if (forceDisabledIconColours != null)
                    {
                        foreach (ColorTypeMapper map in forceDisabledIconColours)
                        {
                            if (BuildID.Is(map._BuildID))
                            {
                                icon.color = SolriVioUtility.SetColorFromColorType(map._ColorType, 1.0f);
                            }
                        }
                    }
                }
                if (buttonImage != null)
                {
                    buttonImage.color = bgDisabledColor;
                }
            }
            else
            {
                if (text != null)
                {
                    text.color = fgNormalColor;
                    text.fontStyle = fgNormalFontStyle;
                }
                if (textMP != null)
                {
                    textMP.color = fgNormalColor;
                    textMP.fontStyle = (TMPro.FontStyles)fgNormalFontStyle;
                }
                if (icon != null)
                {
                    if (iconFollowHighlightWhenNormal[currentSkinIndex])
                    {
                        icon.color = bgHoverColor;
                    }
                    else
                    {
                        icon.color = new Color(fgNormalColor.r, fgNormalColor.g, fgNormalColor.b, iconNormalAlpha[currentSkinIndex]);
                    }
                }
                if (buttonImage != null)
                {
                    buttonImage.color = bgNormalColor;
                }
            }
        }
    }

    void Update()
    {
        // A non-interactable Button gets the disabled look every frame, which also overrides any
        // hover colours.
        if (GetComponent<Button>() != null && !GetComponent<Button>().interactable)
        {
            if (text != null)
            {
                text.color = fgDisabledColor;
                text.fontStyle = fgDisabledFontStyle;
            }
            if (textMP != null)
            {
                textMP.color = fgDisabledColor;
                textMP.fontStyle = (TMPro.FontStyles)fgDisabledFontStyle;
            }
            if (icon != null)
            {
                icon.color = fgDisabledColor;
                if (forceDisabledIconColours != null)
                {
                    foreach (ColorTypeMapper map in forceDisabledIconColours)
                    {
                        if (BuildID.Is(map._BuildID))
                        {
                            icon.color = SolriVioUtility.SetColorFromColorType(map._ColorType, 1.0f);
                        }
                    }
                }
            }
            if (buttonImage != null)
            {
                buttonImage.color = bgDisabledColor;
            }
        }
        else
        {
            // When interactable, each part is restored only if it still shows the disabled colour.
            // This lifts the disabled look once after the Button is re-enabled, without
            // overwriting each frame the hover colours set by OnPointerEnter.
            if (text != null && text.color == fgDisabledColor)
            {
                text.color = fgNormalColor;
                text.fontStyle = fgNormalFontStyle;
            }
            if (textMP != null && textMP.color == fgDisabledColor)
            {
                textMP.color = fgNormalColor;
                textMP.fontStyle = (TMPro.FontStyles)fgNormalFontStyle;
            }
            if (icon != null && icon.color == fgDisabledColor)
            {
                if (iconFollowHighlightWhenNormal[currentSkinIndex])
                {
                    icon.color = bgHoverColor;
                }
                else
                {
                    icon.color = new Color(fgNormalColor.r, fgNormalColor.g, fgNormalColor.b, iconNormalAlpha[currentSkinIndex]);
                }
            }
            if (buttonImage != null && buttonImage.color == bgDisabledColor)
            {
                buttonImage.color = bgNormalColor;
            }
        }
    }

    /// <summary>
    /// Hover applies only when the element is interactable or has no Button. Here the icon takes
    /// fgHoverColor, even when it follows the highlight in the normal state.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (GetComponent<Button>() == null || GetComponent<Button>().interactable)
        {
            if (text != null)
            {
				text.color = fgHoverColor;
				text.fontStyle = fgHoverFontStyle;
			}
            if (textMP != null)
            {
                textMP.color = fgHoverColor;
                textMP.fontStyle = (TMPro.FontStyles)fgHoverFontStyle;
            }
            if (icon != null)
            {
				icon.color = fgHoverColor;
			}
            if (buttonImage != null)
            {
                buttonImage.color = bgHoverColor;
                if (bgHoverImage != null)
                {
                    buttonImage.sprite = bgHoverImage;
                }
            }
        }
    }

    /// <summary>
    /// Returns to the normal look, using the same interactable guard as OnPointerEnter.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        if (GetComponent<Button>() == null || GetComponent<Button>().interactable)
        {
            if (text != null)
            {
				text.color = fgNormalColor;
				text.fontStyle = fgNormalFontStyle;
			}
            if (textMP != null)
            {
                textMP.color = fgNormalColor;
                textMP.fontStyle = (TMPro.FontStyles)fgNormalFontStyle;
            }
            if (icon != null)
            {
                if (iconFollowHighlightWhenNormal[currentSkinIndex])
                {
                    icon.color = bgHoverColor;
                }
                else
                {
                    icon.color = new Color(fgNormalColor.r, fgNormalColor.g, fgNormalColor.b, iconNormalAlpha[currentSkinIndex]);
                }
            }
            if (buttonImage != null)
            {
				buttonImage.color = bgNormalColor;
                // The sprite is restored only when bgHoverImage is set, which is the same
                // condition under which OnPointerEnter swapped it.
                if (bgHoverImage != null)
                {
                    buttonImage.sprite = initialSprite;
                }
            }
        }
    }

    /// <summary>
    /// Leaves the child text and icon in their normal colours and font style when this component
    /// goes away.
    /// </summary>
    void OnDestroy()
    {
        if (text != null)
        {
            text.color = fgNormalColor;
            text.fontStyle = fgNormalFontStyle;
        }
        if (textMP != null)
        {
            textMP.color = fgNormalColor;
            textMP.fontStyle = (TMPro.FontStyles)fgNormalFontStyle;
        }
        if (icon != null)
        {
            if (iconFollowHighlightWhenNormal[currentSkinIndex])
            {
                icon.color = bgHoverColor;
            }
            else
            {
                icon.color = new Color(fgNormalColor.r, fgNormalColor.g, fgNormalColor.b, iconNormalAlpha[currentSkinIndex]);
            }
        }
        if (buttonImage != null)
        {
            buttonImage.color = bgNormalColor;
        }
    }

    /// <summary>
    /// Resets to the normal colours so a hover look is not kept while disabled. Once the component
    /// is enabled again, Update brings back the disabled look if the Button is still
    /// non-interactable.
    /// </summary>
    void OnDisable()
    {
        if (text != null)
        {
            text.color = fgNormalColor;
            text.fontStyle = fgNormalFontStyle;
        }
        if (textMP != null)
        {
            textMP.color = fgNormalColor;
            textMP.fontStyle = (TMPro.FontStyles)fgNormalFontStyle;
        }
        if (icon != null)
        {
            if (iconFollowHighlightWhenNormal[currentSkinIndex])
            {
                icon.color = bgHoverColor;
            }
            else
            {
                icon.color = new Color(fgNormalColor.r, fgNormalColor.g, fgNormalColor.b, iconNormalAlpha[currentSkinIndex]);
            }
        }
        if (buttonImage != null)
        {
            buttonImage.color = bgNormalColor;
        }
    }
}
