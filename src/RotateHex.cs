/*
 * Turns a hex tile by 60 degrees when it is clicked. OnMouseDown ignores clicks while a turn runs
 * or while the game is unstarted or paused; otherwise it records the tile's grid position and
 * starts Rotate. Rotate snapshots the level, then shifts the ProcessHex edges and counts the move
 * at once. It then shrinks the tile, turns it over 0.15 s and grows it back, with sound
 * throughout. Finally it tells the GameManager and processes the new snapshot.
 */
using UnityEngine;
using System.Collections;
using HexConnect;

public class RotateHex : MonoBehaviour
{
    /// <summary>
    /// Z angle in degrees, wrapped back into 0 to 360 after each turn.
    /// </summary>
    public float currentRot;

    const float rotTime = 0.15f;
    /// <summary>
    /// ProcessHex.Init also uses this to turn a starting angle into edge shifts.
    /// </summary>
    public const float rotAngle = 60;
    bool isRotating = false;
    float currentTimer;

    RectTransform rectTransform;

    /// <summary>
    /// Shared by all tiles and loaded once, as is rotate.
    /// </summary>
    static AudioClip[] clink;
    int lastClinkPlayed;

    GameManager gameManager;

    /// <summary>
    /// When true, Rotate returns right after taking the snapshot.
    /// </summary>
    public static bool blockHexClick;

    #region Sound
    private static AudioClip rotate = null;

    void Start()
    {
        gameManager = Camera.main.GetComponent<GameManager>();

        rectTransform = GetComponent<RectTransform>();
        if (rotate == null)
        {
            rotate = Resources.Load("Audio/GamesShared/StoneDragLoop") as AudioClip;
        }
        if (clink == null)
        {
            clink = new AudioClip[3];
            for (int i = 0; i < 3; i++)
            {
                clink[i] = Resources.Load("Audio/GamesShared/Clink" + i.ToString("D0")) as AudioClip;
            }
        }
    }

    /// <summary>
    /// Random.Range with int bounds excludes the maximum, so the loop only picks 1 or 2, and it
    /// runs only when random (0) equals the last index. Calls therefore alternate between clip 0
    /// and a random one of clips 1 and 2, never repeating a clip.
    /// </summary>
    void PlayClinkSound()
    {
        int random = 0;

        while(random == lastClinkPlayed)
        {
            random = UnityEngine.Random.Range(1, clink.Length);
        }

        SoundManager.Instance.PlaySFX(clink[random], 1f, UnityEngine.Random.Range(0.975f, 1.0125f), 0f, false, false);

        lastClinkPlayed = random;
    }
    #endregion

    /// <summary>
    /// The snapshot is stored before the blockHexClick check. The edges and move count change
    /// before any animation, so game state already reflects the turn while the tile is still
    /// moving.
    /// </summary>
    IEnumerator Rotate(int dir = 1)
    {
        //save current level 
        GameManager.SetLevelSnapshot();//store the current state of the game before we move and rotate the hexes

        if (blockHexClick)
        {
            yield break;
        }

        isRotating = true;

        ProcessHex hex = GetComponent<ProcessHex>();
        hex.OnRotate(dir);
        GameManager.numberOfMoves++;

        //zoom in a little
        /////////////////////////////////////////////////////////
        Vector3 startScale = this.transform.localScale;
        Vector3 endScale = this.transform.localScale * 0.75f;
        float scaleTimer = 0f;
        float scaleInterval = 0.05f;
        while (scaleTimer < scaleInterval && !gameManager.paused)
        {

            scaleTimer += Time.deltaTime;
            float per = scaleTimer / scaleInterval;

            Vector3 scale = Vector3.Lerp(startScale, endScale, per);
            this.transform.localScale = scale;

            yield return null;
        }
        // Forced to the full interval so the grow-back below always lasts 0.05 s, even if a pause
        // cut the shrink short.
        scaleTimer = scaleInterval;

        //now actually rotate it
        /////////////////////////////////////////////////////////
        float percent = 0f;
        currentTimer = 0f;

        float startRot = currentRot;
        float endRot = startRot + rotAngle;

        if (dir != 1)
        {
            endRot = startRot - rotAngle;
        }

        // play audio after data processed to sync up with rotation
        SoundManager.Instance.PlaySFX(rotate, 0.75f, 0.75f, 0f, false, false);


        // percent can pass 1 on the last frame; Mathf.Lerp clamps it, so the angle stops at
        // endRot.
        while (percent < 1f)
        {
            currentTimer += Time.deltaTime;
            percent = currentTimer / rotTime;

            Vector3 rot = rectTransform.localEulerAngles;
            rot.z = Mathf.Lerp(startRot, endRot, percent);
            rectTransform.localEulerAngles = rot;

            yield return null;
        }

        //lock in rot where we want it, stop drifting
        currentRot = endRot;
        // For example, 330 + 60 = 390 wraps to 30, and 0 - 60 wraps to 300.
        if (currentRot > 360)
        {
            currentRot -= 360;
        }
        if (currentRot < 0)
        {
            currentRot += 360;
        }
        rectTransform.localEulerAngles = new Vector3(rectTransform.localEulerAngles.x, rectTransform.localEulerAngles.y, currentRot);

        //zoom out a little
        /////////////////////////////////////////////////////////
        while (scaleTimer > 0)
        {
            scaleTimer -= Time.deltaTime;
            float per = scaleTimer / scaleInterval;

            Vector3 scale = Vector3.Lerp(startScale, endScale, per);
            this.transform.localScale = scale;

            yield return null;
        }

        //stop audio exactly when rotation finished
        SoundManager.Instance.StopSound(rotate);
        PlayClinkSound();

        Camera.main.GetComponent<GameManager>().OnRotate();

        isRotating = false;

        GameManager.ProcessNewSnapshot();
    }

    /// <summary>
    /// Sets the angle with no animation and no edge changes. It fetches rectTransform itself
    /// because ProcessHex.Init can call this before Start runs.
    /// </summary>
    public void SnapRotation(float rotation)
    {
        if(rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }

        Vector3 rot = rectTransform.localEulerAngles;
        rot.z = rotation;
        rectTransform.localEulerAngles = rot;

        currentRot = rotation;
    }

    void OnMouseDown()
    {
        if (isRotating || gameManager.started == false || gameManager.paused)
        {
            return;
        }

        ProcessHex _processHex = gameObject.GetComponent<ProcessHex>();
        if(_processHex)
        {
            GameManager.currentRotating = new Vector2(_processHex.xPos, _processHex.yPos);
        }

        if(GameManager.rotClockwise)
        {
            // rotClockwise sends -1, which lowers the z angle and raises each edge index in
            // ProcessHex.OnRotate.
            StartCoroutine(Rotate(-1));
        }
        else
        {
             StartCoroutine(Rotate(1));
        }
    }
}
