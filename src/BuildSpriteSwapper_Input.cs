/*
 * Sets the highlighted sprite of a TMP_InputField from the first SpriteMapper whose ID BuildID.Is
 * accepts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuildSpriteSwapper_Input : MonoBehaviour
{
    // TMP_InputField
    public TMP_InputField m_FieldToSwap;

    // Mappings
    public SpriteMapper[] m_asMapper;

    // Perform Build-Specific Sprite Swap
	void Start () {
		// Target Defaults
		if (null == m_FieldToSwap) {
			m_FieldToSwap = GetComponent<TMP_InputField> ();
			// The sprite-swap transition is forced only when the field is found automatically; an
			// assigned field keeps its transition.
			m_FieldToSwap.transition = Selectable.Transition.SpriteSwap;
		}

		for (int i = 0; i < m_asMapper.Length; ++i) {
			if (BuildID.Is (m_asMapper [i]._BuildID)) {
				// A fresh SpriteState replaces the old one, so every other state sprite becomes
				// null.
				SpriteState newState = new SpriteState ();
				newState.highlightedSprite = m_asMapper [i]._Sprite;
				m_FieldToSwap.spriteState = newState;
				break;
			}
		}
	}

}
