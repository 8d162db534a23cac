/*
 * Sets the outline colour and width of a TextMeshProUGUI from the first OutlineMapper whose ID
 * BuildID.Is accepts. The colour comes from ZingUpUtility.SetColorFromColorType, with its alpha
 * replaced by the mapping's _alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//handle for unique outline values per BuildID
[System.Serializable]
public class OutlineMapper
{
    // Handle
    public EBuildID _BuildID;

    // Color
    public ZingUpUtility.ColorType _ColorType;
    public float _alpha = 1.0f;
    public float _outlineThickness;

    public OutlineMapper(EBuildID eBuildID, ZingUpUtility.ColorType cColorType, float fAlpha, float outlineThickness)
    {
        _BuildID = eBuildID;
        _ColorType = cColorType;
        _alpha = fAlpha;
        _outlineThickness = outlineThickness;
    }
};

public class BuildOutlineSwapper : MonoBehaviour
{
    // Text
    public TextMeshProUGUI m_TextToSwap;

    // Mappings
    public OutlineMapper[] m_asMapper;
   
    // Perform Build-Specific Outline Swap
    void Start()
    {
        // Target Defaults
        if (null == m_TextToSwap)
        {
            m_TextToSwap = GetComponent<TextMeshProUGUI>();
        }

        // With no matching mapping the outline is left untouched; a match still ends the search
        // even when no text target exists.
        for (int i = 0; i < m_asMapper.Length; ++i)
        {
            if (BuildID.Is(m_asMapper[i]._BuildID))
            {
                if (m_TextToSwap != null)
                {
                    float fAlpha = m_asMapper[i]._alpha;
					Color cColor = ZingUpUtility.SetColorFromColorType (m_asMapper [i]._ColorType, 1.0f);
					cColor.a = fAlpha;
                    float fThickness = m_asMapper[i]._outlineThickness;

                    m_TextToSwap.outlineColor = cColor;
                    m_TextToSwap.outlineWidth = fThickness;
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
