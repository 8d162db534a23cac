/*
 * Swaps an Image's colour to the RGB value listed for the current build, keeping the Image's
 * existing alpha; the first entry whose ID BuildID.Is accepts wins.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public struct ColorMapperRGB
{
    // Handle
    public EBuildID _BuildID;

    // Color
    public Color _Color;

	public ColorMapperRGB(EBuildID eBuildID, Color cColor)
	{
		_BuildID = eBuildID;
		_Color = cColor;
	}
};

public class BuildColorSwapperManual : MonoBehaviour
{
    // Image
    public Image m_ImageToSwap;

	// Mappings
    public ColorMapperRGB[] m_asMapper;

	// Perform Build-Specific Color Swap
	void Start ()
	{
		// Target Defaults
		if (null == m_ImageToSwap)
			m_ImageToSwap = GetComponent<Image>();

		for (int i=0; i<m_asMapper.Length; ++i)
		{
			if (BuildID.Is(m_asMapper[i]._BuildID))
			{
				if (m_ImageToSwap != null)
				{	
					// Alpha comes from the Image, not the mapping, so any alpha stored in _Color
					// is discarded.
					float fAlpha = m_ImageToSwap.color.a;
					Color cChange = m_asMapper [i]._Color;
					cChange.a = fAlpha;
					m_ImageToSwap.color = cChange;
				}
				break;
			}
		}
	}
}
