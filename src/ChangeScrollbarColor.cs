/*
 * Recolours a scrollbar's Image and its Scrollbar transition colours from a table of per-build
 * colour types. When no Image or Scrollbar is assigned, Start falls back to components on its own
 * GameObject. It then applies only the first table row whose build id matches the running build.
 * When no row matches, the Inspector colours stay as they are.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One table row: a colour type and its own alpha for each of the four Scrollbar states, all tied
/// to one build id.
/// </summary>
[System.Serializable]
public class ScrollbarColorTypeMapper
{
    public EBuildID _BuildID;
    public SolriVioUtility.ColorType _NormalColorType;
    public SolriVioUtility.ColorType _HighlightedColorType;
    public SolriVioUtility.ColorType _SelectedColorType;
    public SolriVioUtility.ColorType _DisabledColorType;
    public float _normalAlpha = 1.0f;
    public float _highlightedAlpha = 1.0f;
    public float _selectedAlpha = 1.0f;
    public float _disabledAlpha = 1.0f;

    public ScrollbarColorTypeMapper(EBuildID eBuildID, SolriVioUtility.ColorType cNormalColorType, SolriVioUtility.ColorType cHighlightedColorType, SolriVioUtility.ColorType cSelectedColorType, SolriVioUtility.ColorType cDisabledColorType, float fNormalAlpha, float fHighlightedAlpha, float fSelectedAlpha, float fDisabledAlpha)
    {
		_BuildID = eBuildID;
		_NormalColorType  = cNormalColorType;
		_HighlightedColorType  = cHighlightedColorType;
		_SelectedColorType  = cSelectedColorType;
		_DisabledColorType  = cDisabledColorType;
        _normalAlpha = fNormalAlpha;
        _highlightedAlpha = fHighlightedAlpha;
        _selectedAlpha = fSelectedAlpha;
        _disabledAlpha = fDisabledAlpha;
	}
}

public class ChangeScrollbarColor : MonoBehaviour
{
    public Image m_ImageToSwap;
    public Scrollbar m_ScrollbarToSwap;
    public ScrollbarColorTypeMapper[] m_asMapper;

    void Start()
    {
        if (null == m_ImageToSwap)
        {
            m_ImageToSwap = GetComponent<Image>();
        }

        if (null == m_ScrollbarToSwap)
        {
            m_ScrollbarToSwap = GetComponent<Scrollbar>();
        }
        
        // m_asMapper must be assigned, since its Length is read unconditionally. Example: with
        // rows for builds A and B while B runs, row A is skipped, row B is applied and the loop
        // stops, so any later row for B is ignored.
        for (int i = 0; i < m_asMapper.Length; i++)
		{
			if (BuildID.Is(m_asMapper[i]._BuildID))
			{
                if (m_ImageToSwap != null)
                {
                    float normalAlpha = m_asMapper[i]._normalAlpha;
                    // The colour is built at alpha 1.0, then its alpha is replaced by the row's
                    // value. The Image gets only the normal colour.
                    Color normalColor = SolriVioUtility.SetColorFromColorType(m_asMapper[i]._NormalColorType, 1.0f);
                    normalColor.a = normalAlpha;

                    m_ImageToSwap.color = normalColor;
                }
                
                if (m_ScrollbarToSwap != null)
                {
                    // When both the Image and the Scrollbar are set, both are recoloured from the
                    // same row.
                    float normalAlpha = m_asMapper[i]._normalAlpha;
                    float highlightedAlpha = m_asMapper[i]._highlightedAlpha;
                    float selectedAlpha = m_asMapper[i]._selectedAlpha;
                    float disabledAlpha = m_asMapper[i]._disabledAlpha;

                    Color normalColor = SolriVioUtility.SetColorFromColorType(m_asMapper[i]._NormalColorType, 1.0f);
                    normalColor.a = normalAlpha;
                    Color highlightedColor = SolriVioUtility.SetColorFromColorType(m_asMapper[i]._HighlightedColorType, 1.0f);
                    highlightedColor.a = highlightedAlpha;
                    Color selectedColor= SolriVioUtility.SetColorFromColorType(m_asMapper[i]._SelectedColorType, 1.0f);
                    selectedColor.a = selectedAlpha;
                    Color disableColor = SolriVioUtility.SetColorFromColorType(m_asMapper[i]._DisabledColorType, 1.0f);
                    disableColor.a = disabledAlpha;

                    // The whole ColorBlock is replaced, so any tint set on the Scrollbar in the
                    // Inspector is lost. Pressed uses the row's "selected" colour, as does
                    // selectedColor.
                    ColorBlock cb = new ColorBlock
                    {
                        colorMultiplier = 1,
                        fadeDuration = 0.1f,
                        normalColor = normalColor,
                        highlightedColor = highlightedColor,
                        pressedColor = selectedColor,
                        selectedColor = selectedColor,
                        disabledColor = disableColor
                    };

                    m_ScrollbarToSwap.colors = cb;
                }

				break;
			}
		}
    }

    /// <summary>
    /// Reapplies the table by running Start again.
    /// </summary>
    void OnEnabled()
	{
		Start();
	}
}
