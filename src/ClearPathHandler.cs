/*
 * Clears the game's drawn path when this object is clicked after start.
 */
using UnityEngine;

public class ClearPathHandler : MonoBehaviour
{

	public InsAndOutsGameManager manager;

	public void OnMouseDown()
	{
		if (manager != null && manager.started)
		{
			manager.ClearPath();
		}
	}

}
