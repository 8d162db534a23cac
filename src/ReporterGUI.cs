/// <summary>
/// Forwards each OnGUI call to the Reporter on the same GameObject, found once in Awake.
/// </summary>
public class ReporterGUI : UnityEngine.MonoBehaviour {
    private Reporter reporter;

    private void Awake () {
        reporter = gameObject.GetComponent<Reporter>();
    }

    private void OnGUI () {
        reporter.OnGUIDraw();
    }
} //ReporterGUI
