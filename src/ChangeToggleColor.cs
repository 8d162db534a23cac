/*
 * Applies a build-specific colour scheme to a UI Toggle at startup. Each mapper entry pairs a
 * build ID with colour types and alphas for the normal, highlighted, selected and disabled states.
 * The behaviour picks the first entry whose build ID matches the running build, turns each colour
 * type into a Color with ZingUpUtility and overrides its alpha. It then assigns the resulting
 * ColorBlock to the Toggle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable so arrays of it can be edited in the inspector; the alpha fields default to 1,
/// fully opaque.
/// </summary>
[Serializable]
public class ToggleColorTypeMapper
{
	public EBuildID _BuildID;

	public ZingUpUtility.ColorType _NormalColorType;

	public ZingUpUtility.ColorType _HighlightedColorType;

	public ZingUpUtility.ColorType _SelectedColorType;

	public ZingUpUtility.ColorType _DisabledColorType;

	public float _normalAlpha = 1f;

	public float _highlightedAlpha = 1f;

	public float _selectedAlpha = 1f;

	public float _disabledAlpha = 1f;

	public ToggleColorTypeMapper(EBuildID eBuildID, ZingUpUtility.ColorType cNormalColorType, ZingUpUtility.ColorType cHighlightedColorType, ZingUpUtility.ColorType cSelectedColorType, ZingUpUtility.ColorType cDisabledColorType, float fNormalAlpha, float fHighlightedAlpha, float fSelectedAlpha, float fDisabledAlpha)
	{
		_BuildID = eBuildID;
		_NormalColorType = cNormalColorType;
		_HighlightedColorType = cHighlightedColorType;
		_SelectedColorType = cSelectedColorType;
		_DisabledColorType = cDisabledColorType;
		_normalAlpha = fNormalAlpha;
		_highlightedAlpha = fHighlightedAlpha;
		_selectedAlpha = fSelectedAlpha;
		_disabledAlpha = fDisabledAlpha;
	}
}
public class ChangeToggleColor : MonoBehaviour
{
	public Toggle m_ToggleToSwap;

	public ToggleColorTypeMapper[] m_asMapper;

	private void Start()
	{
		if (null == m_ToggleToSwap)
		{
			m_ToggleToSwap = GetComponent<Toggle>();
		}
		// Entries are tried in array order and the loop stops at the first match, so an earlier
		// entry for the same build wins; with no match the Toggle keeps its existing colours.
		for (int i = 0; i < m_asMapper.Length; i++)
		{
			if (!BuildID.Is(m_asMapper[i]._BuildID))
			{
				continue;
			}
			if (null != m_ToggleToSwap)
			{
				float normalAlpha = m_asMapper[i]._normalAlpha;
				float highlightedAlpha = m_asMapper[i]._highlightedAlpha;
				float selectedAlpha = m_asMapper[i]._selectedAlpha;
				float disabledAlpha = m_asMapper[i]._disabledAlpha;
				Color normalColor = ZingUpUtility.SetColorFromColorType(m_asMapper[i]._NormalColorType);
				normalColor.a = normalAlpha;
				Color highlightedColor = ZingUpUtility.SetColorFromColorType(m_asMapper[i]._HighlightedColorType);
				highlightedColor.a = highlightedAlpha;
				Color pressedColor = ZingUpUtility.SetColorFromColorType(m_asMapper[i]._SelectedColorType);
				pressedColor.a = selectedAlpha;
				Color disabledColor = ZingUpUtility.SetColorFromColorType(m_asMapper[i]._DisabledColorType);
				disabledColor.a = disabledAlpha;
				// The selected colour type feeds both pressedColor and the block's selectedColor.
				ColorBlock cb = new ColorBlock
				{
					colorMultiplier = 1f,
					fadeDuration = 0.1f,
					normalColor = normalColor,
					highlightedColor = highlightedColor,
					pressedColor = pressedColor,
					selectedColor = pressedColor,
					disabledColor = disabledColor
				};
				m_ToggleToSwap.colors = cb;
			}
			// Reached for a matching entry even when no Toggle was found, so later entries are
			// never tried.
			break;
		}
	}

	private void OnEnabled()
	{
		Start();
	}
}
