/*
 * Drives a pop-out side menu that scales from zero to full size when toggled and back again, with
 * a click blocker shown behind it while it is open. ToggleSideGizmo chooses between the MenuAppear
 * and MenuDisappear coroutines from the current scale and stops the opposite one first. Opening
 * the menu during gameplay can raise the static inGamePauseAction hook. The settings, support and
 * logout handlers each close the menu through the same toggle, then spawn a settings prefab, load
 * the support scene additively or instantiate a logout popup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class GameGizmoMenu : MonoBehaviour
{
    public Transform clickBlocker;
    public TextMeshProUGUI versionTextObj;

    private GameObject settingsScreenPrefab;

    /// <summary>
    /// Static hook raised by MenuAppear when the menu opens during gameplay and GameBase's pause
    /// elements are not already active in the hierarchy; it stays null until other code assigns it.
    /// </summary>
    public static Action inGamePauseAction = null;

    private Coroutine appearCo;
    private Coroutine disappearCo;
    
    private void Start()
    {
        settingsScreenPrefab = (GameObject)Resources.LoadAsync("Prefabs/SettingsCanvas").asset;
        
        versionTextObj.text = "v1.30.029";

        // The menu starts collapsed, with its buttons disabled, so ToggleSideGizmo's first call
        // takes the opening branch.
        transform.localScale = Vector3.zero;
        foreach (Button button in GetComponentsInChildren<Button>())
        {
            button.interactable = false;
        }
    }

    private void Update()
    {
        
    }

    public void ToggleSideGizmo()
    {
        // Only the exact end states 0 and 1 are acted on, so a toggle while the scale is in
        // between does nothing.
        if (transform.localScale.x == 0)
        {
            // Stops the opposite coroutine so two animations never drive the same scale at once.
            if(disappearCo != null)
            {
                StopCoroutine(disappearCo);
                disappearCo = null;
            }
            appearCo = StartCoroutine(MenuAppear());
        }
        else if (transform.localScale.x == 1)
        {
            if (appearCo != null)
            {
                StopCoroutine(appearCo);
                appearCo = null;
            }
            disappearCo = StartCoroutine(MenuDisappear());
        }
    }

    IEnumerator MenuAppear()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1, 1, 0);
        clickBlocker.gameObject.SetActive(true);

        if (GameBase.Instance != null && GameBase.Instance.GetCurrentState() == GameBase.InternalState.Gameplay &&
            !GameBase.Instance.pauseElements.activeInHierarchy)
        {
            if (inGamePauseAction != null)
            {
                inGamePauseAction();
            }
        }
        
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(this.gameObject, 0f, 1f));

        // Buttons become interactable only after the menu has grown to full size, so nothing can
        // be clicked while it is still scaling.
        foreach (Button button in GetComponentsInChildren<Button>())
        {
            button.interactable = true;
            // Turning the component off and on makes Unity run its OnDisable and OnEnable again,
            // so it can react to the button's new interactable state.
            if (button.GetComponent<ChangeButtonTextColorManual>() != null)
            {
                button.GetComponent<ChangeButtonTextColorManual>().enabled = false;
                button.GetComponent<ChangeButtonTextColorManual>().enabled = true;
            }
        }
        
        // A short overshoot to 1.1 and back to 1 gives the opening a bounce.
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(this.gameObject, 1f, 1.1f, 5f));
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(this.gameObject, 1.1f, 1f, 5f));
    }

    IEnumerator MenuDisappear()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1, 1, 0);

        // Buttons are disabled before the shrink starts, the reverse of the order used in
        // MenuAppear.
        foreach (Button button in GetComponentsInChildren<Button>())
        {
            button.interactable = false;
        }
        
        yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(this.gameObject, 1f, 0f));

        clickBlocker.gameObject.SetActive(false);
    }
    
    public void OnSettingsButtonPress()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1, 1, 0);
        ToggleSideGizmo();

        Instantiate(settingsScreenPrefab);
    }
    
    public void OnSupportButtonPress()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1, 1, 0);
        ToggleSideGizmo();

        SceneManager.LoadSceneAsync(SupportPopup.supportPopupScene, LoadSceneMode.Additive);
    }

    public void OpenSupportLink()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1, 1, 0);
        string linkurl = MCP.GetAppLinkByID("supportLink" + MCP.appType);

        Application.OpenURL(linkurl);
    }

    public void OnLogoutButtonPress()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1, 1, 0);
        ToggleSideGizmo();

        GameObject spawnedLogout = Instantiate(Resources.Load<GameObject>("Prefabs/GUI Elements/LogoutPopup"));
        RectTransform newRect = spawnedLogout.GetComponent<RectTransform>();
        newRect.localScale = new Vector3(1, 1, 1);
        newRect.localPosition = new Vector3(-1,-1,-1);
        newRect.localRotation = Quaternion.identity;
        // Zero offsets put each edge of the popup's rect on its anchors, so it fills whatever area
        // its anchors span.
        newRect.offsetMin = new Vector2(0, 0);
        newRect.offsetMax = new Vector2(0, 0);
    }
}
