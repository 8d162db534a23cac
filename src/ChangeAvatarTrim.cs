/// <summary>
/// Swaps the main texture on the skinned mesh's material: Reset picks the base texture for the
/// current build index, and ChangeTopForExercise picks from exerciseTopCollection, read as three
/// entries per build index.
/// </summary>
public class ChangeAvatarTrim : UnityEngine.MonoBehaviour {
    int currentBuildIndex = SolriVioUtility.GetBuildIndex();
    public UnityEngine.Texture[] texture;
    public UnityEngine.Texture[] exerciseTopCollection;

    // Use this for initialization • - - - - - - - - - - - - - - - - - -
    void Start() {
        Reset();
    }

    public void Reset() {
        // ChangeTopForExercise relies on the index stored by the last Reset.
        currentBuildIndex = SolriVioUtility.GetBuildIndex();

        UnityEngine.Material material = GetComponent<UnityEngine.SkinnedMeshRenderer>().material;
        if (material != null) {
            material.mainTexture = texture[currentBuildIndex];
        }
    }

    public void ChangeTopForExercise(char code) {
        UnityEngine.Material material = GetComponent<UnityEngine.SkinnedMeshRenderer>().material;

        int index = 0;
        // 'F' maps to slot 1, 'S' to slot 2, anything else to slot 0; e.g. build index 2 with 'S'
        // reads entry 2*3+2 = 8.
        switch(code) {
            case 'F':
                index = 1;
                break;
            case 'S':
                index = 2;
                break;
            default:
                break;
        }
       if(material != null && material.mainTexture != exerciseTopCollection[currentBuildIndex * 3 + index]) {
            material.mainTexture = exerciseTopCollection[currentBuildIndex * 3 + index];
        }
    }

}
