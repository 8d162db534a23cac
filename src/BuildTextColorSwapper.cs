/*
 * On Start, recolors a legacy Text and/or TextMeshPro label from the first mapper entry that
 * matches the current BuildID. It then snaps the font size to one of four standard sizes and bolds
 * TextMeshPro text if any entry asks for bold. The size read before the change is kept and written
 * back in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildTextColorSwapper : MonoBehaviour {

	public enum FontSize { H1, H2, P1, P2, DONT_CHANGE }

	public Text						m_TextToSwap;
	public TMPro.TextMeshProUGUI	m_TextMPToSwap;
	public ColorTypeMapper[]		m_asMapper;

	public bool			m_AutoSizeFont = true;
	public FontSize		m_FontSize = FontSize.P1;
	float				m_CurrentFontSize;

	void Start () {
		// Components are looked up only when neither field is assigned, so if one is set in the
		// Inspector the other stays null.
		if( m_TextToSwap == null && m_TextMPToSwap == null ) {
			m_TextToSwap	= GetComponent<Text>();
			m_TextMPToSwap	= GetComponent<TMPro.TextMeshProUGUI>();
		}

		for ( int i = 0; i < m_asMapper.Length; ++i ) {
			if ( BuildID.Is( m_asMapper[ i ]._BuildID ) ) {
				if ( m_TextToSwap != null ) {
					m_TextToSwap.color = SolriVioUtility.SetColorFromColorType( m_asMapper[ i ]._ColorType );
				}

				if ( m_TextMPToSwap != null ) {
					m_TextMPToSwap.color = SolriVioUtility.SetColorFromColorType( m_asMapper[ i ]._ColorType );
				}
				break;
			}
		}

		// TextMeshPro's size wins when both components exist; with neither, the size stays 0 and
		// auto sizing picks P2 with nothing to apply it to.
		if( m_TextMPToSwap != null ) {
			m_CurrentFontSize = m_TextMPToSwap.fontSize;
		} else if( m_TextToSwap != null ) {
			m_CurrentFontSize = m_TextToSwap.fontSize;
		}

		// Auto sizing overrides the Inspector choice, even DONT_CHANGE: 12 becomes P2 (11), 13
		// becomes P1 (14), 18 becomes H2 (16) and 21 becomes H1 (24).
		if ( m_AutoSizeFont ) {
			if ( m_CurrentFontSize <= 12.5f ) {
				m_FontSize = FontSize.P2;
			} else if ( m_CurrentFontSize > 12.5f && m_CurrentFontSize <= 15f ) {
				m_FontSize = FontSize.P1;
			} else if ( m_CurrentFontSize > 15f && m_CurrentFontSize <= 20f ) {
				m_FontSize = FontSize.H2;
			} else if ( m_CurrentFontSize > 20f ) {
				m_FontSize = FontSize.H1;
			}
		}

		float fFontSize = -1f;

		switch( m_FontSize ) {
		case FontSize.H1:
			fFontSize = 24f;
			break;
		case FontSize.H2:
			fFontSize = 16f;
			break;
		case FontSize.P1:
			fFontSize = 14f;
			break;
		case FontSize.P2:
			fFontSize = 11f;
			break;
		case FontSize.DONT_CHANGE:
			fFontSize = m_CurrentFontSize;
			break;
		}

		if( m_TextMPToSwap != null ) {
			m_TextMPToSwap.fontSize = fFontSize;
		}
		if( m_TextToSwap != null ) {
			m_TextToSwap.fontSize = (int)fFontSize;
		}

		// Bold comes from any entry's flag, not only the entry matched above, and only TextMeshPro
		// text is bolded.
		for ( int i = 0; i < m_asMapper.Length; ++i ) {
			if ( m_asMapper[ i ].bold && m_TextMPToSwap != null ) {
				m_TextMPToSwap.fontStyle = TMPro.FontStyles.Bold;
			}
		}
	}

	// We need to set it back to the original size when leaving, otherwise it messes with other UI
	void OnDestroy() {
		if( m_TextMPToSwap != null ) {
			m_TextMPToSwap.fontSize = m_CurrentFontSize;
		}
		if( m_TextToSwap != null ) {
			m_TextToSwap.fontSize = (int)m_CurrentFontSize;
		}
	}
}
