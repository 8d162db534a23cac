/*
 * Runs a login screen as a Unity component. On Start it restores remembered credentials from
 * PlayerPrefs, wires the build-switch buttons and starts a version check; after that, Update reads
 * shared flags each frame to decide which popup to show or when to load the next scene. A login is
 * a chain of MCP coroutines, each given a success callback and a failure callback that takes a
 * retry count: CheckLogin, GetMemberProfile, GetMemberPrefs, GetGameEULAState,
 * UpdateLastGameLogin, GetCourseInfo, then GetDaysOnCourse. State is shared through MCP static
 * fields (loginSuccess, loginCompleted, userInfo, courseWindowValid), which ResetLoginProblem
 * clears before each attempt. For an out-of-date build, UpdateApp downloads an installer with
 * WebClient; its callbacks only set fields, and Update turns those into progress-bar changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.IO;
using TMPro;
using UnityEngine.SceneManagement;

/// <summary>
/// Start and Update use most public popup and input fields without null checks, so they must be
/// assigned in the scene; the two ISceneTransitionTrigger hooks at the end have empty bodies.
/// </summary>
public class Login_Screen : TestBase, ISceneTransitionTrigger
{
    // FIELDS //
    private float usernameIconStartYPos;
    /// <summary>
    /// Baseline y positions for the two icons; BounceLoginIcons adds the bounce offset to these,
    /// and ResetBounce puts the icons back on them.
    /// </summary>
    private float passwordIconStartYPos;

    /// <summary>
    /// Holds the typed password after GetLoginDetails, or the restored hash after Start; Update
    /// compares it with password to decide whether storedPassword still applies.
    /// </summary>
    public string passwordToEdit = string.Empty;
    /// <summary>
    /// Name sent to MCP.CheckLogin, and saved under the UserName key when rememberMe is on.
    /// </summary>
    private string userNameToEdit = string.Empty;
    private bool rememberMe = false;
    /// <summary>
    /// While true, password holds a hash loaded from PlayerPrefs, and DoLogin and networkError send
    /// that hash as-is instead of hashing passwordToEdit; Update clears it when either field gains
    /// focus.
    /// </summary>
    private bool storedPassword = false;
    /// <summary>
    /// Restored hash from PlayerPrefs; it is only sent while storedPassword is true.
    /// </summary>
    private string password = string.Empty;

    /// <summary>
    /// Gates both the timeout timer and the final scene load in Update; CheckIfSessionComplete and
    /// GetDaysOnCourseSuccess set it once the request chain ends.
    /// </summary>
    private bool loginClicked = false;
    /// <summary>
    /// Set when an attempt fails; it blocks enter-key logins and makes LoginProblem fill in the
    /// problem popup.
    /// </summary>
    private bool loginProblem = false;
    /// <summary>
    /// When true, DoLogin skips CheckLogin and starts at GetMemberProfile, and Update checks the
    /// profile's tutorialStep instead of loginProblem.
    /// </summary>
    private bool onboardingSkipLoginCheck = false;

    /// <summary>
    /// Seconds accumulated in Update while a login is pending; past timeoutLimit (120 seconds),
    /// Update opens the connection popup on every frame until ResetLoginProblem zeroes it.
    /// </summary>
    private float timeout = 0;
    private float timeoutLimit = 120.0f;

    /// <summary>
    /// Each failure handler retries while its count is at most 5; a count of 6 or more opens MCP's
    /// error popup, whose retry action restarts at 0.
    /// </summary>
    private int maxRetryNumber = 5;

    /// <summary>
    /// BounceLoginIcons uses |4 * sin(time * 6)|, so a focused icon rises up to 4 units and repeats
    /// every pi/6, about 0.52 seconds.
    /// </summary>
    private float bounceSpeed = 6.0f;
    private float maxBounceHeight = 4.0f;

    /// <summary>
    /// Starts true so the first Update colours the build buttons; each build button sets it again,
    /// and Update clears it after recolouring.
    /// </summary>
    private bool resetDebugButtonColours = true;

    /// <summary>
    /// Set when Update sees a carriage return in Input.inputString; Update then calls LoginClicked
    /// if nothing blocks, and LoginClicked clears it so it fires once.
    /// </summary>
    private bool enterKeyPressed = false;

    /// <summary>
    /// PlayerPrefs key names, filled in Start before the remember-me block reads them.
    /// </summary>
    private string ppStrRememberMe;
    private string ppStrUserName;
    private string ppStrPassword;
    private string ppPasswordLength;

    //error log
    private bool problemPopupEnabled = false;

    // OBJECTS //
    public Button loginButton;
    /// <summary>
    /// Parent canvas passed to MCP.CreateErrorPopup when a request runs out of retries.
    /// </summary>
    public GameObject localCanvas;
    public TMP_InputField usernameInputObj;
    public RectTransform usernameIcon;
    public TMP_InputField passwordInputObj;
    public RectTransform passwordIcon;
    public Toggle rememberMeObj;
    /// <summary>
    /// One popup is reused for every login problem: its Background children Title, Description,
    /// NextButton and LeaveButton are rewritten per reason, and SetButtonFunction swaps
    /// NextButton's action.
    /// </summary>
    public GameObject loginProblemPopupObj;
    public GameObject connectionProblemPopupObj;
    /// <summary>
    /// Its Background holds the Progress bar, ProgressPercentage label, CancelButton, NextButton
    /// and LeaveButton, which UpdateApp and Update drive during an installer download.
    /// </summary>
    public GameObject outOfDateProblemPopupObj;
    public GameObject purchacePopupObj;
    public GameObject loggingInPopupObj;
    public GameObject incorrectUsernameOrPasswordObj;
    public GameObject incompatibleLogingPopupObj;
    /// <summary>
    /// Shows the build and cortex versions; the build buttons rewrite it with the cortex version
    /// typed into cortexInputField.
    /// </summary>
    public TextMeshProUGUI buildAndCortexVersionText;
    public GameObject debugButton;
    public GameObject stagingButton;
    public GameObject productionButton;
    public Toggle skipSessionCheckToggle;
    /// <summary>
    /// Refreshed after every build switch so they can re-evaluate their own show or hide condition.
    /// </summary>
    public DisableOnCondition devText;
    public DisableOnCondition stagText;

    /// <summary>
    /// Cursor textures read from Resources in Start.
    /// </summary>
    protected Texture2D mouseHandSelect;
    protected Texture2D mouseHandNormal;
    protected int mouseOverCount = 0;

    public TMP_InputField cortexInputField;

    /// <summary>
    /// Set by ForceLogin; Update and BuildSpecific_LoadNextScene then go ahead even when
    /// MCP.courseWindowValid is false.
    /// </summary>
    private bool forceLogin = false;

    /// <summary>
    /// Set when the version check or the login timeout finds no connection; it blocks enter-key
    /// logins and ResetPassword.
    /// </summary>
    private bool noConnectivity = false;
    /// <summary>
    /// True from DoLogin's CheckLogin until LoginFailed or the end of the request chain; Update
    /// waits for false before loading a scene or accepting enter.
    /// </summary>
    private bool isLoggingIn = false;
    /// <summary>
    /// Set when the version check reports "0" or "2" with a connection; it blocks enter-key logins
    /// and ResetPassword.
    /// </summary>
    private bool outOfDate = false;
    /// <summary>
    /// Set just before BuildSpecific_LoadNextScene starts, so the per-frame checks in Update launch
    /// it only once; ResetLoginProblem clears it.
    /// </summary>
    private bool levelLoading = false;

    /// <summary>
    /// Cleared by LoginClicked and set at the end of the request chain; Update considers a scene
    /// load only while it is true.
    /// </summary>
    private bool hasFinishedAllCoroutines = false;
    /// <summary>
    /// Download fraction from 0 to 1, written by the WebClient callbacks; Update reads a value of 0
    /// as no download or a failed one.
    /// </summary>
    private float progress;
    /// <summary>
    /// Client for the current installer download; CancelWindowsDownload does nothing while it is
    /// null.
    /// </summary>
    private WebClient wc;
    /// <summary>
    /// Becomes true at the first progress event; only then does Update run the 60-second stall
    /// timer.
    /// </summary>
    private bool installerDownloadStarted;
    /// <summary>
    /// Set by the finished callback after the installer process starts; Update then resets the bar
    /// and quits.
    /// </summary>
    private bool closedAfterSuccessfulDownload = false;

    /// <summary>
    /// Seconds since the last progress event; every progress event zeroes it.
    /// </summary>
    private float noProgressTimer = 0;

    /// <summary>
    /// Installer path; an existing file there is deleted before a download and again after a
    /// cancel.
    /// </summary>
    private string filename = string.Empty;
    /// <summary>
    /// Text for the progress label: raw exception text from the finished callback, or a localized
    /// message from DeleteAfterCancel; Update shows it once and empties it.
    /// </summary>
    private string errorLog = string.Empty;

    // METHODS //
    void Start()
    {
        // Resets shared MCP login state, so results from an earlier visit do not satisfy the
        // checks in Update.
        MCP.fullDataReady = false;

        // BuildSpecific_LoadNextScene sets isInit to false before leaving, so a later visit to
        // this screen runs Init again.
        if (ZingUpUtility.isInit == false)
        {
            // Load the global data and language
            StartCoroutine(ZingUpUtility.Init());
        }

        ppStrRememberMe = "RememberMe";
        ppStrUserName = "UserName";
        ppStrPassword = "Password";
        ppPasswordLength = "PasswordLength";

        MCP.loginCompleted = false;
        MCP.loginSuccess = false;

        loginProblem = false;
        MCP.userInfo = null;

        // Mouse cursor objects
        mouseHandSelect = Resources.LoadAsync("Cursor/zingcursor_hand").asset as Texture2D;
        mouseHandNormal = Resources.LoadAsync("Cursor/zingcursor_arrow").asset as Texture2D;

        // Cursor colour
        usernameInputObj.caretColor = new Color(153.0f / 255.0f, 71.0f / 255.0f, 31.0f / 255.0f, 0.0f);
        passwordInputObj.caretColor = new Color(153.0f / 255.0f, 71.0f / 255.0f, 31.0f / 255.0f, 0.0f);

        // Remember me
        if (PlayerPrefs.HasKey(ppStrRememberMe) && PlayerPrefs.GetInt(ppStrRememberMe) == 1)
        {
            rememberMe = true;
            
            if (PlayerPrefs.HasKey(ppStrUserName))
            {
                userNameToEdit = PlayerPrefs.GetString(ppStrUserName);
                usernameInputObj.text = userNameToEdit;

                if (PlayerPrefs.HasKey(ppStrPassword))
                {
                    passwordToEdit = PlayerPrefs.GetString(ppStrPassword);
                    // Only a hash is stored, so the field shows one asterisk per stored character:
                    // a length of 6 gives "******". PlayerPrefs.GetInt returns 0 for a missing
                    // key, which leaves the field empty.
                    int passwordLength = PlayerPrefs.GetInt(ppPasswordLength);
                    string passwordString = string.Empty;
                    for (int i = 0; i < passwordLength; ++i)
                    {
                        passwordString += "*";
                    }

                    passwordInputObj.text = passwordString;
                    // Makes DoLogin send the restored hash rather than hashing the asterisks shown
                    // in the field.
                    storedPassword = true;
                    password = passwordToEdit;
                }
            }
        }

        // Purchace Popup
        if (purchacePopupObj != null)
        {
            // The dismiss listener is added only if the popup has a DismissButton child.
            if (purchacePopupObj.transform.Find("DismissButton") != null)
            {
                Button purchaseDismiss = purchacePopupObj.transform.Find("DismissButton").GetComponent<Button>();
                purchaseDismiss.onClick.AddListener(() => { purchacePopupObj.SetActive(false); });
            }
        }

        // The toggle is set after the fields so it matches the restored state.
        rememberMeObj.isOn = rememberMe;

        // Get the latest version of the app and check for new versions.
        StartCoroutine(MCP.CheckVersion(CheckVersionSuccess, CheckVersionFailed, 0));

        // Setup debug menu change version numbers on the login page
        buildAndCortexVersionText.text = "Build Version: 1.30.029\nCortex Version: 1.0.0.9.1";

        // Debug button
        if (debugButton.GetComponent<Button>() != null)
        {
            // Each of the three build buttons copies the typed cortex version into MCP, switches
            // the build, refreshes the conditional labels, then sets resetDebugButtonColours so
            // the next Update recolours the buttons.
            Button debugButtonScript = debugButton.GetComponent<Button>();
            debugButtonScript.onClick.AddListener(() =>
                {
                    MCP.debugCortexVersion = cortexInputField.text;
                    MCP.SetToAppBuild(MCP.AppBuild.Debug, true);
                    devText.Refresh();
                    stagText.Refresh();
                    buildAndCortexVersionText.text = "Build Version: 1.30.029\nCortex Version: " + MCP.debugCortexVersion;
                    buildAndCortexVersionText.GetComponent<DisableOnCondition>().Refresh();
                    resetDebugButtonColours = true;
                }
            );
        }

        if (stagingButton.GetComponent<Button>() != null)
        {
            // Same steps as the debug button, switching to the Staging build.
            Button stagingButtonScript = stagingButton.GetComponent<Button>();
            stagingButtonScript.onClick.AddListener(() =>
                {
                    MCP.debugCortexVersion = cortexInputField.text;
                    MCP.SetToAppBuild(MCP.AppBuild.Staging, true);
                    devText.Refresh();
                    stagText.Refresh();
                    buildAndCortexVersionText.text = "Build Version: 1.30.029\nCortex Version: " + MCP.debugCortexVersion;
                    buildAndCortexVersionText.GetComponent<DisableOnCondition>().Refresh();
                    resetDebugButtonColours = true;
                }
            );
        }

        if (productionButton.GetComponent<Button>() != null)
        {
            // Same steps as the debug button, switching to the Production build.
            Button productionButtonScript = productionButton.GetComponent<Button>();
            productionButtonScript.onClick.AddListener(() =>
                {
                    MCP.debugCortexVersion = cortexInputField.text;
                    MCP.SetToAppBuild(MCP.AppBuild.Production, true);
                    devText.Refresh();
                    stagText.Refresh();
                    buildAndCortexVersionText.text = "Build Version: 1.30.029\nCortex Version: " + MCP.debugCortexVersion;
                    buildAndCortexVersionText.GetComponent<DisableOnCondition>().Refresh();
                    resetDebugButtonColours = true;
                }
            );
        }

        //setup ErrorMessages connection problem object
        Transform backing = loginProblemPopupObj.transform.Find("Background");
        backing.Find("Title").GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup01_title");

        //setup login problem popup : make backbutton inactive
        backing.Find("LeaveButton").gameObject.SetActive(false);
        //setup login problem popup : set next button text
        backing.Find("NextButton").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup01_button01");

        // Sets the login button to match the restored fields and the connection state before the
        // first frame.
        CheckIfLoginButtonIsActive();
    }

    /// <summary>
    /// Called from MCP's error popup; passing 0 starts a fresh round of up to maxRetryNumber
    /// retries.
    /// </summary>
    void RetryCheckVersion()
    {
        CheckVersionFailed(0);
    }

    /// <summary>
    /// Passes its count straight back to MCP.CheckVersion; with maxRetryNumber 5, a count of 6
    /// opens the error popup instead.
    /// </summary>
    void CheckVersionFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryCheckVersion, localCanvas);
        }
        else
        {
            // Get the latest version of the app and check for new versions.
            StartCoroutine(MCP.CheckVersion(CheckVersionSuccess, CheckVersionFailed, _retryNumber));
        }
    }

    void CheckVersionSuccess()
    {
        // Without a connection, the connection popup opens, and its dismiss action quits the app.
        if (MCP.foundConnection)
        {
            noConnectivity = false;
        }
        else
        {
            noConnectivity = true;
            connectionProblemPopupObj.SetActive(true);
        }

        // Show out-of-date message
        if (MCP.cortexVersion == null)
        {
            //if debug and user already logged in skip 
            if (MCP.isDebug && MCP.userInfo == null)
            {
            }
            else
            {
                noConnectivity = true;
                connectionProblemPopupObj.SetActive(true);
            }
        }
        else if (MCP.cortexVersion == "0" || MCP.cortexVersion == "2")
        {
            if (MCP.foundConnection)
            {
                Debug.LogWarning("THERE IS A NEW VERSION OF ZING PERFORMANCE AVAILABLE");
                outOfDate = true;

                if (MCP.cortexVersion == "2")
                {
                    Transform backing = outOfDateProblemPopupObj.transform.Find("Background");
                    backing.Find("Description").GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup07_body02");
                    backing.Find("LeaveButton").gameObject.SetActive(true);
                }
                else
                {
                    Transform backing = outOfDateProblemPopupObj.transform.Find("Background");
                    backing.Find("Description").GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup07_body");
                }

                outOfDateProblemPopupObj.SetActive(true);
                
            }
        }
    }

    /// <summary>
    /// Runs every frame from Update: the button is enabled only when both fields hold text and
    /// MCP.foundConnection is true.
    /// </summary>
    public void CheckIfLoginButtonIsActive()
    {
        bool canClickLoginButton = true;
        if (usernameInputObj.text == null || passwordInputObj.text == null)
            canClickLoginButton = false;
        else if (usernameInputObj.text == string.Empty || passwordInputObj.text == string.Empty)
            canClickLoginButton = false;
        if (!MCP.foundConnection)
            canClickLoginButton = false;
        loginButton.interactable = (canClickLoginButton);
    }

    /// <summary>
    /// Copies the UI state into fields; DebugLogin skips this so its own values are kept.
    /// </summary>
    private void GetLoginDetails()
    {
        userNameToEdit = usernameInputObj.text;
        passwordToEdit = passwordInputObj.text;
        rememberMe = rememberMeObj.isOn;
    }

    public void OnRememberMeClicked()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
    }

    /// <summary>
    /// Saves or clears the remembered credentials before the login result is known, then starts
    /// DoLogin.
    /// </summary>
    public void LoginClicked(bool useInputFields = true)
    {
        // Debug logins don't read the input fields
        if (useInputFields == true)
        {
            GetLoginDetails();
        }
        
        enterKeyPressed = false;
        loginProblem = false;
        loginClicked = true;
        incorrectUsernameOrPasswordObj.SetActive(false);

        if (rememberMe)
        {
            PlayerPrefs.SetInt(ppStrRememberMe, 1);

            PlayerPrefs.SetString(ppStrUserName, userNameToEdit);

            // Hashes and stores only a newly typed password: Md5Sum of the text plus
            // MCP.secretKey, along with its length for the asterisk display. A restored hash is
            // left as stored.
            if (storedPassword == false)
            {
                PlayerPrefs.SetString(ppStrPassword, MCP.Md5Sum(passwordToEdit + MCP.secretKey));
                PlayerPrefs.SetInt(ppPasswordLength, passwordToEdit.Length);
            }
        }
        else
        {
            // Keys stay present but hold empty values; Start checks RememberMe first, so nothing
            // is restored.
            PlayerPrefs.SetInt(ppStrRememberMe, 0);

            PlayerPrefs.SetString(ppStrUserName, string.Empty);
            PlayerPrefs.SetString(ppStrPassword, string.Empty);
        }

        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);

        // Cleared so Update does not act on a previous attempt's completion until the new chain
        // ends.
        hasFinishedAllCoroutines = false;

        //validate login            
        DoLogin();
    }

    /// <summary>
    /// Shows the logging-in popup, then resets shared state through ResetLoginProblem, which also
    /// nulls MCP.userInfo and clears the loginClicked flag that LoginClicked just set; loginClicked
    /// stays false until the chain's last step sets it again.
    /// </summary>
    void DoLogin()
    {
        loggingInPopupObj.SetActive(true);
        incorrectUsernameOrPasswordObj.SetActive(false);

        ResetLoginProblem();

        if (onboardingSkipLoginCheck)
        {
            StartCoroutine(MCP.GetMemberProfile(GetMemberProfileSuccess, GetMemberProfileFailed, 0));
        }
        else
        {
            isLoggingIn = true;

            if (storedPassword)
            {
                // Sends either the restored hash or a fresh hash of the typed text plus
                // MCP.secretKey; networkError makes the same choice on each retry.
                StartCoroutine(MCP.CheckLogin(LoginSuccess, LoginFailed, networkError, userNameToEdit, password, 0));
                MCP.Log("LOGGED USERNAME [PLAYER PREF HASH]: " + userNameToEdit);
            }
            else
            {
                StartCoroutine(MCP.CheckLogin(LoginSuccess, LoginFailed, networkError, userNameToEdit, MCP.Md5Sum(passwordToEdit + MCP.secretKey), 0));
                MCP.Log("LOGGED USERNAME: " + userNameToEdit);
            }
        }
    }

    void RetryGetMemberProfile()
    {
        GetMemberProfileFailed(0);
    }

    /// <summary>
    /// Same retry pattern as CheckVersionFailed, for the member profile request.
    /// </summary>
    void GetMemberProfileFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryGetMemberProfile, localCanvas);
        }
        else
        {
            StartCoroutine(MCP.GetMemberProfile(GetMemberProfileSuccess, GetMemberProfileFailed, _retryNumber));
        }
    }

    /// <summary>
    /// A successful profile fetch leads to prefs, then EULA state, last game login, course info and
    /// days on course, each with its own retry handler.
    /// </summary>
    void GetMemberProfileSuccess()
    {
        StartCoroutine(MCP.GetMemberPrefs(GetMemberPrefsSuccess, GetMemberPrefsFailed, 0));
    }

    void RetryGetMemberPrefs()
    {
        GetMemberPrefsFailed(0);
    }

    void GetMemberPrefsFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryGetMemberPrefs, localCanvas);
        }
        else
        {
            StartCoroutine(MCP.GetMemberPrefs(GetMemberPrefsSuccess, GetMemberPrefsFailed, _retryNumber));
        }
    }

    void GetMemberPrefsSuccess()
    {
        StartCoroutine(MCP.GetGameEULAState(GetGameEULAStateSuccess, GetGameEULAStateFailed, 0));
    }

    /// <summary>
    /// Copies MCP.appType into the profile's themeIndex before fetching course info.
    /// </summary>
    void UpdateLastGameLoginSuccess()
    {
        MCP.userInfo.memberProfile.themeIndex = MCP.appType;
        StartCoroutine(MCP.GetCourseInfo(GetCourseInfoSuccess, GetCourseInfoFailed, 0));
    }

    void RetryGetDaysOnCourse()
    {
        GetDaysOnCourseFailed(0);
    }

    void GetDaysOnCourseFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryGetDaysOnCourse, localCanvas);
        }
        else
        {
            StartCoroutine(MCP.GetDaysOnCourse(GetDaysOnCourseSuccess, GetDaysOnCourseFailed, _retryNumber));
        }
    }

    /// <summary>
    /// Records the last login without waiting for a result, then checks whether the user is still
    /// within the course. int.Parse throws a FormatException on a non-numeric duration.
    /// </summary>
    void GetDaysOnCourseSuccess()
    {
        // Update the last login field on the server
        StartCoroutine(MCP.UpdateLastLogin());

        // Check if we are currently within the course duration for the user
        if (MCP.daysOnCourse <= int.Parse(MCP.userInfo.currentCourseInfo.duration) || MCP.userInfo.currentCourseInfo.duration == "0")
        {
            // Check if the user has done their sessions for the day
            CheckIfSessionComplete();
        }
        else
        {
            // Ends the chain without a session check; BuildSpecific_LoadNextScene later finds days
            // over duration and shows the course-over popup.
            isLoggingIn = false;
            loginClicked = true;
            hasFinishedAllCoroutines = true;
        }
    }
    
    /// <summary>
    /// In debug builds, turning the skip toggle on bypasses the check; in other builds it always
    /// runs.
    /// </summary>
    void CheckIfSessionComplete()
    {
        bool skipSessionToggle = true;
        if (MCP.isDebug)
        {
            skipSessionToggle = !skipSessionCheckToggle.isOn;
        }

        // Example: product_guid "1" with todaysExerciseCount 1 fails with "noSession"; a count of
        // 2 passes, and product_guid "4" always passes.
        if(skipSessionToggle && MCP.userInfo.currentCourseInfo.product_guid != "4" && MCP.userInfo.memberProfile.todaysExerciseCount < 2) 
        {
            // Return a sessions not complete message display    
            MCP.userInfo.loginSuccess = "noSession";

            MCP.loginSuccess = false;
            LoginFailed();
        }
        // The chain-end flags are set even after a failure; because MCP.loginSuccess is false,
        // Update still does not load a scene unless onboardingSkipLoginCheck is set.
        isLoggingIn = false;
        loginClicked = true;
        hasFinishedAllCoroutines = true;
    }



    // - - - - - - - - - - - - - - - - - - - - - - - - - - - - //
    // - - - - - - - - - - - - - - - - - - - - - - - - - - - - //
    // - - - - - - - - - - - - - - - - - - - - - - - - - - - - //
    
    public void RetryGetCourseInfo()
    {
        // Public retry entry that restarts the course info request at count 0.
        GetCourseInfoFailed(0);
    }

    public void GetCourseInfoFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryGetCourseInfo, localCanvas);
        }
        else
        {
            StartCoroutine(MCP.GetCourseInfo(GetCourseInfoSuccess, GetCourseInfoFailed, _retryNumber));
        }
    }

    /// <summary>
    /// Chains straight into the days-on-course request, which needs the course data stored by this
    /// step.
    /// </summary>
    public void GetCourseInfoSuccess()
    {
        // Get the days on course data immediately after the course information is retrieved
        StartCoroutine(MCP.GetDaysOnCourse(GetDaysOnCourseSuccess, GetDaysOnCourseFailed, 0));
    }

    /// <summary>
    /// Hides the incompatible-login popup and runs a normal login from the fields; forceLogin then
    /// lets the scene load even when MCP.courseWindowValid is false.
    /// </summary>
    public void ForceLogin()
    {
        // To get through incompatible login
        MCP.Log("FORCE LOGIN");
        incompatibleLogingPopupObj.SetActive(false);
        forceLogin = true;
        LoginClicked(true);
    }

    // Send user to browser to download latest build, after pressing next button on login problem popup
    public void GoToDownloadsPage()
    {
        // The link id is "updateAppURL" followed by MCP.appType, so each app type has its own
        // page; the app quits after opening it.
        string downloadsURL = MCP.GetAppLinkByID("updateAppURL" + MCP.appType);
        Application.OpenURL(downloadsURL);
        Application.Quit();
    }
    
    /// <summary>
    /// Handles a rejected login, as opposed to networkError's transport failure. A null userInfo
    /// shows the incorrect-credentials message; "notAppType" and "noSession" show the problem
    /// popup. For any other reason, LoginProblem sets the popup text on a later frame.
    /// </summary>
    void LoginFailed()
    {
        // Show a popup if login not successful
        if(MCP.userInfo != null)
        {
            if (MCP.userInfo.loginSuccess == "notAppType")
            {
                MCP.Log("Login Failed ( Wrong app type )");
                loggingInPopupObj.SetActive(false);
                incorrectUsernameOrPasswordObj.SetActive(false);
                loginProblemPopupObj.SetActive(true);
            }

            if (MCP.userInfo.loginSuccess == "noSession")
            {
                loggingInPopupObj.SetActive(false);
                incorrectUsernameOrPasswordObj.SetActive(false);
                loginProblemPopupObj.SetActive(true);
            }
        }
        else
        {
            loggingInPopupObj.SetActive(false);
            loginProblemPopupObj.SetActive(false);
            incorrectUsernameOrPasswordObj.SetActive(true);
        }

        // loginProblem makes LoginProblem in Update fill in the popup, and clearing isLoggingIn
        // lets the enter key start a new attempt.
        loginProblem = true;
        isLoggingIn = false;
    }

    void RetryCheckLogin()
    {
        networkError(0);
    }

    /// <summary>
    /// Retry path for network failures of CheckLogin; it repeats DoLogin's choice of restored or
    /// freshly hashed password with the next count.
    /// </summary>
    void networkError(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryCheckLogin, localCanvas);
        }
        else
        {
            if (storedPassword)
            {
                StartCoroutine(MCP.CheckLogin(LoginSuccess, LoginFailed, networkError, userNameToEdit, password, _retryNumber));
                MCP.Log("LOGGED USERNAME [PLAYER PREF HASH]: " + userNameToEdit);
            }
            else
            {
                StartCoroutine(MCP.CheckLogin(LoginSuccess, LoginFailed, networkError, userNameToEdit, MCP.Md5Sum(passwordToEdit + MCP.secretKey), _retryNumber));
                MCP.Log("LOGGED USERNAME: " + userNameToEdit);
            }
        }
    }

    /// <summary>
    /// For paid users, compares the course start with today's midnight. Example: a start tomorrow
    /// has more ticks than today and shows the purchase popup; a start of today is equal and
    /// passes.
    /// </summary>
    void LoginSuccess()
    {
        StartCoroutine(ZingUpUtility.Init());
        if (MCP.userInfo != null)
        {
            if (MCP.userInfo.hasPaid == "1")
            {
                DateTime start = DateTime.Now.Date;
                MCP.Log("Course start date: " + MCP.userInfo.courseStart);
                if (MCP.userInfo.courseStart.Ticks > start.Ticks)
                {
                    Debug.LogWarning("Course not started yet");
                    purchacePopupObj.SetActive(true);
                    loggingInPopupObj.SetActive(false);
                    isLoggingIn = false;
                    // The chain still continues to GetMemberProfile below, so user data loads, but
                    // Update will not load a scene unless forceLogin is set.
                    MCP.courseWindowValid = false;
                }
                else
                {
                    MCP.courseWindowValid = true;
                }
            }
            else // Allow free version users
            {
                MCP.courseWindowValid = true;
            }
        }

        StartCoroutine(MCP.GetMemberProfile(GetMemberProfileSuccess, GetMemberProfileFailed, 0));
    }

    void RetryGetGameEULAState()
    {
        GetGameEULAStateFailed(0);
    }

    void GetGameEULAStateSuccess(string data)
    {
        // Expects data such as "1,0": each part equal to "1" means agreed, so this example gives
        // the EULA agreed and the disclaimer not agreed. Data with fewer than two parts throws
        // IndexOutOfRangeException.
        string[] agreements = data.Split(new char[] { ',' });
        MCP.userInfo.eulaAgreedGame = (agreements[0] == "1");
        MCP.userInfo.disclaimerAgreedGame = (agreements[1] == "1");

        // Set the value in the user framework
        StartCoroutine(MCP.UpdateLastGameLogin(UpdateLastGameLoginSuccess, UpdateLastGameLoginFailed, 0));
    }

    void GetGameEULAStateFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryGetGameEULAState, localCanvas);
        }
        else
        {
            StartCoroutine(MCP.GetGameEULAState(GetGameEULAStateSuccess, GetGameEULAStateFailed, _retryNumber));
        }
    }

    void RetryUpdateLastGameLogin()
    {
        UpdateLastGameLoginFailed(0);
    }

    void UpdateLastGameLoginFailed(int _retryNumber)
    {
        if (_retryNumber > maxRetryNumber)
        {
            MCP.CreateErrorPopup(RetryUpdateLastGameLogin, localCanvas);
        }
        else
        {
            StartCoroutine(MCP.UpdateLastGameLogin(UpdateLastGameLoginSuccess, UpdateLastGameLoginFailed, _retryNumber));
        }
    }

    /// <summary>
    /// Opens the per-app-type reset page only when connected, up to date and a cortex version is
    /// known.
    /// </summary>
    public void ResetPassword()
    {
        if (noConnectivity == false && outOfDate == false && MCP.cortexVersion != null)
        {
            Application.OpenURL(MCP.GetAppLinkByID("resetPasswordURL" + MCP.appType));
        }
    }

    // Download page popup
    public void UpdateApp()
    {
        // Clears the progress bar, label and buttons before a new download so nothing from an
        // earlier attempt stays visible.
        Transform progressBarTransform = outOfDateProblemPopupObj.transform.Find("Background");

        progress = 0.0f;
        progressBarTransform.Find("Progress").localScale = new Vector3(progress, 1.0f, 1.0f);
        
        closedAfterSuccessfulDownload = false;
        progressBarTransform.Find("ProgressPercentage").GetComponent<TextMeshProUGUI>().text = string.Empty;
        
        progressBarTransform.Find("LeaveButton").gameObject.SetActive(false);
        progressBarTransform.Find("NextButton").gameObject.SetActive(false);

        errorLog = string.Empty;

        MCP.Log("Login_Screen::UpdateApp() called", 1);

        MCP.Log("ATTEMPTING TO DOWNLOAD WINDOWS INSTALLER", 1);

        // When GetAppLinkByID returns "NOT_SET_YET", the app opens the update page in the browser
        // and quits instead of downloading.
        if (MCP.GetAppLinkByID("gamesWithZingInstallerLinkURL") != "NOT_SET_YET")
        {
            Uri downloadUrl = new Uri(MCP.GetAppLinkByID("gamesWithZingInstallerLinkURL"));
            // The path goes up from the Documents folder into the sibling Downloads folder.
            filename = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/../Downloads/GamesWithZing.exe";

            MCP.Log("GAMES WINDOWS INSTALLER LOCATION: " + filename, 1);

            // A leftover file from an earlier run is removed first.
            if (System.IO.File.Exists(filename))
            {
                System.IO.File.Delete(filename);
            }

            noProgressTimer = 0;

            installerDownloadStarted = false;
            progressBarTransform.Find("CancelButton").GetComponent<Button>().interactable = true;

            // The handlers are attached after the download starts; they only write progress,
            // noProgressTimer, errorLog and closedAfterSuccessfulDownload, which Update applies to
            // the UI.
            wc = new WebClient();
            wc.DownloadFileAsync(downloadUrl, filename);

            wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(WindowsInstallerDownloadProgress);
            wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(WindowsInstallerDownloadFinished);
        }
        else
        {
            Application.OpenURL(MCP.GetAppLinkByID("updateGamesAppURL1"));
            Application.Quit();
        }
    }
    
    /// <summary>
    /// Maps ProgressPercentage from 0..100 to 0..1: 45 becomes 0.45. Each event also resets the
    /// stall timer.
    /// </summary>
    public void WindowsInstallerDownloadProgress(object sender, DownloadProgressChangedEventArgs e)
    {
        if (installerDownloadStarted == false)
        {
            installerDownloadStarted = true;
        }
            
        float progressValue = Mathf.Clamp(e.ProgressPercentage / 100.0f, 0.0f, 1.0f);
        progress = progressValue;

        noProgressTimer = 0;
    }

    /// <summary>
    /// Runs the installer only when there is no error, no cancel and progress reached 1, then flags
    /// Update to quit. An error zeroes progress and stores its text for Update; a cancel is left
    /// for DeleteAfterCancel to handle.
    /// </summary>
    public void WindowsInstallerDownloadFinished(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        if (e.Error == null)
        {
            if (e.Cancelled == false)
            {
                if (progress >= 1.0f)
                {
                    System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo(filename);
                    proc.UseShellExecute = false;
                    System.Diagnostics.Process.Start(proc);

                    closedAfterSuccessfulDownload = true;
                }
            }
        }
        else
        {
            progress = 0;

            errorLog = e.Error.Message + " " + e.Error.StackTrace;
        }
    }

    /// <summary>
    /// Same mapping as the Windows progress handler: 0..100 becomes 0..1, and the stall timer
    /// resets.
    /// </summary>
    public void MacInstallerDownloadProgress(object sender, DownloadProgressChangedEventArgs e)
    {
        if (installerDownloadStarted == false)
        {
            installerDownloadStarted = true;
        }

        float progressValue = Mathf.Clamp(e.ProgressPercentage / 100.0f, 0.0f, 1.0f);
        progress = progressValue;

        noProgressTimer = 0;
    }

    /// <summary>
    /// On a complete download, runs a bash command that detaches any mounted installer volume,
    /// mounts the downloaded dmg from ~/Downloads, removes the installed bundle's Contents under
    /// /Applications, copies the new bundle in and detaches again. WaitForExit blocks until the
    /// command ends. Unlike the Windows handler, it sets neither closedAfterSuccessfulDownload nor
    /// errorLog.
    /// </summary>
    public void MacInstallerDownloadFinished(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
    {
        if (e.Error == null)
        {
            if (e.Cancelled == false)
            {
                if (progress >= 1.0f)
                {
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();

                    proc.StartInfo.FileName = "/bin/bash";
                    proc.StartInfo.Arguments = "-c \"cd ~;hdiutil detach /Volumes/Games\\ withZing\\ Installer;hdiutil attach Downloads/GamesWithZing.dmg;rm -rf /Applications/GamesWithZing.app/Contents;cp -fR /Volumes/Games\\ withZing\\ Installer/GamesWithZing.app /Applications;hdiutil detach /Volumes/Games\\ withZing\\ Installer;\"";

                    proc.StartInfo.RedirectStandardError = true;
                    proc.StartInfo.RedirectStandardOutput = true;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.UseShellExecute = false;

                    proc.Start();
                    proc.WaitForExit();
                }
            }

        }
        else
        {
            progress = 0;
        }
    }

    /// <summary>
    /// Logs, then quits the application.
    /// </summary>
    public void Quit()
    {
        MCP.Log("Quitting Zing Performance App", 1);
        Application.Quit();
    }

    /// <summary>
    /// Puts both icons back on their baselines and replaces line breaks in both fields with spaces:
    /// "abc\n" becomes "abc ".
    /// </summary>
    public void ResetBounce()
    {
        // put the login icon back into the user/password boxes

        Vector3 tempPos = usernameIcon.localPosition;
        tempPos.y = usernameIconStartYPos;
        usernameIcon.localPosition = tempPos;

        tempPos = passwordIcon.localPosition;
        tempPos.y = passwordIconStartYPos;
        passwordIcon.localPosition = tempPos;

        // Handle the input field text edit weirdness
        usernameInputObj.text = usernameInputObj.text.Replace('\n', ' ').Replace('\r', ' ');
        passwordInputObj.text = passwordInputObj.text.Replace('\n', ' ').Replace('\r', ' ');
    }

    /// <summary>
    /// Only the focused field's icon bounces. The absolute sine keeps it at or above its baseline:
    /// Time.time 0.26 gives sin(1.56), about 1, so a 4-unit lift.
    /// </summary>
    void BounceLoginIcons()
    {
        Vector3 tempPos = usernameIcon.localPosition;
        if (usernameInputObj.isFocused)
        {
            tempPos.y = usernameIconStartYPos + Mathf.Abs(maxBounceHeight * Mathf.Sin(Time.time * bounceSpeed));
        }
        else
        {
            tempPos.y = usernameIconStartYPos;
        }

        usernameIcon.localPosition = tempPos;

        tempPos = passwordIcon.localPosition;
        if (passwordInputObj.isFocused)
        {
            tempPos.y = passwordIconStartYPos + Mathf.Abs(maxBounceHeight * Mathf.Sin(Time.time * bounceSpeed));
        }
        else
        {
            tempPos.y = passwordIconStartYPos;
        }

        passwordIcon.localPosition = tempPos;
    }

    /// <summary>
    /// Steps run in order each frame: focus handling, scene-load check, timeout, resolving
    /// loginProblem, then LoginProblem, download display and button colours.
    /// </summary>
    void Update()
    {
        //bounce login icons in and out of view
        BounceLoginIcons();

        // Manual fix to tab between the username and password fields
        if (UnityEngine.Input.GetKeyDown(KeyCode.Tab))
        {
            if (usernameInputObj.isFocused)
            {
                passwordInputObj.ActivateInputField();
            }
            else if (passwordInputObj.GetComponent<TMP_InputField>().isFocused)
            {
                usernameInputObj.ActivateInputField();
            }
        }

        // Let the user login when in a state that is valid
        if (storedPassword)
        {
            if (usernameInputObj.isFocused || passwordInputObj.isFocused)
            {
                passwordInputObj.text = string.Empty;
                usernameInputObj.text = string.Empty;
                password = string.Empty;
                userNameToEdit = string.Empty;
                passwordToEdit = string.Empty;
                PlayerPrefs.SetString(ppStrRememberMe, "0");
                PlayerPrefs.SetString(ppStrPassword, string.Empty);
                PlayerPrefs.SetString(ppStrUserName, string.Empty);
                rememberMeObj.isOn = false;
                rememberMe = false;
                storedPassword = false;

                loginButton.interactable = false;
            }
        }

        // A scene loads only after the chain has finished, with a login success or onboarding
        // mode, and with a valid course window or a forced login.
        if (hasFinishedAllCoroutines)
        {
            if (MCP.loginSuccess || onboardingSkipLoginCheck)
            {
                if (MCP.courseWindowValid || forceLogin)
                {
                    // If we are doing an onboarding login
                    if (onboardingSkipLoginCheck)
                    {
                        // We check the login success because the last thing
                        // we set is the member profile
                        if (MCP.userInfo.memberProfile != null)
                        {
                            //if onboarding complete
                            if (int.Parse(MCP.userInfo.memberProfile.tutorialStep) > 0)
                            {
                                if (loginClicked && !isLoggingIn && !levelLoading)
                                {
                                    // levelLoading is set before the coroutine starts so later
                                    // frames skip this branch; clearing isInit makes a later visit
                                    // to this screen run Init again.
                                    levelLoading = true;
                                    ZingUpUtility.isInit = false;
                                    StartCoroutine(BuildSpecific_LoadNextScene());
                                }
                            }
                            else
                            {
                                loginProblem = true;
                                onboardingSkipLoginCheck = false;

                                loginProblemPopupObj.transform.Find("Background").Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup01_title");
                                loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup02_body");
                                loginProblemPopupObj.SetActive(true);
                                incorrectUsernameOrPasswordObj.SetActive(false);
                                loggingInPopupObj.SetActive(false);

                                SetButtonFunction(new UnityEngine.Events.UnityAction(ResetLoginProblem));
                            }
                        }
                    }
                    else if (loginClicked && !isLoggingIn && !loginProblem && !levelLoading)
                    {
                        levelLoading = true;
                        ZingUpUtility.isInit = false;
                        StartCoroutine(BuildSpecific_LoadNextScene());
                    }
                }
            }
        }

        //Reset username and password to correct credentials
        if (passwordToEdit.CompareTo(password) == 1 || passwordToEdit == string.Empty)
        {
            if (storedPassword)
            {
                storedPassword = false;
            }
        }

        // A carriage return as the first character of inputString counts as enter; clearing
        // loginProblem lets enter start a new attempt right after a failure.
        if( UnityEngine.Input.inputString.Length > 0 && UnityEngine.Input.inputString[0] == '\r')   // Android only fix for enter key
        {
            enterKeyPressed = true;
            loginProblem = false;
        }

        // Enter starts a login only when there is a connection, the build is up to date, no
        // problem is pending and no attempt is running.
        if ((enterKeyPressed == true) && (noConnectivity == false) && (outOfDate == false) && (loginProblem == false) && (isLoggingIn == false))
        {
            LoginClicked();
        }

        // While a clicked login has not completed, the timer counts up; after 120 seconds the
        // connection popup reopens every frame, except in debug builds with no user loaded.
        if (loginClicked == true && !MCP.loginCompleted)
        {
            if (timeout > timeoutLimit)
            {
                //if debug and user already logged in skip 
                if (MCP.isDebug && MCP.userInfo == null)
                {

                }
                else
                {
                    noConnectivity = true;
                    connectionProblemPopupObj.SetActive(true);
                }
            }
            else
            {
                timeout += Time.deltaTime;
            }
        }

        // Turns MCP's result into loginProblem; success is checked second, so it wins when both
        // apply.
        if (loginClicked && MCP.loginCompleted && !MCP.loginSuccess)
        {
            loginProblem = true;
        }

        if(MCP.loginSuccess)
        {
            loginProblem = false;
        }

        // Rechecked every frame so the button follows typing and connection changes.
        CheckIfLoginButtonIsActive();

        LoginProblem();


        // Update out of date popup
        if (outOfDateProblemPopupObj.activeInHierarchy)
        {
            if (installerDownloadStarted)
            {
                noProgressTimer += Time.deltaTime;

                // Example: once started, 60 seconds without a progress event cancels the download
                // as a dropped connection, which shows DeleteAfterCancel's error01 text.
                if (noProgressTimer > 60.0f)
                {
                    noProgressTimer = 0;

                    CancelWindowsDownload(true);
                }
            }

            Transform progressBarTransform = outOfDateProblemPopupObj.transform.Find("Background");

            // A positive progress value drives the bar and label: the "@" in the localized text
            // becomes progress * 100, so 0.5 shows "50".
            if (progress > 0.0f)
            {

                progressBarTransform.Find("Progress").localScale = new Vector3(progress, 1.0f, 1.0f);
                progressBarTransform.Find("CancelButton").gameObject.SetActive(true);

                progressBarTransform.Find("ProgressPercentage").gameObject.SetActive(true);
                progressBarTransform.Find("ProgressPercentage").GetComponent<TextMeshProUGUI>().text = MCP.Text("login_windowsinstallerdownload_progress").Replace("@", (progress * 100.0f).ToString());

                // From 97% on, the cancel button is hidden.
                if (progress >= 0.97f)
                {
                    progressBarTransform.Find("CancelButton").gameObject.SetActive(false);
                }

                // After the finished callback launches the installer, the bar and label are
                // cleared and the app quits.
                if (closedAfterSuccessfulDownload)
                {
                    MCP.Log("STARTING INSTALLER PROCESS", 1);
                    progress = 0;
                    closedAfterSuccessfulDownload = false;

                    progressBarTransform.Find("Progress").localScale = new Vector3(progress, 1.0f, 1.0f);
                    progressBarTransform.Find("CancelButton").gameObject.SetActive(false);

                    progressBarTransform.Find("ProgressPercentage").gameObject.SetActive(false);
                    progressBarTransform.Find("ProgressPercentage").GetComponent<TextMeshProUGUI>().text = string.Empty;
                    
                    Application.Quit();
                }
            }
            else    // error inside
            {
                progressBarTransform.Find("Progress").localScale = new Vector3(0.0f, 1.0f, 1.0f);
                progressBarTransform.Find("CancelButton").gameObject.SetActive(false);

                if (errorLog != string.Empty)
                {
                    // Set execpetion on end - we log it, but don't show it to the user, in case of an unexpected connection drop
                    if (errorLog.Contains("CANCELLED") == false)
                    {
                        MCP.Log("ERROR CAPTURED DOWNLOADING WINDOWS INSTALLER: " + errorLog, 1);
                        errorLog = MCP.Text("login_windowsinstallerdownload_error02");
                    }

                    progressBarTransform.Find("ProgressPercentage").gameObject.SetActive(true);
                    progressBarTransform.Find("ProgressPercentage").GetComponent<TextMeshProUGUI>().text = errorLog;
                    progressBarTransform.Find("NextButton").gameObject.SetActive(true);

                    // As in CheckVersionSuccess, LeaveButton appears only for cortex version "2".
                    if (MCP.cortexVersion == "2")
                    {
                        progressBarTransform.Find("LeaveButton").gameObject.SetActive(true);
                    }

                    errorLog = string.Empty;
                    // Dropping the client means a later cancel does nothing until UpdateApp
                    // creates a new one.
                    wc = null;
                    installerDownloadStarted = false;
                }
            }
        }

        // The selected build's button turns white and the others red; the cortex field then shows
        // the stored debug version, once per request.
        if (resetDebugButtonColours)
        {
            if (MCP.GetAppBuild() == MCP.AppBuild.Debug)
            {
                debugButton.GetComponent<Image>().color = Color.white;
                stagingButton.GetComponent<Image>().color = Color.red;
                productionButton.GetComponent<Image>().color = Color.red;
            }
            else if (MCP.GetAppBuild() == MCP.AppBuild.Staging)
            {
                debugButton.GetComponent<Image>().color = Color.red;
                stagingButton.GetComponent<Image>().color = Color.white;
                productionButton.GetComponent<Image>().color = Color.red;
            }
            else if (MCP.GetAppBuild() == MCP.AppBuild.Production)
            {
                debugButton.GetComponent<Image>().color = Color.red;
                stagingButton.GetComponent<Image>().color = Color.red;
                productionButton.GetComponent<Image>().color = Color.white;
            }

            cortexInputField.text = MCP.debugCortexVersion;
            resetDebugButtonColours = false;
        }
    }

    /// <summary>
    /// Disables the cancel button so the cancel cannot be sent twice, asks WebClient to cancel,
    /// then deletes the file after a delay.
    /// </summary>
    public void CancelWindowsDownload(bool dropConnectionError)
    {
        if (wc != null)
        {
            outOfDateProblemPopupObj.transform.Find("Background").Find("CancelButton").GetComponent<Button>().interactable = false;
            wc.CancelAsync();

            StartCoroutine(DeleteAfterCancel(dropConnectionError));
        }
    }

    /// <summary>
    /// Waits 3 seconds before deleting the file, then sets errorLog and zeroes progress so the
    /// error branch in Update shows the message. A stall-triggered cancel uses error01; a user
    /// cancel uses the cancelled text.
    /// </summary>
    IEnumerator DeleteAfterCancel(bool dropConnectionError)
    {
        yield return new WaitForSeconds(3.0f);

        System.IO.File.Delete(filename);

        if (dropConnectionError)
        {
            MCP.Log("CANCELLED DOWNLOAD DUE TO DROP IN CONNECTION", 1);
            errorLog = MCP.Text("login_windowsinstallerdownload_error01");
        }
        else
        {
            MCP.Log("CANCELLED DOWNLOAD", 1);
            errorLog = MCP.Text("login_windowsinstallerdownload_cancelled");
        }

        progress = 0;
    }

    /// <summary>
    /// Dismissing the connection popup quits the app.
    /// </summary>
    public void DismissConnectionProblem()
    {
        // Dismiss exits the program if there is no connection
        Debug.Log("Quitting");
        Application.Quit();
    }

    /// <summary>
    /// Returns to the pre-login state: clears the shared MCP flags and userInfo, the attempt flags
    /// and the timer, restores the problem popup's default title, LeaveButton and NextButton text,
    /// and hides the incorrect-credentials and purchase popups. It is also the Next action for most
    /// problem popups.
    /// </summary>
    public void ResetLoginProblem()
    {
        enterKeyPressed = false;
        MCP.loginSuccess = false;
        MCP.loginCompleted = false;
        MCP.userInfo = null;
        loginClicked = false;
        timeout = 0;
        loginProblem = false;
        levelLoading = false;
        problemPopupEnabled = false;
        loginProblemPopupObj.SetActive(false);

        loginProblemPopupObj.transform.Find("Background").Find("Title").GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup01_title");
        loginProblemPopupObj.transform.Find("Background").Find("LeaveButton").gameObject.SetActive(false);
        loginProblemPopupObj.transform.Find("Background").Find("NextButton").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup01_button01");

        incorrectUsernameOrPasswordObj.SetActive(false);
        purchacePopupObj.SetActive(false);
    }

    /// <summary>
    /// Opens the per-app-type payment page, then resets so the user can log in again afterwards.
    /// </summary>
    public void OpenPortalForPaymentAndReset()
    {
        string portalURL = MCP.GetAppLinkByID("paymentGatewayMainURL" + MCP.appType);
        Application.OpenURL(portalURL);
        ResetLoginProblem();
    }

    public void OpenSupportLink()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        Application.OpenURL(MCP.GetAppLinkByID("supportLink1"));
    }

    /// <summary>
    /// Next action for the "notadult", "notjunior" and "notAppType" popups; it only quits the
    /// application.
    /// </summary>
    private static void DownloadOtherApp()
    {
        Application.Quit();
    }

    /// <summary>
    /// RemoveAllListeners clears listeners added at runtime, so only the newest action runs on
    /// NextButton. A missing popup, child or Button skips the swap silently.
    /// </summary>
    private void SetButtonFunction(UnityEngine.Events.UnityAction func)
    {
        if (loginProblemPopupObj != null)
        {
            if (loginProblemPopupObj.transform.Find("Background") != null && loginProblemPopupObj.transform.Find("Background").Find("NextButton") != null)
            {
                Button nextButton = loginProblemPopupObj.transform.Find("Background").Find("NextButton").gameObject.GetComponent<Button>();
                if (nextButton != null)
                {
                    nextButton.onClick.RemoveAllListeners();
                    nextButton.onClick.AddListener(func);
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame; problemPopupEnabled makes each problem fill the popup only once until
    /// ResetLoginProblem clears it. Known reason strings from userInfo pick the popup's text and
    /// Next action.
    /// </summary>
    void LoginProblem()
    {
        if (loginProblem == true)
        {
            if (MCP.userInfo != null)
            {
                if (!problemPopupEnabled)
                {
                    problemPopupEnabled = true;

                    if (MCP.userInfo.loginSuccess.CompareTo("unverified") == 0)
                    {
                        Debug.Log("Account is unverified");
                        loginProblemPopupObj.transform.Find("Background").Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup01_title");
                        loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup03_label01");
                        loginProblemPopupObj.SetActive(true);
                        incorrectUsernameOrPasswordObj.SetActive(false);
                        loggingInPopupObj.SetActive(false);

                        SetButtonFunction(new UnityEngine.Events.UnityAction(ResetLoginProblem));
                    }
                    else if (MCP.userInfo.loginSuccess.CompareTo("disabled") == 0)
                    {
                        loginProblemPopupObj.transform.Find("Background").Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup01_title");
                        loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup05_label01");
                        loginProblemPopupObj.SetActive(true);
                        incorrectUsernameOrPasswordObj.SetActive(false);
                        loggingInPopupObj.SetActive(false);

                        SetButtonFunction(new UnityEngine.Events.UnityAction(ResetLoginProblem));
                    }
                    else if (MCP.userInfo.loginSuccess.CompareTo("notadult") == 0)
                    {
                        // These two branches use MCP.Text's integer overload for the description
                        // and keep the current title.
                        loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text(11);
                        loginProblemPopupObj.SetActive(true);
                        incorrectUsernameOrPasswordObj.SetActive(false);
                        loggingInPopupObj.SetActive(false);

                        SetButtonFunction(new UnityEngine.Events.UnityAction(DownloadOtherApp));
                    }
                    else if (MCP.userInfo.loginSuccess.CompareTo("notjunior") == 0)
                    {
                        loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text(12);
                        loginProblemPopupObj.SetActive(true);
                        incorrectUsernameOrPasswordObj.SetActive(false);
                        loggingInPopupObj.SetActive(false);

                        SetButtonFunction(new UnityEngine.Events.UnityAction(DownloadOtherApp));
                    }
                    else if (MCP.userInfo.loginSuccess.CompareTo("notAppType") == 0)
                    {
                        // The "notAppType" branch replaces the title as well as the description.
                        string alternateApp = MCP.Text("login_popup06_title");
                        loginProblemPopupObj.transform.Find("Background").Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = alternateApp;
                        loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup06_label01");
                        loginProblemPopupObj.SetActive(true);
                        incorrectUsernameOrPasswordObj.SetActive(false);
                        loggingInPopupObj.SetActive(false);

                        SetButtonFunction(new UnityEngine.Events.UnityAction(DownloadOtherApp));
                    }
                    else if (MCP.userInfo.loginSuccess.CompareTo("noSession") == 0)
                    {
                        loginProblemPopupObj.transform.Find("Background").Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup10_title");
                        loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup10_body01");
                        // "noSession" also replaces NextButton's label; ResetLoginProblem restores
                        // the default label.
                        loginProblemPopupObj.transform.Find("Background").Find("NextButton").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup_button01");
                        loginProblemPopupObj.SetActive(true);
                        incorrectUsernameOrPasswordObj.SetActive(false);
                        loggingInPopupObj.SetActive(false);

                        SetButtonFunction(new UnityEngine.Events.UnityAction(ResetLoginProblem));

                    }
                    else
                    {
                        // An unrecognised reason sets only the description and clears the attempt
                        // flags, including loginProblem, so the next frame does not repeat it.
                        loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text(13);
                        loggingInPopupObj.SetActive(false);

                        problemPopupEnabled = false;
                        loginProblem = false;
                        loginClicked = false;
                        MCP.loginCompleted = false;

                        SetButtonFunction(new UnityEngine.Events.UnityAction(ResetLoginProblem));
                    }
                }
                else if (!problemPopupEnabled)
                {
                    problemPopupEnabled = true;
                    loginProblemPopupObj.SetActive(false);
                    connectionProblemPopupObj.SetActive(false);
                    incorrectUsernameOrPasswordObj.SetActive(true);
                }
            }
            else if (!problemPopupEnabled)
            {
                problemPopupEnabled = true;
                loginProblemPopupObj.SetActive(false);
                connectionProblemPopupObj.SetActive(false);
                incorrectUsernameOrPasswordObj.SetActive(true);
            }
        }
    }

    // The username is passed in for general debug login
    public void DebugLogin( string _username )
    {
        // Sets the name and a fixed literal password, and clears storedPassword so the literal is
        // hashed. LoginClicked(false) keeps these values, and if rememberMe is on the debug name
        // is saved.
        userNameToEdit = _username;
        passwordToEdit = "password";
        storedPassword = false;

        LoginClicked( false ); // No input fields
    }

    private void BuildSpecific_LoginOnStart()
    {

    }

    /// <summary>
    /// Waits for RejigForSKU, then checks in order: EULA, disclaimer, unfinished onboarding, unpaid
    /// or no course, course over, then game agreements. The first failing check shows a popup;
    /// passing them all loads EULA_Screen or Games_Screen. The error log is reached only with no
    /// userInfo, or with neither a valid course window nor a forced login.
    /// </summary>
    IEnumerator BuildSpecific_LoadNextScene()
    {
        // Update config for SKU or user change on every login
        yield return StartCoroutine(ZingUpUtility.RejigForSKU());

        if (MCP.userInfo != null)
        {
            if (MCP.courseWindowValid || forceLogin == true)
            {
                Transform backing = loginProblemPopupObj.transform.Find("Background");

                // Check and agree on the EULA for first use after login
                if (!MCP.userInfo.eulaAgreed)
                {
                    Debug.Log("EULA not agreed");

                    backing.Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup08_title");
                    backing.Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup08_label01");
                    // After a popup branch, levelLoading stays true until its Next action,
                    // ResetLoginProblem, clears it.
                    loginProblemPopupObj.SetActive(true);
                    incorrectUsernameOrPasswordObj.SetActive(false);
                    loggingInPopupObj.SetActive(false);

                    SetButtonFunction(new UnityEngine.Events.UnityAction(ResetLoginProblem));
                }
                else if (!MCP.userInfo.disclaimerAgreed)
                {
                    Debug.Log("Disclaimer not agreed");
                    backing.Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup08_title");
                    backing.Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup08_label01");
                    loginProblemPopupObj.SetActive(true);
                    incorrectUsernameOrPasswordObj.SetActive(false);
                    loggingInPopupObj.SetActive(false);

                    SetButtonFunction(new UnityEngine.Events.UnityAction(ResetLoginProblem));
                }
                else
                {
                    // Check if the user still has onboarding to complete
                    if (MCP.userInfo.memberProfile != null && int.Parse(MCP.userInfo.memberProfile.tutorialStep) > 0
                        && (MCP.userInfo.currentCourseInfo == null || MCP.userInfo.currentCourseInfo.product_guid == "1"))
                    {
                        Debug.Log("Onboarding not complete");
                        backing.Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup08_title");
                        backing.Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup08_label01");
                        loginProblemPopupObj.SetActive(true);
                        incorrectUsernameOrPasswordObj.SetActive(false);
                        loggingInPopupObj.SetActive(false);

                        SetButtonFunction(new UnityEngine.Events.UnityAction(ResetLoginProblem));
                    }
                    else if (MCP.userInfo.hasPaid == "0" || MCP.userInfo.currentCourseInfo == null)
                    {
                        Debug.Log("Not paid");
                        loginProblemPopupObj.transform.Find("Background").Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("onboarding_dashboard_paymentpopover05_title");
                        loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("onboarding_dashboard_paymentpopover05_body");
                        loginProblemPopupObj.transform.Find("Background").Find("NextButton").Find("Text").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("onboarding_dashboard_paymentpopover05_button01");
                        loginProblemPopupObj.transform.Find("Background").Find("LeaveButton").gameObject.SetActive(true);
                        loginProblemPopupObj.SetActive(true);
                        incorrectUsernameOrPasswordObj.SetActive(false);
                        loggingInPopupObj.SetActive(false);

                        // The unpaid branch is the only one here whose Next action opens the
                        // payment portal.
                        SetButtonFunction(new UnityEngine.Events.UnityAction(OpenPortalForPaymentAndReset));
                    }
                    else if (MCP.daysOnCourse > int.Parse(MCP.userInfo.currentCourseInfo.duration) && MCP.userInfo.currentCourseInfo.duration != "0")
                    {
                        Debug.Log("Course over");
                        loginProblemPopupObj.transform.Find("Background").Find("Title").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup09_title");
                        loginProblemPopupObj.transform.Find("Background").Find("Description").gameObject.GetComponent<TextMeshProUGUI>().text = MCP.Text("login_popup09_label01");
                        loginProblemPopupObj.SetActive(true);
                        incorrectUsernameOrPasswordObj.SetActive(false);
                        loggingInPopupObj.SetActive(false);

                        SetButtonFunction(new UnityEngine.Events.UnityAction(ResetLoginProblem));
                    }
                    else if (!MCP.userInfo.eulaAgreedGame || !MCP.userInfo.disclaimerAgreedGame)
                    {
                        MCP.Log("################# LOADING SCENE:  EULA_Screen #################");
                        StartCoroutine(ZingUpUtility.LoadMenu("EULA_Screen", false, true, false, true));
                    }
                    else
                    {
                        StartCoroutine(ZingUpUtility.LoadMenu("Games_Screen", false, true, false, true));
                    }
                }

                yield break;
            }
        }

        Debug.LogError("An error has occured loading next scene");
    }

    void OnDestroy()
    {

    }

    /// <summary>
    /// Cancels a running download on quit, but only when progress is above 0 and a client exists.
    /// </summary>
    void OnApplicationQuit()
    {
        if (progress > 0)
        {
            if (wc != null)
            {
                wc.CancelAsync();
            }
        }
    }

    // Dismiss update app popup
    public void DismissUpdatePopup()
    {
        // Hides the popup without cancelling a download; while it is hidden, Update skips the
        // whole download display, including the quit after a successful install.
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick);
        outOfDateProblemPopupObj.SetActive( false );
    }

    /// <summary>
    /// Interface hooks around scene transitions; both bodies are empty.
    /// </summary>
    public void DoBeforeEnterSceneTransition()
    {
        
    }

    public void DoAfterEnterSceneTransition()
    {
        
    }
}
