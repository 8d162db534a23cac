/*
 * Runs the settings panel for screen size and audio, and starts a member-preferences request.
 * Start reads the saved screen size from PlayerPrefs and the audio state from SoundManager into
 * the sliders and switches, and registers the switch callbacks. Picking a size only records a
 * ToggleState and raises onToggle; FixedUpdate applies the resolution and saves it on a later
 * physics step. The audio switches and volume sliders write through to SoundManager and
 * PlayerPrefs. If the member-preferences request fails, GetMemberPrefsFailed requests again until
 * the reported retry number passes maxRetryNumber, then shows an error popup whose retry starts
 * again at zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings_Screen : TestBase
{
    //our main canvas
    public GameObject mainPanel;

    public SimpleSwitch soundEnabledObj;
    public SimpleSwitch musicEnabledObj;
    public Slider volumeSlider;
    public Slider musicSlider;
    public Slider screenSizeSlider;
    public Slider qualitySlider;

    bool fullscreen = false;
    bool isInInit = true;

    bool soundEnabled = true;
    bool musicEnabled = true;

    /// <summary>
    /// The stored preference is the integer value of this enum (FULLSCREEN 0 to SMALL 3), so
    /// reordering the members changes what saved values mean.
    /// </summary>
    enum ToggleState
    {
        FULLSCREEN,
        LARGE,
        MEDIUM,
        SMALL
    }

    string ppToggleState = "ToggleState_Game";
    bool doEventHandlers = true;

    /// <summary>
    /// Set by the Toggle methods and cleared by ToggleScreenState, so each new choice is applied
    /// once by FixedUpdate.
    /// </summary>
    bool onToggle = false;
    /// <summary>
    /// MEDIUM matches the PlayerPrefs default index of 2 read in Start.
    /// </summary>
    ToggleState toggleState = ToggleState.MEDIUM;

    /// <summary>
    /// Retry numbers up to 5 request again; a reported 6 or more shows the error popup.
    /// </summary>
    const int maxRetryNumber = 5;

    void Start()
    {
        soundEnabledObj.SetOnToggleAction(ToggleSoundEnabled);

        musicEnabledObj.SetOnToggleAction(OnMusicToggle);

        qualitySlider.transform.parent.gameObject.SetActive(false);
        screenSizeSlider.transform.parent.gameObject.SetActive(true);

        Debug.Log("Settings screen start");
        if (!ZingUpUtility.isInit) { StartCoroutine(ZingUpUtility.Init()); }
        isInInit = false;
        doEventHandlers = true;

        int screenIndex = PlayerPrefs.GetInt(ppToggleState, 2);
        // The slider runs opposite to the enum: with a slider maxValue of 3 and the default index
        // 2, the slider shows 1, which OnScreenSizeSelected maps back to MEDIUM.
        screenSizeSlider.value = screenSizeSlider.maxValue - screenIndex;
        toggleState = (ToggleState)screenIndex;

        volumeSlider.normalizedValue = SoundManager.Instance.GetSoundVolume();
        Debug.Log("Settings got volume level " + volumeSlider.normalizedValue + " from soundmanger ");
        musicSlider.normalizedValue = SoundManager.Instance.GetMusicVolume();

        volumeSlider.interactable = SoundManager.Instance.GetSoundEnabled();
        musicSlider.interactable = SoundManager.Instance.GetMusicEnabled();

        soundEnabled = SoundManager.Instance.GetSoundEnabled();
        musicEnabled = SoundManager.Instance.GetMusicEnabled();

        soundEnabledObj.SetSwitch(soundEnabled);
        musicEnabledObj.SetSwitch(musicEnabled);

        // The theme index is set before the preferences request starts.
        MCP.userInfo.memberProfile.themeIndex = MCP.appTypeVanity;
        StartCoroutine(MCP.GetMemberPrefs(null, GetMemberPrefsFailed, 0));
    }

    public void SetResolutionQuality(int i)
    {
        // The slider is inverted: with maxValue 3 and value 1, level 2 is passed on.
        int invertedQuality = (int)qualitySlider.maxValue - (int)qualitySlider.value;
        MCP.SetResolutionLevel(invertedQuality, true);
    }

    void RetryGetMemberPrefs()
    {
        // The popup callback takes no argument, so retrying from the popup restarts the count at
        // zero.
        GetMemberPrefsFailed(0);
    }

    void GetMemberPrefsFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryGetMemberPrefs, gameObject);
        }
        else
        {
            StartCoroutine(MCP.GetMemberPrefs(null, GetMemberPrefsFailed, _retryNumber));
        }
    }

    public void OnScreenSizeSelected(int i)
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);

        // Reads the slider's current value: 3 is full screen and 0 is small. Any other value falls
        // back to medium.
        switch ((int)screenSizeSlider.value)
        {
            case 3:
                ToggleFull();
                break;

            case 2:
                ToggleLarge();
                break;

            case 1:
                ToggleMedium();
                break;

            case 0:
                ToggleSmall();
                break;

            default:
                ToggleMedium();
                break;

        }

    }

    public void ToggleFull()
    {
        // Choosing the size that is already active leaves onToggle unset, so the resolution is not
        // changed or saved again.
        if (toggleState != ToggleState.FULLSCREEN)
        {
            toggleState = ToggleState.FULLSCREEN;
            onToggle = true;
        }
    }

    public void ToggleLarge()
    {
        if (toggleState != ToggleState.LARGE)
        {
            toggleState = ToggleState.LARGE;
            onToggle = true;
        }
    }

    public void ToggleMedium()
    {
        if (toggleState != ToggleState.MEDIUM)
        {
            toggleState = ToggleState.MEDIUM;
            onToggle = true;
        }
    }

    public void ToggleSmall()
    {
        if (toggleState != ToggleState.SMALL)
        {
            toggleState = ToggleState.SMALL;
            onToggle = true;
        }
    }

    void ToggleScreenState()
    {
        switch (toggleState)
        {
            case ToggleState.FULLSCREEN:
                Screen.SetResolution(1280, 720, true);
                Screen.fullScreen = true;
                break;
            case ToggleState.LARGE:
                Screen.SetResolution(1280, 720, false);
                Screen.fullScreen = false;
                break;
            case ToggleState.MEDIUM:
                Screen.SetResolution(1024, 576, false);
                Screen.fullScreen = false;
                break;
            case ToggleState.SMALL:
				Screen.SetResolution(768, 432, false);
                Screen.fullScreen = false;
                break;
        }

        // Without this reset, FixedUpdate would set the resolution and write PlayerPrefs on every
        // physics step.
        onToggle = false;
    }

    public void ToggleFullScreen()
    {
        // Ignored while isInInit is true. The flag is local, so it can differ from the actual
        // Screen state.
        if (!isInInit)
        {
            fullscreen = !fullscreen;

            if (fullscreen)
            {
                // go into fullScreen mode, press current resolution width/ height
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            }
            else
            {
                // exit fullScreen mode, with previous resolution setting
                Screen.fullScreen = false;
                // Leaving full screen always returns to the MEDIUM size of 1024x576.
                Screen.SetResolution(1024, 576, false);
            }
        }
    }

    void FixedUpdate()
    {
        if (onToggle)
        {
            ToggleScreenState();
            // Saved under the same key that Start reads, so the choice is restored the next time
            // the screen opens.
            PlayerPrefs.SetInt(ppToggleState, (int)toggleState);
        }
    }

    public void ToggleSoundEnabled()
    {
        // When doEventHandlers is false, the toggle leaves SoundManager and PlayerPrefs unchanged.
        if (doEventHandlers)
        {
            SoundManager.Instance.SetSoundEnabled(soundEnabledObj.IsOn());
            volumeSlider.interactable = soundEnabledObj.IsOn();
            PlayerPrefs.SetInt(MCP.ppSoundEnabled, soundEnabledObj.IsOn() ? 1 : 0);
            SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        }
    }

    public void OnMusicToggle()
    {
        Debug.LogWarning("Music Toggle");
        if (doEventHandlers)
        {
            Debug.LogWarning("Music checkbox: " + musicEnabledObj.IsOn());
            SoundManager.Instance.SetMusicEnabled(musicEnabledObj.IsOn());
            musicSlider.interactable = musicEnabledObj.IsOn();
            PlayerPrefs.SetInt(MCP.ppMusicEnabled, musicEnabledObj.IsOn() ? 1 : 0);
            SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        }
    }

    public void Cancel()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        // Nothing is rolled back here, because each change was already applied and saved when it
        // was made.
        Destroy(gameObject);
    }

    public void SliderChangeClick(string type)
    {
        if (!isInInit)
        {
            // Volume is stored only while its switch is on, so a disabled channel keeps its last
            // saved level.
            if (type == "Music" && musicEnabledObj.IsOn())
            {
                PlayerPrefs.SetFloat(MCP.ppMusicVolume, musicSlider.normalizedValue);
                SoundManager.Instance.SetMusicVolume(musicSlider.normalizedValue);
            }
            if (type == "Sound" && soundEnabledObj.IsOn())
            {
                PlayerPrefs.SetFloat(MCP.ppSoundVolume, volumeSlider.normalizedValue);
                SoundManager.Instance.SetSFXVolume(volumeSlider.normalizedValue);
            }
        }
    }
}
