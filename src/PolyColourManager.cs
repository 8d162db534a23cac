using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lazily created plain-class singleton. The table is null until SetupPolyColourManager runs, so
/// any lookup before then throws.
/// </summary>
public class PolyColourManager
{
    #region LOCAL_INSTANCE
    private static PolyColourManager localInstance;
    #endregion

    private List<List<SolriVioUtility.ColorType[]>> colourCycle;

    #region PUBLIC_METHODS
    public static PolyColourManager GetInstance()
    {
        if (localInstance == null)
        {
            localInstance = new PolyColourManager();
        }
        return localInstance;
    }

    public void SetupPolyColourManager(List<List<SolriVioUtility.ColorType[]>> currentColourCycle)
    {
        // Keeps the caller's list itself, not a copy.
        colourCycle = currentColourCycle;
    }

    /// <summary>
    /// Gets a set of set sets of colours depending on what colour cycle you are in. 
    /// </summary>
    /// <param name="cycleNumber">The current cycle number.</param>
    /// <returns>Payload of 3 colours: Primary, Secondary and Tertiary.</returns>
    public List<SolriVioUtility.ColorType[]> GetColourFromMixer(int cycleNumber, bool negative = false)
    {
        int listLength = colourCycle.Count;
        // Needs at least one cycle. A negative cycleNumber gives a negative index. With 4 cycles,
        // cycle numbers 0, 1, 2, 3, 4 map to 0, 1, 2, 3, 0.
        int currentCCIndex = cycleNumber % listLength;
        // Shallow copy: reordering rows below leaves the stored cycle as it was, but the row
        // arrays themselves are still shared.
        List<SolriVioUtility.ColorType[]> returnATemp = new List<SolriVioUtility.ColorType[]>(colourCycle[currentCCIndex]);

        if (negative)
        {
            SolriVioUtility.ColorType[] tempTypeList = returnATemp[1];
            SolriVioUtility.ColorType[] tempTypeList2 = returnATemp[2];

            //Swapping the materials around
            returnATemp[1] = tempTypeList2;
            returnATemp[2] = tempTypeList;
        }

        return returnATemp;
    }
    public bool IsColourValid(SolriVioUtility.ColorType colourToCheck)
    {
        if (colourToCheck == SolriVioUtility.ColorType.Error)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Merges the 2 arrays together.
    /// </summary>
    /// <returns>The colour type arrays.</returns>
    /// <param name="originalArray">Original array.</param>
    /// <param name="arrayToMerge">Array to merge.</param>
    public SolriVioUtility.ColorType[] MergeColorTypeArrays(SolriVioUtility.ColorType[] originalArray, SolriVioUtility.ColorType[] arrayToMerge)
    {
        SolriVioUtility.ColorType[] tempColorArrray = new SolriVioUtility.ColorType[arrayToMerge.Length];
        for (int i = 0; i < tempColorArrray.Length; i++)
        {
            if (i < originalArray.Length)
            {
                if (arrayToMerge[i] == SolriVioUtility.ColorType.Error)
                {
                    tempColorArrray[i] = originalArray[i];
                }
                else
                {
                    tempColorArrray[i] = arrayToMerge[i];
                }
            }
        }

        return tempColorArrray;
    }
    #endregion
}
