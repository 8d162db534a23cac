using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class RotateSpinner : MonoBehaviour {

    public float rotSpeed = 200f;
    float rotAngle;
    bool paused;

	// Use this for initialization
	void Start () {
        // The angle is tracked separately rather than read back each frame, so it keeps decreasing
        // smoothly without Euler wrap-around.
        rotAngle = this.transform.localEulerAngles.z;
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            // Greys the spinner whenever any loaded scene is the login screen. This assumes an
            // Image is on the same object.
            if (SceneManager.GetSceneAt(i).name == "Login_Screen")
            {
                // change color to grey
                Image img = GetComponent<Image>();
                img.color = SolriVioUtility.SetColorFromColorType(SolriVioUtility.ColorType.GreyDark, 1.0f);
            }
        }
        
    }
	
	// Update is called once per frame
	void Update () {
        if (paused) return; // dont rotate, no movement, no time elapsed

        // Subtracting rotates clockwise at rotSpeed degrees per second.
        rotAngle -= (rotSpeed * Time.deltaTime);
        Vector3 rotVector = this.transform.localEulerAngles;
        rotVector.z = rotAngle;
        this.transform.localEulerAngles = rotVector;
    }

    public void TogglePause(bool _paused)
    {
        paused = _paused;
    }
}
