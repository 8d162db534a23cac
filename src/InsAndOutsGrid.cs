/*
 * Runs one puzzle board: a width-by-height array of tiles and a one-larger array of path nodes on
 * the tile corners, which the player drags across to draw a loop. Each node touched goes through
 * UpdatePath, which extends, shortens, restarts or closes the ordered path list, then has
 * RedrawPath pick a straight, corner or end-cap piece for each node from its neighbours. Closing
 * the loop runs CheckGridComplete, which marks each tile In or Out by crossing parity. Success
 * plays the completion coroutine and reports to the game manager; failure clears the path.
 * Initialize must be called once after Awake, because Awake finds the child holders it fills.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class InsAndOutsGrid : MonoBehaviour {

    /// <summary>
    /// Shared by the completion animation and the camera coroutine; each caller sets it before
    /// starting its coroutine.
    /// </summary>
    private float animationDuration = 2f;
    /// <summary>
    /// How many times the hidden gap travels around the full path during the completion animation.
    /// </summary>
    private int levelCompletePathLoops = 2;
    private InsAndOutsGameManager manager;
    public GameObject blockPrefab;
    public GameObject pathPrefab;
    public GameObject editorReticle;
    /// <summary>
    /// Set false while a start-of-level camera animation runs and true when it ends; path nodes
    /// ignore presses while it is false.
    /// </summary>
    public bool readyForInput;
    /// <summary>
    /// Tile under the editor reticle; the editor value keys in Update act on it and do nothing
    /// while it is null.
    /// </summary>
    private InsAndOutsTile currentEditTile;

    public int Width{
        get{
            return width;
        }
    }

    public int Height{
        get{
            return height;
        }
    }


    private int width;
    private int height;
    private string gridName;
    /// <summary>
    /// True once the head of the path has joined back to its first node; RedrawPath then treats the
    /// list as circular.
    /// </summary>
    private bool loopClosed;


    private InsAndOutsTile[,] tiles;
    /// <summary>
    /// Nodes on tile corners, indexed [x, y] with x in 0..width and y in 0..height.
    /// </summary>
    private InsAndOutsPath[,] pathSections;
    private bool completed, paused, initialized;
    private Transform blocksHolder, pathHolder;


    /// <summary>
    /// Ordered nodes of the line being drawn; the last entry is the head that extends under the
    /// pointer.
    /// </summary>
    public List<InsAndOutsPath> path;
    /// <summary>
    /// Seconds elapsed in whichever animation coroutine is running; reset to 0 before each one.
    /// </summary>
    private float animationTimer;
    
    private AudioClip pathClosedSound;
    
    private AudioClip[] pathAddSound;
    private AudioClip pathRemoveSound;
    
    private AudioClip pathStartedSound;
    private AudioClip[] pathFailedSound;
    private AudioClip pathSuccessSound;
    /// <summary>
    /// Index of the last failure clip, so the next one differs; it starts at 0, so the first
    /// failure never picks clip 0.
    /// </summary>
    private int lastFailedSound;
    
    private Vector3 startCamRotation, endCamRotation;


    public Texture[] inFruitTextures;
    public Texture[] outFruitTextures;


    /// <summary>
    /// Keeps a second failure toast from opening while one is showing; the toast's close callback
    /// clears it.
    /// </summary>
    bool warningToastTriggered = false;


    // Themes


    int theme = 0;
    public int GetTheme(){
        return theme;
    }
    public void SetTheme(int theme){
        this.theme = theme;
    }




    /// <summary>
    /// Runs before any Initialize call, creating the path list and finding the child transforms
    /// that new tiles and nodes are parented under.
    /// </summary>
    void Awake(){
        path = new List<InsAndOutsPath>();
        blocksHolder = transform.Find("blocks");
        pathHolder = transform.Find("path");
        initialized = paused = completed = false;
    }


	/// <summary>
	/// Loads the clips the sound helpers play; a clip missing from Resources leaves its slot null.
	/// </summary>
	void Start () {
        
        pathAddSound = new AudioClip[2];
        pathAddSound[0] = Resources.Load("Games/InsAndOuts/Audio/LineAdd1") as AudioClip;
        pathAddSound[1] = Resources.Load("Games/InsAndOuts/Audio/LineAdd2") as AudioClip;

        pathRemoveSound = Resources.Load("Games/InsAndOuts/Audio/LineRemove") as AudioClip;
        pathClosedSound = Resources.Load("Audio/GamesShared/Lock") as AudioClip;

        pathFailedSound = new AudioClip[4];
        pathFailedSound[0] = Resources.Load("Audio/GamesShared/AppearMan1") as AudioClip;
        pathFailedSound[1] = Resources.Load("Audio/GamesShared/AppearMan2") as AudioClip;
        pathFailedSound[2] = Resources.Load("Audio/GamesShared/AppearWoman1") as AudioClip;
        pathFailedSound[3] = Resources.Load("Audio/GamesShared/AppearWoman2") as AudioClip;

        pathStartedSound = Resources.Load("Audio/GamesShared/Chain") as AudioClip;

        pathSuccessSound = Resources.Load("Games/InsAndOuts/Audio/CarribeanXyloRiff") as AudioClip;
	}

    /// <summary>
    /// Builds the board once; later calls return at once, so a different size needs a new grid
    /// object. manager may be omitted here, but path input, clearing and completion all call into
    /// it.
    /// </summary>
    public void Initialize(int width, int height, InsAndOutsGameManager manager = null){
        if(initialized){
            return;  
        }
        this.manager = manager;
        this.width = width;
        this.height = height;

        tiles = new InsAndOutsTile[width, height];
        // One extra row and column because nodes sit on every tile corner, e.g. a 3x2 board has
        // 4x3 nodes.
        pathSections = new InsAndOutsPath[width+1, height+1];
        for (int y = 0; y < height; y++){
            for (int x = 0; x < width; x++){
                GameObject tile = GameObject.Instantiate(blockPrefab);
                tile.name = "Tile " + x + "," + y; 
                tile.transform.parent = blocksHolder;
                tiles[x, y] = tile.GetComponent<InsAndOutsTile>();
                tiles[x, y].Initialize(x, y, 0);
                tiles[x, y].SetGridReference(this);
            }
        }

        // Puts node (x, y) at (x-0.5, y-0.5), half a unit down and left of grid point (x, y).
        Vector3 grideOffset = new Vector3(-.5f, -.5f, 0);
        for (int y = 0; y < height+1; y++){
            for (int x = 0; x < width+1; x++){
                GameObject p = GameObject.Instantiate(pathPrefab);
                p.name = "Path " + x + "," + y; 
                p.transform.parent = pathHolder;
                pathSections[x, y] = p.GetComponent<InsAndOutsPath>();
                pathSections[x, y].SetGridReference(this);
                pathSections[x, y].xpos = x;
                pathSections[x, y].ypos = y;
                p.transform.position = new Vector3(x, y, 0) + grideOffset;
            }
        }
        gridName = "Untitled Grid";
        initialized = true;
    }


    public void SetName(string name){
        gridName = name;
    }


    public string GetName(){
        return gridName;
    }


    /// <summary>
    /// Empties the label on every node and tile; run before nodes are removed so stale index labels
    /// do not linger.
    /// </summary>
    private void HideAllDebugText(){
        for (int x = 0; x < pathSections.GetLength(0); x++){
            for (int y = 0; y < pathSections.GetLength(1); y++){
                pathSections[x, y].SetDebugText(string.Empty);
            }
        }
        for (int x = 0; x < tiles.GetLength(0); x++){
            for (int y = 0; y < tiles.GetLength(1); y++){
                tiles[x, y].SetDebugText(string.Empty);
            }
        }
    }




    // Called by a path section when the mouse moves over or presses on it
	public void UpdatePath(InsAndOutsPath p){

        // An empty path skips all checks and just takes p as its first node below.
        if(path.Count > 0){

            if(p == path[path.Count-1]){ // Last Path.  Mouse was down and came back on this path.
                Debug.LogWarning("Picked up head of path");
                return;
            }

            if(path.Count > 1 && p == path[path.Count-2]){ // Second in path.  Mouse was down and came back on this path.
                Debug.LogWarning("Moved Back");
                PlayPathBackSound();
                // Drops only the head, so dragging back retraces the line one node at a time.
                ClearPathSections(path.Count-1, path.Count-1);
                return;
            }

            // Grid-step distance from the current head; a new node must be exactly one step away
            // horizontally or vertically to extend the line.
            int diffX = Mathf.Abs(path[path.Count-1].xpos - p.xpos);
            int diffY = Mathf.Abs(path[path.Count-1].ypos - p.ypos);
            if(path.Contains(p)){// existing path
                int index = path.IndexOf(p);
                Debug.LogWarning("Collided with path at position " + index);

                // Only touching the first node from a head one step away closes the loop; any
                // other touch of an earlier node is ignored and nothing is added.
                if(index == 0 && diffX + diffY == 1){
                    // Reached only with at least three nodes, since the head and the node before
                    // it return earlier. With path A,B,C,D and p == A next to D, index 0 is below
                    // Count/2, node 0 is removed, and the Add below appends A again, giving
                    // B,C,D,A whose ends meet.
                    int start = 0, end = index;
                    if(index < (path.Count/2)){
                        Debug.LogWarning("Clearing first section");
                    }else{
                        Debug.LogWarning("Clearing second section");
                        start = index;
                        end = path.Count-1;
                    }
                    ClearPathSections(start, end);
                }else{
                    return;
                }

                Debug.LogWarning("Closed the loop");    
                loopClosed = true;
                PlayPathClosedSound();
            }else{
                // Any node not adjacent to the head, including a diagonal one, discards the whole
                // line and starts a new one at p.
                if(diffX > 1 || diffY > 1 || (diffX == 1 && diffY == 1)){
                    Debug.LogWarning("Clicked outside of path - clearing");                    
                    ClearPath();
                    loopClosed = false;
                }
            }        
        }

        // Runs for a first node, an adjacent extension, a restart, and the loop-closing case.
        path.Add(p);        
        PlayPathIncreaseSound();
        RedrawPath();

        // A closed loop is checked at once: a full match locks the level and plays the ending; a
        // miss shows a toast, plays a failure sound and wipes the line so drawing starts over.
        if(loopClosed){
            bool gameComplete = CheckGridComplete();
            if(gameComplete){
                completed = gameComplete;
                // Static flag that path nodes read to stop taking input.
                InsAndOutsGameManager.levelComplete = gameComplete;
                manager.StopLevelTimer();
                animationDuration = 1.5f;
                animationTimer = 0;
                PlayCorrectSound();

                manager.started = false;
                StartCoroutine(LevelCompleteAnimation());
            }else{
                if(!warningToastTriggered){
                    warningToastTriggered = true;
                    manager.TriggerToast(MCP.Text ("tropical_crush_toast_message_text01"), false, () => {
                        warningToastTriggered = false;
                    });
                }
                PlayIncorrectSound();
                loopClosed = false;
                ClearPath();
            }
        }
	}


    /// <summary>
    /// Recomputes every node's piece from its list neighbours; when the loop is closed the first
    /// and last nodes count as each other's neighbours, so no end caps remain.
    /// </summary>
    private void RedrawPath(){
        for (int i = 0; i < path.Count; i++){
            InsAndOutsPath c = path[i];
            InsAndOutsPath before = null;
            InsAndOutsPath after = null;

            if(i > 0){
                before = path[i-1];
            }else if(loopClosed){
                before = path[path.Count-1];
            }

            if(i < path.Count-1){
                after = path[i+1];
            }else if(loopClosed){
                after = path[0];
            }

            // Only a lone node of an open path has neither neighbour; it keeps its current piece.
            if(before == null && after == null){
                Debug.LogWarning("Skipping path node " + i);
                continue;
            }

            // Start of an open path gets an end cap pointing toward the next node, e.g. if the
            // next node is directly above c, after.IsConnectedBottom(c) holds and c gets top.
            if(before == null && after != null){
                if(after.IsConnectedBottom(c)){
                    c.Set(InsAndOutsPath.Section.top);
                }else if(after.IsConnectedTop(c)){
                    c.Set(InsAndOutsPath.Section.bottom);
                }else if(after.IsConnectedLeft(c)){
                    c.Set(InsAndOutsPath.Section.right);
                }else if(after.IsConnectedRight(c)){
                    c.Set(InsAndOutsPath.Section.left);
                }
                continue;
            }

            // Head of an open path gets a cap pointing back toward the previous node.
            if(before != null && after == null){
                if(before.IsConnectedTop(c)){
                    c.Set(InsAndOutsPath.Section.bottom);
                }else if(before.IsConnectedBottom(c)){
                    c.Set(InsAndOutsPath.Section.top);
                }else if(before.IsConnectedLeft(c)){
                    c.Set(InsAndOutsPath.Section.right);
                }else if(before.IsConnectedRight(c)){
                    c.Set(InsAndOutsPath.Section.left);
                }
                continue;
            }

            // Adjacent connections
            if((before.IsConnectedTop(c) && after.IsConnectedBottom(c)) || (before.IsConnectedBottom(c) && after.IsConnectedTop(c))){
                // before.IsConnectedTop(c) means c lies above before, so c links downward.
                // Straight pieces link opposite sides, and each corner is named for the shape it
                // draws: TLCorner links right and down, TRCorner left and down, BLCorner up and
                // right, BRCorner up and left.
                c.Set(InsAndOutsPath.Section.vertical);
            }else if((before.IsConnectedRight(c) && after.IsConnectedLeft(c)) || (before.IsConnectedLeft(c) && after.IsConnectedRight(c))){
                c.Set(InsAndOutsPath.Section.horizontal);
            }else if((before.IsConnectedLeft(c) && after.IsConnectedTop(c)) || (before.IsConnectedTop(c) && after.IsConnectedLeft(c))){
                c.Set(InsAndOutsPath.Section.TLCorner);
            }else if((before.IsConnectedRight(c) && after.IsConnectedTop(c)) || (before.IsConnectedTop(c) && after.IsConnectedRight(c))){
                c.Set(InsAndOutsPath.Section.TRCorner);
            }else if((before.IsConnectedBottom(c) && after.IsConnectedLeft(c)) || (before.IsConnectedLeft(c) && after.IsConnectedBottom(c))){
                c.Set(InsAndOutsPath.Section.BLCorner);
            }else if((before.IsConnectedRight(c) && after.IsConnectedBottom(c)) || (before.IsConnectedBottom(c) && after.IsConnectedRight(c))){
                c.Set(InsAndOutsPath.Section.BRCorner);
            }

        }

        // In debug builds each node shows its list index.
        if(MCP.isDebug){
            for (int i = 0; i < path.Count; i++)
            {
                path[i].SetDebugText(i.ToString());
            }
        }
    }


    /// <summary>
    /// Plays after a solved loop: for animationDuration seconds, non-target tiles fade out,
    /// In-target tiles spin two turns and a one-node gap runs around the path; then the manager is
    /// told and the camera turns away.
    /// </summary>
    private IEnumerator LevelCompleteAnimation(){
        
        int section;
        while(true){

            yield return null;

            animationTimer += Time.deltaTime;
            float progress = animationTimer/animationDuration;
            // Maps progress onto levelCompletePathLoops laps of the path. For 8 nodes at progress
            // 0.6: 8*2*0.6 = 9.6, truncated to 9, and 9 % 8 = 1, so node 1 is hidden this frame.
            section = (int)((float)path.Count * levelCompletePathLoops * progress);
            section = section % path.Count;
            
            for (int y = 0; y < height; y++){
                for (int x = 0; x < width; x++){
                    
                    if( tiles[x, y].GetTargetStatus() != InsAndOutsTile.TileStatus.In ){
                        tiles[x, y].rend.material.color = new Color(1,1,1, 1-progress);
                    }else{
                        // 720 degrees is two full turns, eased by SmoothStep.
                        tiles[x, y].transform.localRotation = Quaternion.Euler(new Vector3(0, 720*Mathf.SmoothStep(0, 1, progress), 0));
                    }

                }
            }

            for (int y = 0; y < path.Count; y++){
                path[y].rend.enabled = (y == section) ? false : true;
            }

            if(progress >= 1){
                break;
            }
        }

        // Shows every node again, since the last frame left one hidden.
        for (int y = 0; y < path.Count; y++){
            path[y].rend.enabled = true;
        }
        yield return new WaitForSeconds(0.25f);

        manager.LevelComplete();



        // Camera turn from zero to -90 degrees around y over one second; passing false leaves
        // readyForInput and the level timer untouched.
        animationTimer = 0;
        animationDuration = 1f;
        startCamRotation = Vector3.zero;
        endCamRotation = new Vector3(0, -90, 0);
        yield return StartCoroutine(StartAnimationCoroutine(false));
    }

    
    /// <summary>
    /// Removes entries from end down to start inclusive, walking backward so RemoveAt never shifts
    /// an index still to be visited; each removed node is reset to none. start &gt; end removes
    /// nothing.
    /// </summary>
    private void ClearPathSections(int start, int end){
        Debug.LogWarning("clearing " + start + " through " + end + " of path. size: " + path.Count);
        HideAllDebugText();
        for (int i = end; i >= start; i--){
            pathSections[path[i].xpos, path[i].ypos].Set(InsAndOutsPath.Section.none);
            path.RemoveAt(i);
        }
    }

    /// <summary>
    /// On an empty path the range is 0..-1, so no node changes, but the manager is still told.
    /// </summary>
    public void ClearPath(){   
        ClearPathSections(0, path.Count-1);
        manager.SetComplete(string.Empty);
    }

    // 2d to 1d array
    public int[] GetGridData(){
        int[] data = new int[tiles.GetLength(0)*tiles.GetLength(1)];

        for (int y = 0; y < tiles.GetLength(1); y++){
            for (int x = 0; x < tiles.GetLength(0); x++){
                Debug.Log ("From Grid: TargetStatus: " + tiles[x,y].GetTargetStatus());
                // Row-major: index = y*width + x, e.g. tile (1, 2) on a 4-wide board goes to 9.
                data[(y*tiles.GetLength(0))+x] = tiles[x, y].GetTileValue();
            }     
        }
        return data;
    }

    /// <summary>
    /// Current path length, or 1 when the list is null.
    /// </summary>
    public int GetMinPathCount(){
        int count = 1;
        if(path != null){
            count = path.Count;
        }
        return count;
    }

    /// <summary>
    /// Counts tiles whose last CheckGridComplete result is In; 0 while the path is empty, 1 if the
    /// list is null.
    /// </summary>
    public int GetMinBlockCount(){
        int count = 0;
        if(path != null){
            if(path.Count > 0){
                for (int y = 0; y < height; y++){
                    for (int x = 0; x < width; x++){
                        if(tiles[x, y].currentStatus == InsAndOutsTile.TileStatus.In){
                            count += 1;
                        }
                    }
                }
            }
        }else{
            count = 1;
        }
        return count;
    }

    /// <summary>
    /// Returns 0 regardless of the theme field.
    /// </summary>
    public int GetThemeIndex(){
        return 0;
    }

    public Bounds GetBounds(){
        // A default Bounds sits at the origin with zero size and Encapsulate only grows it, so the
        // result always includes the origin; before Initialize it is that empty box.
        Bounds b = new Bounds();
        if(initialized){
            for (int y = 0; y < height; y++){
                for (int x = 0; x < width; x++){
                    b.Encapsulate(tiles[x, y].gameObject.transform.position);
                }
            }    
        }
        return b;
    }
	

	/// <summary>
	/// Editor keys act only in editor mode; Space and R work in any mode.
	/// </summary>
	void Update(){
        if(InsAndOutsGameManager.editorMode){
            if(currentEditTile != null){

                if(Input.GetKeyDown(KeyCode.I)){
                    int newValue = Mathf.Abs(currentEditTile.GetTileValue());
                    newValue += 1;
                    if(newValue > inFruitTextures.Length){
                        newValue = 1;
                    }
                    Debug.Log("Setting in to new value: " + newValue);
                    currentEditTile.Initialize(currentEditTile.xpos, currentEditTile.ypos, newValue);
                }else if(Input.GetKeyDown(KeyCode.O)){
                    int newValue = Mathf.Abs(currentEditTile.GetTileValue());
                    newValue += 1;
                    if(newValue > outFruitTextures.Length){
                        newValue = 1;
                    }
                    // O uses the same cycle negated, so out values run
                    // -1..-outFruitTextures.Length.
                    newValue = -1 * newValue;
                    Debug.Log("Setting out to new value: " + newValue);
                    currentEditTile.Initialize(currentEditTile.xpos, currentEditTile.ypos, newValue);
                }else if(Input.GetKeyDown(KeyCode.E)){
                    currentEditTile.Initialize(currentEditTile.xpos, currentEditTile.ypos, 0);
                }
            }
            // C resets every tile to 0, emptying the whole board.
            if(Input.GetKeyDown(KeyCode.C)){
                for (int y = 0; y < tiles.GetLength(1); y++){
                    for (int x = 0; x < tiles.GetLength(0); x++){
                        tiles[x, y].Initialize(tiles[x, y].xpos, tiles[x, y].ypos, 0);
                    }     
                }
            }
        }
        if(Input.GetKeyDown(KeyCode.Space)){
            HideAllDebugText();
        }
        if(Input.GetKeyDown(KeyCode.R)){
            RedrawPath();
        }
        if(!initialized || paused){
            return;
        }
	}

    /// <summary>
    /// Ignores coordinates at or past width or height and calls made before Initialize; x and y
    /// must not be negative.
    /// </summary>
    public void SetBlockTargetStatus(int x, int y, int value){
        if(tiles != null && x < width && y < height){
            tiles[x, y].Initialize(x, y, value);
        }
    }




    /// <summary>
    /// Decides each tile's side of the loop by crossing parity: it counts path edges that run
    /// vertically between node rows y and y+1 at columns x down to 0, all left of the tile. Odd
    /// means In, even Out. With one rectangular loop, a tile inside crosses only the left side (1,
    /// In), a tile to its right crosses both sides (2, Out), and a tile to its left crosses none
    /// (0, Out).
    /// </summary>
    public bool CheckGridComplete(){

        bool success = true;

        for (int y = 0; y < height; y++){
            for (int x = 0; x < width; x++){
                InsAndOutsTile tile = tiles[x, y];
                
                int score = 0;
                for (int i = x; i >= 0; i--)
                {
                    bool isVertLine = false;

                    // The edge from node (i, y) up to (i, y+1) counts only if both ends carry a
                    // piece that can link along it: none and horizontal rule out either end,
                    // TRCorner the lower end, BRCorner the upper end, and a TLCorner below a
                    // BLCorner rules out the pair.
                    isVertLine = 
                        (
                            pathSections[i, y].sectionType != InsAndOutsPath.Section.none 
                            && pathSections[i, y].sectionType != InsAndOutsPath.Section.horizontal
                            && pathSections[i, y+1].sectionType != InsAndOutsPath.Section.none
                            && pathSections[i, y+1].sectionType != InsAndOutsPath.Section.horizontal
                            && pathSections[i, y].sectionType != InsAndOutsPath.Section.TRCorner
                            && pathSections[i, y+1].sectionType != InsAndOutsPath.Section.BRCorner
                            && !(pathSections[i, y].sectionType == InsAndOutsPath.Section.TLCorner && pathSections[i, y+1].sectionType == InsAndOutsPath.Section.BLCorner) 
                        );


                    if(isVertLine ){
                        // Left of cube
                        score ++;
                    }
                }

                tile.currentStatus = ((score % 2 == 0) ? InsAndOutsTile.TileStatus.Out : InsAndOutsTile.TileStatus.In);
                if(MCP.isDebug){
                    if(tiles[x, y].currentStatus == InsAndOutsTile.TileStatus.In){
                        tiles[x, y].SetDebugText("in");
                    }else if(tiles[x, y].currentStatus == InsAndOutsTile.TileStatus.Out){
                        tiles[x, y].SetDebugText("out");
                    }
                }
                // Any tile that fails its own check fails the board, but every tile still gets its
                // status and debug label.
                if(!tiles[x, y].Evalulate()){
                    success = false;
                }
            }
        }


        // Also stored in completed, so a failed check clears an earlier success.
        completed = success;
		return completed;
    }




    /// /////////////////////
    /// Sound 
    /// 

    void PlayPathStartSound(){
        SoundManager.Instance.PlaySFX(pathStartedSound);
    }

    void PlayPathClosedSound(){
        SoundManager.Instance.PlaySFX(pathClosedSound);
    }

    void PlayPathIncreaseSound(){
        SoundManager.Instance.PlaySFX(pathAddSound[Random.Range(0, pathAddSound.Length)], Random.Range(0.75f, 1.0f), Random.Range(0.98f, 1.025f));
    }

    void PlayPathBackSound(){
        SoundManager.Instance.PlaySFX(pathRemoveSound, Random.Range(0.75f, 1.0f), Random.Range(0.98f, 1.025f));
    }

    void PlayIncorrectSound(){
        int next = 0;
        // Rerolls until the index differs from the previous failure clip; this needs at least two
        // clips, or the loop never ends.
        while(next == lastFailedSound){
            next = Random.Range(0, pathFailedSound.Length);
        }
        SoundManager.Instance.PlaySFX(pathFailedSound[next], 0.75f, Random.Range(0.94f, 1.04f));
        lastFailedSound = next;
    }

    void PlayCorrectSound(){
        SoundManager.Instance.PlaySFXDuck(pathSuccessSound, 0.85f, 1.05f);
    }



    /// 
    /// Sound 
    /// /////////////////////



    public void EnablePathColliders(bool enable){
        // Switches the collider on every node, which decides whether nodes receive mouse events.
        for (int y = 0; y < pathSections.GetLength(1); y++){
            for (int x = 0; x < pathSections.GetLength(0); x++){
               pathSections[x, y].ToggleCollider(enable);
            }     
        }
    }


    public void EnableBlockColliders(bool enable){
        for (int y = 0; y < tiles.GetLength(1); y++){
            for (int x = 0; x < tiles.GetLength(0); x++){
                tiles[x, y].ToggleCollider(enable);
            }     
        }
    }




    /// ///////////////////
    /// Editor Reticle 
    /// 
    
    public void SetEditorReticle(InsAndOutsTile block){
        // Shows the reticle at the tile, nudged 0.01 along z, and makes that tile the target of
        // the editor keys in Update.
        editorReticle.SetActive(true);
        editorReticle.transform.position = block.transform.position + new Vector3(0, 0, 0.01f);
        currentEditTile = block;    
    }
    /// <summary>
    /// Also clears the edit target, so the editor value keys stop acting.
    /// </summary>
    public void TurnOffEditorReticle(){
        editorReticle.SetActive(false);
        currentEditTile = null;
    }





    /// ////////////////////////
    /// Camera Animations 
    /// 
    

    public void StartAnimation(Vector3 startRot, Vector3 endRot, float duration){
        // Start-of-level camera turn: input stays blocked until it ends, then the level timer
        // starts.
        animationTimer = 0;
        animationDuration = duration;
        startCamRotation = startRot;
        endCamRotation = endRot;
        StartCoroutine(StartAnimationCoroutine(true));
    }
    IEnumerator StartAnimationCoroutine(bool startoflevel = false){
        if(startoflevel){
            readyForInput = false;
        }
        // Snaps the main camera to the start rotation before the first frame wait; pathCamera
        // follows from the first frame on.
        Camera.main.transform.localRotation = Quaternion.Euler(startCamRotation);
        while(true){
            yield return null;

            animationTimer += Time.deltaTime;
            float progress = animationTimer/animationDuration;
            // The final frame breaks before interpolating, and the lines after the loop snap both
            // cameras exactly to the end rotation.
            if(progress >= 1){
                break;
            }
            Vector3 rotation = Vector3.Lerp(startCamRotation, endCamRotation, Mathf.SmoothStep(0, 1, progress));
            Camera.main.transform.localRotation = Quaternion.Euler(rotation);

            manager.pathCamera.transform.localRotation = Quaternion.Euler(rotation);
        }
        Camera.main.transform.localRotation = Quaternion.Euler(endCamRotation);
        manager.pathCamera.transform.localRotation = Quaternion.Euler(endCamRotation);

        // Only the start-of-level run reopens input and starts the timer; the end-of-level run
        // passes false.
        if(startoflevel){
            if(MCP.isDebug){
                manager.TriggerToast("Level: " + gridName, true, null);
            }
            manager.StartLevelTimer();
            readyForInput = true;
        }
    }

    /// 
    /// Camera Animations 
    /// ////////////////////////
    
}
