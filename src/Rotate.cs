public class Rotate : UnityEngine.MonoBehaviour {
    private UnityEngine.Vector3 angle;
    // Use this for initialization
    private void Start () {
        angle = transform.eulerAngles;
    }

    // Update is called once per frame
    private void Update () {
        // Spins 100 degrees per second around Y, whatever the frame rate.
        angle.y += UnityEngine.Time.deltaTime * 100f;
        transform.eulerAngles = angle;
    }
} //Rotate
