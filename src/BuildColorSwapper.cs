/*
 * Applies a colour to an Image chosen by the current build: each ColorTypeMapper pairs an EBuildID
 * with a ZingUpUtility.ColorType and an alpha, and Start uses the first entry whose ID BuildID.Is
 * accepts.
 */
using UnityEngine;
using UnityEngine.UI;

//handle for BuildIDs
[System.Serializable]
public class ColorTypeMapper
{
    // Handle
    public EBuildID _BuildID;

    // Color
    public ZingUpUtility.ColorType _ColorType;
    public bool bold;
    public float _alpha = 1.0f;

    /// <summary>
    /// bold is not set by this constructor and keeps its default of false.
    /// </summary>
    public ColorTypeMapper(EBuildID eBuildID, ZingUpUtility.ColorType cColorType, float fAlpha)
    {
        _BuildID = eBuildID;
        _ColorType = cColorType;
        _alpha = fAlpha;
    }
};

//handle for unique RGB values per BuildID
[System.Serializable]
public struct ColorTypeMapperRGB
{
    // Handle
    public EBuildID _BuildID;

    // Color
    public Color _Color;

    public ColorTypeMapperRGB(EBuildID eBuildID, Color cColor)
    {
        _BuildID = eBuildID;
        _Color = cColor;
    }
};

public class BuildColorSwapper : MonoBehaviour
{
    // Image
    public Image m_ImageToSwap;

    // Mappings
    public ColorTypeMapper[] m_asMapper;

    // Perform Build-Specific Color Swap
    void Start()
    {
        // Target Defaults
        if (null == m_ImageToSwap)
            m_ImageToSwap = GetComponent<Image>();

        // Only the first matching mapping is applied; later entries for the same build are ignored
        // because of the break. With no match the Image keeps its colour.
        for (int i = 0; i < m_asMapper.Length; ++i)
        {
            if (BuildID.Is(m_asMapper[i]._BuildID))
            {
                if (m_ImageToSwap != null)
                {
                    float fAlpha = m_asMapper[i]._alpha;
                    // The colour is built with alpha 1 and that alpha is then replaced by the
                    // mapping's, so the mapper fully controls transparency.
                    Color cChange = ZingUpUtility.SetColorFromColorType(m_asMapper[i]._ColorType, 1.0f);
                    cChange.a = fAlpha;
                    m_ImageToSwap.color = cChange;
                }
                break;
            }
        }
    }

    void OnEnabled()
    {
        Start();
    }
}
