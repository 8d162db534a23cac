using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reads the serialized colour entries once in Awake, builds a table of cycles and hands it to
/// PolyColourManager. Each cycle is a list of three rows (primary, secondary, tertiary), and each
/// row is an array of five colours with one column per build ID.
/// </summary>
public class PolyColourController : MonoBehaviour
{
    [Serializable]
    public class ColourElement
    {
        public EBuildID buildID;
        public SolriVioUtility.ColorType primaryType;
        public SolriVioUtility.ColorType secondaryType;
        public SolriVioUtility.ColorType tertiaryType;
        /// <summary>
        /// Entry with cycle N writes into colourCycle[N - 1]. A value of zero or less gives a
        /// negative index, so that entry is logged and skipped.
        /// </summary>
        public int cycle; //Begins from one.
    }

    public List<ColourElement> colourSelection;

    //Our list for our colour cycle. I did it this way because arrays are static and I didn't want that issue.
    List<List<SolriVioUtility.ColorType[]>> colourCycle;
    SolriVioUtility.ColorType[] tempTypeList;

    private void Awake()
    {
        //---- Colour Cycle Array Set Up ----
        //Just resetting it up a little bit.
        colourCycle = new List<List<SolriVioUtility.ColorType[]>>();

        //Setting the colourCycle list
        for (int i = 0; i < colourSelection.Count; i++)
        {
            // Slots are only ever added, never removed. Entries run in list order, so an entry
            // whose cycle is already covered adds nothing.
            try
            {
                //If the colour cycle is greater than the current colour cycle cap, we need to add new slots for these colours
                if (colourSelection[i].cycle > colourCycle.Count)
                {
                    //Add the difference as new slots to the colour cycle.
                    while (colourCycle.Count < colourSelection[i].cycle)
                    {
                        colourCycle.Add(GetDefaultStructure());
                    }
                }
            }
            catch (Exception e)
            {
                if (colourSelection[i].cycle <= 0)
                {
                    Debug.LogError("Cycle has to be bigger than 0, CYCLE NUMBER: " + colourSelection[i].cycle + "\nERROR MESSAGE: " + e.Message);
                }
                else
                {
                    Debug.LogError("An error has occured setting the colour\nERROR MESSAGE: " + e.Message);
                }
            }
        }

        //Set the values for each slot using the Serialized data.
        for (int i = 0; i < colourSelection.Count; i++)
        {
            try
            {
                //Getting the index for EBuildID.
                int tempPriTypeInt = -1;
                // Maps the build ID to a column in each five-wide row: BUSINESS 1, SPORT 2, ZP30Y
                // 3, ZP30J 4. Every other ID shares column 0. Any new column must stay below the
                // row length set in GetDefaultStructure.
                switch (colourSelection[i].buildID)
                {
                    case EBuildID.BUSINESS:
                        tempPriTypeInt = 1;
                        break;
                    case EBuildID.SPORT:
                        tempPriTypeInt = 2;
                        break;
                    case EBuildID.ZP30Y:
                        tempPriTypeInt = 3;
                        break;
                    case EBuildID.ZP30J:
                        tempPriTypeInt = 4;
                        break;
                    default:
                        tempPriTypeInt = 0;
                        break;
                }

                //ALL THE CYCLE - 1s BECAUSE I'M LAZY AND CBA TO DO A SERIALIZE WHICH ISN'T OFF BY A VALUE OF 1
                List<SolriVioUtility.ColorType[]> tempCycleCol = colourCycle[colourSelection[i].cycle - 1];
                // Rows 0, 1 and 2 of a cycle take the primary, secondary and tertiary colour. For
                // example, an entry {SPORT, cycle 2, primary X} sets colourCycle[1][0][2] = X. The
                // array is changed in place, so storing it back keeps the same reference.
                SolriVioUtility.ColorType[] tempColTypeCol = tempCycleCol[0];
                tempColTypeCol[tempPriTypeInt] = colourSelection[i].primaryType;
                tempCycleCol[0] = tempColTypeCol;

                tempColTypeCol = tempCycleCol[1];
                tempColTypeCol[tempPriTypeInt] = colourSelection[i].secondaryType;
                tempCycleCol[1] = tempColTypeCol;

                tempColTypeCol = tempCycleCol[2];
                tempColTypeCol[tempPriTypeInt] = colourSelection[i].tertiaryType;
                tempCycleCol[2] = tempColTypeCol;
            }
            catch (Exception e)
            {
                // An exception here skips only this entry; the rest of the entries still apply.
                if (colourSelection[i].cycle <= 0)
                {
                    Debug.LogError("Cycle has to be bigger than 0, CYCLE NUMBER: " + colourSelection[i].cycle + "\nERROR MESSAGE: " + e.Message);
                }
                else
                {
                    Debug.LogError("An error has occured setting the colour\nERROR MESSAGE: " + e.Message);
                }
            }
        }

        //Send the data over to the manager
        PolyColourManager.GetInstance().SetupPolyColourManager(colourCycle);
    }

    //Gets the skeleton for the colour cycle so we don't have a weird shaped array
    private List<SolriVioUtility.ColorType[]> GetDefaultStructure()
    {
        // Builds three separate arrays so no two rows or cycles share storage. Every cell starts
        // as Error, which IsColourValid treats as unset. There are five cells: the shared column 0
        // plus four build columns.
        List<SolriVioUtility.ColorType[]> temp = new List<SolriVioUtility.ColorType[]>();

        tempTypeList = new SolriVioUtility.ColorType[] { SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error };
        temp.Add(tempTypeList);
        tempTypeList = new SolriVioUtility.ColorType[] { SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error };
        temp.Add(tempTypeList);
        tempTypeList = new SolriVioUtility.ColorType[] { SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error, SolriVioUtility.ColorType.Error };
        temp.Add(tempTypeList);

        return temp;
    }
}
