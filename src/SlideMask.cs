/*
 * Sweeps maskObject along x from -770 to 770 over pulseTime. Each child image is moved the
 * opposite way, so the children hold their place while the mask slides over them. After a sweep
 * the mask is hidden for a wait phase and then sweeps again, alternating indefinitely. A
 * waitBetweenPulseTime of -1 stops everything after the first sweep.
 */
using UnityEngine;
using System.Collections.Generic;

public class SlideMask : MonoBehaviour
{
    public GameObject maskObject; //Object that moves
    public List<GameObject> childImageObjects;
    public float pulseTime = 1.0f; //Speed to run the pulse
    public float waitBeforePulseTime = 1.0f;
    public float waitBetweenPulseTime = 1.0f;

    private float currentTimer;
    private Vector3 startPos, endPos; //Mask positions
    private List<Vector3> imageStartPos; //Orginal image positions
    private bool showPulse = true;

    private float currentInterval = 1.0f;

    void Start()
    {
        imageStartPos = new List<Vector3>();
        startPos = new Vector3(-770.0f, 0.0f, 0.0f); //-770 on the left
        endPos = new Vector3(770.0f, 0.0f, 0.0f); //770 on the right
        currentTimer = 0.0f;
        currentInterval = pulseTime;

        for (int i = 0; i < childImageObjects.Count; i++)
        {
            imageStartPos.Add(childImageObjects[i].GetComponent<RectTransform>().localPosition);
        }
    }

    void Update()
    {
        // Once the first sweep ends, a waitBetweenPulseTime of -1 hides the mask and disables this
        // component for good.
        if(showPulse == false && waitBetweenPulseTime == -1.0f)
        {
            maskObject.SetActive(false);
            this.enabled = false;
            return;
        }

        currentTimer += Time.deltaTime;
        // waitBeforePulseTime is subtracted in every phase, because currentTimer restarts at 0.
        // Negative t holds the mask at startPos. For example, with both waits at 1 and pulseTime
        // 1, t reaches 1 at timer 2.
        float t = (currentTimer - waitBeforePulseTime) / currentInterval;
        if (showPulse == true)
        {
            Vector3 p = Vector3.Lerp(startPos, endPos, t);
            maskObject.GetComponent<RectTransform>().localPosition = p; //Move mask

            for(int i = 0; i < childImageObjects.Count; i++)
            {
                // Subtracting the mask's displacement cancels its movement, so each image keeps
                // its original on-screen position.
                childImageObjects[i].GetComponent<RectTransform>().localPosition = imageStartPos[i] - p; //Move children, way they know what to show
            }
        }

        if(t >= 1.0f) //Done the pulse
        {
            showPulse = !showPulse;
            currentTimer = 0.0f;

            // The mask is active only during sweep phases.
            maskObject.SetActive(showPulse);

            if(showPulse == true)
            {
                currentInterval = pulseTime;
            }
            else
            {
                currentInterval = waitBetweenPulseTime;
            }
        }
    }
}
