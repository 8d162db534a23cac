/*
 * Holds one cell of a puzzle grid. Awake loads the three materials. SetGridReference must then
 * supply the grid, whose texture arrays Initialize reads. Initialize positions the tile and picks
 * its look from the sign of its value. Evalulate compares the status the player has set against
 * the status that sign demands.
 */
using UnityEngine;

public class InsAndOutsTile : MonoBehaviour
{

	public TextMesh debugText;
	InsAndOutsGrid grid;

	[SerializeField]
	public TileStatus currentStatus;
	/// <summary>
	/// The sign gives the target status (negative is Out, positive is In, zero is Either), and the
	/// magnitude minus one indexes the fruit texture arrays.
	/// </summary>
	int tileValue = 0;

	public MeshRenderer rend;
	Collider col;

	public int xpos;
	public int ypos;

	Material inMaterial;
	Material outMaterial;
	Material blankMaterial;

	public enum TileStatus {Out = -1, Either = 0, In = 1};

	void Awake()
	{
		rend = GetComponent<MeshRenderer>();
		col = GetComponent<Collider>();

		// Initialize assigns these materials, so Awake must have run before it is called.
		if(inMaterial == null)
		{
			inMaterial = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_BlockIn") as Material;
		}

		if(outMaterial == null)
		{
			outMaterial = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_BlockOut") as Material;
		}

		if(blankMaterial == null)
		{
			blankMaterial = Resources.Load("Games/InsAndOuts/Materials/InsAndOuts_BlockEmpty") as Material;
		}
		
	}


	public void SetGridReference(InsAndOutsGrid grid)
	{
		this.grid = grid;
	}

	public int GetTileValue()
	{
		return tileValue;
	}

	public TileStatus GetTargetStatus()
	{
		// For example, a value of -3 gives Out, 2 gives In and 0 gives Either.
		if(tileValue < 0)
			return TileStatus.Out;
		else if(tileValue > 0)
			return TileStatus.In;

		return TileStatus.Either;

	}


	public void Initialize(int x, int y, int tileValue)
	{
		xpos = x;
		ypos = y;

		Vector3 pos = new Vector3(x, y, 0);
		transform.position = pos;

		this.tileValue = tileValue;

		Color matColor = Color.gray;
		// For a value of -3 this is 2, the third out texture. A value of 0 gives -1, but the blank
		// branch never uses it as an index.
		int imageToUse = Mathf.Abs(tileValue)-1;

		if(tileValue < 0)
		{
			rend.material = outMaterial;
			// Assigning rend.material gives this renderer its own material instance, so setting
			// its texture leaves the loaded material unchanged.
			rend.material.mainTexture = grid.outFruitTextures[imageToUse];

		}
		else if(tileValue > 0)
		{
			rend.material = inMaterial;
			rend.material.mainTexture = grid.inFruitTextures[imageToUse];

		}
		else
		{
			rend.material = blankMaterial;
		}


	}


	public void SetDebugText(string s)
	{
	}

	public bool Evalulate()
	{
		// A zero-value tile accepts any status, so it always passes.
		if(tileValue == 0)
			return true;

		bool success = (currentStatus == GetTargetStatus());
		return success;
		
	}

	public void ToggleCollider(bool on)
	{
		if(col)
		{
			col.enabled = on;
		}
	}

	public void OnMouseDown()
	{
		// A click selects the tile only in editor mode, and only once a grid reference has been
		// set.
		if(InsAndOutsGameManager.editorMode && grid)
		{
			grid.SetEditorReticle(this);
		}
	}



}
