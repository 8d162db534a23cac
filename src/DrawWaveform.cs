/// <summary>
/// Animates a speech waveform indicator: Start builds 30 sprites from Resources and fetches the
/// speech audio source, then Update finds the scene's Waveform object after each scene change,
/// shows it while the source plays and steps through the sprites at up to 60 per second, hiding it
/// otherwise.
/// </summary>
public class DrawWaveform : UnityEngine.MonoBehaviour {
    private UnityEngine.GameObject waveform;
    private UnityEngine.Color[] blank;
    private float currentFrameTimer;
    private UnityEngine.Sprite[] waveformSprites;
    private int width = 96;
    private int height = 96;
    private UnityEngine.Color backgroundColor = new UnityEngine.Color(1.0f,1.0f,1.0f,0.0f);
    private float currentFrameInterval = 1.0f/60.0f;
    private int currentFrame = 0;
    private float updateTimer;
    private float updateTime = .05f;
      
    private UnityEngine.AudioSource source;

    private string currentScene = string.Empty;
    private string prevScene = string.Empty;

    private void Start() {
        blank = new UnityEngine.Color[width * height];
        for(int i = 0; i < blank.Length; i++) {
            blank[i] = backgroundColor;
        }

        waveformSprites = new UnityEngine.Sprite[30];

        for(int i = 0; i < 30; i++) {
            // Textures are named with a two-digit index, waveform_00 through waveform_29.
            UnityEngine.Texture2D texture = (UnityEngine.Texture2D)UnityEngine.Resources.Load("GUI/Waveform/waveform_" + i.ToString("00"));
            // A missing texture makes texture.width throw; the component then logs, disables
            // itself and stops loading, so Update no longer runs.
            try {
                waveformSprites[i] = UnityEngine.Sprite.Create(texture,new UnityEngine.Rect(0, 0, texture.width, texture.height),new UnityEngine.Vector2(.5f,.5f));
            }catch {
                UnityEngine.Debug.LogError("Waveform failed to load!");
                enabled = false;
                return;
            }
        }
         
        // A null source is only logged; Update then keeps the waveform hidden.
        source = SoundManager.Instance.GetSpeechAudioSource();
        if(source == null) {
            UnityEngine.Debug.Log ("draw waveform audio source is null");
        }
    }
    
    private void GetWaveform () {

        if (waveform == null) {
            
            // Searches only when no reference is held; a destroyed object compares equal to null
            // in Unity, so after a scene switch the new one is looked up.
            waveform = UnityEngine.GameObject.Find("Waveform");
        }
    }
    
    private bool CheckSceneChange() {

        // Compares against the name stored on the previous call, so a switch is reported once.
        prevScene = currentScene;
        currentScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        if (prevScene == currentScene) {
            return false;
        }

        return true;
    }

    public void Update() {

        if (CheckSceneChange()) {

            // There is probably a better way to do this that
            // isn't so resource hungry, but it'll do for now
            GetWaveform();
        }

        if(source != null && waveform != null) {
            updateTimer += UnityEngine.Time.deltaTime;
            if(updateTimer > updateTime) {
                updateTimer = 0.0f;
            }   
        }

        if(waveform != null) {
            if (source != null && source.isPlaying) {
                if (!waveform.activeSelf) {
                    waveform.SetActive(true);
                }
                currentFrameTimer += UnityEngine.Time.deltaTime;
                // Advances at most one sprite per Update once more than 1/60 s has built up;
                // leftover time is dropped, so the rate never exceeds the game's frame rate.
                if(currentFrameTimer > currentFrameInterval) {
                    currentFrameTimer = 0.0f;
                    currentFrame++;
                    // Wraps 29 back to 0 to loop the 30 sprites.
                    if(currentFrame >= 30) {
                        currentFrame -= 30;
                    }
                    waveform.GetComponent<UnityEngine.UI.Image>().sprite = waveformSprites[currentFrame];
                }
            }else {
                if (waveform.activeSelf) {
                    waveform.SetActive(false);
                }
            }
        }
    }
}
