/*
 * Base class for test scripts driven by TestHarnessManager, plus helpers that find which UI
 * element sits at a screen point. Derived tests override the three V-methods; the base versions
 * log an error naming the method and return ETestReturn.Error. Both GraphicRaycastToTarget
 * overloads make sure a GraphicRaycaster object exists, raycast through EventSystem.current and
 * return the name of the top hit or its parent, or an empty string when nothing is hit. The object
 * overload also converts the element's position to a screen point using the canvas reference
 * resolution and leaves a red marker that ClearDebugRaycastArray destroys.
 */
using UnityEngine;
using System.Collections.Generic; 
using System.Linq;
using System.Reflection;

using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TestBase : MonoBehaviour
{
	protected Sprite debugRaycastImage;
	protected List<GameObject> listDebugRaycastImage = new List<GameObject>();

	// TestBase - Virtual Member Functions (final versions to be defined in derived classes)
	public virtual ETestReturn			VOnInitialise( TestHarnessManager cTestHarnessManager ) { Debug.LogError( MethodBase.GetCurrentMethod().DeclaringType.Name + "." +  ( MethodBase.GetCurrentMethod().Name ) + " - this virtual method must be overridden in all classes derived from TestBase" ); return ETestReturn.Error; }
	public virtual ETestReturn			VOnUpdate( TestHarnessManager cTestHarnessManager ) { Debug.LogError( MethodBase.GetCurrentMethod().DeclaringType.Name + "." +  ( MethodBase.GetCurrentMethod().Name ) + " - this virtual method must be overridden in all classes derived from TestBase" ); return ETestReturn.Error; }
	public virtual ETestReturn			VOnShutdown( TestHarnessManager cTestHarnessManager ) { Debug.LogError( MethodBase.GetCurrentMethod().DeclaringType.Name + "." +  ( MethodBase.GetCurrentMethod().Name ) + " - this virtual method must be overridden in all classes derived from TestBase" ); return ETestReturn.Error; }

	public string				P_strLatestErrorString { get; protected set; }  // Use this to record the cause of a test failure

	protected string GraphicRaycastToTarget(Vector2 pos1, GameObject eventSystem, bool getParentName = true)
	{
		// Looked up by name, so the GraphicRaycaster object is created once and reused by later
		// calls of either overload.
		if(GameObject.Find("GraphicRaycaster") == null)
		{
			GameObject go = new GameObject();
			go.name = "GraphicRaycaster";
			go.AddComponent<GraphicRaycaster>();
		}
		
		var pointer = new PointerEventData(eventSystem.GetComponent<EventSystem>());
		pointer.position = pos1;
		
		var results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointer, results);
		
		if(results.Count > 0)
		{
			// RaycastAll returns hits sorted so index 0 is the topmost; getParentName reads that
			// hit's parent transform.
			if(getParentName)
				return results[0].gameObject.transform.parent.name;
			else
				return results[0].gameObject.name;
		}
		
		return string.Empty;
	}

	protected string GraphicRaycastToTarget(GameObject objToCheck, Canvas parentCanvas, GameObject eventSystem, bool getParentName = true)
	{
		if(debugRaycastImage == null)
		{
			debugRaycastImage = Resources.Load<Sprite>("GUI/ZingUp_Fixed/Icons/circle256px");
		}

		RectTransform rt = objToCheck.GetComponent<RectTransform>();
		RectTransform parentCanvasRT = parentCanvas.GetComponent<RectTransform>(); 
		float widthOfCanveas;
		float heightOfCanvas;

		if(parentCanvas.GetComponent<CanvasScaler>() != null) //Canvas scaler found
		{
			widthOfCanveas = parentCanvas.GetComponent<CanvasScaler>().referenceResolution.x;
			heightOfCanvas = parentCanvas.GetComponent<CanvasScaler>().referenceResolution.y;
		}
		else //Canvas scaler not found (Use 16:9 aspect ratio as default)
		{
			widthOfCanveas = 1024f;
			heightOfCanvas = 576f;
		}

		// These ratios map canvas units to pixels; on a 2048x1152 screen with a 1024x576 reference
		// both are 2.
		float bestWidthForDisplay = Screen.width / widthOfCanveas;
		float bestHeightForDisplay = Screen.height / heightOfCanvas;

		// Takes the canvas centre in the element's local space, scales it to pixels and subtracts
		// half the scaled canvas size, so the absolute value is the element's distance from the
		// bottom-left corner; an element at the centre of a 1024-wide canvas with ratio 2 gives x
		// = 1024 plus rect.center.x.
		Vector2 worldSpacePos = new Vector2(Mathf.Abs(rt.InverseTransformPoint(parentCanvasRT.position).x * bestWidthForDisplay - parentCanvasRT.sizeDelta.x * bestWidthForDisplay * 0.5f) + rt.rect.center.x, 
			Mathf.Abs(rt.InverseTransformPoint(parentCanvasRT.position).y * bestHeightForDisplay - parentCanvasRT.sizeDelta.y * bestHeightForDisplay * 0.5f) + rt.rect.center.y);

		if(GameObject.Find("GraphicRaycaster") == null)
		{
			GameObject go = new GameObject();
			go.name = "GraphicRaycaster";
			go.AddComponent<GraphicRaycaster>();
		}

		var pointer = new PointerEventData(eventSystem.GetComponent<EventSystem>());
		pointer.position = worldSpacePos;

		var results = new List<RaycastResult>();

		EventSystem.current.RaycastAll(pointer, results);

		//Debug Raycast
		GameObject goDebug = new GameObject();
		goDebug.name = "Debug Raycast";
		Image imgDebug = goDebug.AddComponent<Image>();
		imgDebug.sprite = debugRaycastImage;
		imgDebug.color = Color.red;

		goDebug.transform.SetParent(parentCanvas.transform);
		goDebug.GetComponent<RectTransform>().localScale = new Vector3(.1f, .1f, .1f);
		// Turns the pixel point into canvas local coordinates around the centre for placing the
		// marker.
		goDebug.GetComponent<RectTransform>().localPosition = (Vector3)(pointer.position - (parentCanvasRT.sizeDelta * .5f));
		listDebugRaycastImage.Add(goDebug);

		if(results.Count > 0)
		{
			if(getParentName)
				return results[0].gameObject.transform.parent.name;
			else
				return results[0].gameObject.name;
		}
		
		return string.Empty;
	}

	protected void ClearDebugRaycastArray()
	{
		foreach(GameObject lGameObject in listDebugRaycastImage)
		{
			Destroy(lGameObject);
		}

		listDebugRaycastImage.Clear();
	}
}
