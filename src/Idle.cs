/*
 * Watches a logged-in session for inactivity. Time since the last left click builds up in Update,
 * and after an hour a timeout popup is placed on the scene's canvas. Its button calls IdleOut,
 * which logs out, loads the splash screen and then destroys this object. OnApplicationFocus
 * records when focus was lost or regained. Update uses those times to clear MCP.hasDayTripped once
 * the calendar day has changed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Idle : MonoBehaviour
{
    bool focusRegained = false, prevFocus = true, tripPopUp = false, showDays = false, showHours = false;
    float focusedIdleTime = 0f;

    DateTime timeLostFocus;
    DateTime prevClickTime;

    GameObject timeoutPopup = null, timeoutPopupPrefab = null;

    /// <summary>
    /// One hour in seconds, compared against focusedIdleTime, which grows by Time.deltaTime every
    /// frame.
    /// </summary>
    const float ALLOWED_IDLE_TIME = (60 * 60);

    void Start()
    {
        timeoutPopupPrefab = (GameObject)Resources.LoadAsync("Prefabs/TimeoutPopup").asset;
    }

    void Update()
    {
        if (MCP.loginSuccess)
        {
            focusedIdleTime += Time.deltaTime;

            if (Input.GetMouseButtonDown(0))
            {
                focusedIdleTime = 0f;
                prevClickTime = DateTime.Now;
            }

            // The popup appears only when the idle limit is passed, MCP.shouldCheckIdle is set and
            // the build is not in debug mode.
            if (focusedIdleTime > ALLOWED_IDLE_TIME && MCP.shouldCheckIdle && !MCP.isDebug)
            {
                tripPopUp = true;

                // The null check keeps the popup from being created again on the frames after it
                // first appears.
                if (timeoutPopup == null)
                {
                    timeoutPopup = Instantiate(timeoutPopupPrefab);

                    GameObject CanvasGo = GameObject.Find("Canvas");

                    if (CanvasGo != null)
                    {
                        // If the object named "Canvas" has no Canvas component, its first child is
                        // assumed to hold one.
                        if (CanvasGo.GetComponent<Canvas>() == null)
                        {
                            CanvasGo = CanvasGo.transform.GetChild(0).gameObject;
                        }

                        CanvasGo.GetComponent<Canvas>().sortingOrder = 100;
                        timeoutPopup.transform.SetParent(CanvasGo.transform);
                        RectTransform rt = timeoutPopup.GetComponent<RectTransform>();
                        // The popup is stretched to the full screen and its local transform is
                        // reset, so it covers everything under the canvas.
                        rt.sizeDelta = new Vector2(Screen.width, Screen.height);
                        timeoutPopup.transform.localScale = Vector3.one;
                        timeoutPopup.transform.localEulerAngles = Vector3.zero;
                        timeoutPopup.transform.localPosition = Vector3.zero;

                        timeoutPopup.transform.Find("Background").Find("NextButton").gameObject.GetComponent<Button>().onClick.AddListener(IdleOut);
                    }
                }
            }

            // timeLostFocus is always set before focusRegained becomes true, because the first
            // focus change from the initial true state is a loss.
            if (focusRegained && HourPassed() && DifferentDay())
            {
                MCP.hasDayTripped = false;
            }

            if (tripPopUp && DifferentDay())
            {
                MCP.hasDayTripped = false;
            }
        }
    }

    private bool HourPassed()
    {
        // Hours is only the 0–23 part of the span. A gap of 1h30 returns false, 2h returns true,
        // and any gap of a day or more returns true through the Days check.
        TimeSpan timeDifference = new TimeSpan(DateTime.Now.Ticks - timeLostFocus.Ticks);

        if (timeDifference.Hours > 1)
        {
            return true;
        }
        else
        {
            if (timeDifference.Days > 0)
            {
                return true;
            }
        }

        return false;
    }

    private bool DifferentDay()
    {
        int daysDifference = 0;

        if (tripPopUp)
        {
            // If no click has happened yet, prevClickTime is still DateTime.MinValue, so any
            // current date counts as a different day.
            daysDifference = (DateTime.Now.Date - prevClickTime.Date).Days;
        }
        else
        {
            daysDifference = (DateTime.Now.Date - timeLostFocus.Date).Days;
        }

        if (daysDifference != 0)
        {
            return true;
        }

        return false;
    }

    private int GetNumberOfHours()
    {
        TimeSpan timeDifference = new TimeSpan(DateTime.Now.Ticks - timeLostFocus.Ticks);

        return timeDifference.Hours;
    }

    private int GetNumberOfDays()
    {
        TimeSpan timeDifference = new TimeSpan(DateTime.Now.Ticks - timeLostFocus.Ticks);

        return timeDifference.Days;
    }

    private string GetInactiveText()
    {
        string outputText = "You have been inactive for ";
        string hoursOutputString = string.Empty;
        string daysOutputString = string.Empty;

        int numberOfHours = GetNumberOfHours();

        if (showHours || numberOfHours > 0)
        {
            // For 1 day and 3 hours the result reads "You have been inactive for 1 days and 3
            // hours."
            hoursOutputString = hoursOutputString + GetNumberOfHours().ToString() + " hours.";
        }

        int numberOfDays = GetNumberOfDays();

        if (showDays || numberOfDays > 0)
        {
            daysOutputString = daysOutputString + numberOfDays.ToString() + " days and ";

            // Once days have been shown, later calls also show the hours part, even when it is
            // zero.
            showHours = true;

        }

        return outputText + daysOutputString + hoursOutputString;
    }

    public void IdleOut()
    {
        focusRegained = false;
        focusedIdleTime = 0f;
        tripPopUp = false;
        // Clearing loginSuccess stops Update and OnApplicationFocus from doing anything further.
        MCP.loginSuccess = false;
        ZingUpUtility.isInit = false;
        MCP.recentZingSessionDate = DateTime.MinValue;

        StartCoroutine(LoadSplashThenDestroy());
    }

    private IEnumerator LoadSplashThenDestroy()
    {
        yield return StartCoroutine(ZingUpUtility.LoadMenu("Splash_Screen", false, true, false, true, string.Empty));
        // Destroy runs only after the splash load finishes, because destroying this object would
        // stop coroutines started on it.
        Destroy(this.gameObject);
    }

    public void OnApplicationFocus(bool isFocus)
    {
        if (MCP.loginSuccess)
        {
            // prevFocus starts true, so the first event that counts is a loss of focus, which
            // records timeLostFocus.
            if (isFocus != prevFocus)
            { //There was a focus change
                if (isFocus)
                {//We regained Focus
                    focusRegained = true;
                    prevFocus = isFocus; //setting the last known focus status
                }
                else
                {
                    timeLostFocus = DateTime.Now;
                    prevFocus = isFocus; //setting the last known focus status
                }
            }
        }
    }
}
