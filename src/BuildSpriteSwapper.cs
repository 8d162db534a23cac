/*
 * Replaces an Image's sprite with the one mapped to the current build. The first SpriteMapper
 * whose ID BuildID.Is accepts wins, and a null sprite in that entry clears the image.
 */
using UnityEngine;
using UnityEngine.UI;

//handle for unique sprites per BuildID
[System.Serializable]
public struct SpriteMapper
{
    // Handle
    public EBuildID _BuildID;

    // Sprite
    public Sprite _Sprite;

    public SpriteMapper(EBuildID eBuildID, Sprite cSprite)
    {
        _BuildID = eBuildID;
        _Sprite = cSprite;
    }
};

public class BuildSpriteSwapper : MonoBehaviour
{
    // Image
    public Image m_ImageToSwap;

    // Mappings
    public SpriteMapper[] m_asMapper;
   
    // Perform Build-Specific Sprite Swap
    void Start()
    {
        // Target Defaults
        if (null == m_ImageToSwap)
            m_ImageToSwap = GetComponent<Image>();

        for (int i = 0; i < m_asMapper.Length; ++i)
        {
            if (BuildID.Is(m_asMapper[i]._BuildID))
            {
                m_ImageToSwap.sprite = m_asMapper[i]._Sprite;       
                break;
            }
        }
    }

	/// <summary>
	/// Reruns the swap so callers can reapply it; Unity also calls a method with this name when the
	/// component is added or reset in the editor.
	/// </summary>
	public void Reset () {
		Start ();
	}
}
