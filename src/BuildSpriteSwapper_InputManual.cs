/*
 * Sets one fixed highlighted sprite on a TMP_InputField for every build, switching to sprite-swap
 * transitions when the field is found automatically.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BuildSpriteSwapper_InputManual : MonoBehaviour
{
    // TMP_InputField
    public TMP_InputField m_FieldToSwap;

    // Sprite
    public Sprite m_Sprite;

    // Perform Sprite Swap
	void Start () {
		// Target Defaults
		if (null == m_FieldToSwap) {
			m_FieldToSwap = GetComponent<TMP_InputField> ();
			m_FieldToSwap.transition = Selectable.Transition.SpriteSwap;
		}
		// The new SpriteState resets all other state sprites to null.
		SpriteState newState = new SpriteState ();
		newState.highlightedSprite = m_Sprite;
		m_FieldToSwap.spriteState = newState;
	}
}
