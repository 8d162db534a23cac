/*
 * Runs an endless side-scroller. Each running frame it scrolls one parent rect to the left and
 * adds the same amount to a distance counter, which sets the speed. It lays ground columns and
 * text-described platform segments ahead of the player and deactivates anything that has passed a
 * screen width beyond the left edge. A segment's text is split in two: a ground map, queued in
 * nextGroundType and consumed one column at a time by SpawnGround, and an object list that a
 * coroutine places only once that queue starts being consumed. Distance milestones place a
 * reusable signpost that pays out treasure coins and score when the player passes it. Past a
 * scroll limit every tracked object is shifted back so coordinates stay bounded, and the Toggle
 * methods pause or resume the tracked objects' animations, sounds and motion.
 */
using TMPro;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace JungleFrenzy
{
    public class GenerateLevel : MonoBehaviour
    {
        /// <summary>
        /// Left, centre and right edge pieces for grass and water; SpawnGround maps each to a top
        /// tile and a fill tile, and CreateNextGroundList maps two-letter codes to them.
        /// </summary>
        public enum GroundTypes { LeftGrass, CenterGrass, RightGrass, LeftWater, CenterWater, RightWater };

        /// <summary>
        /// One queued ground column. height stays the text from the segment file and is parsed with
        /// int.Parse only when SpawnGround consumes the entry, so a bad height fails there, not
        /// when it is queued.
        /// </summary>
        public struct GroundType
        {
            public GroundTypes type;
            public string height;
        }

        public GameManager manager;

        /// <summary>
        /// Parent of the scrolling content; its negative local x is the scroll offset that the
        /// screen-relative checks add to each child's local x.
        /// </summary>
        public RectTransform gameElementParent;
        public GameObject groundParentObj;
        public GameObject platformParentObj;
        public GameObject startBackgroundParentObj;
        public GameObject playerObj;
        public SpriteAnim hudCoinSpriteAnim;

        /// <summary>
        /// Loaded in Start; SpawnSignpost instantiates it the first time a sign is needed and
        /// reuses that instance afterwards.
        /// </summary>
        private GameObject signpostPrefab;

        /// <summary>
        /// Segment descriptions chosen at random by SpawnPlatform; each text needs a ground map
        /// before its first '_' and at least one more '_'-separated chunk after it.
        /// </summary>
        public List<TextAsset> platformSegmentPrefabs;
        /// <summary>
        /// These four lists are what gets culled offscreen, shifted on wrap and paused by the
        /// Toggle methods. After SpawnGround runs, the last ground entry is the top tile of the
        /// newest column, which is read for the next column's x and the signpost's height.
        /// </summary>
        public List<GameObject> groundObjects;
        public List<GameObject> platformObjects;
        public List<GameObject> obstacleObjects;
        public List<GameObject> collectableObjects;

        public List<Sprite> underwaterFrames;

        public List<Sprite> chestFrames;
        
        /// <summary>
        /// Once the scroll offset drops below minus this value, WrapXPositions moves it back to
        /// zero.
        /// </summary>
        private const float resetXDist = 10000;

        /// <summary>
        /// Ground grid: columns are 200 wide and tiles 100 high, and tiles and segment objects are
        /// lowered by 25, so a height-1 top tile sits at 100*1-25 = 75, matching the start screen's
        /// grass row.
        /// </summary>
        private const float groundPlatformStartXPos = -680;
        private const float groundPlatformWidth = 200;
        private const float groundPlatformHeight = 100;
        private const float groundPlayformYOffset = 25;

        private GameObject signpostObj;
        private GameObject signpostHighlightObj;
        /// <summary>
        /// True from when a sign is placed until the player reaches it; Update checks it each
        /// frame.
        /// </summary>
        private bool waitForSign;

        public float moveSpeed = 5;
        /// <summary>
        /// False while a segment's objects wait for its ground; SpawnGround sets it back to true
        /// when it consumes a queued entry, which releases StartPlatformSpawnAfterGround.
        /// </summary>
        private bool waitForPlatformSec = true;
        /// <summary>
        /// Scroll distance left before the next segment is chosen; Update subtracts each frame's
        /// movement from it.
        /// </summary>
        private float distBeforeNextPlatformSpawn = 200;
        
        /// <summary>
        /// Grows by the same per-frame amount the content scrolls by; it drives move speed and the
        /// signpost milestones.
        /// </summary>
        public float distanceTravelled = 0;
        
        /// <summary>
        /// Unity neither serializes nor shows these fields, so the values written here apply unless
        /// code changes them.
        /// </summary>
        [System.NonSerialized]
        public float startMoveSpeed = 3;
        [System.NonSerialized]
        public float minMoveSpeed = 5;
        [System.NonSerialized]
        public float maxMoveSpeed = 10;
        [System.NonSerialized]
        public float xDistChangeMoveSpeed = 0.1f;
        [System.NonSerialized]
        public float signpostDist = 500f;

        /// <summary>
        /// Band index of the last sign placed, a distance divided by signpostDist and truncated; a
        /// new sign starts only when the current band exceeds it.
        /// </summary>
        private int currentSignVal = 0;
        /// <summary>
        /// Index of the last chosen segment, excluded from the next random pick.
        /// </summary>
        private int prevSeg = 0;
        
        public List<GroundType> nextGroundType = new List<GroundType>();

        /// <summary>
        /// Non-null while a coroutine of that kind runs; Update uses them to run at most one
        /// segment spawn and one signpost placement at a time.
        /// </summary>
        private Coroutine spawnPlatformCoroutine;
        private Coroutine spawnSignpostCoroutine;

        [System.NonSerialized]
        public bool debugForceSegment = false;
        [System.NonSerialized]
        public int debugForceSegmentNumber;

        /// <summary>
        /// Empties the spawned-object lists and the ground queue at start-up and loads the signpost
        /// prefab from Resources.
        /// </summary>
        void Start()
        {
            groundObjects = new List<GameObject>();
            platformObjects = new List<GameObject>();
            obstacleObjects = new List<GameObject>();
            nextGroundType = new List<GroundType>();

            const string prefabsPath = "Games/JungleFrenzy/Prefabs/";
            signpostPrefab = (GameObject)Resources.LoadAsync(prefabsPath + "Signpost").asset;
        }

        /// <summary>
        /// Puts the run back to its starting state: no distance, speed at its minimum, the first
        /// segment due after one column width (200) of scrolling, no milestone reached and the
        /// signpost hidden. Any pending segment coroutine is stopped, so its objects are never
        /// placed. The object lists other than the queue are left as they are.
        /// </summary>
        private void ResetVariables()
        {
            distanceTravelled = 0;
            distBeforeNextPlatformSpawn = groundPlatformWidth;
            nextGroundType.Clear();
            waitForPlatformSec = true;
            waitForSign = false;
            moveSpeed = minMoveSpeed;
            currentSignVal = 0;
            prevSeg = 0;

            if (signpostObj != null)
            {
                signpostObj.SetActive(false);
            }
            
            if (signpostHighlightObj != null)
            {
                signpostHighlightObj.SetActive(false);
            }
            
            if (spawnPlatformCoroutine != null)
            {
                StopCoroutine(spawnPlatformCoroutine);
                spawnPlatformCoroutine = null;
            }
        }

        /// <summary>
        /// Builds the opening floor from three-tile columns 200 apart starting at x -680: grass at
        /// y 75 and dirt at -25 and -125. The count covers the screen plus three, so a 1920-wide
        /// screen gives 9 + 3 = 12 columns, reaching x 1520. The tiles are appended to
        /// groundObjects, and its last entry then gives SpawnGround its next x.
        /// </summary>
        public void CreateStartScreen()
        {
            ResetVariables();

            playerObj.SetActive(true);
            startBackgroundParentObj.SetActive(true);

            //create ground
            int numObjs = (int)(Screen.width / groundPlatformWidth) + 3;
            for (int i = 0; i < numObjs; i++)
            {
                float xPos = groundPlatformStartXPos + (groundPlatformWidth * i);

                groundObjects.Add(ObjectPool.Instance.GetGameObjectFromType((int)ObjectPool.EnviroType.GrassCenter, new Vector3(xPos, 75, 0), null));
                groundObjects.Add(ObjectPool.Instance.GetGameObjectFromType((int)ObjectPool.EnviroType.DirtCenter, new Vector3(xPos, -25, 0), null));
                groundObjects.Add(ObjectPool.Instance.GetGameObjectFromType((int)ObjectPool.EnviroType.DirtCenter, new Vector3(xPos, -125, 0), null));
            }
        }

        /// <summary>
        /// Appends one column 200 right of the newest ground entry. With an empty queue it lays
        /// centre grass of height 1. Otherwise it takes the queue head, sets waitForPlatformSec so
        /// a waiting segment can place its objects, and picks the tiles from the head's type.
        /// </summary>
        private void SpawnGround(bool removeOldPlatform = true)
        {
            float xPos = groundObjects[groundObjects.Count - 1].GetComponent<RectTransform>().localPosition.x;
     
            xPos += groundPlatformWidth;

            int fgObj = (int)ObjectPool.EnviroType.GrassCenter;
            int bgObj = (int)ObjectPool.EnviroType.DirtCenter;
    
            bool animate = false;
            int height = 1;
            if (nextGroundType != null && nextGroundType.Count > 0)
            {
                waitForPlatformSec = true;
                // A non-numeric queued height throws here.
                height = int.Parse(nextGroundType[0].height);

                switch (nextGroundType[0].type)
                {
                    case GroundTypes.LeftGrass:
                        fgObj = (int)ObjectPool.EnviroType.GrassLeft;
                        bgObj = (int)ObjectPool.EnviroType.DirtLeft;
                        break;
                    case GroundTypes.CenterGrass:
                        fgObj = (int)ObjectPool.EnviroType.GrassCenter;
                        bgObj = (int)ObjectPool.EnviroType.DirtCenter;
                        break;
                    case GroundTypes.RightGrass:
                        fgObj = (int)ObjectPool.EnviroType.GrassRight;
                        bgObj = (int)ObjectPool.EnviroType.DirtRight;
                        break;
                    case GroundTypes.LeftWater:
                        fgObj = (int)ObjectPool.EnviroType.WaterTopLeft;
                        bgObj = (int)ObjectPool.EnviroType.WaterLeft;
                        break;
                    case GroundTypes.CenterWater:
                        fgObj = (int)ObjectPool.EnviroType.WaterTopCenter;
                        bgObj = (int)ObjectPool.EnviroType.WaterCenter;
                        // Only centre water fill tiles get an animation below.
                        animate = true;
                        break;
                    case GroundTypes.RightWater:
                        fgObj = (int)ObjectPool.EnviroType.WaterTopRight;
                        bgObj = (int)ObjectPool.EnviroType.WaterRight;
                        break;
                    default:
                        fgObj = (int)ObjectPool.EnviroType.GrassCenter;
                        break;
                }

                nextGroundType.RemoveAt(0);
            }

            // The top tile uses the signed height: y = 100*height - 25, so height 2 gives 175 and
            // height 0 gives -25.
            var newObj1 = ObjectPool.Instance.GetGameObjectFromType(fgObj, new Vector3(xPos, (groundPlatformHeight * height) - groundPlayformYOffset, 0), null);
            height = Mathf.Abs(height);
            
            // Fill tiles go below the top, one for each i from 1 to height + 1; for height 2 that
            // gives y 75, -25 and -125, the same bottom row as the start screen.
            for (int i = 1; i <= height + 1; i++)
            {
                GameObject newObj2;
                newObj2 = ObjectPool.Instance.GetGameObjectFromType(bgObj, new Vector3(xPos, (groundPlatformHeight * (height - i)) - groundPlayformYOffset, 0), null);

                if (animate)
                {
                    // A SpriteAnim is added to each animated tile; ToggleWaterAnim later finds it
                    // to pause or resume it.
                    SpriteAnim wAnim = newObj2.AddComponent<SpriteAnim>();
                    StartCoroutine(wAnim.PlayAnim(underwaterFrames, -60f, true));
                }

                groundObjects.Add(newObj2);
            }

            // A centre water top tile is tracked as an obstacle as well, so it sits in two lists;
            // WrapXPositions skips such duplicates.
            if (fgObj == (int)ObjectPool.EnviroType.WaterTopCenter)
            {
                obstacleObjects.Add(newObj1);
            }

            // The top tile is added after its fill, so it becomes the last ground entry.
            groundObjects.Add(newObj1);
        }

        /// <summary>
        /// Deactivates and drops entries whose screen-relative x (local x plus the scroll offset)
        /// is left of minus one screen width, and drops destroyed (null) entries. For example,
        /// width 1080, offset -3000 and local x 1900 give -1100 &lt; -1080, so that entry goes. The
        /// index steps back after each removal so that the entry sliding into slot i is still
        /// checked.
        /// </summary>
        void DestroyListObjs(List<GameObject> listObjs)
        {
            for (int i = 0; i < listObjs.Count; i++)
            {
                if (listObjs[i] == null)
                {
                    listObjs.RemoveAt(i);
                    i--;
                    continue;
                }

                float xPos = listObjs[i].GetComponent<RectTransform>().localPosition.x;

                if (xPos + gameElementParent.localPosition.x < Screen.width * -1)
                {
                    listObjs[i].SetActive(false);
                    listObjs.RemoveAt(i);
                    i--;
                }
            }
        }

        void DestroyObjectsWhenOffscreen()
        {
            DestroyListObjs(groundObjects);
            DestroyListObjs(platformObjects);
            DestroyListObjs(obstacleObjects);
            DestroyListObjs(collectableObjects);
        }

        /// <summary>
        /// Places a segment's objects from '_'-separated entries of the form id,x,y. x is shifted
        /// by minus the scroll offset, plus 0.6 of the screen width, plus about 420, so segment x 0
        /// lands at the same screen-relative spot however far the content has scrolled. Returns the
        /// span between the leftmost and rightmost spacer (id 0) or platform (ids 1 to 3): entries
        /// at x 100 and 500 give 400. With neither kind present it returns 0; the other ids don't
        /// affect the span.
        /// </summary>
        float CreatePlatformFromText(string data)
        {
            float minX = float.PositiveInfinity;
            float maxX = float.NegativeInfinity;

            data = data.Trim(new char[] { ' ' });
            string[] objArr = data.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < objArr.Length; i++)
            {
                string[] objData = objArr[i].Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
                // An entry with fewer than three comma fields throws an index exception, and a
                // non-numeric field throws from Parse.
                int objId = int.Parse(objData[0]);
                float xPos = float.Parse(objData[1]);
                float yPos = float.Parse(objData[2]);
                xPos += -gameElementParent.localPosition.x;
                xPos += Screen.width * 0.6f;
                xPos += 419.99997f;

                // Spacers create no object and only widen the span.
                if (objId == 0)
                {
                    //spacer
                    if (xPos < minX) minX = xPos;
                    if (xPos > maxX) maxX = xPos;
                    continue;
                }

                // y is lowered by the same 25 as the ground tiles, so segment y values share the
                // ground grid.
                var newObj = ObjectPool.Instance.GetGameObjectFromType(objId, new Vector3(xPos, yPos - groundPlayformYOffset, 0), null);

                switch (objId)
                {
                    //platforms
                    case 1:
                    case 2:
                    case 3:
                        platformObjects.Add(newObj);

                        if (xPos < minX) minX = xPos;
                        if (xPos > maxX) maxX = xPos;
                        break;
                    //coins
                    case 11:
                        newObj.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                        newObj.GetComponent<Collider2D>().enabled = true;
                        if (newObj.GetComponent<SpriteAnim>() != null)
                        {
                            newObj.GetComponent<SpriteAnim>().paused = false;
                        }
                        if (this.GetComponent<MonsterWobble>() != null)
                        {
                            this.GetComponent<MonsterWobble>().enabled = true;
                        }
                        collectableObjects.Add(newObj);
                        break;
                    //special coins
                    case 12:
                        newObj.transform.localScale = Vector3.one;
                        newObj.GetComponent<Collider2D>().enabled = true;
                        if (newObj.GetComponent<SpriteAnim>() != null)
                        {
                            newObj.GetComponent<SpriteAnim>().paused = false;
                        }
                        if (this.GetComponent<MonsterWobble>() != null)
                        {
                            this.GetComponent<MonsterWobble>().enabled = true;
                        }
                        collectableObjects.Add(newObj);
                        break;
                    //bee hive
                    case 23:
                    case 24:
                    case 25:
                    case 26:
                        obstacleObjects.Add(newObj);
                        break;
                    //sunshine spin eel/starfish
                    case 21:
                    case 22:
                    case 31:
                    case 32:
                    case 33:
                        newObj.GetComponent<BobUIElement>().StartSet();
                        obstacleObjects.Add(newObj);
                        break;
                    //lava
                    case 41:
                        obstacleObjects.Add(newObj);
                        break;
                }
            }

            // With no spacer or platform the span is 0, and the next segment follows after only
            // the fixed 600 gap.
            if (minX == float.PositiveInfinity || maxX == float.NegativeInfinity)
            {
                return 0;
            }

            return maxX - minX;
        }

        /// <summary>
        /// Turns a comma list such as "GC1,WL0" into queued columns. The first two characters,
        /// trimmed and upper-cased, pick the type, and the rest is kept as the height text. An
        /// unknown code leaves the type at its default, LeftGrass, and a token shorter than two
        /// characters throws from Substring.
        /// </summary>
        private void CreateNextGroundList(string groundList)
        {
            string[] gTypes = groundList.Split(new char[] { ',' });

            for (int i = 0; i < gTypes.Length; i++)
            {
                GroundType gType = new GroundType();

                string gID = gTypes[i].Substring(0, 2);
                string gHeight = gTypes[i].Substring(2);

                switch (gID.ToUpper().Trim(new char[] { ' ' }))
                {
                    case "GC":
                        gType.type = GroundTypes.CenterGrass;
                        break;
                    case "GL":
                        gType.type = GroundTypes.LeftGrass;
                        break;
                    case "GR":
                        gType.type = GroundTypes.RightGrass;
                        break;
                    case "WL":
                        gType.type = GroundTypes.LeftWater;
                        break;
                    case "WC":
                        gType.type = GroundTypes.CenterWater;
                        break;
                    case "WR":
                        gType.type = GroundTypes.RightWater;
                        break;
                }

                gType.height = gHeight;

                nextGroundType.Add(gType);
            }
        }

        /// <summary>
        /// Picks a segment other than the previous one. Random.Range with int bounds excludes its
        /// maximum, so it returns 0 to Count-2, and values at or above prevSeg are bumped by one.
        /// With 5 segments and prevSeg 2, the picks 0, 1, 2 and 3 become 0, 1, 3 and 4. Since
        /// prevSeg starts at 0, the first pick is never segment 0.
        /// </summary>
        void SpawnPlatform()
        {
            int objRand = Random.Range(0, platformSegmentPrefabs.Count - 1);
            if (objRand >= prevSeg)
            {
                objRand++;
            }
            prevSeg = objRand;
        
            // The forced index replaces the pick after prevSeg is stored, so it doesn't change
            // which segment is excluded next time.
            if (debugForceSegment)
            {
                objRand = debugForceSegmentNumber;
            }
        
            Debug.Log("Seg: " + (objRand + 1));
        
            float xPos = groundObjects[groundObjects.Count - 1].GetComponent<RectTransform>().localPosition.x;
            xPos += groundPlatformWidth;

            string data = platformSegmentPrefabs[objRand].text;

            //first line is groundmap, effects background map composition
            string[] splitPlatformData = data.Split(new char[] { '_' }, System.StringSplitOptions.RemoveEmptyEntries);
            string groundStuff = splitPlatformData[0];
            // Any columns still queued from the previous segment are dropped before the new ground
            // map is queued.
            nextGroundType.Clear();
            CreateNextGroundList(groundStuff);

            // The remaining chunks are joined back with '_' separators; the trailing one is
            // ignored by the later split. A text with no second chunk throws here.
            string otherData = splitPlatformData[1] + "_";
            for(int i = 2; i < splitPlatformData.Length; i++)
            {
                otherData += splitPlatformData[i];
                otherData += "_";
            }

            // Holds back object placement until SpawnGround starts laying this segment's ground,
            // so the objects appear together with it.
            waitForPlatformSec = false;
            spawnPlatformCoroutine = StartCoroutine(StartPlatformSpawnAfterGround(otherData));
        }

        /// <summary>
        /// Waits until SpawnGround consumes the first queued column, places the objects, then
        /// schedules the next segment after the span plus 600: a span of 1200 means 1800 more units
        /// of scroll. It keeps spawnPlatformCoroutine set for another 0.2 s, which holds off
        /// SpawnPlatform even if the countdown is already at zero.
        /// </summary>
        IEnumerator StartPlatformSpawnAfterGround(string platformStr)
        {
            while (!waitForPlatformSec)
            {
                yield return null;
            }

            if (platformStr != null)
            {
                float dist = CreatePlatformFromText(platformStr);

                //add bigger gap in between
                distBeforeNextPlatformSpawn = dist + 600f;
            }
            else
            {
                distBeforeNextPlatformSpawn = 0;
            }

            yield return new WaitForSeconds(0.2f);

            spawnPlatformCoroutine = null;
        }

        /// <summary>
        /// Scales per-frame amounts so that 70 fps gives a factor of 1. At 60 fps and timeScale 1
        /// the factor is about 1.17, so moveSpeed 5 moves about 5.8 units per frame; either way
        /// that is 350 per second.
        /// </summary>
        private float DeltaTimeOffset()
        {
            return Time.deltaTime * 70f;
        }

        /// <summary>
        /// Scrolls the content left by the same amount Update adds to distanceTravelled.
        /// </summary>
        void ProcessRunning()
        {
            Vector3 newPos = gameElementParent.localPosition;
            newPos.x -= moveSpeed * Time.timeScale * DeltaTimeOffset();
            gameElementParent.localPosition = newPos;
        }
        
        /// <summary>
        /// Sets the scroll offset to zero and adds the old offset to each tracked object's local x,
        /// so screen positions don't change: offset -10003 with local x 10500 becomes offset 0 with
        /// local x 497. The start background is hidden here because it isn't shifted with the rest.
        /// </summary>
        void WrapXPositions()
        {
            startBackgroundParentObj.SetActive(false);
            float xOffset = gameElementParent.localPosition.x;
            
            Vector3 newPos = gameElementParent.localPosition;
            newPos.x = 0;
            gameElementParent.localPosition = newPos;

            for (int i = 0; i < groundObjects.Count; i++)
            {
                if(groundObjects[i] == null)
                {
                    continue;
                }

                var currRect = groundObjects[i].GetComponent<RectTransform>();

                var pos = currRect.localPosition;
                pos.x += xOffset;
                currRect.localPosition = pos;
            }

            for (int i = 0; i < platformObjects.Count; i++)
            {
                if (platformObjects[i] == null)
                {
                    continue;
                }

                var currRect = platformObjects[i].GetComponent<RectTransform>();

                var pos = currRect.localPosition;
                pos.x += xOffset;
                currRect.localPosition = pos;
            }

            for (int i = 0; i < obstacleObjects.Count; i++)
            {
                if (obstacleObjects[i] == null)
                {
                    continue;
                }

                // Obstacles also held in groundObjects, such as centre water tops, were already
                // shifted in the ground loop above.
                if (groundObjects.Contains(obstacleObjects[i]))
                {
                    continue;
                }

                var currRect = obstacleObjects[i].GetComponent<RectTransform>();
                
                var pos = currRect.localPosition;
                pos.x += xOffset;
                currRect.localPosition = pos;
            }

            for (int i = 0; i < collectableObjects.Count; i++)
            {
                var currRect = collectableObjects[i].GetComponent<RectTransform>();

                var pos = currRect.localPosition;
                pos.x += xOffset;
                currRect.localPosition = pos;
            }

            // The highlight was moved under the scrolling parent in SpawnSignpost, so it needs its
            // own shift.
            if(signpostObj != null)
            {
                var pos = signpostObj.GetComponent<RectTransform>().localPosition;
                pos.x += xOffset;
                signpostObj.GetComponent<RectTransform>().localPosition = pos;

                pos = signpostHighlightObj.GetComponent<RectTransform>().localPosition;
                pos.x += xOffset;
                signpostHighlightObj.GetComponent<RectTransform>().localPosition = pos;
            }
        }

        /// <summary>
        /// speed = 3 + distance * 0.0001, clamped to 5..10. Because the start value is below the
        /// minimum, speed stays at 5 until distance 20000 and reaches 10 at distance 70000.
        /// </summary>
        private void UpdateMoveSpeed()
        {
            moveSpeed = startMoveSpeed + (distanceTravelled * xDistChangeMoveSpeed * 0.001f);
            moveSpeed = Mathf.Clamp(moveSpeed, minMoveSpeed, maxMoveSpeed);
        }

        /// <summary>
        /// Places the milestone sign for distance distVan on the newest ground column. It first
        /// waits in 0.1 s steps while that column's top sprite is one that ObjectPool reports as a
        /// waterfall.
        /// </summary>
        private IEnumerator SpawnSignpost(float distVan)
        {
            while (ObjectPool.Instance.IsWaterfallSprite(groundObjects[groundObjects.Count - 1].GetComponent<UnityEngine.UI.Image>().sprite))
            {
                yield return new WaitForSeconds(0.1f);
            }

            waitForSign = true;
            // Stores the band index so Update won't start another sign within the same 500-unit
            // band; 2300 gives 4.
            currentSignVal = (int)(distVan / signpostDist);
            
            if (signpostObj == null)
            {
                signpostObj = Instantiate(signpostPrefab, groundParentObj.transform);
                // Unity renumbers children when one is moved out, so after this reparent the
                // GetChild indices used in ToggleSignReached and ToggleSignParticleMovement count
                // only the remaining children.
                signpostHighlightObj = signpostObj.transform.GetChild(3).gameObject;
                signpostHighlightObj.transform.SetParent(gameElementParent.transform);
                // As first sibling under the scrolling parent, it renders behind everything else
                // there.
                signpostHighlightObj.transform.SetAsFirstSibling();
            }
            else
            {
                signpostObj.SetActive(true);
            }

            //Set to last child so it renders above ground
            signpostObj.transform.SetAsLastSibling();

            ToggleSignReached(false);

            float xOffset = groundObjects[groundObjects.Count - 1].GetComponent<RectTransform>().localPosition.x;
            float yOffset = groundObjects[groundObjects.Count - 1].GetComponent<RectTransform>().localPosition.y;
            // One tile above the newest column's top tile.
            yOffset += groundPlatformHeight;
            Vector3 newPos = new Vector3(xOffset, yOffset, 0);
            signpostObj.GetComponent<RectTransform>().localPosition = newPos;

            Vector3 highlightPos = signpostObj.GetComponent<RectTransform>().position;
            // The highlight is placed in world space, 10 below the sign.
            highlightPos.y -= 10f;
            signpostHighlightObj.GetComponent<RectTransform>().position = highlightPos;
            
            string distStr = string.Empty;
            // Large distances are shortened: 25300 becomes 25.3 and shows as "25 K" after n0
            // rounding, and 1800000 shows as "2 M". Anything under 10000 is shown in full with
            // group separators.
            if (distVan >= 1000000000)
            {
                distStr = (distVan / 1000000000).ToString("n0") + " B"; //billion
            }
            else if (distVan >= 1000000)
            {
                distStr = (distVan / 1000000).ToString("n0") + " M"; //million
            }
            else if (distVan >= 10000)
            {
                distStr = (distVan / 1000).ToString("n0") + " K"; //thousand
            }
            else
            {
                distStr = (distVan).ToString("n0");
            }

            signpostObj.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = distStr;

            // Cleared a frame on, once Update has stored this coroutine; a run that ended without
            // yielding would be cleared before that and hold back every later sign.
            yield return null;
            spawnSignpostCoroutine = null;
        }

        /// <summary>
        /// Returns true only when the player controller is initialised, a manager is assigned and
        /// started, and the game is not paused. On false, Update does nothing, so distance,
        /// scrolling and spawning all stand still.
        /// </summary>
        bool ProcessUpdate()
        {
            //Running check must be is init
            if (PlayerController.isInit == false)
            {
                return false;
            }

            //Another run check, required for level select
            if (manager == null || manager.started == false)
            {
                return false;
            }

            // should not update/process if paused
            if (manager.paused)
            {
                return false;
            }

            return true;
        }

        void Update()
        {
            //Yeah yeah, shouldnt rely on manager update to have updates run proper
            if (ProcessUpdate() == false) return;

            // Runs each frame: advance distance, wrap if needed, update speed, handle signposts,
            // lay ground, count down and spawn segments, then scroll and cull. The ground and
            // segment checks read the offset from before this frame's scroll.
            distanceTravelled += moveSpeed * Time.timeScale * DeltaTimeOffset();

            if (gameElementParent.localPosition.x < -resetXDist)
            {
                WrapXPositions();
            }

            UpdateMoveSpeed();

            // The result is truncated per 500 and compared with the stored band: with
            // currentSignVal 3, a value of 2000 gives 4 and starts a sign. The coroutine check
            // stops a second start before the first one stores its band.
            float distToVan = GameManager.Instance.DistToVanity(distanceTravelled + (Screen.width * 0.5f));
            
            if ((int)(distToVan / signpostDist) > currentSignVal && spawnSignpostCoroutine == null)
            {
                spawnSignpostCoroutine = StartCoroutine(SpawnSignpost(distToVan));
            }
            
            if (waitForSign && signpostObj != null)
            {
                float playerFront = playerObj.GetComponent<RectTransform>().position.x;
                float playerWidth = playerObj.GetComponent<RectTransform>().rect.width;

                float signPos = signpostObj.GetComponent<RectTransform>().position.x;

                //If player is an eighth of its width past the sign, show the treasure chest thing
                if (playerFront + (playerWidth * 0.125f) > signPos)
                {
                    // Cleared first, so the sound and the coin payout happen once per sign.
                    waitForSign = false;

                    manager.PlayDistanceReachedSound();
                    ToggleSignReached(true);
                }
            }

            if (groundObjects != null && groundObjects.Count > 0)
            {
                //Add new ground
                float lastGroundXPos = groundObjects[groundObjects.Count - 1].GetComponent<RectTransform>().localPosition.x;

                float xOffset = gameElementParent.localPosition.x;

                // A column is added once the newest one has scrolled left of 0.6 of the screen
                // width (600 on a 1000-wide screen); at most one column is added per frame.
                if (lastGroundXPos + xOffset < Screen.width * 0.6f)
                {
                    SpawnGround();
                }
            }

            // Counts down by this frame's scroll; the segment coroutine sets the next value once
            // its objects are placed.
            distBeforeNextPlatformSpawn -= moveSpeed * Time.timeScale * DeltaTimeOffset();
            if (distBeforeNextPlatformSpawn <= 0 && spawnPlatformCoroutine == null)
            {
                SpawnPlatform();
            }

            ProcessRunning();

            DestroyObjectsWhenOffscreen();
        }

        /// <summary>
        /// On true, shows the highlight and the signpost's child at index 3, plays chestFrames on
        /// the chest and pays out ten treasure coins. On false, hides them and resets the chest
        /// image to its first frame.
        /// </summary>
        void ToggleSignReached(bool _enable)
        {
            signpostHighlightObj.SetActive(_enable);
            signpostObj.transform.GetChild(3).gameObject.SetActive(_enable);

            SpriteAnim chestAnim = signpostObj.transform.GetChild(4).GetComponent<SpriteAnim>();
            if (_enable)
            {
                StartCoroutine(chestAnim.PlayAnim(chestFrames, 2 * 60f, false));

                // Each coin is given its local position under the chest's parent, then moved under
                // platformParentObj (SetParent keeps world position by default). Being in
                // collectableObjects, it is culled and shifted like the other collectables.
                for (int i = 0; i < 10; i++)
                {
                    var newObj = ObjectPool.Instance.GetGameObjectFromType((int)ObjectPool.CollectType.Treasure, chestAnim.transform.position + new Vector3(-25, 50, 0), null);
                    newObj.transform.SetParent(chestAnim.transform.parent);
                    newObj.name = "TreasureCoin";

                    collectableObjects.Add(newObj);
                    newObj.transform.localPosition = chestAnim.transform.localPosition + new Vector3(-25, 50, 0);
                    newObj.transform.SetParent(platformParentObj.transform);

                    // Collider off and value 0; StartAnim is given the score icon's position, with
                    // its last argument rising by 0.1 per coin from 0.8. The score itself comes
                    // from AddScore, 50 per coin and 500 in all, with its last argument rising by
                    // 0.075 per coin from 0.7.
                    newObj.GetComponent<BoxCollider2D>().enabled = false;
                    
                    Collectable col = newObj.GetComponent<Collectable>();
                    col.pickupType = (int)PickupData.TYPE.TreasureCoin;
                    col.value = 0;
                    col.StopIdleAnim(0);
                    col.StartAnim(manager.scoreIcon.position, Vector3.one * 0.6f, 0.8f + i * 0.1f);

                    GameManager.Instance.AddScore((int)ScoreTracker.PointSource.Distance, 50, 0.7f + (i * 0.075f));
                    
                }
            }
            else
            {
                chestAnim.GetComponent<UnityEngine.UI.Image>().sprite = chestFrames[0];
            }
        }

        /// <summary>
        /// Pauses (false) or resumes (true) each tracked obstacle's sound, wobble, movement,
        /// bobbing and sprite animation. When present, it also switches a RotateSpinner on the
        /// first child and plays or pauses a ParticleSystem on the second child.
        /// </summary>
        public void ToggleObstacleMovement(bool _enabled)
        {
            for (int i = 0; i < obstacleObjects.Count; i++)
            {
                if (obstacleObjects[i] == null)
                {
                    continue;
                }

                SpriteSound sSound = obstacleObjects[i].GetComponent<SpriteSound>();
                if (sSound != null)
                {
                    sSound.paused = !_enabled;
                    SoundManager.Instance.PauseSound(sSound.sound, !_enabled);
                }

                MonsterWobble mw = obstacleObjects[i].GetComponent<MonsterWobble>();
                if (mw != null)
                {
                    mw.enabled = _enabled;
                }

                MoveObject mo = obstacleObjects[i].GetComponent<MoveObject>();
                if (mo != null)
                {
                    mo.enabled = _enabled;
                }

                BobUIElement bUI = obstacleObjects[i].GetComponent<BobUIElement>();
                if (bUI != null)
                {
                    bUI.enabled = _enabled;
                }

                SpriteAnim sAnim = obstacleObjects[i].GetComponent<SpriteAnim>();
                if (sAnim != null)
                {
                    sAnim.paused = !_enabled;
                }
            
                if (obstacleObjects[i].transform.childCount > 0)
                {
                    RotateSpinner rs = obstacleObjects[i].transform.GetChild(0).GetComponent<RotateSpinner>(); //propeller, spin blade, eel, starfish
                    if (rs != null)
                    {
                        rs.enabled = _enabled;
                    }
                    
                    if (obstacleObjects[i].transform.childCount > 1)
                    {
                        ParticleSystem ps = obstacleObjects[i].transform.GetChild(1).GetComponent<ParticleSystem>(); //Lava Ember
                        if (ps != null)
                        {
                            if (_enabled)
                            {
                                ps.Play();
                            }
                            else
                            {
                                ps.Pause();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does the same for the HUD coin and each collectable. Collectable sounds are paused
        /// through SoundManager only, without setting SpriteSound.paused.
        /// </summary>
        public void ToggleCollectableAnims(bool _enabled)
        {
            if (hudCoinSpriteAnim != null)
            {
                hudCoinSpriteAnim.paused = !_enabled;
            }

            for (int i = 0; i < collectableObjects.Count; i++)
            {
                if (collectableObjects[i] == null)
                {
                    continue;
                }

                SpriteSound sSound = collectableObjects[i].GetComponent<SpriteSound>();
                if (sSound != null)
                {
                    SoundManager.Instance.PauseSound(sSound.sound, !_enabled);
                }

                SpriteAnim sAnim = collectableObjects[i].GetComponent<SpriteAnim>();
                if (sAnim != null)
                {
                    sAnim.paused = !_enabled;
                }
            }
        }

        /// <summary>
        /// Reaches the SpriteAnim that SpawnGround adds to centre water fill tiles, and any other
        /// ground tile that has one.
        /// </summary>
        public void ToggleWaterAnim(bool _enabled)
        {
            for (int i = 0; i < groundObjects.Count; i++)
            {
                if (groundObjects[i] == null)
                {
                    continue;
                }

                SpriteAnim sAnim = groundObjects[i].GetComponent<SpriteAnim>();
                if (sAnim != null)
                {
                    sAnim.paused = !_enabled;
                }
            }
        }

        public void TogglePlayerVisualMovement(bool _enabled)
        {
            playerObj.GetComponent<SpriteAnim>().paused = !_enabled;
        }

        /// <summary>
        /// Does nothing before the first signpost exists; the particle system is on the signpost's
        /// child at index 3, counted after the highlight was moved out.
        /// </summary>
        public void ToggleSignParticleMovement(bool _enabled)
        {
            if (signpostObj != null)
            {
                if (_enabled)
                {
                    signpostObj.transform.GetChild(3).GetComponent<ParticleSystem>().Play();
                }
                else
                {
                    signpostObj.transform.GetChild(3).GetComponent<ParticleSystem>().Pause();
                }
            }
        }
    }
}
