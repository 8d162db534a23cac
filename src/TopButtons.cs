/*
 * Builds the top bar's Profile and Games buttons and routes their presses. Start caches both
 * buttons by child name and shows or hides them based on the app type. Update then enables or
 * disables the Games button every frame from the shared MCP user profile. A Games press either
 * loads Games_Screen or, once the course days run past the course duration, shows a payment popup.
 * A coroutine fetches commitment records from the server and keeps them sorted in a private list.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TopButtons : MonoBehaviour
{
    /// <summary>
    /// Filled only by RetrieveCommitmentData, sorted ascending by insightNumber; stays null until
    /// that request succeeds.
    /// </summary>
    private List<CommitmentRecord> commitmentData;
    /// <summary>
    /// Cached on first lookup by child name; either stays null if no child with that name exists,
    /// and every use checks for null.
    /// </summary>
    private GameObject gamesButton, profileButton;
    /// <summary>
    /// Gates all of Update's per-frame tutorial and membership checks; when false, Update does
    /// nothing.
    /// </summary>
    public bool isInit = true;

    // Use this for initialization
    public void Start()
    {
        // The init coroutine is only started, not awaited, so the rest of Start runs before it
        // finishes.
        if (!ZingUpUtility.isInit)
        {
            StartCoroutine(ZingUpUtility.Init());
        }

        if (gamesButton == null)
        {
            if (this.transform.Find("GamesButton") != null)
            {
                gamesButton = this.transform.Find("GamesButton").gameObject;
            }
        }
        if (profileButton == null)
        {
            if (this.transform.Find("ProfileButton") != null)
            {
                profileButton = this.transform.Find("ProfileButton").gameObject;
            }
        }

        if (gamesButton != null && profileButton != null)
        {
            // Throws if appTypeVanity isn't numeric. Types up to 3 hide both buttons; higher types
            // show them 200 units apart, profile at x = -100 and games at x = 100, keeping their y
            // and z.
            if (int.Parse(MCP.appTypeVanity) <= 3)
            {
                gamesButton.SetActive(false);
                profileButton.SetActive(false);
            }
            else
            {
                gamesButton.SetActive(true);
                profileButton.SetActive(true);
                profileButton.transform.localPosition = new Vector3(-100, profileButton.transform.localPosition.y, profileButton.transform.localPosition.z);
                gamesButton.transform.localPosition = new Vector3(100, gamesButton.transform.localPosition.y, gamesButton.transform.localPosition.z);
            }
        }
    }

    /// <summary>
    /// Acts only on buttons Start or Update has already cached. Update may later overwrite the
    /// Games button's interactable state on a following frame.
    /// </summary>
    public void EnableButtons(bool _enabled)
    {
        if (profileButton != null)
        {
            profileButton.GetComponent<Button>().interactable = _enabled;
        }
        if (gamesButton != null)
        {
            gamesButton.GetComponent<Button>().interactable = _enabled;
        }
    }

    // Update is called once per frame
    public void Update()
    {
        if (isInit)
        {
            // Skipped while ZingSessions_Screen is loaded, so that screen's state can't be changed
            // by these checks.
            if (SceneManager.GetSceneByName("ZingSessions_Screen").isLoaded == false && MCP.userInfo != null)
            {
                if (MCP.userInfo.memberProfile != null)
                {
                    // Step "-1" is tested first, so it disables the button even when hasPaid is
                    // "0".
                    if (MCP.userInfo.memberProfile.tutorialStep == "-1")   //disable the games button
                    {
                        if (gamesButton == null)
                        {
                            Transform button = this.transform.Find("GamesButton");
                            if (button != null)
                            {
                                gamesButton = button.gameObject;
                            }
                        }

                        if (gamesButton != null && gamesButton.GetComponent<Button>().interactable == true)
                        {
                            gamesButton.GetComponent<Button>().interactable = false;
                        }
                    }
                    else if (MCP.userInfo.memberProfile.tutorialStep == "0" || MCP.userInfo.hasPaid == "0")    //check membership status
                    {
                        if (gamesButton == null)
                        {
                            Transform button = this.transform.Find("GamesButton");
                            if (button != null)
                            {
                                gamesButton = button.gameObject;
                            }
                        }

                        if (gamesButton != null && gamesButton.GetComponent<Button>().interactable == false)
                        {
                            gamesButton.GetComponent<Button>().interactable = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Public fields only; whatever fills it maps data by these field names.
    /// </summary>
    public class ActivityRecord
    {
        public string timeStamp, sessionNumber, codeID, level, difficulty, rating, zingDay, comment, mentalTask;
    }

    /// <summary>
    /// JsonMapper fills these public fields by name from each JSON object in the server's array.
    /// </summary>
    public class CommitmentRecord
    {
        public int insightNumber;
        public string device, input;
        public int commitment;
        public string insightStartDate, insightEndDate;
    }

    /// <summary>
    /// Both parameter lists of LoadMenu here match those used for Games_Screen, differing only in
    /// the scene name.
    /// </summary>
    public void OnProfileButtonPressed()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0f, false, false);
        StartCoroutine(ZingUpUtility.LoadMenu("Profile_Screen", false, true, false, true, string.Empty));
    }

    /// <summary>
    /// Does nothing unless a profile exists and tutorialStep is "0" or "1"; step "1" goes straight
    /// to the games screen without any duration check.
    /// </summary>
    public void OnGamesButtonPressed()
    {
        if (MCP.userInfo != null && MCP.userInfo.memberProfile != null)
        {
            if (MCP.userInfo.memberProfile.tutorialStep == "0")
            {
                SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0f, false, false);

                // Fallback used when there is no course info or product_guid is "4". If duration
                // is present but not numeric, TryParse sets it to 0, so any positive daysOnCourse
                // leads to the popup.
                int duration = 1000000;
                if (MCP.userInfo.currentCourseInfo != null)
                {
                    if (MCP.userInfo.currentCourseInfo.product_guid != "4")
                    {
                        if (MCP.userInfo.currentCourseInfo.duration != null)
                        {
                            int.TryParse(MCP.userInfo.currentCourseInfo.duration, out duration);
                        }
                    }
                }

                // With course info whose product_guid is "4", this test fails and the else branch
                // loads the games screen with no payment check.
                if (MCP.userInfo.currentCourseInfo == null || MCP.userInfo.currentCourseInfo.product_guid != "4")
                {
                    if (MCP.daysOnCourse > duration)
                    {
                        // Reuses an existing popup, cloned or placed in the scene, and only
                        // re-activates it; its text is set only when it is created here.
                        GameObject popup = GameObject.Find("PleasePayPopup(Clone)");
                        if (popup == null)
                        {
                            popup = GameObject.Find("PleasePayPopup");
                        }
                        if (popup == null)
                        {
                            GameObject canvas = GameObject.Find("Canvas");
                            // The prefab is parented to the object named "Canvas", then stretched
                            // to fill it by zeroing both offsets.
                            popup = Instantiate(Resources.Load("Prefabs/PleasePayPopup") as GameObject);
                            RectTransform popupPanelRect = popup.GetComponent<RectTransform>();
                            popupPanelRect.transform.SetParent(canvas.transform);
                            popupPanelRect.transform.localScale = new Vector3(1f, 1f, 1f);
                            popupPanelRect.transform.localPosition = new Vector3(-1f, -1f, -1f);
                            popupPanelRect.offsetMin = new Vector2(0.0f, 0.0f);
                            popupPanelRect.offsetMax = new Vector2(0.0f, 0.0f);

                                // Child layout of the prefab: child 0 is the panel, whose children
                                // are 0 title, 1 body text, and 2 and 3 buttons that each hold
                                // their label at child 0.
                                string maintenance_side_text = MCP.userInfo.nextProductType == "4" ? "completion_maintenance_popovertitle02" : "completion_extension_popovertitle01";
                                popup.transform.GetChild(0).GetChild(0).gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = MCP.Text(maintenance_side_text);

                                // The link ID is the URL key followed by appType; the special
                                // result "NOT_SET_YET" hides the first button so there is no link
                                // to follow.
                                string link = MCP.GetAppLinkByID((MCP.userInfo.nextProductType == "4" ? "paymentGatewayMaintenanceURL" : "paymentGatewayExtensionURL") + MCP.appType);

                                if (link == "NOT_SET_YET")
                                {
                                    popup.transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
                                }

                                if (MCP.userInfo.currentCourseInfo != null)
                                {
                                    // Compared as text, so a duration like "030" would not equal
                                    // 30 days and would fall to the numeric checks below.
                                    if (MCP.daysOnCourse.ToString() == MCP.userInfo.currentCourseInfo.duration)
                                    {
                                        string background_text = MCP.userInfo.nextProductType == "4" ? (MCP.Text("completion_maintenance_popovertext03") + MCP.Text("completion_maintenance_popovertext05")) : (MCP.Text("completion_extension_popovertext03") + MCP.Text("completion_extension_popovertext05"));
                                        popup.transform.GetChild(0).GetChild(1).gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = background_text;
                                    }
                                    else if (MCP.daysOnCourse < int.Parse(MCP.userInfo.currentCourseInfo.duration))
                                    {
                                        string background_text, day_text;
                                        if (MCP.userInfo.nextProductType == "4")
                                        {
                                            background_text = MCP.Text("completion_maintenance_popovertext01") + MCP.Text("completion_maintenance_popovertext02");
                                            day_text = MCP.Text("completion_maintenance_popovertext05");
                                        }
                                        else
                                        {
                                            background_text = MCP.Text("completion_extension_popovertext01") + MCP.Text("completion_extension_popovertext02");
                                            day_text = MCP.Text("completion_extension_popovertext05");
                                        }
                                        background_text += (int.Parse(MCP.userInfo.currentCourseInfo.duration) - MCP.daysOnCourse).ToString();
                                        background_text += day_text;
                                        popup.transform.GetChild(0).GetChild(1).gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = background_text;
                                    }
                                    else
                                    {
                                        // Reached when days exceed the duration.
                                        string background_text = MCP.userInfo.nextProductType == "4" ? (MCP.Text("completion_maintenance_popovertext04") + MCP.Text("completion_maintenance_popovertext05")) : (MCP.Text("completion_extension_popovertext04") + MCP.Text("completion_extension_popovertext05"));
                                        popup.transform.GetChild(0).GetChild(1).gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = background_text;
                                    }
                                }
                                else
                                {
                                    // Without course info the maintenance text is used whatever
                                    // nextProductType is.
                                    popup.transform.GetChild(0).GetChild(1).gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = MCP.Text("completion_maintenance_popovertext04") + MCP.Text("completion_maintenance_popovertext05");
                                }

                                // Both labels switch together with the title, so each of the two
                                // popup variants stays consistent.
                                string button_text01 = MCP.userInfo.nextProductType == "4" ? "completion_maintenance_button01" : "completion_extension_button01";
                                string button_text02 = MCP.userInfo.nextProductType == "4" ? "completion_maintenance_button02" : "completion_extension_button02";
                                popup.transform.GetChild(0).GetChild(2).GetChild(0).gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = MCP.Text(button_text01);
                                popup.transform.GetChild(0).GetChild(3).GetChild(0).gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = MCP.Text(button_text02);
                        }
                        popup.SetActive(true);
                    }
                    else
                    {
                        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0f, false, false);
                        StartCoroutine(ZingUpUtility.LoadMenu("Games_Screen", false, true, false, true, string.Empty));
                    }
                }
                else
                {
                    SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0f, false, false);
                    StartCoroutine(ZingUpUtility.LoadMenu("Games_Screen", false, true, false, true, string.Empty));
                }
            }
            else if (MCP.userInfo.memberProfile.tutorialStep == "1")
            {
                SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0f, false, false);
                StartCoroutine(ZingUpUtility.LoadMenu("Games_Screen", false, true, false, true, string.Empty));
            }
        }
    }

    /// <summary>
    /// Coroutine: posts the user's guid with an MD5 of guid plus MCP.secretKey, waits for the
    /// reply, then parses it. Needs MCP.userInfo set before starting.
    /// </summary>
    public IEnumerator RetrieveCommitmentData()
    {
        string url = MCP.serverURL + "Insight/GetCommitmentData.php";
        WWWForm form = new WWWForm();
        form.AddField("guid", MCP.userInfo.guid);
        form.AddField("hash", MCP.Md5Sum(MCP.userInfo.guid + MCP.secretKey));

        WWW hs_get = new WWW(url, form);
        yield return hs_get;

        if (hs_get.error == null)
        {
            // Replaces any earlier list; a reply that isn't a JSON array of these records throws
            // here, before the sort and logging.
            commitmentData = JsonMapper.ToObject<List<CommitmentRecord>>(hs_get.text);
            // Sorts in place by insightNumber, ascending, so records are read in insight order.
            commitmentData.Sort(delegate (CommitmentRecord a, CommitmentRecord b) { return a.insightNumber.CompareTo(b.insightNumber); });

            try
            {
                Debug.Log("RetrieveCommitmentData() SUCCESS: Data Retrieved" +
                            "\nServer Message: " + hs_get.text);
            }
            catch (Exception ex)
            {
                Debug.LogWarning("RetrieveCommitmentData() WARNING: No commitment data could be found" +
                "\nServer Message: " + hs_get.text +
                "\nStack Trace:\n" + ex.StackTrace);
            }
        }
        else
        {
            // On a request error commitmentData keeps its previous value, null if nothing was
            // fetched yet.
            Debug.LogError("RetrieveCommitmentData() ERROR: Server Request Failed" +
            "\nServer Error: " + hs_get.error);
        }
    }

    public void OpenWebsite()
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0f, false, false);

        // The website key is suffixed with appType the same way as the payment links, so each app
        // type can have its own URL.
        Application.OpenURL(MCP.GetAppLinkByID("websiteURL" + MCP.appType));
    }

}
