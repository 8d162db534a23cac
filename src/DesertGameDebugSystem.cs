/*
 * Gives a tester a runtime debug panel that reads and overwrites tuning values on the DesertGame
 * manager, previews and forces a chosen stage, and toggles reversal mode and desert movement.
 * Start snapshots the manager's starting values into backup fields and fills the input fields with
 * them. Each Change method parses its field and pushes the value to the manager, falling back to
 * the matching Reset method on bad input. Reset methods restore the snapshot, or fixed defaults
 * for points, stage forcing and the toggles, and ResetAll runs every one. Update only controls
 * whether the debug button, the info texts and the stage stepping buttons are visible.
 */
using System;
using System.Collections.Generic;
using TMPro;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class DesertGameDebugSystem : MonoBehaviour
{
    public DesertGame gameManager;
    public Transform debugButton;
    public Transform debugPanel;
    public TMP_InputField playerRotateTimeField;
    /// <summary>
    /// Backups are taken once in Start and are what the Reset methods restore.
    /// </summary>
    private float backupPlayerRotateTime;
    public TMP_InputField startWallSpeedField;
    private float backupStartWallSpeed;
    public TMP_InputField maxWallSpeedField;
    private float backupMaxWallSpeed;
    public TMP_InputField pointsField;

    public TMP_InputField minStepsFromHoleField;
    public TMP_InputField maxStepsFromHoleField;
    private int backupMaxStepsFromHole, backupMinStepsFromHole;
    
    public TMP_Dropdown forceStageDropdown;
    public TextMeshProUGUI reversalForceToggleText, moverDesertToggleText;
    public Transform stageDisplay, prevForceStageButton, nextForceStageButton;

    //These two texts are used to help changing the stage to test with - ONLY IN DEBUG
    public TextMeshProUGUI currentStageText, currentPositionText;

    /// <summary>
    /// The manager must already hold its configured values when this runs, since whatever the
    /// getters return here becomes the reset target.
    /// </summary>
    void Start()
    {
        //Set up values saved to allow resetting purposes
        backupPlayerRotateTime = gameManager.GetPlayerRotateTime();
        backupStartWallSpeed = gameManager.GetStartWallSpeed();
        backupMaxWallSpeed = gameManager.GetMaxWallSpeed();
        backupMinStepsFromHole = gameManager.GetMinStepsAwayFromHole();
        backupMaxStepsFromHole = gameManager.GetMaxStepsAwayFromHole();
        
        //And also assign initial values to the fields
        playerRotateTimeField.text = backupPlayerRotateTime.ToString();
        startWallSpeedField.text = backupStartWallSpeed.ToString();
        maxWallSpeedField.text = backupMaxWallSpeed.ToString();
        pointsField.text = gameManager.GetPoints().ToString(); //Points
        minStepsFromHoleField.text = backupMinStepsFromHole.ToString();
        maxStepsFromHoleField.text = backupMaxStepsFromHole.ToString();

        //All the available stages in StageCollectionOfX
        List<string> stageOptions = DesertGameStages.GetOptionsForAllStages();
        // Options are appended after any entries already on the dropdown; value 0 is the entry
        // ResetForceStageSelection returns to.
        forceStageDropdown.AddOptions(stageOptions);
        forceStageDropdown.value = 0;
    }
    
    //Detect when the game starts to start or stop Debug Menu's show
    void Update()
    {
        // The button and both info texts show only while a run is in progress, the player is alive
        // and MCP.isDebug is set.
        if (gameManager.started)
        {
            debugButton.gameObject.SetActive(!gameManager.player.dead && MCP.isDebug);
            currentStageText.gameObject.SetActive(!gameManager.player.dead && MCP.isDebug);
            currentPositionText.gameObject.SetActive(!gameManager.player.dead && MCP.isDebug);
        }
        else
        {
            debugButton.gameObject.SetActive(false);
            currentStageText.gameObject.SetActive(false);
            currentPositionText.gameObject.SetActive(false);
        }

        // Previous is hidden on the first option and next on the last, with both shown in between;
        // with 10 options, value 9 shows only previous.
        if (forceStageDropdown.value == 0)
        {
            prevForceStageButton.gameObject.SetActive(false);
            nextForceStageButton.gameObject.SetActive(true);
        }
        else if (forceStageDropdown.value == forceStageDropdown.options.Count - 1)
        {
            prevForceStageButton.gameObject.SetActive(true);
            nextForceStageButton.gameObject.SetActive(false);
        }
        else
        {
            prevForceStageButton.gameObject.SetActive(true);
            nextForceStageButton.gameObject.SetActive(true);
        }
    }

    public void ToggleDebug()
    {
        // Flips the panel and pauses or resumes through the manager, refreshing the points field
        // because the score may have changed while the panel was closed.
        debugPanel.gameObject.SetActive(!debugPanel.gameObject.activeInHierarchy);

        pointsField.text = gameManager.GetPoints().ToString();

        gameManager.TogglePauseDebug();
    }
    
    public void SetCurrentStageText(int stageCollectionID, int stageIndex)
    {
        // Writes are skipped while the text is hidden; the stage index is shown one-based, so
        // index 0 reads as Stage 1.
        if (currentStageText.gameObject.activeInHierarchy)
        {
            currentStageText.text = "Current Stage: \nWidth " + (stageCollectionID) + ", Stage " + (stageIndex + 1);
        }
    }
    
    public void SetCurrentPositionText(int coordX, int corrdY)
    {
        // Same visibility guard as the stage text.
        if (currentPositionText.gameObject.activeInHierarchy)
        {
            currentPositionText.text = "Player Pos: (" + coordX + "," + corrdY + ")";
        }
    }

    public void ChangePlayerRotateTime()
    {
        // Empty or non-numeric text throws, which is logged and restores both field and manager to
        // the Start value; the two wall speed methods follow the same pattern.
        try
        {
            float val = float.Parse(playerRotateTimeField.text);
            gameManager.SetPlayerRotateTime(val);
        }
        catch (Exception e)
        {
            MCP.Log("ChangePlayerRotateTime: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetPlayerRotateTime();
        }
    }

    public void ResetPlayerRotateTime()
    {
        playerRotateTimeField.text = backupPlayerRotateTime.ToString();
        gameManager.SetPlayerRotateTime(backupPlayerRotateTime);
    }

    public void ChangeStartWallSpeed()
    {
        try
        {
            float val = float.Parse(startWallSpeedField.text);
            gameManager.SetStartWallSpeed(val);
        }
        catch (Exception e)
        {
            MCP.Log("ChangeStartWallSpeed: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetStartWallSpeed();
        }
    }

    public void ResetStartWallSpeed()
    {
        startWallSpeedField.text = backupStartWallSpeed.ToString();
        gameManager.SetStartWallSpeed(backupStartWallSpeed);
    }
    
    public void ChangeMaxWallSpeed()
    {
        try
        {
            float val = float.Parse(maxWallSpeedField.text);
            gameManager.SetMaxWallSpeed(val);
        }
        catch (Exception e)
        {
            MCP.Log("ChangeMaxWallSpeed: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetMaxWallSpeed();
        }
    }
    
    public void ResetMaxWallSpeed()
    {
        maxWallSpeedField.text = backupMaxWallSpeed.ToString();
        gameManager.SetMaxWallSpeed(backupMaxWallSpeed);
    }
    
    public void ChangePoints()
    {
        try
        {
            // For example "-5" becomes 1, while "abc" throws and resets the score to 1.
            int val = int.Parse(pointsField.text);

            //The reason why it's gotta be clamped is because if user sets the point as 0 then 1/0 = whopsie
            if (val < 1)
            {
                val = 1;
            }
            
            gameManager.SetScoreFromDebug(val);
        }
        catch (Exception e)
        {
            MCP.Log("ChangePoints: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetPoints();
        }
    }
    
    public void ResetPoints()
    {
        // Unlike the other resets, points go back to the fixed value 1 rather than a snapshot, and
        // the field is reread from the manager.
        gameManager.SetScoreFromDebug(1);
        pointsField.text = gameManager.GetPoints().ToString();
    }
    
    public void ChangeMinStepsFromHole()
    {
        try
        {
            // Zero or negative input reverts to the Start snapshot rather than being clamped, as
            // does unparsable text.
            int val = int.Parse(minStepsFromHoleField.text);
            if (val <= 0) //Can't be negative, and can't be zero because the game doesn't get a chance to scroll
            {
                ResetMinStepsFromHole();
            }
            else
            {
                gameManager.SetMinStepsAwayFromHole(val);
            }
        }
        catch (Exception e)
        {
            MCP.Log("ChangeMinStepsFromHole: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetMinStepsFromHole();
        }
    }

    public void ResetMinStepsFromHole()
    {
        gameManager.SetMinStepsAwayFromHole(backupMinStepsFromHole);
        minStepsFromHoleField.text = gameManager.GetMinStepsAwayFromHole().ToString();
    }
    
    public void ChangeMaxStepsFromHole()
    {
        try
        {
            // Mirrors ChangeMinStepsFromHole for the upper bound.
            int val = int.Parse(maxStepsFromHoleField.text);
            if (val <= 0) //Can't be negative, and can't be zero because the game doesn't get a chance to scroll
            {
                ResetMaxStepsFromHole();
            }
            else
            {
                gameManager.SetMaxStepsAwayFromHole(val);
            }
        }
        catch (Exception e)
        {
            MCP.Log("ChangeMaxStepsFromHole: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetMaxStepsFromHole();
        }
    }

    public void ResetMaxStepsFromHole()
    {
        gameManager.SetMaxStepsAwayFromHole(backupMaxStepsFromHole);
        maxStepsFromHoleField.text = gameManager.GetMaxStepsAwayFromHole().ToString();
    }

    public void ChangeForceStageSelection()
    {
        // The visible caption text, not the dropdown index, decides the stage; "None" clears
        // forcing by setting both IDs to -1.
        string option = forceStageDropdown.captionText.text;
        Transform stageDisplayBlockDisplays = stageDisplay.Find("BlockDisplay");

        // Destroy is deferred to the end of the frame, so childCount stays constant while this
        // loop walks the previous preview blocks.
        for (int i = 0; i < stageDisplayBlockDisplays.childCount; i++)
        {
            Destroy(stageDisplayBlockDisplays.GetChild(i).gameObject);
        }
        
        
        if (option == "None")
        {
            gameManager.SetForceStageCollectionID(-1);
            gameManager.SetForcedStageIndex(-1);
        }
        else
        {
            // For an option such as "6 Wide | 3", removing spaces gives "6Wide|3", the left part
            // without "Wide" gives collection 6, and the right part 3 minus 1 gives zero-based
            // index 2.
            string formattedOption = option.Replace(" ", string.Empty);
            
            gameManager.SetForceStageCollectionID(Int32.Parse(formattedOption.Split('|')[0].Replace("Wide", string.Empty)));
            gameManager.SetForcedStageIndex(Int32.Parse(formattedOption.Split('|')[1]) - 1);

            // The stage is read back through the manager getters, so the preview shows exactly
            // what was stored.
            string selectedStage = DesertGameStages.GetStagesCollection(gameManager.GetForceStageCollectionID())[gameManager.GetForcedStageIndex()];

            // Builds a 4-row by 8-column grid of 32 blocks, with j as x from 0 to 7 and i as y
            // from 0 to 3; a block is red when its "x,y" text appears in the stage string and
            // black otherwise.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    Transform newBlock = Instantiate(Resources.Load<Transform>("Games/DesertRush/Prefabs/DebugBlock"), stageDisplayBlockDisplays);
                    newBlock.name = "DebugBlock(" + j + "," + i + ")";
                    newBlock.Find("CoordText").GetComponent<TextMeshProUGUI>().text = "(" + j + "," + i + ")";
                    if (selectedStage.Contains(j + "," + i))
                    {
                        newBlock.GetComponent<Image>().color = Color.red;
                    }
                    else
                    {
                        newBlock.GetComponent<Image>().color = Color.black;
                    }
                }
            }
        }
    }

    public void PreviousOptionForForceStageDropdown()
    {
        // Stepping the value and then rebuilding keeps the preview and the forced stage in step
        // with the dropdown.
        forceStageDropdown.value--;
        ChangeForceStageSelection();
    }

    public void NextOptionForForceStageDropdown()
    {
        forceStageDropdown.value++;
        ChangeForceStageSelection();
    }
    
    public void ResetForceStageSelection()
    {
        // Returns to the first option and clears both forced IDs to -1, the same as the None
        // branch of ChangeForceStageSelection.
        forceStageDropdown.value = 0;
        gameManager.SetForceStageCollectionID(-1);
        gameManager.SetForcedStageIndex(-1);
    }
    
    public void ToggleReversalModeForce()
    {
        // Flips the flag, then asks the stage system to react to it; the label then shows the
        // opposite of the new state, so a forced mode reads OFF.
        gameManager.SetReversalModeForced(!gameManager.IsReversalModeForced());
        gameManager.stageSystem.ReversalDebugCheck();
        
        //OP may not be the best practice but either way it works
        if (gameManager.IsReversalModeForced())
        {
            reversalForceToggleText.text = "REVERSAL FORCE OFF";
        }
        else
        {
            reversalForceToggleText.text = "REVERSAL FORCE ON";
        }
    }

    public void ResetForceReversalMode()
    {
        // Restores the unforced state together with the label used for it.
        gameManager.SetReversalModeForced(false);
        reversalForceToggleText.text = "REVERSAL FORCE ON";
    }

    public void ToggleShouldMoveDesert()
    {
        // The label follows the same inverted convention as the reversal toggle.
        gameManager.SetMoveDesert(!gameManager.ShouldMoveDesert());
        
        //OP may not be the best practice but either way it works
        if (gameManager.ShouldMoveDesert())
        {
            moverDesertToggleText.text = "MOVE DESERT OFF";
        }
        else
        {
            moverDesertToggleText.text = "MOVE DESERT ON";
        }
    }

    public void ResetShouldMoveDesert()
    {
        gameManager.SetMoveDesert(false);
        moverDesertToggleText.text = "MOVE DESERT ON";
    }

    public void ResetAll()
    {
        // Points go to 1, stage forcing to -1 and both toggles to false, while the remaining
        // values return to their Start snapshots.
        ResetPlayerRotateTime();
        ResetStartWallSpeed();
        ResetMaxWallSpeed();
        ResetPoints();
        ResetForceStageSelection();
        ResetForceReversalMode();
        ResetShouldMoveDesert();
        ResetMinStepsFromHole();
        ResetMaxStepsFromHole();
    }
}
