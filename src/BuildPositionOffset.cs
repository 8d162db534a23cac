/*
 * Moves the object to a build-specific local position: Start takes the first PositionOffset whose
 * ID BuildID.Is accepts and assigns its vector.
 */
using UnityEngine;
using UnityEngine.UI;

//handle for unique positions per BuildID
[System.Serializable]
public class PositionOffset
{
    // Handle
    public EBuildID _BuildID;

    // Position
    public Vector3 _VectorPos;

    public PositionOffset(EBuildID eBuildID, Vector3 v3ColorType)
    {
        _BuildID = eBuildID;
        _VectorPos = v3ColorType;
    }
};

public class BuildPositionOffset : MonoBehaviour
{

    // Mappings
    public PositionOffset[] m_asMapper;

	// Perform Build-Specific Position Offset
	void Start ()
    {
		for (int i=0; i<m_asMapper.Length; ++i)
		{
			if (BuildID.Is(m_asMapper[i]._BuildID))
			{
                // Both branches set the same localPosition, since RectTransform derives from
                // Transform. The vector replaces the current position; it is not added to it.
                if (GetComponent<RectTransform>() != null)
                {
                    GetComponent<RectTransform>().localPosition = m_asMapper[i]._VectorPos;
                }
                else if (GetComponent<Transform>() != null)
                {
                    GetComponent<Transform>().localPosition = m_asMapper[i]._VectorPos;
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
