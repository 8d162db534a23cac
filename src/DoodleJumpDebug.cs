/*
 * Debug panel for tuning a running game. Start copies the game's movement, deadzone and
 * platform-count settings into backup fields and writes them into the input fields. Each Change
 * method parses its field and pushes the value into the game; if parsing or the setter throws, it
 * falls back to the matching Reset method, which writes the backup into both field and game.
 * Update shows the debug button and readouts only while the game is started, not in its death
 * state, and MCP.isDebug is set. Other buttons toggle the panel and a debug pause, flip the mobile
 * movement logic, and spawn rockets, shields or enemies near the player.
 */
using System;
using TMPro;
using UnityEngine;

public class DoodleJumpDebug : MonoBehaviour
{
    /// <summary>
    /// Must be assigned before Start, which reads every backup from it.
    /// </summary>
    public DoodleJumpGame gameManager;

    public Transform debugButton;

    public Transform debugPanel;

    public TMP_InputField desktopMovementField;

    public TMP_InputField mobileMovementField;

    public TMP_InputField accelerometerDeadzoneField;

    public TMP_InputField pointsOffsetField;

    public TMP_InputField minNumberOfPlatformsField;

    public TMP_InputField maxNumberOfPlatformsField;

    public TMP_InputField minNumberOfAdditionalBrokenPlatformsField;

    public TMP_InputField maxNumberOfAdditionalBrokenPlatformsField;

    public TMP_Dropdown enemyDropdown;

    public TextMeshProUGUI tiltText;

    public TextMeshProUGUI velocityText;

    public TextMeshProUGUI movementForceAppliedText;

    /// <summary>
    /// Snapshots taken once in Start. Every Reset method except the points one restores from these.
    /// </summary>
    private float backupDesktopMovement;

    private float backupMobileMovement;

    private float backupAccelerometerDeadzone;

    private int backupMobileMovementLogic;

    private int backupMinNumberOfPlatforms;

    private int backupMaxNumberOfPlatforms;

    private int backupMinNumberOfAdditionalBrokenPlatforms;

    private int backupMaxNumberOfAdditionalBrokenPlatforms;

    // Start is called before the first frame update
    void Start()
    {
        // The backups are captured before any edit, so each Reset returns to the values the game
        // had when this panel started. The game reference and all fields must be assigned by now.
        backupDesktopMovement = gameManager.GetSideMovementForceDesktop();
        backupMobileMovement = gameManager.GetSideMovementForceMobile();
        backupAccelerometerDeadzone = gameManager.GetAccelerometerDeadZone();
        backupMobileMovementLogic = gameManager.GetMobileMovementLogicType();
        backupMinNumberOfPlatforms = gameManager.GetMinNumberPlatformsInSegment();
        backupMaxNumberOfPlatforms = gameManager.GetMaxNumberPlatformsInSegment();
        backupMinNumberOfAdditionalBrokenPlatforms = gameManager.GetMinNumberAdditionalBrokenPlatformsInSegment();
        backupMaxNumberOfAdditionalBrokenPlatforms = gameManager.GetMaxNumberAdditionalBrokenPlatformsInSegment();

        desktopMovementField.text = backupDesktopMovement.ToString();
        mobileMovementField.text = backupMobileMovement.ToString();
        accelerometerDeadzoneField.text = backupAccelerometerDeadzone.ToString();
        // The points field is filled from GetPoints and keeps no backup; its reset uses an offset
        // of zero instead.
        pointsOffsetField.text = gameManager.GetPoints().ToString();
        minNumberOfPlatformsField.text = backupMinNumberOfPlatforms.ToString();
        maxNumberOfPlatformsField.text = backupMaxNumberOfPlatforms.ToString();
        minNumberOfAdditionalBrokenPlatformsField.text = backupMinNumberOfAdditionalBrokenPlatforms.ToString();
        maxNumberOfAdditionalBrokenPlatformsField.text = backupMaxNumberOfAdditionalBrokenPlatforms.ToString();
    }

    private void Update()
    {
        // Each element is active only when all three conditions hold: game started, death not
        // triggered, and MCP.isDebug true. Before the game starts, all four are always hidden.
        if (gameManager.started)
        {
            debugButton.gameObject.SetActive(!gameManager.GameDeathTriggered() && MCP.isDebug);
            tiltText.gameObject.SetActive(!gameManager.GameDeathTriggered() && MCP.isDebug);
            velocityText.gameObject.SetActive(!gameManager.GameDeathTriggered() && MCP.isDebug);
            movementForceAppliedText.gameObject.SetActive(!gameManager.GameDeathTriggered() && MCP.isDebug);
        }
        else
        {
            debugButton.gameObject.SetActive(false);
            tiltText.gameObject.SetActive(false);
            velocityText.gameObject.SetActive(false);
            movementForceAppliedText.gameObject.SetActive(false);
        }
    }

    public void ToggleDebug()
    {
        // The panel and the game's debug pause are each flipped rather than set, so they stay in
        // step only if nothing else changes either one.
        debugPanel.gameObject.SetActive(!debugPanel.gameObject.activeInHierarchy);
        gameManager.TogglePauseDebug();
    }

    public void SetTiltText(float tiltValueX)
    {
        // Text is written only while the readout is visible, so hidden readouts skip building the
        // string.
        if (tiltText.gameObject.activeInHierarchy)
        {
            tiltText.text = "A X Tilt: (" + tiltValueX + ")";
        }
    }

    public void SetPlayerVelocityText(Vector2 velocity)
    {
        if (velocityText.gameObject.activeInHierarchy)
        {
            velocityText.text = "Player V: " + velocity.ToString();
        }
    }

    public void SetMovementForceAppliedText(Vector2 force)
    {
        if (movementForceAppliedText.gameObject.activeInHierarchy)
        {
            movementForceAppliedText.text = "Force: " + force.ToString();
        }
    }

    public void ChangeDesktopMovement()
    {
        try
        {
            // float.Parse uses the current culture, so which decimal separator is accepted depends
            // on the device. Empty or malformed text throws and lands in the catch.
            float value = float.Parse(desktopMovementField.text);
            gameManager.SetSideMovementForceDesktop(value);
        }
        catch (Exception e)
        {
            // Any exception, including one from the setter, is logged and the field and game both
            // go back to the startup value. For example, typing "abc" restores the backup in both.
            MCP.Log("ChangeDesktopMovement: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetDesktopMovement();
        }
    }

    public void ResetDesktopMovement()
    {
        desktopMovementField.text = backupDesktopMovement.ToString();
        gameManager.SetSideMovementForceDesktop(backupDesktopMovement);
    }

    public void ChangeMobileMovement()
    {
        try
        {
            // Same parse-or-revert pattern as the desktop force, for the mobile force.
            float value = float.Parse(mobileMovementField.text);
            gameManager.SetSideMovementForceMobile(value);
        }
        catch (Exception e)
        {
            MCP.Log("ChangeMobileMovement: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetMobileMovement();
        }
    }

    public void ResetMobileMovement()
    {
        mobileMovementField.text = backupMobileMovement.ToString();
        gameManager.SetSideMovementForceMobile(backupMobileMovement);
    }

    public void ChangeAccelerometerDeadzone()
    {
        try
        {
            // Same pattern for the accelerometer deadzone.
            float value = float.Parse(accelerometerDeadzoneField.text);
            gameManager.SetAccelerometerDeadZone(value);
        }
        catch (Exception e)
        {
            MCP.Log("ChangeAccelerometerDeadzone: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetAccelerometerDeadzone();
        }
    }

    public void ResetAccelerometerDeadzone()
    {
        accelerometerDeadzoneField.text = backupAccelerometerDeadzone.ToString();
        gameManager.SetAccelerometerDeadZone(backupAccelerometerDeadzone);
    }

    public void ChangePointsOffset()
    {
        try
        {
            // int.Parse rejects decimals, so "12.5" throws and the offset is reset to zero.
            int value = int.Parse(pointsOffsetField.text);
            gameManager.SetScoreOffset(value);
        }
        catch (Exception e)
        {
            MCP.Log("ChangePointsOffset: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetPointsOffset();
        }
    }

    public void ResetPointsOffset()
    {
        // The score is recomputed before the field is read back from the game, so the field shows
        // the offset the game actually holds.
        gameManager.SetScoreOffset(0f);
        gameManager.UpdateScore();
        pointsOffsetField.text = gameManager.GetScoreOffset().ToString();
    }

    public void SwitchMobileMovementLogicType()
    {
        // Treats the type as two-valued: 0 becomes 1, and any other value, including values above
        // 1, becomes 0.
        if (gameManager.GetMobileMovementLogicType() == 0)
        {
            gameManager.SetMobileMovementLogicType(1);
        }
        else
        {
            gameManager.SetMobileMovementLogicType(0);
        }
    }

    public void ResetMobileMovementLogicType()
    {
        // Restores the logic type read in Start. No field shows it, so there is no text to reset.
        gameManager.SetMobileMovementLogicType(backupMobileMovementLogic);
    }

    public void ChangeMinPlatformsForSegment()
    {
        try
        {
            // No check that min ≤ max or that the count is non-negative is made here; any text
            // that parses is passed on.
            int value = int.Parse(minNumberOfPlatformsField.text);
            gameManager.SetMinNumberPlatformsInSegment(value);
        }
        catch (Exception e)
        {
            MCP.Log("ChangeMinPlatforms: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetMinPlatformsForSegment();
        }
    }

    public void ResetMinPlatformsForSegment()
    {
        minNumberOfPlatformsField.text = backupMinNumberOfPlatforms.ToString();
        gameManager.SetMinNumberPlatformsInSegment(backupMinNumberOfPlatforms);
    }

    public void ChangeMaxPlatformsForSegment()
    {
        try
        {
            int value = int.Parse(maxNumberOfPlatformsField.text);
            gameManager.SetMaxNumberPlatformsInSegment(value);
        }
        catch (Exception e)
        {
            MCP.Log("ChangeMaxPlatforms: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetMaxPlatformsForSegment();
        }
    }

    public void ResetMaxPlatformsForSegment()
    {
        maxNumberOfPlatformsField.text = backupMaxNumberOfPlatforms.ToString();
        gameManager.SetMaxNumberPlatformsInSegment(backupMaxNumberOfPlatforms);
    }

    public void ChangeMinAdditionalBrokenPlatformsForSegment()
    {
        try
        {
            // Same parse-or-revert pattern for the lower bound of additional broken platforms.
            int value = int.Parse(minNumberOfAdditionalBrokenPlatformsField.text);
            gameManager.SetMinNumberAdditionalBrokenPlatformsInSegment(value);
        }
        catch (Exception e)
        {
            MCP.Log("ChangeMinPlatforms: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetMinAdditionalBrokenPlatformsForSegment();
        }
    }

    public void ResetMinAdditionalBrokenPlatformsForSegment()
    {
        minNumberOfAdditionalBrokenPlatformsField.text = backupMinNumberOfAdditionalBrokenPlatforms.ToString();
        gameManager.SetMinNumberAdditionalBrokenPlatformsInSegment(backupMinNumberOfAdditionalBrokenPlatforms);
    }

    public void ChangeMaxAdditionalBrokenPlatformsForSegment()
    {
        try
        {
            // Same pattern for the upper bound of additional broken platforms.
            int value = int.Parse(maxNumberOfAdditionalBrokenPlatformsField.text);
            gameManager.SetMaxNumberAdditionalBrokenPlatformsInSegment(value);
        }
        catch (Exception e)
        {
            MCP.Log("ChangeMaxPlatforms: " + e.Message + ", STACK TRACE: " + e.StackTrace, 1);
            ResetMaxAdditionalBrokenPlatformsForSegment();
        }
    }

    public void ResetMaxAdditionalBrokenPlatformsForSegment()
    {
        maxNumberOfAdditionalBrokenPlatformsField.text = backupMaxNumberOfAdditionalBrokenPlatforms.ToString();
        gameManager.SetMaxNumberAdditionalBrokenPlatformsInSegment(backupMaxNumberOfAdditionalBrokenPlatforms);
    }

    public void AddRocket()
    {
        // Spawning is delegated to the game's platform segment system, as in the next two methods.
        gameManager.platformSegmentSpawnSystem.AddRocketNearPlayer();
    }

    public void AddShield()
    {
        gameManager.platformSegmentSpawnSystem.AddShieldNearPlayer();
    }

    public void AddEnemy()
    {
        // BOMB is the fallback. Dropdown indices 0 to 5 map to TROLL, SPIDER, WOLF, WASP, BIRD and
        // BAT in that order, and any other index, for example 6, spawns a bomb.
        DoodleJumpEnemy.EnemyType type = DoodleJumpEnemy.EnemyType.BOMB;

        switch (enemyDropdown.value)
        {
            case 0:
                type = DoodleJumpEnemy.EnemyType.TROLL;
                break;
            case 1:
                type = DoodleJumpEnemy.EnemyType.SPIDER;
                break;
            case 2:
                type = DoodleJumpEnemy.EnemyType.WOLF;
                break;
            case 3:
                type = DoodleJumpEnemy.EnemyType.WASP;
                break;
            case 4:
                type = DoodleJumpEnemy.EnemyType.BIRD;
                break;
            case 5:
                type = DoodleJumpEnemy.EnemyType.BAT;
                break;
        }

        gameManager.platformSegmentSpawnSystem.AddEnemyNearPlayer(type);
    }

    /// <summary>
    /// Restores the movement forces, deadzone, points offset (to zero), movement logic type and the
    /// min and max platform counts. The additional broken platform bounds keep their current values
    /// and have their own Reset methods.
    /// </summary>
    public void ResetAll()
    {
        ResetDesktopMovement();
        ResetMobileMovement();
        ResetAccelerometerDeadzone();
        ResetPointsOffset();
        ResetMobileMovementLogicType();
        ResetMinPlatformsForSegment();
        ResetMaxPlatformsForSegment();
    }
}
