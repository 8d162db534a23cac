/*
 * Each frame moves the object to the world point under the mouse, shifted by offset.
 */
using UnityEngine;

public class FollowMouse : MonoBehaviour
{

    public Vector3 offset;
    public Canvas parentCanvas;


    // Update is called once per frame
    void Update()
    {
        Vector3 cordnmouse = Input.mousePosition;
        // offset.x and offset.y are fractions of the canvas pixel size; offset.z + 90 is the depth
        // from the camera.
        cordnmouse += new Vector3(parentCanvas.pixelRect.width * offset.x, parentCanvas.pixelRect.height * offset.y, offset.z + 90);
        transform.position = Camera.main.ScreenToWorldPoint(cordnmouse);
    }
}
