/*
 * Represents one corner node of the path grid: it forwards mouse presses and drags to its grid,
 * records which path piece it shows, and switches its renderer to the matching shared material.
 * The materials array is static and indexed by Section value, so all nodes share one tinted
 * material per piece and SetPathColor recolours every node at once. The IsConnected helpers
 * compare grid positions, and the grid uses them to choose pieces.
 */
using UnityEngine;
	
public class InsAndOutsPath : MonoBehaviour {

    /// <summary>
    /// Order matters: LoadStaticMaterials fills materials by these numeric values, e.g. vertical is
    /// 5.
    /// </summary>
    public enum Section{
        BLCorner,
        BRCorner,
        TLCorner,
        TRCorner,
        horizontal,
        vertical,
        top,
        bottom,
        left,
        right,
        none,
    };
    public InsAndOutsPath.Section sectionType = Section.none;
    public int xpos, ypos;
    public TextMesh debugText;
    /// <summary>
    /// Static, so one colour applies to all nodes; Start copies it into each node's renderer.
    /// </summary>
    public static Color pathColor;
    private InsAndOutsGrid grid;
    private Color color; 
    private Color colorFadeStartColor;
    private static Material[] materials;
    public MeshRenderer rend;
    private Collider col;

    /// <summary>
    /// Loads the shared materials on first use, then tints each one; every node using them changes
    /// colour together.
    /// </summary>
    public static void SetPathColor(Color col){
        pathColor = col;
        if(materials == null){
            LoadStaticMaterials();
        }
        for (int i = 0; i < materials.Length; i++)
        {   
            if(materials[i] == null){
                Debug.LogWarning("Material is null");
            }
            materials[i].color = pathColor;
        }
    }


    public void SetDebugText(string s){
        debugText.gameObject.SetActive(true);
        debugText.text = s;
    }
    static Material GetMaterial(InsAndOutsPath.Section s){
        return materials[(int)s];
    }
    public void SetGridReference(InsAndOutsGrid grid){
        this.grid = grid;
    }

    static void LoadStaticMaterials(){
        // Sized from the enum so every Section has a slot; the index each material goes into must
        // match the enum order.
        materials = new Material[System.Enum.GetNames(typeof(InsAndOutsPath.Section)).Length];

        materials[0] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_BLCorner") as Material;
        materials[1] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_BRCorner") as Material;
        materials[2] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_TLCorner") as Material;
        materials[3] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_TRCorner") as Material;

        materials[5] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_Vertical") as Material;
        materials[4] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_Horizontal") as Material;

        materials[6] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_Top") as Material;
        materials[7] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_Bottom") as Material;
        materials[8] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_Left") as Material;
        materials[9] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_Right") as Material;

        materials[10] = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_Empty") as Material;
    }
    

	void Start () {
        rend = GetComponent<MeshRenderer>();
        col = GetComponent<Collider>();
        rend.material.color = pathColor;
	    if(materials == null){
            LoadStaticMaterials();
        }
    }
	

    public void OnMouseEnter(){
        // Fires while the button is held and the pointer slides onto this node, which is how
        // dragging extends the line.
        if(InsAndOutsGameManager.mouseDown && !InsAndOutsGameManager.paused && !InsAndOutsGameManager.levelComplete){
            if(grid != null && grid.readyForInput){
                grid.UpdatePath(this);
            }
        }
    }

    /// <summary>
    /// A press on a node starts or extends the path even without a drag.
    /// </summary>
    public void OnMouseDown(){
        if(!InsAndOutsGameManager.paused && !InsAndOutsGameManager.levelComplete){
            if(grid != null && grid.readyForInput){
                grid.UpdatePath(this);
            }
        }
    }


    /// <summary>
    /// The renderer ends on the shared material for the current piece, so its colour is the one
    /// SetPathColor last set.
    /// </summary>
    private void FadeInColor(){
        rend.material = Instantiate(GetMaterial(sectionType)) as Material;
        rend.material.color = colorFadeStartColor;
        rend.material.color = pathColor;
        rend.material = GetMaterial(sectionType);
    }


    /// <summary>
    /// Called by the grid whenever the piece changes; none shows the empty material.
    /// </summary>
    public void Set(InsAndOutsPath.Section s){
        sectionType = s;
        color = pathColor;
        colorFadeStartColor = new Color(color.r, color.g, color.b, 0.0f);
        FadeInColor();
    }



    public void ToggleCollider(bool on){
        if(col){
            col.enabled = on;
        }
    }





    /// <summary>
    /// Each check is true only when other sits one step away on that side of this node, e.g.
    /// IsConnectedTop holds for other at (xpos, ypos+1).
    /// </summary>
    public bool IsConnectedTop(InsAndOutsPath other){
        return (other.xpos == xpos && other.ypos == ypos+1);
    }
    public bool IsConnectedBottom(InsAndOutsPath other){
        return (other.xpos == xpos && other.ypos == ypos-1);
    }
    public bool IsConnectedLeft(InsAndOutsPath other){
        return (other.xpos == xpos-1 && other.ypos == ypos);
    }
    public bool IsConnectedRight(InsAndOutsPath other){
        return (other.xpos == xpos+1 && other.ypos == ypos);
    }
}
