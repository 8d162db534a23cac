/*
 * While enabled, lerpTime ping-pongs between 0 and 1 at one unit per second. It drives three
 * effects: objectsToScale grow from 1 to 1.15, text outlines widen from 0 to 0.75, and the icon's
 * Image colour blends toward the highlight colour. The highlight colour comes from
 * highlightColours at the build index read in OnEnable. OnDisable restores scale 1, black
 * zero-width outlines and the icon's original colour, and restarts the cycle.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ScaleAndHighlight : MonoBehaviour
{
    public GameObject[] objectsToScale;
    public TextMeshProUGUI[] textToScale;
    public GameObject iconToScaleAndHighlight;
    public Color[] highlightColours; //0) Triva 1) Daily 2) Weekly

    private Color startingIconColour;

    private float lerpTime;
    private bool timeFlag;

    private int currentBuildIndex; //0) Triva 1) Daily 2) Weekly

    void OnEnable()
    {
        // This index must lie within highlightColours, because Update indexes that array with it
        // every frame.
        currentBuildIndex = ZingUpUtility.GetCurrentBuildIndex();
        lerpTime = 0.0f;
        timeFlag = false;

        if (iconToScaleAndHighlight != null)
        {
            // The colour is captured on every enable so that OnDisable can put it back.
            startingIconColour = iconToScaleAndHighlight.GetComponent<Image>().color;
        }
    }

	// Update is called once per frame
	void Update () {
        // lerpTime can overshoot 1 or dip below 0 by one frame's delta before it turns back; e.g.
        // 0.98 plus 0.05 gives 1.03, and the next frame drops it back to 0.98. Mathf.Lerp clamps
        // t, so the overshoot just holds the end value.
        if(lerpTime > 1.0f) timeFlag = true;
        if(lerpTime < 0.0f) timeFlag = false;

        if(timeFlag == false) lerpTime += Time.deltaTime;
        else lerpTime -= Time.deltaTime;
        for(int i = 0; i < objectsToScale.Length; i++)
        {
            objectsToScale[i].transform.localScale = new Vector3(Mathf.Lerp(1.0f, 1.15f, lerpTime), Mathf.Lerp(1.0f, 1.15f, lerpTime), Mathf.Lerp(1.0f, 1.15f, lerpTime));
        }

        foreach(TextMeshProUGUI t in textToScale)
        {
            t.outlineWidth = Mathf.Lerp(0.0f, 0.75f, lerpTime);
            t.outlineColor = highlightColours[currentBuildIndex];
        }

        if (iconToScaleAndHighlight != null)
        {
            iconToScaleAndHighlight.GetComponent<Image>().color = Color.Lerp(startingIconColour, highlightColours[currentBuildIndex], lerpTime);
        }
	}

    void OnDisable()
    {
        lerpTime = 0.0f;
        timeFlag = false;

        for(int i = 0; i < objectsToScale.Length; i++)
        {
            objectsToScale[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        foreach(TextMeshProUGUI t in textToScale)
        {
            t.outlineColor = Color.black;
            t.outlineWidth = 0.0f;
        }

        if (iconToScaleAndHighlight != null)
        {
            iconToScaleAndHighlight.GetComponent<Image>().color = startingIconColour;
        }
    }
}
