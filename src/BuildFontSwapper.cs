/*
 * Changes the font, style and optionally the size of a legacy Text and/or a TextMeshProUGUI on
 * this object according to the current build. Start fills any missing target from the object's
 * components. It then takes the first FontTypeMapper whose ID BuildID.Is accepts and applies its
 * Font to the Text and its TMP font asset to the TextMeshPro; either target may be absent. When a
 * present target's font is missing from the mapping, an error naming the object's full hierarchy
 * path is logged instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//handle for unique fonts per BuildID
[System.Serializable]
public class FontTypeMapper
{
    // Handle
    public EBuildID _BuildID;

    // Font
    public Font _Font;
	public TMP_FontAsset _FontAsset;
	public FontStyles _FontStyle;
	/// <summary>
	/// Only when this is true is _FontSize applied; otherwise the target keeps its size.
	/// </summary>
	public bool changeFontSize;
	public int _FontSize;

	/// <summary>
	/// changeFontSize keeps its default of false here, so a mapper built through this constructor
	/// does not resize text.
	/// </summary>
	public FontTypeMapper(EBuildID eBuildID, Font font, TMP_FontAsset fontAsset, float fAlpha, FontStyles fontStyle, int fontSize)
	{
		_BuildID = eBuildID;
		_Font = font;
		_FontAsset = fontAsset;
		_FontStyle = fontStyle;
		_FontSize = fontSize;
	}
};

public class BuildFontSwapper : MonoBehaviour
{
    // Text
    public Text m_TextToSwap;
	public TextMeshProUGUI m_TextMeshProToSwap;

    // Mappings
    public FontTypeMapper[] m_asMapper;
   
    // Perform Build-Specific Font Swap
    void Start()
    {
		if (m_TextToSwap == null) {
			m_TextToSwap = GetComponent<Text> ();
		}
		if (m_TextMeshProToSwap == null) {
			m_TextMeshProToSwap = GetComponent<TextMeshProUGUI> ();
		}

        for (int i = 0; i < m_asMapper.Length; ++i)
        {
            if (BuildID.Is(m_asMapper[i]._BuildID))
            {
                if (m_TextToSwap != null)
                {
                    if (m_asMapper[i]._Font != null)
                    {
                        Font cFontChange = m_asMapper[i]._Font;
						FontStyles fFontStyleChange = m_asMapper[i]._FontStyle;
						int fFontSizeChange = m_asMapper[i]._FontSize;						
                        m_TextToSwap.font = cFontChange;

						// TMP FontStyles is translated to the legacy FontStyle for Bold, Italic
						// and Normal only; any other value, including combinations, leaves the
						// Text's current style.
						switch (fFontStyleChange) {
						case FontStyles.Bold:
							m_TextToSwap.fontStyle = FontStyle.Bold;
							break;
						case FontStyles.Italic:
							m_TextToSwap.fontStyle = FontStyle.Italic;
							break;
						case FontStyles.Normal:
							m_TextToSwap.fontStyle = FontStyle.Normal;
							break;
						}

						if (m_asMapper [i].changeFontSize) {
							m_TextToSwap.fontSize = fFontSizeChange;
						}
                    }
                    else
                    {
                        // Report the GameObject - Search recursively up the tree
                        string strObject = transform.name;
                        // Builds a path by prepending each ancestor's name, e.g. a Label under
                        // Panel under Canvas gives Canvas-Panel-Label.
                        Transform tmpT = transform;
                        bool bDone = false;
                        while (!bDone)
                        {
                            if (tmpT.parent != null)
                            {
                                strObject = tmpT.parent.name + "-" + strObject;
                                tmpT = tmpT.parent;
                            }
                            else
                                bDone = true;
                        }

                        // Error
                        Debug.LogError("BuildFontSwapper: The font is not set - OBJECT: " + strObject);
                    }
                }

				if (m_TextMeshProToSwap != null)
				{
					if (m_asMapper[i]._FontAsset != null)
					{
						TMP_FontAsset cFontAssetChange = m_asMapper[i]._FontAsset;
						FontStyles fFontStyleChange = m_asMapper[i]._FontStyle;
						int fFontSizeChange = m_asMapper[i]._FontSize;
						m_TextMeshProToSwap.font = cFontAssetChange;
						// TextMeshPro takes the FontStyles value directly, so combined styles are
						// kept.
						m_TextMeshProToSwap.fontStyle = fFontStyleChange;

						if (m_asMapper [i].changeFontSize) {
							m_TextMeshProToSwap.fontSize = fFontSizeChange;
						}
					}
					else
					{
						// Report the GameObject - Search recursively up the tree
						string strObject = transform.name;
						Transform tmpT = transform;
						bool bDone = false;
						while (!bDone)
						{
							if (tmpT.parent != null)
							{
								strObject = tmpT.parent.name + "-" + strObject;
								tmpT = tmpT.parent;
							}
							else
								bDone = true;
						}

						// Error
						Debug.LogError("BuildFontSwapper: The font asset is not set - OBJECT: " + strObject);
					}
				}
                // Both targets are handled for the first match only, then the search ends.
                break;
            }
        }
    }

    void OnEnabled()
    {
        Start();
    }
}
