/*
 * Builds fixed-size pools of level pieces, coins, hazards and sound objects at startup, then hands
 * them out again by integer type code. Start loads one prefab per code from Resources. InitType
 * then fills each code's array by instantiating, storing, advancing that code's index and
 * deactivating the copy. GetGameObjectFromType reads the slot at a code's index, reactivates it or
 * creates it on demand, advances the index and moves the object. Objects are recycled in
 * round-robin order instead of being returned. Four parallel switches (GetObjectFromList,
 * GetObjectPrefab, AddNewObjectToPool and IncrementList) map a code to its array, prefab and
 * index, so all four must list the same codes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Other scripts reach the pool through the static Instance field, so one pool is expected per
/// scene. A second ObjectPool would overwrite Instance in its own Awake.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    //This is a singleton object. It is responsible for creating, storing and giving out objects that are being used in the level.



    //   -1 = Left Ground,          -11 = Left Water,          1 = Left Platform
    //   -2 = Mid Ground,           -12 = Mid Water,           2 = Mid Platform
    //   -3 = Right Ground,         -13 = Right Water,         3 = Right Platform
    //-4-to-6 = UnderGround,      -14-to-16 = UnderWater


    //   11 = Small Coin,           12 = Large Coin
    //   21 = Wasp,                 22 = Bees,                 23 = Fire
    //   25 = Flytrap,              26 = Floor Spike
    //   31 = Bird,                 32 = Boulder,              33 = Snake


    //   41 = Waterfall Sound


    public static ObjectPool Instance; // Singleton Instance.

    //The ground and water codes above, by name.
    public enum EnviroType
    {
        /// <summary>
        /// These values are the same negative codes the switches use, so a member cast to int
        /// selects the matching pool. The Grass row is codes -1 to -3, and the Dirt row is the
        /// underground codes -4 to -6.
        /// </summary>
        GrassLeft = -1, GrassCenter = -2, GrassRight = -3,
        DirtLeft = -4, DirtCenter = -5, DirtRight = -6,
        /// <summary>
        /// The water tops are -11 to -13. The plain WaterLeft, WaterCenter and WaterRight members
        /// are the underwater codes -14 to -16.
        /// </summary>
        WaterTopLeft = -11, WaterTopCenter = -12, WaterTopRight = -13,
        WaterLeft = -14, WaterCenter = -15, WaterRight = -16
    }

    //The coins that a treasure chest releases are small coins.
    public enum CollectType
    {
        /// <summary>
        /// Treasure shares code 11 with the small coin pool, so a cast Treasure value draws from
        /// smallCoinObjs.
        /// </summary>
        Treasure = 11
    }


    //Parents for the object types to exist on.
    public Transform groundParent, platformParent, collectableParent, obstacleParent;


    //---------
    // Objects:
    //---------

    private int currentSmallCoinIndex; //The current index that needs to be filled on the SmallCoinObjs array.
    /// <summary>
    /// The pool size fixes both the array length and the point where the index wraps. With 50
    /// slots, requests 1 to 50 get slots 0 to 49, and the 51st small coin request gets the same
    /// object as the first.
    /// </summary>
    const int smallCoinPoolSize = 50; //The amount of SmallCoinObjs to be created/filled in the array.
    private GameObject coinPrefab; //The object that gets instantiated.
    /// <summary>
    /// The array is created with every slot null. A slot stays null until InitType or
    /// GetGameObjectFromType fills it.
    /// </summary>
    GameObject[] smallCoinObjs = new GameObject[smallCoinPoolSize]; //Array that stores SmallCoinObjs.
    //The other objects follow the same formula.



    private int currentLargeCoinIndex;
    const int largeCoinPoolSize = 20;
    private GameObject largeCoinPrefab;
    GameObject[] largeCoinObjs = new GameObject[largeCoinPoolSize];



    private int currentBirdIndex;
    const int birdPoolSize = 10;
    private GameObject birdPrefab;
    /// <summary>
    /// With 10 birds, a bird handed out is given out again after ten more bird requests, so it must
    /// be inactive by then.
    /// </summary>
    GameObject[] birdObjs = new GameObject[birdPoolSize];



    private int currentBoulderIndex;
    /// <summary>
    /// With only two boulders, a third boulder request hands back the first one again. If that one
    /// is still active by then, it is logged as an active object being reused.
    /// </summary>
    const int boulderPoolSize = 2;
    private GameObject boulderPrefab;
    GameObject[] boulderObjs = new GameObject[boulderPoolSize];



    private int currentBeeIndex;
    const int beePoolSize = 2;
    private GameObject beePrefab;
    GameObject[] beeObjs = new GameObject[beePoolSize];



    private int currentFireIndex;
    const int firePoolSize = 10;
    private GameObject firePrefab;
    GameObject[] fireObjs = new GameObject[firePoolSize];



    private int currentFloorSpikeIndex;
    const int floorSpikePoolSize = 3;
    private GameObject floorSpikePrefab;
    GameObject[] floorSpikeObjs = new GameObject[floorSpikePoolSize];



    private int currentFlyTrapIndex;
    const int flyTrapPoolSize = 10;
    private GameObject flyTrapPrefab;
    GameObject[] flyTrapObjs = new GameObject[flyTrapPoolSize];



    private int currentSnakeIndex;
    const int snakePoolSize = 5;
    private GameObject snakePrefab;
    GameObject[] snakeObjs = new GameObject[snakePoolSize];



    private int currentWaspIndex;
    const int waspPoolSize = 10;
    private GameObject waspPrefab;
    GameObject[] waspObjs = new GameObject[waspPoolSize];



    private int currentWaterfallSoundIndex;
    const int waterfallSoundPoolSize = 10;
    private GameObject waterfallSoundPrefab;
    /// <summary>
    /// The waterfall sound uses code 41 and is pooled the same way as the visible pieces.
    /// </summary>
    GameObject[] waterfallSoundObjs = new GameObject[waterfallSoundPoolSize];



    private int currentLPlatformIndex;
    const int leftPlatformPoolSize = 50;
    private GameObject platformLPrefab;
    GameObject[] lPlatformObjs = new GameObject[leftPlatformPoolSize];


    private int currentMPlatformIndex;
    /// <summary>
    /// The mid platform pool is the largest, at 200. Its index runs 0 to 199 and returns to 0 on
    /// the 200th advance.
    /// </summary>
    const int midPlatformPoolSize = 200;
    private GameObject platformMidPrefab;
    GameObject[] mPlatformObjs = new GameObject[midPlatformPoolSize];


    private int currentRPlatformIndex;
    const int rightPlatformPoolSize = 50;
    private GameObject platformRPrefab;
    GameObject[] rPlatformObjs = new GameObject[rightPlatformPoolSize];


    private int currentLGroundIndex;
    const int leftGroundPoolSize = 30;
    private GameObject groundLeftGrassPrefab;
    GameObject[] lGroundObjs = new GameObject[leftGroundPoolSize];

    private int currentMGroundIndex;
    /// <summary>
    /// The centre ground and centre underground pools hold five times the 30 edge pieces each.
    /// </summary>
    const int midGroundPoolSize = 150;
    private GameObject groundCenterGrassPrefab;
    GameObject[] mGroundObjs = new GameObject[midGroundPoolSize];

    private int currentRGroundIndex;
    const int rightGroundPoolSize = 30;
    private GameObject groundRightGrassPrefab;
    GameObject[] rGroundObjs = new GameObject[rightGroundPoolSize];


    private int currentLUGroundIndex;
    const int leftUndergroundPoolSize = 30;
    private GameObject groundLeftUnderGrassPrefab;
    GameObject[] lUndergroundObjs = new GameObject[leftUndergroundPoolSize];

    private int currentMUGroundIndex;
    const int midUndergroundPoolSize = 150;
    private GameObject groundCenterUnderGrassPrefab;
    GameObject[] mUndergroundObjs = new GameObject[midUndergroundPoolSize];

    private int currentRUGroundIndex;
    const int rightUndergroundPoolSize = 30;
    private GameObject groundRightUnderGrassPrefab;
    GameObject[] rUndergroundObjs = new GameObject[rightUndergroundPoolSize];


    private int currentLWaterIndex;
    const int leftWaterPoolSize = 20;
    private GameObject groundLeftWaterPrefab;
    GameObject[] lWaterObjs = new GameObject[leftWaterPoolSize];

    private int currentMWaterIndex;
    const int midWaterPoolSize = 100;
    private GameObject groundCenterWaterPrefab;
    GameObject[] mWaterObjs = new GameObject[midWaterPoolSize];

    private int currentRWaterIndex;
    const int rightWaterPoolSize = 20;
    private GameObject groundRightWaterPrefab;
    GameObject[] rWaterObjs = new GameObject[rightWaterPoolSize];


    private int currentLUWaterIndex;
    const int leftUnderwaterPoolSize = 20;
    private GameObject groundLeftUnderWaterPrefab;
    GameObject[] lUnderwaterObjs = new GameObject[leftUnderwaterPoolSize];

    private int currentMUWaterIndex;
    const int midUnderwaterPoolSize = 100;
    private GameObject groundCenterUnderWaterPrefab;
    GameObject[] mUnderwaterObjs = new GameObject[midUnderwaterPoolSize];

    private int currentRUWaterIndex;
    const int rightUnderwaterPoolSize = 20;
    private GameObject groundRightUnderWaterPrefab;
    /// <summary>
    /// This is the last of the 24 pools. Each pool has its own index, size constant, prefab field
    /// and array, and the four switches below must cover them all.
    /// </summary>
    GameObject[] rUnderwaterObjs = new GameObject[rightUnderwaterPoolSize];





    /// <summary>
    /// Instance is set in Awake rather than in Start, so it is already filled when other objects'
    /// Start methods run in the same scene load.
    /// </summary>
    private void Awake()
    {
        // Instance is assigned without any check, so whichever ObjectPool woke last is the one
        // other scripts see.
        Instance = this; //Fills the singleton instance.
    }

    /// <summary>
    /// Start loads every prefab first and only then fills the pools, because InitType looks each
    /// prefab up through GetObjectPrefab. In total it instantiates 1132 objects: 700 ground and
    /// water pieces, 300 platforms, 70 coins, 52 hazards and 10 sounds.
    /// </summary>
    private void Start()
    {
        //When the ObjectPool object first loads, fill up the respective object arrays.


        //In the game, most objects instantiated follow a PerObstacle basis, when one disappears, it gets set to inactive, ready to be used again.

        //The parent objects are there to organise the hierarchy. Makes it clear where groups of objs are.
        //Adding a parent isnt necessary.



        //First, it Loads the prefab objects by using resources.


        string pre = "Games/JungleFrenzy/Prefabs/";

        //Ground objects:

        groundLeftGrassPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/GroundLeftGrass").asset;
        // Each Resources path is the shared prefix pre plus a subfolder and prefab name. A path
        // that finds nothing leaves the field null, and InitType then logs the type code.
        groundCenterGrassPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/GroundCenterGrass").asset;
        groundRightGrassPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/GroundRightGrass").asset;

        groundLeftUnderGrassPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/UnderGroundLeftGrass").asset;
        groundCenterUnderGrassPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/UnderGroundCenterGrass").asset;
        groundRightUnderGrassPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/UnderGroundRightGrass").asset;

        groundLeftWaterPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/GroundLeftWater").asset;
        groundCenterWaterPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/GroundCenterWater").asset;
        groundRightWaterPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/GroundRightWater").asset;

        groundLeftUnderWaterPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/UnderGroundLeftWater").asset;
        groundCenterUnderWaterPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/UnderGroundCenterWater").asset;
        groundRightUnderWaterPrefab = (GameObject)Resources.LoadAsync(pre + "GroundPrefabs/UnderGroundRightWater").asset;



        //Other objects:

        waterfallSoundPrefab = (GameObject)Resources.LoadAsync(pre + "WaterfallSound").asset;

        // The three platform prefabs back codes 1, 2 and 3 in GetObjectPrefab.
        platformLPrefab = (GameObject)Resources.LoadAsync(pre + "PlatformL").asset;
        platformMidPrefab = (GameObject)Resources.LoadAsync(pre + "PlatformMid").asset;
        platformRPrefab = (GameObject)Resources.LoadAsync(pre + "PlatformR").asset;


        // The diamond prefab backs the small coin code 11, and the star prefab backs the large
        // coin code 12.
        coinPrefab = (GameObject)Resources.LoadAsync(pre + "TurningCoinDiamond").asset;
        largeCoinPrefab = (GameObject)Resources.LoadAsync(pre + "TurningCoinStar").asset;


        // The hazard prefabs back codes 21 to 26 and 31 to 33. Codes in between, such as 24, have
        // no prefab or pool.
        waspPrefab = (GameObject)Resources.LoadAsync(pre + "Wasp").asset;
        beePrefab = (GameObject)Resources.LoadAsync(pre + "Bees").asset;
        firePrefab = (GameObject)Resources.LoadAsync(pre + "Fire").asset;
        flyTrapPrefab = (GameObject)Resources.LoadAsync(pre + "FlyTrap").asset;
        floorSpikePrefab = (GameObject)Resources.LoadAsync(pre + "FloorSpikes").asset;
        birdPrefab = (GameObject)Resources.LoadAsync(pre + "Bird").asset;
        boulderPrefab = (GameObject)Resources.LoadAsync(pre + "Boulder").asset;
        snakePrefab = (GameObject)Resources.LoadAsync(pre + "Snake").asset;





        //Then loops the iteration of the GameObj array size and fill the whole list up.

        InitType(leftGroundPoolSize, -1, groundParent);
        // All twelve ground and water pools share groundParent, so their pieces sit under one node
        // of the hierarchy.
        InitType(midGroundPoolSize, -2, groundParent);
        InitType(rightGroundPoolSize, -3, groundParent);

        InitType(leftUndergroundPoolSize, -4, groundParent);
        InitType(midUndergroundPoolSize, -5, groundParent);
        InitType(rightUndergroundPoolSize, -6, groundParent);

        InitType(leftWaterPoolSize, -11, groundParent);
        InitType(midWaterPoolSize, -12, groundParent);
        InitType(rightWaterPoolSize, -13, groundParent);

        InitType(leftUnderwaterPoolSize, -14, groundParent);
        InitType(midUnderwaterPoolSize, -15, groundParent);
        InitType(rightUnderwaterPoolSize, -16, groundParent);



        // Platforms are grouped under platformParent, in the same left, mid, right order as their
        // codes.
        InitType(leftPlatformPoolSize, 1, platformParent);
        InitType(midPlatformPoolSize, 2, platformParent);
        InitType(rightPlatformPoolSize, 3, platformParent);



        // Coins go under collectableParent.
        InitType(smallCoinPoolSize, 11, collectableParent);
        InitType(largeCoinPoolSize, 12, collectableParent);

        // The hazard pools go under obstacleParent, in code order.
        InitType(waspPoolSize, 21, obstacleParent);
        InitType(beePoolSize, 22, obstacleParent);
        InitType(firePoolSize, 23, obstacleParent);
        InitType(flyTrapPoolSize, 25, obstacleParent);
        InitType(floorSpikePoolSize, 26, obstacleParent);
        InitType(birdPoolSize, 31, obstacleParent);
        InitType(boulderPoolSize, 32, obstacleParent);
        InitType(snakePoolSize, 33, obstacleParent);

        InitType(waterfallSoundPoolSize, 41, obstacleParent);




    }


    /// <summary>
    /// Creates _poolSize copies of the prefab for _type under _parent and stores them through the
    /// same index that GetGameObjectFromType later uses. The loop runs exactly _poolSize times and
    /// advances the index once per pass, so the index ends where it started, which is 0 on the
    /// first run.
    /// </summary>
    void InitType(int _poolSize, int _type, Transform _parent)
    {
        // Trace for leftGroundPoolSize 30: slots 0 to 29 are filled in turn, and the 30th
        // increment takes the index from 30 back to 0, so the first left ground request gets slot
        // 0.
        for (int i = 0; i < _poolSize; i++)
        {
            // The prefab is looked up on every pass. A null result is logged with the type code,
            // so a bad Resources path or an unknown code shows up in the console.
            GameObject _obj = GetObjectPrefab(_type);
            if (_obj == null)
            {
                Debug.LogError("Null Object: " + _type);
            }

            // Instantiating with a parent places each copy under that Transform, which keeps the
            // hierarchy grouped by kind.
            GameObject _newObj = Instantiate(_obj, _parent);

            // The object must be stored before IncrementList runs, because AddNewObjectToPool
            // writes to the slot at the current index.
            AddNewObjectToPool(_type, _newObj);


            // Advancing after each store moves the next copy into the next slot, and the index
            // wraps after the final one.
            IncrementList(_type);


            // An inactive object marks a slot as free. GetGameObjectFromType reactivates it on use
            // and logs an error if the slot is still active.
            _newObj.SetActive(false);
        }
    }






    /// <summary>
    /// Returns the object in the current slot of the code's array without advancing the index. The
    /// result is null if the slot was never filled, and codes with no case also return null.
    /// </summary>
    GameObject GetObjectFromList(int _type)
    {
        //The different types of objects from the different arrays pass in to one so that they can all be procedurely fetched.

        switch (_type)
        {
            //Ground
            case -1:
                // Every case reads at the current index only, so calling this twice in a row
                // returns the same object.
                return lGroundObjs[currentLGroundIndex];
            case -2:
                return mGroundObjs[currentMGroundIndex];
            case -3:
                return rGroundObjs[currentRGroundIndex];

            case -4:
                return lUndergroundObjs[currentLUGroundIndex];
            case -5:
                return mUndergroundObjs[currentMUGroundIndex];
            case -6:
                return rUndergroundObjs[currentRUGroundIndex];

            //Water
            case -11:
                return lWaterObjs[currentLWaterIndex];
            case -12:
                return mWaterObjs[currentMWaterIndex];
            case -13:
                return rWaterObjs[currentRWaterIndex];

            case -14:
                return lUnderwaterObjs[currentLUWaterIndex];
            case -15:
                return mUnderwaterObjs[currentMUWaterIndex];
            case -16:
                return rUnderwaterObjs[currentRUWaterIndex];

            //Platform
            case 1:
                return lPlatformObjs[currentLPlatformIndex];
            case 2:
                return mPlatformObjs[currentMPlatformIndex];
            case 3:
                return rPlatformObjs[currentRPlatformIndex];

            //Coin
            case 11:
                return smallCoinObjs[currentSmallCoinIndex];
            case 12:
                return largeCoinObjs[currentLargeCoinIndex];

            //Obstacle
            case 21:
                return waspObjs[currentWaspIndex];
            case 22:
                return beeObjs[currentBeeIndex];
            case 23:
                return fireObjs[currentFireIndex];
            case 25:
                return flyTrapObjs[currentFlyTrapIndex];
            case 26:
                return floorSpikeObjs[currentFloorSpikeIndex];
            case 31:
                return birdObjs[currentBirdIndex];
            case 32:
                return boulderObjs[currentBoulderIndex];
            case 33:
                return snakeObjs[currentSnakeIndex];

            case 41:
                return waterfallSoundObjs[currentWaterfallSoundIndex];


        }

        // Unknown codes end up here. GetGameObjectFromType then tries to build a new object and
        // gives up with an error, since GetObjectPrefab has no match either.
        return null; //If something weird happens.
    }


    /// <summary>
    /// Maps a code to its loaded prefab. It returns null both for unknown codes and for prefabs
    /// that failed to load in Start, and callers cannot tell the two apart.
    /// </summary>
    GameObject GetObjectPrefab(int _type)
    {
        //This returns the prefab object when a new object is instantiated.


        GameObject _objPrefab = null;

        // Codes that are not listed, such as 24 or 13, fall through with _objPrefab still null.
        switch (_type)
        {
            //Ground
            case -1:
                _objPrefab = groundLeftGrassPrefab;
                break;
            case -2:
                _objPrefab = groundCenterGrassPrefab;
                break;
            case -3:
                _objPrefab = groundRightGrassPrefab;
                break;

            case -4:
                _objPrefab = groundLeftUnderGrassPrefab;
                break;
            case -5:
                _objPrefab = groundCenterUnderGrassPrefab;
                break;
            case -6:
                _objPrefab = groundRightUnderGrassPrefab;
                break;

            //Water
            case -11:
                _objPrefab = groundLeftWaterPrefab;
                break;
            case -12:
                _objPrefab = groundCenterWaterPrefab;
                break;
            case -13:
                _objPrefab = groundRightWaterPrefab;
                break;

            case -14:
                _objPrefab = groundLeftUnderWaterPrefab;
                break;
            case -15:
                _objPrefab = groundCenterUnderWaterPrefab;
                break;
            case -16:
                _objPrefab = groundRightUnderWaterPrefab;
                break;

            //Platform
            case 1:
                _objPrefab = platformLPrefab;
                break;
            case 2:
                _objPrefab = platformMidPrefab;
                break;
            case 3:
                _objPrefab = platformRPrefab;
                break;

            //Coin
            case 11:
                // Small coins and treasure both use this prefab through code 11.
                _objPrefab = coinPrefab;
                break;
            case 12:
                _objPrefab = largeCoinPrefab;
                break;

            //Obstacle
            case 21:
                _objPrefab = waspPrefab;
                break;
            case 22:
                _objPrefab = beePrefab;
                break;
            case 23:
                _objPrefab = firePrefab;
                break;
            case 25:
                _objPrefab = flyTrapPrefab;
                break;
            case 26:
                _objPrefab = floorSpikePrefab;
                break;
            case 31:
                _objPrefab = birdPrefab;
                break;
            case 32:
                _objPrefab = boulderPrefab;
                break;
            case 33:
                _objPrefab = snakePrefab;
                break;

            case 41:
                _objPrefab = waterfallSoundPrefab;
                break;

        }

        return _objPrefab;
    }


    /// <summary>
    /// Writes _obj into the slot at the code's current index and replaces whatever was there. It
    /// never advances the index, so callers pair it with IncrementList. Unknown codes are ignored.
    /// </summary>
    void AddNewObjectToPool(int _type, GameObject _obj)
    {
        //This fills the obj arrays


        switch (_type)
        {
            //Ground
            case -1:
                lGroundObjs[currentLGroundIndex] = _obj;
                break;
            case -2:
                mGroundObjs[currentMGroundIndex] = _obj;
                break;
            case -3:
                rGroundObjs[currentRGroundIndex] = _obj;
                break;

            case -4:
                lUndergroundObjs[currentLUGroundIndex] = _obj;
                break;
            case -5:
                mUndergroundObjs[currentMUGroundIndex] = _obj;
                break;
            case -6:
                rUndergroundObjs[currentRUGroundIndex] = _obj;
                break;

            //Water
            case -11:
                lWaterObjs[currentLWaterIndex] = _obj;
                break;
            case -12:
                mWaterObjs[currentMWaterIndex] = _obj;
                break;
            case -13:
                rWaterObjs[currentRWaterIndex] = _obj;
                break;

            case -14:
                lUnderwaterObjs[currentLUWaterIndex] = _obj;
                break;
            case -15:
                mUnderwaterObjs[currentMUWaterIndex] = _obj;
                break;
            case -16:
                rUnderwaterObjs[currentRUWaterIndex] = _obj;
                break;

            //Platform
            case 1:
                lPlatformObjs[currentLPlatformIndex] = _obj;
                break;
            case 2:
                mPlatformObjs[currentMPlatformIndex] = _obj;
                break;
            case 3:
                rPlatformObjs[currentRPlatformIndex] = _obj;
                break;

            //Coin
            case 11:
                smallCoinObjs[currentSmallCoinIndex] = _obj;
                break;
            case 12:
                largeCoinObjs[currentLargeCoinIndex] = _obj;
                break;

            //Obstacle
            case 21:
                waspObjs[currentWaspIndex] = _obj;
                break;
            case 22:
                beeObjs[currentBeeIndex] = _obj;
                break;
            case 23:
                fireObjs[currentFireIndex] = _obj;
                break;
            case 25:
                flyTrapObjs[currentFlyTrapIndex] = _obj;
                break;
            case 26:
                floorSpikeObjs[currentFloorSpikeIndex] = _obj;
                break;
            case 31:
                birdObjs[currentBirdIndex] = _obj;
                break;
            case 32:
                boulderObjs[currentBoulderIndex] = _obj;
                break;
            case 33:
                snakeObjs[currentSnakeIndex] = _obj;
                break;

            case 41:
                waterfallSoundObjs[currentWaterfallSoundIndex] = _obj;
                break;




        }
    }


    /// <summary>
    /// Advances one code's index by one and wraps it. The index only ever grows by one, so
    /// subtracting the size when it reaches the size keeps it in the range 0 to size-1. An unknown
    /// code changes nothing.
    /// </summary>
    void IncrementList(int _type)
    {
        //Moves on the current index for a particular object to be fetched. Makes sure when it gets near the end of the array, it just resets to 0.


        switch (_type)
        {
            //Ground
            case -1:
                // Example: with 30 left ground slots, index 29 becomes 30, which meets
                // leftGroundPoolSize, so it drops to 0.
                currentLGroundIndex++;
                if (currentLGroundIndex >= leftGroundPoolSize)
                {
                    currentLGroundIndex -= leftGroundPoolSize;
                }
                break;
            case -2:
                currentMGroundIndex++;
                if (currentMGroundIndex >= midGroundPoolSize)
                {
                    currentMGroundIndex -= midGroundPoolSize;
                }
                break;
            case -3:
                currentRGroundIndex++;
                if (currentRGroundIndex >= rightGroundPoolSize)
                {
                    currentRGroundIndex -= rightGroundPoolSize;
                }
                break;

            case -4:
                currentLUGroundIndex++;
                if (currentLUGroundIndex >= leftUndergroundPoolSize)
                {
                    currentLUGroundIndex -= leftUndergroundPoolSize;
                }
                break;
            case -5:
                currentMUGroundIndex++;
                if (currentMUGroundIndex >= midUndergroundPoolSize)
                {
                    currentMUGroundIndex -= midUndergroundPoolSize;
                }
                break;
            case -6:
                currentRUGroundIndex++;
                if (currentRUGroundIndex >= rightUndergroundPoolSize)
                {
                    currentRUGroundIndex -= rightUndergroundPoolSize;
                }
                break;

            //Water
            case -11:
                currentLWaterIndex++;
                if (currentLWaterIndex >= leftWaterPoolSize)
                {
                    currentLWaterIndex -= leftWaterPoolSize;
                }
                break;
            case -12:
                currentMWaterIndex++;
                if (currentMWaterIndex >= midWaterPoolSize)
                {
                    currentMWaterIndex -= midWaterPoolSize;
                }
                break;
            case -13:
                currentRWaterIndex++;
                if (currentRWaterIndex >= rightWaterPoolSize)
                {
                    currentRWaterIndex -= rightWaterPoolSize;
                }
                break;

            case -14:
                currentLUWaterIndex++;
                if (currentLUWaterIndex >= leftUnderwaterPoolSize)
                {
                    currentLUWaterIndex -= leftUnderwaterPoolSize;
                }
                break;
            case -15:
                currentMUWaterIndex++;
                if (currentMUWaterIndex >= midUnderwaterPoolSize)
                {
                    currentMUWaterIndex -= midUnderwaterPoolSize;
                }
                break;
            case -16:
                currentRUWaterIndex++;
                if (currentRUWaterIndex >= rightUnderwaterPoolSize)
                {
                    currentRUWaterIndex -= rightUnderwaterPoolSize;
                }
                break;

            //Platform
            case 1:
                currentLPlatformIndex++;
                if (currentLPlatformIndex >= leftPlatformPoolSize)
                {
                    currentLPlatformIndex -= leftPlatformPoolSize;
                }
                break;
            case 2:
                // The mid platform index runs 0 to 199. On the 200th advance it returns to 0 and
                // starts reusing the oldest platforms.
                currentMPlatformIndex++;
                if (currentMPlatformIndex >= midPlatformPoolSize)
                {
                    currentMPlatformIndex -= midPlatformPoolSize;
                }
                break;
            case 3:
                currentRPlatformIndex++;
                if (currentRPlatformIndex >= rightPlatformPoolSize)
                {
                    currentRPlatformIndex -= rightPlatformPoolSize;
                }
                break;

            //Coin
            case 11:
                currentSmallCoinIndex++;
                if (currentSmallCoinIndex >= smallCoinPoolSize)
                {
                    currentSmallCoinIndex -= smallCoinPoolSize;
                }
                break;
            case 12:
                currentLargeCoinIndex++;
                if (currentLargeCoinIndex >= largeCoinPoolSize)
                {
                    currentLargeCoinIndex -= largeCoinPoolSize;
                }
                break;

            //Obstacle
            case 21:
                currentWaspIndex++;
                if (currentWaspIndex >= waspPoolSize)
                {
                    currentWaspIndex -= waspPoolSize;
                }
                break;
            case 22:
                currentBeeIndex++;
                if (currentBeeIndex >= beePoolSize)
                {
                    currentBeeIndex -= beePoolSize;
                }
                break;
            case 23:
                currentFireIndex++;
                if (currentFireIndex >= firePoolSize)
                {
                    currentFireIndex -= firePoolSize;
                }
                break;
            case 25:
                currentFlyTrapIndex++;
                if (currentFlyTrapIndex >= flyTrapPoolSize)
                {
                    currentFlyTrapIndex -= flyTrapPoolSize;
                }
                break;
            case 26:
                currentFloorSpikeIndex++;
                if (currentFloorSpikeIndex >= floorSpikePoolSize)
                {
                    currentFloorSpikeIndex -= floorSpikePoolSize;
                }
                break;
            case 31:
                currentBirdIndex++;
                if (currentBirdIndex >= birdPoolSize)
                {
                    currentBirdIndex -= birdPoolSize;
                }
                break;
            case 32:
                // Boulder trace: index 1 becomes 2, which equals boulderPoolSize, so it drops back
                // to 0.
                currentBoulderIndex++;
                if (currentBoulderIndex >= boulderPoolSize)
                {
                    currentBoulderIndex -= boulderPoolSize;
                }
                break;
            case 33:
                currentSnakeIndex++;
                if (currentSnakeIndex >= snakePoolSize)
                {
                    currentSnakeIndex -= snakePoolSize;
                }
                break;


            case 41:
                currentWaterfallSoundIndex++;
                if (currentWaterfallSoundIndex >= waterfallSoundPoolSize)
                {
                    currentWaterfallSoundIndex -= waterfallSoundPoolSize;
                }
                break;

        }
    }






    //This is the function to call to get an object.
    public GameObject GetGameObjectFromType(int _type, Vector3 _pos, Transform _parent = null)
    {
        //Sometimes, when the player moves faster than the spawn rate of the background, there are times when the 
        //next object doesnt actually exist yet.
        //If this happens, a new one is instantiated and stored in the pool slot.




        GameObject _retObj = GetObjectFromList(_type);


        // After Start, every slot holds an object, so a null slot means a request came before the
        // pools were filled or the stored object was destroyed. Unity's == treats destroyed
        // objects as null. The object is then built on demand and kept in that slot.
        if (_retObj == null) //It needs a new one.
        {
            // The prefab lookup doubles as the validity check for _type.
            GameObject _newObj = GetObjectPrefab(_type);

            if (_newObj == null)
            {
                Debug.LogError("Null Object: " + _type);
                // Returning before IncrementList leaves every index unchanged for an unknown code,
                // and callers receive null.
                return null;
            }






            //This checks if a parent is not assigned, and assigns it based on the objects type

            Transform _newParent = _parent;

            // The parent argument is used only when a new object has to be instantiated. Reused
            // objects keep whatever parent they already have.
            if (_parent == null)
            {
                // The fallback parent follows the code ranges: ground and water, platforms plus
                // the sound, coins, and hazards.
                switch (_type)
                {
                    case -16:
                    case -15:
                    case -14:
                    case -13:
                    case -12:
                    case -11:
                    case -6:
                    case -5:
                    case -4:
                    case -3:
                    case -2:
                    case -1:
                        _newParent = groundParent;
                        break;

                    case 1:
                    case 2:
                    case 3:
                    case 41:
                        _newParent = platformParent;
                        break;

                    case 11:
                    case 12:
                        _newParent = collectableParent;
                        break;

                    case 21:
                    case 22:
                    case 23:
                    case 25:
                    case 26:
                    case 31:
                    case 32:
                    case 33:
                        _newParent = obstacleParent;
                        break;
                }
            }





            // The new object is stored in the slot the index points at, so later cycles reuse it
            // like any pooled object.
            _retObj = Instantiate(_newObj, _newParent); //creates the new object and puts it in the pool.

            // Storing the new object puts it into the pool in place of the empty slot.
            AddNewObjectToPool(_type, _retObj);


        }
        else //Pool objects get reused.
        {
            //If an object being reused is active, it means it is visible on screen, new objs should be spawned at that point,
            //If the level is built correctly, this part should never be called
            if (_retObj.activeInHierarchy)
            {
                // The active object is still handed out and moved below, so whatever was showing
                // it jumps to the new position.
                Debug.LogError("ActiveObjectBeingReused: " + _type);
            }

            _retObj.SetActive(true); //When the object is reused, it gets set to active.
        }


        //Move on the index and move Object to new position.
        IncrementList(_type);

        // IncrementList runs before this, so the next request of this type gets the following
        // slot. The position is set through RectTransform.localPosition, so each pooled prefab
        // needs a RectTransform, and _pos is relative to the object's parent.
        _retObj.GetComponent<RectTransform>().localPosition = _pos;


        // The caller keeps the object until it is set inactive. The pool hands the same object out
        // again after poolSize more requests of the same code.
        return _retObj;
    }


    /// <summary>
    /// Compares by reference against the sprite on the Image of the mid water prefab (code -12). It
    /// therefore needs that prefab loaded by Start and carrying an Image component. Sprites from
    /// the other water pieces return false.
    /// </summary>
    public bool IsWaterfallSprite(Sprite _otherSprite)
    {
        //Checks if the sprite matches the Waterfall's.

        if (_otherSprite == groundCenterWaterPrefab.GetComponent<Image>().sprite)
        {
            return true;
        }


        // Any other sprite, including a null one, returns false.
        return false;
    }

}
