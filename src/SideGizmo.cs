/*
 * Drives a slide-out side menu by firing SlideOn and SlideOff triggers on a canvas Animator, with
 * gizmoOpen tracking whether the menu is out. Any left click while the menu is open closes it,
 * unless a ButtonHighlightCheck tagged SideGizmo is highlighted. Each menu button closes the menu
 * itself before opening settings, the support scene, the logout popup, or quitting. Start loads
 * the settings prefab and writes the version label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class SideGizmo : MonoBehaviour
{
    //A reference to the local canvas. Replace this when creating a new canvas / scene change
    public GameObject localCanvas;
    public Button supportButton;
    public TextMeshProUGUI versionTextObj;
    public Sprite soundOnSprite;
    public Sprite soundOffSprite;

    bool gizmoOpen = false;

    GameObject settingsScreenPrefab;

    public bool gizmoPushesScreen = true;

    public string versionNumber = string.Empty;

    void Start()
    {
        // Loaded here so that OnSoundButtonPress can instantiate the settings canvas.
        settingsScreenPrefab = (GameObject)Resources.LoadAsync("Prefabs/SettingsCanvas").asset;

        if(!string.IsNullOrEmpty(versionNumber)) {
            versionTextObj.text = MCP.Text("hamburger_version") + " " + versionNumber;
        } else {
            // Used when no version number is set in the inspector.
            versionTextObj.text = MCP.Text("hamburger_version") + " 1.30.029";
        }
    }

    void Update()
    {
        // Let any mouseUp or mouseDowns through to be processed.
        if (gizmoOpen && Input.GetMouseButtonDown(0))
        {
            // Clicks on highlighted SideGizmo buttons are left to the button handlers, which call
            // MoveSideGizmo themselves; toggling here as well would flip the menu twice.
            bool shouldMove = true;
            ButtonHighlightCheck[] bChecks = FindObjectsOfType<ButtonHighlightCheck>();
            foreach (ButtonHighlightCheck bChk in bChecks)
            {
                if (bChk.GetEventName() == "SideGizmo" && bChk.GetHighlightState())
                {
                    shouldMove = false;
                }
            }

            if (shouldMove)
            {
                MoveSideGizmo();
            }
        }
    }

    public void MoveSideGizmo()
    {
        gizmoOpen = !gizmoOpen;
        // Looked up by name only when no canvas is assigned. If none is found, gizmoOpen still
        // flips but no animation plays.
        if (localCanvas == null)
            localCanvas = GameObject.Find("Canvas");

        if (localCanvas != null)
        {
            localCanvas.GetComponent<Animator>().speed = 1.5f;
            if (gizmoOpen)
            {
                localCanvas.GetComponent<Animator>().SetTrigger("SlideOn");
            }
            else
            {
                localCanvas.GetComponent<Animator>().SetTrigger("SlideOff");
            }
        }
    }


    public void OnSoundButtonPress()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);

        MoveSideGizmo();

        Instantiate(settingsScreenPrefab);
    }

    public void OnContactButtonPress()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);

        MoveSideGizmo();

        SceneManager.LoadSceneAsync(SupportPopup.supportPopupScene, LoadSceneMode.Additive);

    }

    public void OnLogoutButtonPress()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);

        MoveSideGizmo();
        // The popup is reset to unit scale and no rotation, and zero offsets stretch it across its
        // parent's anchors.
        GameObject logoutPopup = (GameObject)Instantiate(Resources.Load<GameObject>("Prefabs/GUI Elements/LogoutPopup"));
        RectTransform logoutRect = logoutPopup.GetComponent<RectTransform>();
        logoutRect.transform.localScale = new Vector3(1f, 1f, 1f);
        logoutRect.transform.localPosition = new Vector3(-1f, -1f, -1f);
        logoutRect.transform.localRotation = Quaternion.identity;
        logoutRect.offsetMin = new Vector2(0f, 0f);
        logoutRect.offsetMax = new Vector2(0f, 0f);
    }

    public void ExitApp()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        Debug.Log("Quitting app");
        Application.Quit();
    }

    public bool GetGizmoState()
    {
        return gizmoOpen;
    }
}
