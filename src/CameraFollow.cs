/*
 * Each LateUpdate eases the camera toward the manager's next target position plus offset, and its
 * field of view toward the manager's target. Both components must be on this GameObject.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    private PlatformPlanetGameManager manager;
    private Camera cam;
    public Vector3 offset;
    public float smoothSpeed = 10.0f;

    void Start ()
    {
        manager = GetComponent<PlatformPlanetGameManager>();
        cam = GetComponent<Camera>();
    }

    void LateUpdate()
    {
        Vector3 targetPosition = manager.GetNextTargetPosition() + offset;
        // At 60 fps, t is 10/60, so each frame closes about a sixth of the gap. FOV moves at half
        // that rate.
        Vector3 smoothPosition = Vector3.Lerp(transform.position, targetPosition, smoothSpeed * Time.deltaTime);
        transform.position = smoothPosition;
        float fov = Mathf.Lerp(cam.fieldOfView, manager.GetTargetFOV(), smoothSpeed * 0.5f* Time.deltaTime);
        cam.fieldOfView = fov;
    }

    public void SetOffset(Vector3 offset)
    {
        this.offset = offset;
    }
}
