/*
 * Plays a sprite-sheet animation by offsetting and scaling the renderer's main texture each frame;
 * Update hands the public fields to SetSpriteAnimation, which derives the current cell from
 * Time.time.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviour
{
	public int rowNumber; //Zero Indexed
	public int colNumber; //Zero Indexed
	public int colCount = 4;
	public int rowCount = 4;

	public int totalCells = 4;
	public int fps = 10;

	//Update
	void Update ()
	{
		SetSpriteAnimation(colCount,rowCount,rowNumber,colNumber,totalCells,fps);
	}

	void SetSpriteAnimation(int colCount ,int rowCount ,int rowNumber ,int colNumber,int totalCells,int fps)
	{
		int index = (int)(Time.time * fps);
		// Wraps the frame count into 0..totalCells-1; with fps 10 and totalCells 4, at Time.time
		// 0.35 the count is 3 and the index stays 3.
		index = index % totalCells;

		float sizeX = 1.0f / colCount;
		float sizeY = 1.0f / rowCount;
		Vector2 size =  new Vector2(sizeX,sizeY);
		
		var uIndex = index % colCount;
		var vIndex = index / colCount;
		
		float offsetX = (uIndex + colNumber) * size.x;
		// UV v grows upward, so the first row starts at 1 - size.y and each later row moves one
		// cell down.
		float offsetY = (1.0f - size.y) - (vIndex + rowNumber) * size.y;
		Vector2 offset = new Vector2(offsetX,offsetY);

		Renderer rend = GetComponent<Renderer>();
		rend.material.SetTextureOffset("_MainTex", offset);
		rend.material.SetTextureScale("_MainTex", size);
	}
}
