/*
 * Applies Inspector-set colours and font styles to a button's background Image and to its child
 * "Text" and "Icon", for the normal, hover and disabled states. Start caches the components and
 * applies the starting state. Update then re-enforces the disabled or normal look every frame,
 * while the hover flag set by the pointer handlers keeps Update from replacing the hover look.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChangeButtonTextColorManual : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    Text text;
    TMPro.TextMeshProUGUI textMP;
    Image icon;
    Image buttonImage;

    public Color bgNormalColor = Color.white;
    public Color bgHoverColor = Color.white;
    public Color bgDisabledColor = Color.white;
    public Color fgNormalColor = Color.white;
    public Color fgHoverColor = Color.white;
    public Color fgDisabledColor = Color.white;

    public FontStyle fgNormalFontStyle;
    public FontStyle fgHoverFontStyle;
    public FontStyle fgDisabledFontStyle;

    /// <summary>
    /// Public, so it shows in the Inspector. While it is true, Update leaves an interactable button
    /// in its hover look.
    /// </summary>
    public bool hover;

    Button button;

    public void Start()
    {
        button = GetComponent<Button>();

        Transform textTransform = transform.Find("Text");
        if (textTransform != null)
        {
            text = textTransform.GetComponent<Text>();
            textMP = textTransform.GetComponent<TMPro.TextMeshProUGUI>();
        }
        Transform iconTransform = transform.Find("Icon");
        if (iconTransform != null)
        {
            icon = iconTransform.GetComponent<Image>();
        }

        buttonImage = GetComponent<Image>();

        if (button != null && !button.interactable)
        {
            SetToDisabled();
        }
        else
        {
            SetToNormal();
        }
    }

    /// <summary>
    /// Each of the four targets is optional and is skipped when its reference is null. The same
    /// holds in SetToHover and SetToNormal.
    /// </summary>
    private void SetToDisabled()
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
        }
        if (buttonImage != null)
        {
            buttonImage.color = bgDisabledColor;
        }
    }

    private void SetToHover()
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
        }
    }

    private void SetToNormal()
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
            icon.color = fgNormalColor;
        }
        if (buttonImage != null)
        {
            buttonImage.color = bgNormalColor;
        }
    }

    /// <summary>
    /// Without a Button, Update changes nothing and only the pointer handlers set the look. With a
    /// Button, the disabled or normal look is reapplied every frame.
    /// </summary>
    void Update()
    {
        if (button != null && !button.interactable)
        {
            SetToDisabled();
        }
        if (button != null && button.interactable)
        {
            if (!hover)
            {
                SetToNormal();
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Pointer events on a non-interactable Button leave the hover flag unchanged.
        if (button == null || button.interactable)
        {
            hover = true;
            SetToHover();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (button == null || button.interactable)
        {
            hover = false;
            SetToNormal();
        }
    }

    /// <summary>
    /// OnDestroy and OnDisable both return the parts to their normal look, whatever state they were
    /// in.
    /// </summary>
    void OnDestroy()
    {
        SetToNormal();
    }

    void OnDisable()
    {
        SetToNormal();
    }
}
