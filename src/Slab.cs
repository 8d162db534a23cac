/*
 * Moves a stacking slab back and forth above the slab below it and scores where it stops.
 * SetMoveDirection lays a six-unit path through the target, Update sweeps along it with eased
 * timing, and Stop measures the offset from slabBelow, reports accuracy to the manager, and either
 * drops the slab with a Rigidbody or trims it to the overlap and has the manager spawn the cut-off
 * piece.
 */
using UnityEngine;

public class Slab : MonoBehaviour
{

    PlatformPlanetGameManager manager;

    public bool isMoving = false;

    Vector3 moveDirection;
    Vector3 pathStartPos;
    Vector3 pathEndPos;
    float moveDuration = 1.5f;
    float moveTimer;
    bool movingForward = true;
    Slab slabBelow;

    /// <summary>
    /// Loaded once in Start and shared by every slab.
    /// </summary>
    private static GameObject particlePrefab = null;

    Renderer rend;

    public bool paused = false;
   
    // Start is called before the first frame update
    void Start()
    {
        movingForward = true;

        manager = Camera.main.GetComponent<PlatformPlanetGameManager>();
        if (!manager)
            Debug.LogWarning("Game manager NOT FOUND!");

        rend = gameObject.GetComponent<Renderer>();

        if(particlePrefab == null)
        {
            particlePrefab = Resources.Load("Games/PlatformPlanet/Prefabs/AccuracyEdgeParticles") as GameObject;
        }

        moveTimer = 0.0f;
        rend.material = manager.GetMaterialForPiece(manager.PickColorFromGradient());

        UpdateForwardBackwardsUI();
    }

    public void SetBaseSlabReference(Slab below)
    {
        slabBelow = below;
    }

    public void SetMoveDirection(Vector3 targetPos, Vector3 direction)
    {
        moveDirection = direction;
        
        // Example: target (0,5,0) and direction (1,0,0) give a path from (-3,5,0) to (3,5,0), and
        // the slab starts at the first end.
        pathStartPos = targetPos + moveDirection * -3.0f;
        pathEndPos = targetPos + moveDirection * 3.0f;
        transform.position = pathStartPos;
    }

    public void DoParticles()
    {
        GameObject particles = Instantiate(particlePrefab);
        particles.transform.position = transform.position;
        particles.transform.localScale = transform.localScale;
    }

    public bool Stop()
    {
        isMoving = false;

        bool offEnd = false;

        bool perfect = false;
        if(slabBelow)
        {
            // The base position takes this slab's own height, so the y offset is zero and y
            // accuracy is always 100.
            Vector3 basePos = new Vector3(slabBelow.transform.position.x, transform.position.y, slabBelow.transform.position.z);

            Vector3 diff = transform.position - basePos;

            // Per axis, 100 means centred and 0 means offset by a full slab width, e.g. scale.x 2
            // with diff.x 0.5 gives (1 - 0.25) * 100 = 75.
            Vector3 accuracyV3 = new Vector3((1.0f - Mathf.Abs(diff.x) / transform.localScale.x) * 100,
                (1.0f - Mathf.Abs(diff.y) / transform.localScale.y) * 100,
                (1.0f - Mathf.Abs(diff.z) / transform.localScale.z) * 100);

            // Weighting by the absolute direction keeps only the axis of travel for an
            // axis-aligned direction; overhanging by more than the slab's width goes negative and
            // is clamped to 0.
            float accuracy = accuracyV3.x * Mathf.Abs(moveDirection.x) + accuracyV3.y * Mathf.Abs(moveDirection.y) + accuracyV3.z * Mathf.Abs(moveDirection.z);
            if (accuracy < 0.0f)
                accuracy = 0.0f;

            perfect = manager.UpdateAccuracy(accuracy);


            // Off the base once the offset reaches the base's width on x or z; the slab gets
            // physics and a random spin so it falls.
            if (Mathf.Abs(diff.x) >= slabBelow.transform.localScale.x || Mathf.Abs(diff.z) >= slabBelow.transform.localScale.z)
            {
                offEnd = true;
                var rb = gameObject.AddComponent<Rigidbody>();
                rb.AddRelativeTorque(new Vector3(Random.Range(0.0f, 20.0f), 0.0f, Random.Range(0.0f, 20.0f)), ForceMode.Force);
            }
        }

        if (!offEnd)
        {
            manager.PlaySlabPlaceSound();

            // Without a slab below, the sound still plays and BreakOffNew does nothing.
            if (manager.piecesBreak && !perfect)
            {
                BreakOffNew();
            }
        }


        return offEnd;
    }

    void BreakOffNew()
    {
        if (slabBelow)
        {

            Vector3 diff = transform.position - slabBelow.transform.position;
            diff.y = 0;

            Vector3 baseSize = slabBelow.transform.localScale;
            
            Vector3 basePos = slabBelow.transform.position;
            Quaternion baseRot = slabBelow.transform.rotation;
            Vector3 size = transform.localScale;
            Vector3 pos = transform.position;


            // Example: base at x 0 and slab at x 0.5, both 2 wide, give the overlap width 1.5
            // centred at 0 + 0.5 * 0.5 = 0.25, spanning -0.5 to 1.
            Vector3 newSize = new Vector3(size.x - Mathf.Abs(diff.x), size.y - Mathf.Abs(diff.y), size.z - Mathf.Abs(diff.z));

            
            Vector3 newPos = new Vector3(basePos.x + (Mathf.Abs(moveDirection.x) * (diff.x * 0.5f)), pos.y, basePos.z + (Mathf.Abs(moveDirection.z) * (diff.z * 0.5f)));


            transform.localScale = (newSize);
            transform.position = (newPos);

            // The cut-off part keeps the full size on the other axes; in the example it is 2 - 1.5
            // = 0.5 wide and sits at 0.25 + 0.75 + 0.25 = 1.25, covering 1 to 1.5.
            Vector3 brokenSize = new Vector3(size.x - (Mathf.Abs(moveDirection.x) * newSize.x), size.y - (Mathf.Abs(moveDirection.y) * newSize.y), size.z - (Mathf.Abs(moveDirection.z) * newSize.z));
            
            Vector3 brokenPosition = newPos;
            float xa = (newSize.x * 0.5f) + (brokenSize.x * 0.5f);
            float za = (newSize.z * 0.5f) + (brokenSize.z * 0.5f);

            // A negative offset puts the cut-off piece on the opposite side of the kept part.
            float s = diff.x + diff.z;
            if (s < 0.0f)
            {
                xa = -xa;
                za = -za;
            }

            brokenPosition.x += xa * Mathf.Abs(moveDirection.x);
            brokenPosition.z += za * Mathf.Abs(moveDirection.z);

            manager.GenerateBrokenPiece(baseRot, brokenPosition, brokenSize, rend.material.color);
        }
    }

    public void SetMoveDuration(float duration)
    {
        moveDuration = duration;
    }

    void UpdateForwardBackwardsUI()
    {
        string fb = movingForward ? "F " : "B ";
        manager.SetForwardBackwardLabel(fb + moveDirection.ToString());
    }

    // Update is called once per frame
    void Update()
    {
        float t = 0.0f;

        Vector3 diff = Vector3.zero;
        if (slabBelow)
        {
            diff = transform.position - slabBelow.transform.position;
        }

        if (isMoving && !paused)
        {
            moveTimer += Time.deltaTime;

            // At the end of a pass the direction flips and the timer restarts, so the slab keeps
            // sweeping until Stop clears isMoving.
            if(moveTimer >= moveDuration)
            {
                movingForward = !movingForward;
                UpdateForwardBackwardsUI();
                moveTimer = 0.0f;

            }

            t = moveTimer / moveDuration;

            if(manager.smoothStepMove)
            {
                t = Mathf.SmoothStep(0, 1, t);
            }
            else
            {
                // Eases progress: with curveFactor 2, halfway through the pass t = 0.5 becomes
                // 0.25.
                t = Mathf.Pow(t, manager.curveFactor);
            }
            
            Vector3 newPos = Vector3.zero;
            if (movingForward)
                newPos = Vector3.Lerp(pathStartPos, pathEndPos, t);
            else
                newPos = Vector3.Lerp(pathEndPos, pathStartPos, t);
            transform.position = newPos;
        }
    }
}
