/*
 * Copies colour every frame from a UI element on another transform onto this object's Image or
 * TextMeshPro text, with the mode choosing which component is read and which is written. Start
 * caches the components of both objects once, so components added later are not seen. In the four
 * copy modes the whole colour is copied, and forceFullAlpha then overrides the alpha to 1.
 * ButtonDisabledAlpha copies only alpha: the button's disabled colour alpha while it is not
 * interactable, its normal colour alpha otherwise, applied to whichever of Image and text exists
 * here. When a needed component is missing, an error is logged on every frame instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class MimicTransformColor : MonoBehaviour
{
    [System.Serializable]
    public enum MimicType { ImageForImage, TextForImage, ImageForText, TextForText , ButtonDisabledAlpha };
    public Transform transformToMimic;
    public MimicType mimicType;
    public bool forceFullAlpha;
    private Image image, mimicImage;
    private TextMeshProUGUI tmp, mimicTmp;
    private Button mimicButton;
    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
        // transformToMimic must be assigned before Start runs; the GetComponent calls read it
        // directly.
        mimicImage = transformToMimic.GetComponent<Image>();
        tmp = GetComponent<TextMeshProUGUI>();
        mimicTmp = transformToMimic.GetComponent<TextMeshProUGUI>();
        mimicButton = transformToMimic.GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        switch (mimicType)
        {
            case MimicType.ImageForImage:
                    if (mimicImage != null && image != null)
                    {
                        // With forceFullAlpha and a source alpha below 1, the stored colour never
                        // equals the source, so the colour is rewritten every frame; for example a
                        // source alpha of 0.5 gives a target alpha of 1 and the check fails again
                        // next frame.
                        if (mimicImage.color != image.color)
                        {
                            image.color = mimicImage.color;
                            if (forceFullAlpha)
                            {
                                image.color = new Color(image.color.r, image.color.g, image.color.b, 1.0f);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("MimicTransformColor: One of the components is null");
                    }
                break;

            case MimicType.TextForImage:
                    if (mimicTmp != null && image != null)
                    {
                        if (mimicTmp.color != image.color)
                        {
                            image.color = mimicTmp.color;
                            if (forceFullAlpha)
                            {
                                image.color = new Color(image.color.r, image.color.g, image.color.b, 1.0f);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("MimicTransformColor: One of the components is null");
                    }
                break;
            case MimicType.ImageForText:
                    if (mimicImage != null && tmp != null)
                    {
                        if (mimicImage.color != tmp.color)
                        {
                            tmp.color = mimicImage.color;
                            if (forceFullAlpha)
                            {
                                tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, 1.0f);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("MimicTransformColor: One of the components is null");
                    }
                break;
            case MimicType.TextForText:
                if (mimicTmp != null && tmp != null)
                {
                    if (mimicTmp.color != tmp.color)
                    {
                        tmp.color = mimicTmp.color;
                        if (forceFullAlpha)
                        {
                            tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, 1.0f);
                        }
                    }
                }
                else
                {
                    Debug.LogError("MimicTransformColor: One of the components is null");
                }
                break;
            case MimicType.ButtonDisabledAlpha:
                // We are mimicing the alpha of a button.
                if (mimicButton != null)
                {
                    // Either a text or an Image on this object is enough; both are updated when
                    // both exist.
                    if (tmp != null || image != null)
                    {
                        if (mimicButton.interactable == false)
                        {
                            if (tmp != null)
                            {
                                // Only the alpha channel changes; red, green and blue keep this
                                // object's own colour.
                                if (mimicButton.colors.disabledColor.a != tmp.color.a)
                                {
                                    tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, mimicButton.colors.disabledColor.a);
                                }
                            }
                            if (image != null)
                            {
                                if (mimicButton.colors.disabledColor.a != image.color.a)
                                {
                                    image.color = new Color(image.color.r, image.color.g, image.color.b, mimicButton.colors.disabledColor.a);
                                }
                            }
                        }
                        else
                        {
                            if (tmp != null)
                            {
                                if (mimicButton.colors.normalColor.a != tmp.color.a)
                                {
                                    tmp.color = new Color(tmp.color.r, tmp.color.g, tmp.color.b, mimicButton.colors.normalColor.a);
                                }
                            }
                            if (image != null)
                            {
                                if (mimicButton.colors.normalColor.a != image.color.a)
                                {
                                    image.color = new Color(image.color.r, image.color.g, image.color.b, mimicButton.colors.normalColor.a);
                                }
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("MimicTransformColor: One of the components is null");
                    }
                }
                else
                {
                    Debug.LogError("MimicTransformColor: One of the components is null");
                }
                break;
        }
        
    }
}
