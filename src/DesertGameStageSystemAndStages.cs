/*
 * Builds and tears down the stages of a lane-based cube game on an 8-column by 5-row grid. A
 * layout string of "x,y" cells joined by "|" is parsed into stage cubes and may be mirrored. The
 * layout is either picked from a JSON-loaded collection chosen by score tier or rolled at random
 * for debugging. Every free cell then gets a bad cube, and a walk across the tops of the stage
 * cubes from column 7 to column 0 yields the cells used for the gap, the player's start and the
 * pickups. RemoveCubesAndGenerateStage shrinks everything, resets the pools, regenerates and then
 * advances a countdown that switches reversal mode and its sign on and off. DesertGameStages
 * lazily loads the layout collections from Resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Keeps state that carries from one stage to the next: the last layout index, so the same sheet is
/// not drawn twice in a row, and a count of generated stages that spaces out reversals.
/// </summary>
public class DesertGameStageSystem : MonoBehaviour
{
    #region variables
    
    public DesertGame gameManager;
    public Transform reverseSign;
    /// <summary>
    /// One grid cell of a stage cube, stored after any mirroring has been applied.
    /// </summary>
    public class LevelCubeCoord
    {
        public int cx, cy;
        public LevelCubeCoord(int cubeX, int cubeY)
        {
            cx = cubeX;
            cy = cubeY;
        }
    }
    /// <summary>
    /// True only while RemoveCubesAndGenerateStage is running, from its first line until its
    /// reversal bookkeeping finishes; read through IsRemovingStage.
    /// </summary>
    private bool removingStage = false;
    /// <summary>
    /// Incremented once at the end of each GenerateDesertRushStage; the reversal spacing rules
    /// measure distances in these units.
    /// </summary>
    private int numberOfStagesGenerated = 0;
    /// <summary>
    /// Stage count at which the last reversal roll was made, so a single stage is never rolled
    /// twice.
    /// </summary>
    private int previousReverseStageChecked = 0;
    
    #endregion
    /// <summary>
    /// -1 means no layout has been drawn yet, so the first draw accepts any index.
    /// </summary>
    private int previousStageIndex = -1;
    /// <summary>
    /// Stage count when reversal last switched on; -1 means it never has.
    /// </summary>
    private int previousReverseStage = -1;
    /// <summary>
    /// -1 means idle, a positive value is the number of regenerations left in reversal mode, and 0
    /// ends it. For example, with 2, reversal stays on for two more stages.
    /// </summary>
    private int reverseCounter = -1;
    /// <summary>
    /// The layout string last parsed; it is handed to PathThatPlayerCanTake, which only logs it.
    /// </summary>
    private string currentStage = String.Empty;
    /// <summary>
    /// Stage cube cells added by ParseAndCreateDesertRushStage and read by ShouldPlaceBadCube; only
    /// ResetStageSystem clears it.
    /// </summary>
    private List<LevelCubeCoord> coords = new List<LevelCubeCoord>();

    /// <summary>
    /// Returns to the starting state for a new run: lowest tier collection 2, no reversal history
    /// and no remembered layout.
    /// </summary>
    public void ResetStageSystem()
    {
        removingStage = false;
        gameManager.SetStageCollectionID(2);
        numberOfStagesGenerated = 0;
        previousReverseStageChecked = 0;
        previousReverseStage = -1;
        reverseCounter = -1;
        previousStageIndex = -1;
        currentStage = String.Empty;
        coords.Clear();
    }

    /// <summary>
    /// Picks the tier each frame. For example, 19 points uses collection 2, 35 uses 4 and 50 or
    /// more uses 6. Comparing with the current ID avoids resetting it on every frame.
    /// </summary>
    private void Update()
    {
        //change the stage collection used depending on what score the player is at
        //force the stage collection to a lower set when the player gets hit to make the game easier
        if (!gameManager.paused && gameManager.started)
        {
            // Debug-only key L dumps the live layout in parser format.
            if (Input.GetKeyDown(KeyCode.L) && MCP.isDebug)
            { //fast log of the current level
                LogLevel();
            }
            // A positive debug override takes precedence over the score tiers entirely.
            if (gameManager.GetForceStageCollectionID() > 0 && MCP.isDebug)
            { //when debugging, the designer may want force the stage collection to use this will be used
                gameManager.SetStageCollectionID(gameManager.GetForceStageCollectionID());
            }
            else
            {
                // The lower bound is inclusive and the upper bound exclusive, so exactly 50 points
                // falls through to the next branch.
                if (gameManager.GetPoints() >= 20 && gameManager.GetPoints() < 50 && gameManager.GetStageCollectionID() != 4)
                {
                    gameManager.SetStageCollectionID(4);
                }
                else if (gameManager.GetPoints() >= 50 && gameManager.GetStageCollectionID() != 6)
                {
                    gameManager.SetStageCollectionID(6);
                }
                else if (gameManager.GetPoints() < 20 && gameManager.GetStageCollectionID() != 2)
                {
                    gameManager.SetStageCollectionID(2);
                }
            }
        }
    }
    
    #region Reversal Logic
    
    
    /// <summary>
    /// Runs only when reverseCounter is idle (-1) after a stage has been generated. The points,
    /// spacing and chance gates must all pass before reversal is switched on.
    /// </summary>
    private void ReverseLogicProcess()
    {
        if (gameManager.GetPoints() > 40 || gameManager.IsReversalModeForced())
        { //only when points are above 40 the player can get the reverse (unless forced for debugging)
            if (!gameManager.IsInReversalMode())
            { //don't activate reversal if it's currently active
                // Spacing rule. With the last reversal at stage 10 and GetRandomReverseInRow
                // returning 3, the count must exceed 10 + 3 + 5, so stage 19 is the first
                // eligible. When reversal is forced, the +5 is dropped.
                if (previousReverseStage == -1 || numberOfStagesGenerated - previousReverseStage > (gameManager.IsReversalModeForced() ? gameManager.GetRandomReverseInRow() : gameManager.GetRandomReverseInRow() + 5))
                { //only activate if a certain number of non-revs appear in a row (unless forced for debugging)
                    if (SolriVioUtility.SimpleRandomChance(50f) || gameManager.IsReversalModeForced())
                    { //go through percentage generator for reverse activation (unless forced for debugging)
                        // Guards against a second roll for the same stage count.
                        if (previousReverseStageChecked != numberOfStagesGenerated)
                        { //don't check for reverse again if already checked it this round
                            gameManager.SetReversalMode(true);
                            // The reversal lasts for the random in-row count of stages, or for
                            // just one stage when forced.
                            reverseCounter = gameManager.IsReversalModeForced() ? 1 : gameManager.GetRandomReverseInRow();
                            //show reverse sign and animate it
                            if (!reverseSign.gameObject.activeInHierarchy)
                            {
                                reverseSign.gameObject.SetActive(true);
                                // The grow animation starts only when the sign was hidden, so an
                                // already visible sign is not restarted.
                                StartCoroutine(ReversalAlert(2f));
                            }
                            previousReverseStage = numberOfStagesGenerated;
                            previousReverseStageChecked = numberOfStagesGenerated;
                        }
                    }
                    else
                    {
                        // A failed roll is still recorded as checked for this stage; the next
                        // stage's higher count allows a new roll.
                        previousReverseStageChecked = numberOfStagesGenerated;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grows the sign from scale 0 to 1 with SmoothStep over 1/speed seconds of unpaused time; at
    /// speed 2 this takes about 0.5 s. It skips the grow when every axis is already within 0.05 of
    /// 1. Afterwards it only waits until overallTimer passes 5, which is about 2.5 s at speed 2,
    /// and changes nothing else.
    /// </summary>
    private IEnumerator ReversalAlert(float speed = 1)
    {
        float timer = 0.0f;
        bool isNear;
        if (Mathf.Abs(reverseSign.localScale.x - 1.0f) < 0.05f && Mathf.Abs(reverseSign.localScale.y - 1.0f) < 0.05f && Mathf.Abs(reverseSign.localScale.z - 1.0f) < 0.05f)
            isNear = true;
        else
            isNear = false;
        while (!isNear)
        {
            if (!gameManager.paused)
            {
                // The timer advances only while unpaused, so pausing freezes the animation
                // mid-scale.
                timer += Time.smoothDeltaTime * speed;
                reverseSign.transform.localScale = new Vector3(Mathf.SmoothStep(0f, 1f, timer), Mathf.SmoothStep(0f, 1f, timer), Mathf.SmoothStep(0f, 1f, timer));
            }
            isNear = timer > 1.0f;
            yield return null;
        }
        // Sets the exact final scale, which also covers the case where the grow was skipped.
        reverseSign.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        float overallTimer = 0.0f;
        bool isOverallNear = false;
        while (!isOverallNear)
        {
            if (!gameManager.paused)
            {
                overallTimer += Time.smoothDeltaTime * speed;
            }
            isOverallNear = overallTimer > 5.0f;
            yield return null;
        }
    }

    /// <summary>
    /// Reverse of ReversalAlert: shrinks the sign from 1 to 0, then deactivates it. If it is
    /// already near zero on every axis, it deactivates at once.
    /// </summary>
    private IEnumerator ReversalAlertRemove(float speed = 1)
    {
        float timer = 0.0f;
        bool isNear;
        if (Mathf.Abs(reverseSign.localScale.x) < 0.05f && Mathf.Abs(reverseSign.localScale.y) < 0.05f && Mathf.Abs(reverseSign.localScale.z) < 0.05f)
            isNear = true;
        else
            isNear = false;
        while (!isNear)
        {
            if (!gameManager.paused)
            {
                timer += Time.smoothDeltaTime * speed;
                reverseSign.transform.localScale = new Vector3(Mathf.SmoothStep(1f, 0f, timer), Mathf.SmoothStep(1f, 0f, timer), Mathf.SmoothStep(1f, 0f, timer));
            }
            isNear = timer > 1.0f;
            yield return null;
        }
        reverseSign.transform.localScale = new Vector3(0f, 0f, 0f);
        reverseSign.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returning the counter to -1 makes the idle check after the next regeneration call
    /// ReverseLogicProcess again. The sign shrinks at double speed.
    /// </summary>
    public void NoReversalSignNeeded()
    {
        reverseCounter = -1;
        StartCoroutine(ReversalAlertRemove(2f));
    }

    //force the reversal mode to only stay on for 1 extra
    public void ReversalDebugCheck()
    {
        if (reverseCounter > 1)
            reverseCounter = 1;
    }

    #endregion end reversal logic
    
    #region pattern generation

    /// <summary>
    /// The coroutine regenerates only after its shrink animation, but the score call below runs
    /// immediately in this frame.
    /// </summary>
    public void NewStage()
    {
        StartCoroutine(RemoveCubesAndGenerateStage());
        gameManager.AddScoreIncrementProcess(0);
    }
    
    /// <summary>
    /// Order matters here. Layout parsing positions the stage cubes that IsStageBlockAtLocation
    /// scans, bad cube placement depends on those positions, and the path walk returns bad cubes,
    /// so it must run after they are placed. The gap, player and pickup cells are then taken from
    /// that path.
    /// </summary>
    public void GenerateDesertRushStage()
    {
        //uses the below parse and create stage, set's the current stage if needed and creates cube to be in play
        //we also use it to setup the catcher cubes that appear below the level if they should be there
        
        Guid newPatternGUID
            = Guid.NewGuid(); //this is a guid to help debug placement issues when someone sends in logs
        
        //RESET ALL IN-PLAY BLOCKS
        gameManager.ResetAllStageCubes();
        // Bad cubes and pickups go back to their pools before anything new is drawn from them.
        gameManager.ResetAllBadCubes();
        gameManager.ResetAllPickups();

        #region parse and create stage

        // -1 means no forced sheet.
        int alteredForcedStageIndex = gameManager.GetForcedStageIndex();
        // A forced collection of -1 means the score-chosen tier set in Update is used.
        int stageCollectionIDToUse = gameManager.GetForceStageCollectionID() != -1
            ? gameManager.GetForceStageCollectionID()
            : gameManager.GetStageCollectionID();
        string forcedLevelCreated = String.Empty;
        int forcedRandomSheet = 0;
        // Debug random layout. Widths 1 to 5 select a column range whose end is exclusive. For
        // example, width 3 gives columns 3, 4 and 5, and rows 0 to 3, with each cell kept at 50%.
        // Any other width leaves both bounds at 0, so the layout is empty.
        if (gameManager.IsForceRandom())
        {
            int forcedStartX = 0, forcedEndX = 0;
            switch (gameManager.GetForcedRandomWidth())
            {
                case 1:
                    forcedStartX = 3;
                    forcedEndX = 4;
                    break;
                case 2:
                    forcedStartX = 3;
                    forcedEndX = 5;
                    break;
                case 3:
                    forcedStartX = 3;
                    forcedEndX = 6;
                    break;
                case 4:
                    forcedStartX = 2;
                    forcedEndX = 6;
                    break;
                case 5:
                    forcedStartX = 1;
                    forcedEndX = 6;
                    break;
            }
            for (int x = forcedStartX; x < forcedEndX; x++)
            {
                for (int y = 0; y < 4; y++)
                {
                    // The integer overload of Range excludes the upper bound, so it yields 0 or 1.
                    if(UnityEngine.Random.Range(0,2)==0) { //placement of stage block will be 50% for each position
                        // The first cell has no leading "|", which keeps the "x,y|x,y" format the
                        // parser splits.
                        if (String.IsNullOrEmpty(forcedLevelCreated))
                        {
                        forcedLevelCreated = forcedLevelCreated + x + "," + y;
                        }
                        else
                        {
                            forcedLevelCreated = forcedLevelCreated + "|" + x + "," + y;
                        }
                    }
                }
            }
            ParseAndCreateDesertRushStage(forcedLevelCreated);
        }
        else
        {
            bool indexAvailable = false;
            // The no-repeat rule is skipped for the first stage and whenever a specific sheet is
            // forced.
            if (previousStageIndex == -1 || alteredForcedStageIndex != -1)
            {
                indexAvailable = true;
            }
            int currentStageIndex = UnityEngine.Random.Range(0,
                DesertGameStages.GetStagesCollection(stageCollectionIDToUse).Length);
            // Redraws until the index differs from the previous stage's index.
            while (!indexAvailable)
            {
                currentStageIndex = UnityEngine.Random.Range(0,
                    DesertGameStages.GetStagesCollection(stageCollectionIDToUse).Length);
                if (currentStageIndex != previousStageIndex)
                {
                    indexAvailable = true;
                }
            }
            previousStageIndex = currentStageIndex;
            // A forced index picks the sheet actually built, while previousStageIndex still
            // records the random draw.
            forcedRandomSheet = alteredForcedStageIndex != -1 ? alteredForcedStageIndex : currentStageIndex;
            ParseAndCreateDesertRushStage(
                DesertGameStages.GetStagesCollection(stageCollectionIDToUse)[forcedRandomSheet]);
        }

        #endregion

        #region place bad cubes

        //bad cubes that 'catch' will fill all positions that do not have a stage cube present on the lane
        for (int x = 0; x < 8; x++)
        {
            for (int y = 0; y < 5; y++)
            {
                // Presence is tested against the live stage cubes' world positions, not against
                // the parsed layout string.
                if (!IsStageBlockAtLocation(x, y))
                {
                    Transform currentBadCubeToPositon = gameManager.GetBadCubeFromPool();
                    if (currentBadCubeToPositon != null)
                    {
                        // The name carries the grid cell plus a fresh GUID, which makes each cube
                        // identifiable in logs.
                        currentBadCubeToPositon.name = "BadCube~(" + x + "," + y + ")~" + Guid.NewGuid().ToString();
                        float newBadCubePositionX = -2.625f + x * 0.75f;
                        // Bad cubes sit at z 20, well behind the stage cubes and pickups at z 2.
                        float newBadCubePositionY = 0.75f * y;
                        currentBadCubeToPositon.position = new Vector3(newBadCubePositionX,
                            newBadCubePositionY, 20f);
                        currentBadCubeToPositon.gameObject.SetActive(true);
                    }
                    else
                    {
                        Debug.LogError("CAN'T SELECT MAGMA CUBE FROM POOL");
                    }
                }
            }
        }

        #endregion

        
        #region assign gap cube position and player position

        //we use these in conjunction with FYI coords system: 
        //(0,0) is bottom left no matter the view (and applies to all games)
        //(7,0) is bottom right no matter the view (and applies to all games)
        //(0,4) is top left no matter the view (and applies to all games)
        //(7,4) is top right no matter the view (and applies to all games)
        Vector3 gapPosition = Vector3.zero;
        // Each entry is the bad cube standing on a cell of the walk from the right edge to the
        // left edge.
        List<Transform> possiblePathForRemoval = PathThatPlayerCanTake(currentStage);

        // One path cell is chosen at random for the gap. Its bad cube goes back to the pool, the
        // next-stage trigger is placed 0.75 further in z and the wall sound trigger 1.125 nearer.
        // The sound flag is cleared so the trigger can fire again.
        if (possiblePathForRemoval.Count > 0)
        {
            string generatedPathString = "MAGMA CUBE REMOVAL POSSIBLES [" + newPatternGUID.ToString() + "]:";
            foreach (Transform pathPossibilities in possiblePathForRemoval)
            {
                generatedPathString = generatedPathString + pathPossibilities.position.ToString() + ", ";
            }
            Debug.Log(generatedPathString);
            int gapSelection = Random.Range(0,possiblePathForRemoval.Count);
            gapPosition = possiblePathForRemoval[gapSelection].position;
            gameManager.ResetBadCube(possiblePathForRemoval[gapSelection]);
            gameManager.nextStageCube.position = new Vector3(gapPosition.x, gapPosition.y, gapPosition.z+0.75f);
            gameManager.wallSoundTriggerCube.position = new Vector3(gapPosition.x, gapPosition.y, gapPosition.z-1.125f);
            gameManager.SetHasPlayedWallPassSound(false);
            // Takes the gap cell out of the candidates so the player and pickups cannot land on
            // it.
            possiblePathForRemoval.RemoveAt(possiblePathForRemoval.IndexOf(possiblePathForRemoval[gapSelection]));
        }
        Vector3 playerPosition = Vector3.zero;
        // Keeps drawing path cells until one lies between the min and max step distance from the
        // gap. It stops once such a cell is found or every remaining cell has been tried.
        if (possiblePathForRemoval.Count > 0)
        {
            // If every candidate is rejected, or the path has no cells left, playerPosition stays
            // zero and the player is moved to world x 0, y 0.
            bool positionSelected = false;
            HashSet<int> rejectedSelections = new HashSet<int>();
            while (!positionSelected && rejectedSelections.Count < possiblePathForRemoval.Count)
            {
                int playerSelection = Random.Range(0,possiblePathForRemoval.Count);
                int stepsAway
                    = NumberOfMovesAwayOnPath(gapPosition, possiblePathForRemoval[playerSelection].position);
                // Both limits are inclusive. For example, with a minimum of 2 and a maximum of 4,
                // a cell 3 steps away is accepted and one 5 steps away is rejected.
                if (stepsAway >= gameManager.GetMinStepsAwayFromHole() && stepsAway <= gameManager.GetMaxStepsAwayFromHole())
                {
                    positionSelected = true;
                    Debug.Log("SPACES AWAY FROM HOLE: " + stepsAway);
                    string generatedPositionString = "PLAYER LOCATIONS [" + newPatternGUID.ToString() + "]:";
                    foreach (Transform positionPossibilities in possiblePathForRemoval)
                    {
                        generatedPositionString = generatedPositionString + positionPossibilities.position.ToString() + ", ";
                    }
                    Debug.Log(generatedPositionString);
                    playerPosition = possiblePathForRemoval[playerSelection].position;
                    possiblePathForRemoval.RemoveAt(possiblePathForRemoval.IndexOf(possiblePathForRemoval[playerSelection]));
                }
                else
                {
                    rejectedSelections.Add(playerSelection);
                }
            }
        }
        // Only x and y are moved; the player keeps its own depth.
        gameManager.player.transform.position = new Vector3(playerPosition.x, playerPosition.y,
            gameManager.player.transform.position.z);
        // Converts the new world position back to grid indices for the debug display.
        gameManager.debugSystem.SetCurrentPositionText(gameManager.GetCoordIndexX(gameManager.player.transform.position.x), gameManager.GetCoordIndexY(gameManager.player.transform.position.y));

        #endregion

        #region generate and place pickups

        //here we only need to randomize the points on a level
        int randomPoints
            = SolriVioUtility.ObjectRandomChance<int>(new[] {0, 1, 2}, new[] {30.0f, 60.0f, 10.0f});

        // The weights give no pickup 30%, one pickup 60% and two pickups 10%. Each chosen cell is
        // removed afterwards, so two pickups never share a cell.
        for (int d = 0; d < randomPoints; d++)
        {
            int pickupLocation = UnityEngine.Random.Range(0, possiblePathForRemoval.Count);
            Transform currentLocation = possiblePathForRemoval[pickupLocation];
            Transform pickupToPosition = gameManager.GetPickupFromPool();
            if (pickupToPosition != null)
            {
                pickupToPosition.name = "Pickup~("
                                        + (gameManager.GetCoordIndexX(currentLocation.position.x)) + ","
                                        + (gameManager.GetCoordIndexY(currentLocation.position.y)) + ")~" + Guid.NewGuid().ToString();
                // Pickups share the stage cubes' depth of z 2.
                pickupToPosition.position = new Vector3(
                    currentLocation.position.x, currentLocation.position.y, 2.0f);
                pickupToPosition.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogError("CAN'T SELECT PICKUP FROM POOL");
            }
            possiblePathForRemoval.RemoveAt(possiblePathForRemoval.IndexOf(possiblePathForRemoval[pickupLocation]));
        }

        #endregion
        
        // Counted only after placement, so reversal spacing counts completed stages.
        numberOfStagesGenerated++;
        
        if (MCP.isDebug)
        {
            gameManager.debugSystem.SetCurrentStageText(stageCollectionIDToUse, forcedRandomSheet);
        }

        // New objects start from whatever scale the pools left them at; CubesAppear grows them to
        // full size.
        StartCoroutine(CubesAppear());
    }

    /// <summary>
    /// Builds stage cubes from one layout string. With a 50% draw and no forced sheet, each column
    /// becomes 7 - x; for example, "1,0|2,1" becomes cells (6,0) and (5,1). A forced sheet is never
    /// mirrored. int.Parse throws on a cell that is not two integers.
    /// </summary>
    private void ParseAndCreateDesertRushStage(string desertRushStage)
    {
        //we're using the (x,y) system here because it's a square grid
        //we also flip the x coordinate if need be
        int flipLevels = UnityEngine.Random.Range(0, 2);
        //will use this to store string parameters for the level
        if (desertRushStage.Length == 0)
        {
            //an empty layout places no stage cubes
        }
        else if (!desertRushStage.Contains("|"))
        {
            // Layout with a single cell, so no "|" separator.
            string[] whichStageSpot = desertRushStage.Split(',');
            LevelCubeCoord gridLocationToLevel = new LevelCubeCoord( (flipLevels == 0 && gameManager.GetForcedStageIndex() == -1) ? 7 - int.Parse(whichStageSpot[0]) : int.Parse(whichStageSpot[0]), int.Parse(whichStageSpot[1]));
            //store it the cube we're creating in the stage
            coords.Add(gridLocationToLevel);
            //create stage cube
            Transform stageCubeToPosition = gameManager.GetStageCubeFromPool();
            if (stageCubeToPosition != null)
            {
                stageCubeToPosition.name = "StageCube~(" + gridLocationToLevel.cx + ","
                                           + gridLocationToLevel.cy + ")~" + Guid.NewGuid().ToString();
                // Same grid-to-world mapping as the bad cubes, but at depth z 2.
                float newStageCubePositionX = -2.625f + gridLocationToLevel.cx * 0.75f;
                float newStageCubePositionY = 0.75f * gridLocationToLevel.cy;
                stageCubeToPosition.position = new Vector3(newStageCubePositionX,
                    newStageCubePositionY, 2f);
                stageCubeToPosition.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogError("CAN'T SELECT STAGE CUBE FROM POOL");
            }
        }
        else
        {
            // Each "|" piece is one "x,y" cell.
            string[] wholeStage = desertRushStage.Split('|');
            foreach (string currentStageMatrix in wholeStage)
            {
                string[] whichStageSpot = currentStageMatrix.Split(',');
                LevelCubeCoord gridLocationToLevel = new LevelCubeCoord((flipLevels == 0 && gameManager.GetForcedStageIndex() == -1) ? 7 - int.Parse(whichStageSpot[0]) : int.Parse(whichStageSpot[0]), int.Parse(whichStageSpot[1]));
                //store it the cube we're creating in the stage
                coords.Add(gridLocationToLevel);
                //create stage cube
                Transform stageCubeToPosition = gameManager.GetStageCubeFromPool();
                if (stageCubeToPosition != null)
                {
                    stageCubeToPosition.name = "StageCube~(" + gridLocationToLevel.cx + ","
                                               + gridLocationToLevel.cy + ")~" + Guid.NewGuid().ToString();
                    float newStageCubePositionX = -2.625f + gridLocationToLevel.cx * 0.75f;
                    float newStageCubePositionY = 0.75f * gridLocationToLevel.cy;
                    stageCubeToPosition.position = new Vector3(newStageCubePositionX,
                        newStageCubePositionY, 2f);
                    stageCubeToPosition.gameObject.SetActive(true);
                }
                else
                {
                    Debug.LogError("CAN'T SELECT STAGE CUBE FROM POOL");
                }
            }
        }
        // Recorded even when the layout is empty.
        currentStage = desertRushStage;
    }

    /// <summary>
    /// Rebuilds the layout from the live stage cubes' positions in the same "x,y|x,y" format the
    /// parser reads. Because it uses positions, it shows cells after any mirroring.
    /// </summary>
    private void LogLevel()
    {
        int i = 0;
        string generatedLevelString = String.Empty;
        foreach (Transform stageGeometry in gameManager.GetInPlayStageCubes())
        {
            if (i == 0)
            {
                generatedLevelString = generatedLevelString + gameManager.GetCoordIndexX(stageGeometry.position.x) + "," 
                                       + gameManager.GetCoordIndexY(stageGeometry.position.y);
            }
            else
            {
                generatedLevelString = generatedLevelString + "|" + gameManager.GetCoordIndexX(stageGeometry.position.x) + "," 
                                       + gameManager.GetCoordIndexY(stageGeometry.position.y);
            }
            i++;
        }
        
        Debug.Log("LEVEL: " + generatedLevelString);
    }
    
    /// <summary>
    /// All shrink animations start together, but only the last bad cube's animation is awaited.
    /// They run at the same speed, so the others finish at about the same time. With no bad cubes,
    /// nothing is awaited and the pools reset in the same frame.
    /// </summary>
    public IEnumerator RemoveCubesAndGenerateStage()
    {
        //we want to animate all cubes (stage, bad) along with the pickups
        removingStage = true;
        List<Transform> stageCubes = gameManager.GetInPlayStageCubes();
        // Stage cubes and the player shrink from their current scale to zero.
        for(int stageCt = 0 ; stageCt < gameManager.GetInPlayStageCubes().Count ; ++stageCt)
        {
            StartCoroutine(AnimateDesertStageObject(stageCubes[stageCt], stageCubes[stageCt].localScale,
                new Vector3(0f, 0f, 0f)));
        }

        StartCoroutine(AnimateDesertStageObject(gameManager.player.transform, gameManager.player.transform.localScale,
            new Vector3(0f, 0f, 0f)));


        List<Transform> pickups = gameManager.GetInPlayPickups();
        for(int pickupCt = 0 ; pickupCt < pickups.Count ; ++pickupCt)
        {
            StartCoroutine(AnimateDesertStageObject(pickups[pickupCt], pickups[pickupCt].localScale,
                new Vector3(0f, 0f, 0f)));
        }
        List<Transform> badCubes = gameManager.GetInPlayBadCubes();
        for(int badCubeN = 0 ; badCubeN < badCubes.Count; ++badCubeN)
        {
            if (badCubeN == gameManager.GetInPlayBadCubes().Count - 1)
            {
                yield return StartCoroutine(AnimateDesertStageObject(badCubes[badCubeN], badCubes[badCubeN].localScale,
                    new Vector3(0f, 0f, 0f)));
            }
            else
            {
                StartCoroutine(AnimateDesertStageObject(badCubes[badCubeN], badCubes[badCubeN].localScale,
                    new Vector3(0f, 0f, 0f)));
            }
        }
        gameManager.ResetAllStageCubes();
        gameManager.ResetAllBadCubes();
        gameManager.ResetAllPickups();
        // A dead player gets no new stage, but the reversal bookkeeping below still runs.
        if(!gameManager.player.dead)
            GenerateDesertRushStage();
        //process if in reversal mode
        if (reverseCounter > 0 && !gameManager.IsReversalModeForced())
        {
            reverseCounter--;
        }

        // At 0, reversal ends, the in-row count is changed through the game manager, and
        // NoReversalSignNeeded sets the counter back to -1.
        if (reverseCounter == 0 && gameManager.IsInReversalMode())
        {
            gameManager.SetReversalMode(false);
            gameManager.ChangeRandomReverseInRow();
            NoReversalSignNeeded();
        }

        // Runs in the same call that just ended a reversal. The spacing rule needs more than the
        // in-row count plus 5 stages since the last start, so a new reversal usually cannot begin
        // at once.
        if (reverseCounter == -1)
        {
            ReverseLogicProcess();
        }
        removingStage = false;
    }

    /// <summary>
    /// Same shrink-then-wait-on-the-last pattern, for bad cubes only, followed by returning them to
    /// the pool.
    /// </summary>
    public IEnumerator RemoveBadCubes()
    {
        List<Transform> badCubes = gameManager.GetInPlayBadCubes();
        for(int badCubeN = 0 ; badCubeN < badCubes.Count; ++badCubeN)
        {
            if (badCubeN == gameManager.GetInPlayBadCubes().Count - 1)
            {
                yield return StartCoroutine(AnimateDesertStageObject(badCubes[badCubeN], badCubes[badCubeN].localScale,
                    new Vector3(0f, 0f, 0f)));
            }
            else
            {
                StartCoroutine(AnimateDesertStageObject(badCubes.ToArray()[badCubeN], badCubes[badCubeN].localScale,
                    new Vector3(0f, 0f, 0f)));
            }
        }
        gameManager.ResetAllBadCubes();
    }
    
    /// <summary>
    /// Waits for the full player shrink; speed scales the rate, so 2 finishes in about half the
    /// time.
    /// </summary>
    public IEnumerator RemovePlayer(float speed = 1f)
    {
        yield return StartCoroutine(AnimateDesertStageObject(gameManager.player.transform, gameManager.player.transform.localScale,
            new Vector3(0f, 0f, 0f), speed));
    }

    #region animation sequences

    /// <summary>
    /// The player's scale is zeroed first so it always grows from nothing. Stage and bad cubes grow
    /// to 0.75, and pickups grow to a flat 0.65 by 0.05 by 0.65. Only the last bad cube is awaited.
    /// </summary>
    private IEnumerator CubesAppear()
    {
        gameManager.player.transform.localScale = new Vector3();
        List<Transform> stageCubes = gameManager.GetInPlayStageCubes();
        for(int stageCt = 0 ; stageCt < stageCubes.Count ; ++stageCt)
        {
            StartCoroutine(AnimateDesertStageObject(stageCubes[stageCt], stageCubes[stageCt].localScale,
                new Vector3(0.75f, 0.75f, 0.75f)));
        }
        StartCoroutine(AnimateDesertStageObject(gameManager.player.transform, gameManager.player.transform.localScale,
            new Vector3(0.75f, 0.75f, 0.75f)));
        List<Transform> pickups = gameManager.GetInPlayPickups();
        for(int pickupCt = 0 ; pickupCt < pickups.Count ; ++pickupCt)
        {
            StartCoroutine(AnimateDesertStageObject(pickups[pickupCt], pickups[pickupCt].localScale,
                new Vector3(0.65f, 0.05f, 0.65f)));
        }
        List<Transform> badCubes = gameManager.GetInPlayBadCubes();
        for(int badeCubeN = 0 ; badeCubeN < badCubes.Count; ++badeCubeN)
        {
            if (badeCubeN == gameManager.GetInPlayBadCubes().Count - 1)
            {
                yield return StartCoroutine(AnimateDesertStageObject(badCubes[badeCubeN], badCubes[badeCubeN].localScale,
                    new Vector3(0.75f, 0.75f, 0.75f)));
            }
            else
            {
                StartCoroutine(AnimateDesertStageObject(badCubes[badeCubeN], badCubes[badeCubeN].localScale,
                    new Vector3(0.75f, 0.75f, 0.75f)));
            }
        }
    }

    /// <summary>
    /// Interpolates the scale with SmoothStep from moveFrom to moveTo as timer goes from 0 to 1,
    /// advancing by speed times the frame time only while unpaused. If every axis is already within
    /// 0.05 of the target, it only sets the final scale. The null checks use Unity's overloaded
    /// comparison, so a destroyed object ends the loop.
    /// </summary>
    public IEnumerator AnimateDesertStageObject(Transform cube, Vector3 moveFrom, Vector3 moveTo, float speed = 1f)
    {
         float timer = 0.0f;
        var startScale = moveFrom;
        bool isNear;
        if (Mathf.Abs(cube.localScale.x - moveTo.x) < 0.05f && Mathf.Abs(cube.localScale.y - moveTo.y) < 0.05f && Mathf.Abs(cube.localScale.z - moveTo.z) < 0.05f)
            isNear = true;
        else
            isNear = false;
        while (!isNear && cube != null )
        {
            if (!gameManager.paused)
            {
                timer += Time.smoothDeltaTime * speed;
                if (cube != null)
                {
                    cube.transform.localScale = new Vector3(Mathf.SmoothStep(startScale.x, moveTo.x, timer),
                        Mathf.SmoothStep(startScale.y, moveTo.y, timer), Mathf.SmoothStep(startScale.z, moveTo.z, timer));
                }
            }
            isNear = timer > 1.0f;
            yield return null;
        }
        if (cube != null)
        {
            cube.transform.localScale = moveTo;
        }
    }

    #endregion

    #endregion

    #region stage cube queries
    
    /// <summary>
    /// True unless the cell is listed in coords; the first match ends the scan.
    /// </summary>
    private bool ShouldPlaceBadCube(int x, int y)
    {
        bool placeBadCube = true;
        foreach (var coord in coords)
        {
            if (coord.cx == x && coord.cy == y)
            {
                placeBadCube = false; //this section needs to be free of bad cubes since we will place a
                //stage cube here
                break;
            }
        }
        return placeBadCube;
    }

    public bool IsStageBlockAtLocation(int x, int y)
    {
        return GetStageBlockAtLocation(x, y) != null;
    }

    public bool IsBadBlockAtLocation(int x, int y)
    {
        return GetBadBlockAtLocation(x, y) != null;
    }

    /// <summary>
    /// A linear scan over the in-play stage cubes, matching grid indices computed from world
    /// positions; the first match wins. A coordinate that no cube maps to, such as one beyond the
    /// grid edge, returns null, and the path walk treats that as empty.
    /// </summary>
    public Transform GetStageBlockAtLocation(int x, int y)
    {
        Transform tempStage = null;
        foreach (Transform currentStageCube in gameManager.GetInPlayStageCubes()) //pretty much linear for this, since none are active at first
        {
            if (gameManager.GetCoordIndexX(currentStageCube.position.x) == x)
            {
                if (gameManager.GetCoordIndexY(currentStageCube.position.y) == y)
                {
                    tempStage = currentStageCube;
                    break;
                }
            }
        }
        return tempStage;
    }

    /// <summary>
    /// The same scan as GetStageBlockAtLocation, over in-play bad cubes.
    /// </summary>
    public Transform GetBadBlockAtLocation(int x, int y)
    {
        Transform tempBad = null;
        foreach (Transform currentBadCube in gameManager.GetInPlayBadCubes()) //pretty much linear for this, since none are active at first
        {
            if (gameManager.GetCoordIndexX(currentBadCube.position.x) == x)
            {
                if (gameManager.GetCoordIndexY(currentBadCube.position.y) == y)
                {
                    tempBad = currentBadCube;
                    break;
                }
            }
        }
        return tempBad;
    }

    /// <summary>
    /// Checks rows 0 to 4 of the column for any stage cube.
    /// </summary>
    public bool LaneEmpty(int x)
    {
        bool emptyLane = true;
        for (int y = 0; y < 5; y++)
        {
            if (IsStageBlockAtLocation(x, y))
            {
                emptyLane = false;
                break;
            }
        }

        return emptyLane;
    }

    /// <summary>
    /// Looks strictly above row y; the top row 4 always returns false.
    /// </summary>
    public bool AnyAbove(int x, int y)
    {
        bool aboveActive = false;
        if (y != 4)
        {
            for (int newY = y + 1; newY < 5; newY++)
            {
                if (IsStageBlockAtLocation(x, newY))
                {
                    aboveActive = true;
                    break;
                }
            }
        }

        return aboveActive;
    }

    /// <summary>
    /// True if any cell strictly below y is empty. For example, a column with cubes at rows 0 and 2
    /// queried at y 3 finds row 1 empty and returns true.
    /// </summary>
    public bool AnyHoleBelow(int x, int y)
    {
        bool holeBeneath = false;
        if (y == 0)
            holeBeneath = false; //if we're already at the lowest point there is nothing below
        else
        {
            for (int newY = (y - 1); newY >= 0; newY--)
            {
                if (!IsStageBlockAtLocation(x, newY)) //if there is nothing at this position 
                {
                    holeBeneath = true;
                    break;
                }
            }
        }

        return holeBeneath;
    }

    /// <summary>
    /// Keeps the last row hit while scanning upward, so it returns the topmost occupied row. For
    /// example, cubes at rows 0, 1 and 3 give 3; an empty column gives -1.
    /// </summary>
    public int HighestCubeInLane(int x)
    {
        int highestActive = -1;
        for (int y = 0; y < 5; y++)
        {
            if (IsStageBlockAtLocation(x, y))
            {
                highestActive = y;
            }
        }

        return highestActive;
    }
    #endregion

    #region path generation

    /// <summary>
    /// Walks from column 7, one row above its highest cube or at row 0 if empty, to the matching
    /// cell in column 0. Each step tries, in order: up-left onto a one-high ledge, straight up
    /// against a taller wall, down-left off an edge, straight down beside a wall, otherwise left.
    /// The start cell and every visited cell contribute their bad cube. Example: column 7 empty and
    /// (6,0) filled gives (7,0) then (6,1), then (5,0) if column 5 is empty.
    /// </summary>
    private List<Transform> PathThatPlayerCanTake(string currentStage)
    {
        List<Transform> pathGenerated = new List<Transform>();
        Debug.Log("PATH FOR CURRENT LEVEL: " + currentStage);
        //start at the left corner we entered from (if this changes to step activated we will go closer)
        int cylFirstPos = HighestCubeInLane(0);
        int cxEndPos = HighestCubeInLane(7);
        int currentX = 7;
        int currentY = (cxEndPos == -1) ? 0 : (cxEndPos + 1);
        int circuitBreaker = 0;
        String pathString = "PATH: ";
        pathString = pathString + "(" + currentX + ", " + currentY + ")";
        pathGenerated.Add(GetBadBlockAtLocation(currentX, currentY));
        // The target row is one above column 0's highest cube, or row 0 if that column is empty.
        while (currentX != 0 || currentY != (cylFirstPos == -1 ? 0 : (cylFirstPos + 1)))
        {
            // Stops after 21 steps or on a negative coordinate, so the list holds at most 22
            // entries even if the target is never reached.
            if (circuitBreaker > 20 || currentX < 0 || currentY < 0)
            {
                break;
            }
            if (IsStageBlockAtLocation(currentX - 1, currentY) && !IsStageBlockAtLocation(currentX - 1, (currentY + 1)))
            { //check corners first
                currentX -= 1;
                currentY += 1;
            }
            else if (IsStageBlockAtLocation(currentX - 1, currentY) && IsStageBlockAtLocation(currentX - 1, (currentY + 1)))
            {
                currentY += 1;
            }
            else if(IsStageBlockAtLocation(currentX, currentY - 1) && !IsStageBlockAtLocation(currentX-1,currentY-1) && !IsStageBlockAtLocation(currentX-1, currentY) && currentY > 0)
            {
                currentX -= 1;
                currentY -= 1;
            }
            else if (IsStageBlockAtLocation(currentX + 1, currentY) && !IsStageBlockAtLocation(currentX, currentY - 1) && currentY > 0)
            {
                currentY -= 1;
            }
            else
            {
                currentX -= 1;
            }
            pathGenerated.Add(GetBadBlockAtLocation(currentX, currentY));
            pathString = pathString + "(" + currentX + ", " + currentY + ")";
            circuitBreaker++;
        }
        Debug.Log(pathString);
        return pathGenerated;
    }

    /// <summary>
    /// Counts steps between two cells using the same step rules as PathThatPlayerCanTake, which
    /// only move leftward or vertically. The walk therefore starts at the cell with the larger
    /// column, or in a shared column at the lower row. Equal cells leave both ends at (0,0) and
    /// return 0. The counter stops once it passes 20, so an unreachable pair returns 21.
    /// </summary>
    private int NumberOfMovesAwayOnPath(Vector3 holePosition, Vector3 newPlayerPosition)
    {
        int holePositionX = gameManager.GetCoordIndexX(holePosition.x);
        int holePositionY = gameManager.GetCoordIndexY(holePosition.y);
        int playerPositionX = gameManager.GetCoordIndexX(newPlayerPosition.x);
        int playerPositionY = gameManager.GetCoordIndexY(newPlayerPosition.y);
        int xWhereStart = 0, yWhereStart = 0, xWhereEnd = 0, yWhereEnd = 0;
        if (holePositionX > playerPositionX)
        {
            xWhereStart = holePositionX;
            yWhereStart = holePositionY;
            xWhereEnd = playerPositionX;
            yWhereEnd = playerPositionY;
        }
        else if(holePositionX < playerPositionX)
        {
            xWhereStart = playerPositionX;
            yWhereStart = playerPositionY;
            xWhereEnd = holePositionX;
            yWhereEnd = holePositionY;
        }
        else if (holePositionX == playerPositionX)
        {
            if (holePositionY > playerPositionY)
            {
                xWhereStart = playerPositionX;
                yWhereStart = playerPositionY;
                xWhereEnd = holePositionX;
                yWhereEnd = holePositionY;
            }
            else if (holePositionY < playerPositionY)
            {
                xWhereStart = holePositionX;
                yWhereStart = holePositionY;
                xWhereEnd = playerPositionX;
                yWhereEnd = playerPositionY;
            }
        }
        int movesAwayCounter = 0;
        // Mirrors the path walk rule for rule, so a step count matches a position on that walk.
        while (xWhereStart != xWhereEnd || yWhereStart != yWhereEnd)
        {
            if (movesAwayCounter > 20 || xWhereStart < 0 || yWhereStart < 0)
            {
                break;
            }
            if (IsStageBlockAtLocation(xWhereStart - 1, yWhereStart) && !IsStageBlockAtLocation(xWhereStart - 1, (yWhereStart + 1)))
            { //check corners first
                xWhereStart -= 1;
                yWhereStart += 1;
            }
            else if (IsStageBlockAtLocation(xWhereStart - 1, yWhereStart) && IsStageBlockAtLocation(xWhereStart - 1, (yWhereStart + 1)))
            {
                yWhereStart += 1;
            }
            else if(IsStageBlockAtLocation(xWhereStart, yWhereStart - 1) && !IsStageBlockAtLocation(xWhereStart-1,yWhereStart-1) && !IsStageBlockAtLocation(xWhereStart-1, yWhereStart) && yWhereStart > 0)
            {
                xWhereStart -= 1;
                yWhereStart -= 1;
            }
            else if (IsStageBlockAtLocation(xWhereStart + 1, yWhereStart) && !IsStageBlockAtLocation(xWhereStart, yWhereStart - 1) && yWhereStart > 0)
            {
                yWhereStart -= 1;
            }
            else
            {
                xWhereStart -= 1;
            }
            movesAwayCounter++;
        }
        return movesAwayCounter;
    }
    
    #endregion
    
    
    #region check if animating

    /// <summary>
    /// Lets other code tell whether a stage teardown and regeneration is still in progress.
    /// </summary>
    public bool IsRemovingStage()
    {
        return removingStage;
    }
    #endregion

}
/// <summary>
/// Static holder for the layout collections; only static members are used from this class.
/// </summary>
public class DesertGameStages : MonoBehaviour
{
    #region stage sheets
    
    /// <summary>
    /// LitJson fills these arrays by field name; each string is one layout in the "x,y|x,y" format.
    /// </summary>
    public class DesertStageCollections
    {
        public string[] WIDE_2_STAGE_COLLECTION;
        public string[] WIDE_4_STAGE_COLLECTION;
        public string[] WIDE_6_STAGE_COLLECTION;
    }

    /// <summary>
    /// Null until the first request, which triggers loading.
    /// </summary>
    public static DesertStageCollections stageCollections = null;

    #endregion
    
    public static void SetupStageCollections()
    {
        //load the dictionary from a Json file
        #pragma warning disable 618
        stageCollections = JsonMapper.ToObject<DesertStageCollections>(Resources.Load<TextAsset>("Games/DesertRush/desertGameStageCollection").text);
    }

    /// <summary>
    /// IDs 2, 4 and 6 select their collections; any other ID falls back to the 2-wide set.
    /// </summary>
    public static string[] GetStagesCollection(int stageCollectionID)
    {
        if (stageCollections == null)
        { //make sure the stages are loaded
            SetupStageCollections();
        }

        switch (stageCollectionID)
        {
            case 2:
                return stageCollections.WIDE_2_STAGE_COLLECTION;
            case 4:
                return stageCollections.WIDE_4_STAGE_COLLECTION;
            case 6:
                return stageCollections.WIDE_6_STAGE_COLLECTION;
            default:
                return stageCollections.WIDE_2_STAGE_COLLECTION;
        }
    }

    /// <summary>
    /// Size of the collection GetStagesCollection would return, including the fallback for unknown
    /// IDs.
    /// </summary>
    public static int GetNumberOfStagesInCollection(int stageCollectionID)
    {
        return GetStagesCollection(stageCollectionID).Length;
    }

    /// <summary>
    /// Returns "None" first, then each collection's stages numbered from 1. For example, with three
    /// 2-wide sheets, entries 1 to 3 read "2 Wide | 1" to "2 Wide | 3", followed by the 4-wide and
    /// 6-wide entries.
    /// </summary>
    public static List<string> GetOptionsForAllStages()
    {
        if (stageCollections == null)
        { //make sure the stages are loaded
            SetupStageCollections();
        }
        List<string> desertGameStageOptions = new List<string>();
        desertGameStageOptions.Add("None");
        for (int stageCollectionsInt = 0; stageCollectionsInt < stageCollections.WIDE_2_STAGE_COLLECTION.Length; stageCollectionsInt++)
        {
            desertGameStageOptions.Add("2 Wide | " + (stageCollectionsInt+1));
        }
        for (int stageCollectionsInt = 0; stageCollectionsInt < stageCollections.WIDE_4_STAGE_COLLECTION.Length; stageCollectionsInt++)
        {
            desertGameStageOptions.Add("4 Wide | " + (stageCollectionsInt+1));
        }
        for (int stageCollectionsInt = 0; stageCollectionsInt < stageCollections.WIDE_6_STAGE_COLLECTION.Length; stageCollectionsInt++)
        {
            desertGameStageOptions.Add("6 Wide | " + (stageCollectionsInt+1));
        }
        
        return desertGameStageOptions;
    }
    
}
