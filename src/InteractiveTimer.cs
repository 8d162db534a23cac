/*
 * Drives a countdown ring through a small state machine. Paused waits for a press, PressedPlay
 * fills the foreground ring, and ReadyAnimation fades a "ready" prompt and then a "begin" prompt
 * with beeps. Running drains the ring while a coroutine lowers currentTime once per second. Update
 * animates the current state each frame, while SwitchState runs CleanUpState for the old state and
 * InitState for the new one. A negative maxTime selects button mode (ButtonInit/ButtonPress) with
 * no countdown, and callers poll TimerResponse for a one-shot flag raised when a countdown ends or
 * the button is pressed in that mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InteractiveTimer : MonoBehaviour {
    /// <summary>
    /// ButtonInit and ButtonPress make up button mode, used when maxTime is negative; the other
    /// four make up the countdown cycle.
    /// </summary>
    public enum InteractiveTimerState { Paused, PressedPlay, ReadyAnimation, Running, ButtonInit, ButtonPress }
    public InteractiveTimerState interactiveTimerState;
    public InteractiveTimerState prevInteractiveTimerState;

    /// <summary>
    /// Full length in seconds, restored by InitTimer and ResetTimer; a negative value selects
    /// button mode instead of a countdown.
    /// </summary>
    public float maxTime;
    /// <summary>
    /// Seconds between interval beeps; -1 turns interval beeps off.
    /// </summary>
    public float intervalTime;
    /// <summary>
    /// Lowered one whole second at a time by CountDownTimer and set back to maxTime when a
    /// countdown ends.
    /// </summary>
    public float currentTime;
    /// <summary>
    /// Holds -1 from each press of play until the first Running frame copies currentTime into it;
    /// after that it is the divisor for draining the ring.
    /// </summary>
    public float remainingTime;
    /// <summary>
    /// Seconds drained since Running began; InitState(Running) zeroes it so the ring and the shown
    /// number start from full.
    /// </summary>
    float countdownFillTimer = 0;

    public float restartTimerDelay;

    /// <summary>
    /// Indexed by the build index; Start falls back to index 0 when any of the three arrays is too
    /// short for it.
    /// </summary>
    public SolriVioUtility.ColorType[] playButtonStartColorType;
    public SolriVioUtility.ColorType[] playButtonFadeColorType;

    public float fillDuration;
    public SolriVioUtility.ColorType[] fillColorType;
    float currentFillDuration;

    Color playButtonStartColor;
    Color playButtonFadeColor;
    Color fillColor;

    Image foreground;
    Image playButton;
    TextMeshProUGUI timerText;
    TextMeshProUGUI readyText;

    public float playButtonFadeDuration;
    float playButtonFadeTimer;

    public float readyTextFadeDelay;
    float currentReadyTextFadeDelay;
    public float readyTextFadeDuration;
    public float beginTextFadeDuration;
    float readyTextFadeTimer;

    /// <summary>
    /// When true, a full ring goes straight to Running and the ready/begin prompts are skipped.
    /// </summary>
    public bool skipReady;

    public bool playedIntervalBeep;

    bool playedGoBeep;
    bool playedShortBeep;

    AudioClip endBeep;
    AudioClip readyBeep;
    AudioClip goBeep;
    AudioClip intervalBeep;

    Coroutine timerCoroutine;

    /// <summary>
    /// One-shot flag that TimerResponse reads and clears.
    /// </summary>
    bool activeResponse;
    /// <summary>
    /// True while CountDownTimer is live; ReadyAnimation checks it so that a countdown already in
    /// progress is not restarted.
    /// </summary>
    bool isCountingDown;
    bool hasUserPaused;

    int currentBuildIndex = SolriVioUtility.GetBuildIndex();

    void Start()
    {
        // A missing child leaves its reference null, and most later uses check for that.
        GameObject foregroundObj = transform.Find("Foreground") == null ? null : transform.Find("Foreground").gameObject;
        GameObject playButtonObj = transform.Find("PlayButton") == null ? null : transform.Find("PlayButton").gameObject;
        GameObject timerTextObj = transform.Find("TimerText") == null ? null : transform.Find("TimerText").gameObject;
        GameObject readyTextObj = transform.Find("ReadyText") == null ? null : transform.Find("ReadyText").gameObject;

        foreground = foregroundObj != null ? foregroundObj.GetComponent<Image>() : null;
        playButton = playButtonObj != null ? playButtonObj.GetComponent<Image>() : null;
        timerText = timerTextObj != null ? timerTextObj.GetComponent<TextMeshProUGUI>() : null;
        readyText = readyTextObj != null ? readyTextObj.GetComponent<TextMeshProUGUI>() : null;
        
        // The same index reads all three color arrays, so it must be in range for each of them.
        if(currentBuildIndex >= playButtonStartColorType.Length
        || currentBuildIndex >= playButtonFadeColorType.Length
        || currentBuildIndex >= fillColorType.Length) {
            Debug.LogWarning("Build Index Not Set, Resetting to Default!");
            currentBuildIndex = 0;
        }

        playButtonStartColor = SolriVioUtility.SetColorFromColorType(playButtonStartColorType[currentBuildIndex], 1f);
        playButtonFadeColor = SolriVioUtility.SetColorFromColorType(playButtonFadeColorType[currentBuildIndex], 1f);
        fillColor = SolriVioUtility.SetColorFromColorType(fillColorType[currentBuildIndex], 1f);

        readyText.color = fillColor;
        timerText.color = fillColor;
        playButton.color = new Color(playButtonStartColor.r, playButtonStartColor.g, playButtonStartColor.b, 0.5f);

        endBeep = (AudioClip)Resources.LoadAsync("Audio/LongBeep").asset;
        readyBeep = (AudioClip)Resources.LoadAsync("Audio/LongBeep").asset;
        goBeep = (AudioClip)Resources.LoadAsync("Audio/Beep1").asset;
        intervalBeep = (AudioClip)Resources.LoadAsync("Audio/Beep1").asset;
        // InitTimer picks Paused or button mode from maxTime and then replaces the prompt with the
        // skip text.
        InitTimer(maxTime);
    }   

    /// <summary>
    /// Replaces only the go and ready clips; the end and interval clips stay as loaded. Start
    /// assigns all four clips, so a call made before Start runs is overwritten.
    /// </summary>
    public void OverrideBeepAudio(AudioClip _goClip, AudioClip _readyClip) {
        goBeep = _goClip;
        readyBeep = _readyClip;
    }

    void Update()
    {
        // Cleared every frame, so states that don't write the text leave it blank.
        timerText.text = string.Empty;
        switch(interactiveTimerState) {
            case(InteractiveTimerState.Paused): {
                if (playButton != null) { playButton.enabled = true; }

                // A "ready" prompt left over from pausing during the lead-in is hidden, and the
                // play button is dimmed back to half opacity.
                if(readyText.text == MCP.Text("sessions_ready")) {
                    if(playButton != null) { playButton.color = new Color(playButtonStartColor.r, playButtonStartColor.g, playButtonStartColor.b, 0.5f); }
                    readyText.alpha = 0.0f;
                }

                timerText.gameObject.SetActive(false);
                break;
            }
            case(InteractiveTimerState.PressedPlay): {
                // Shows the drain length minus the seconds drained, using currentTime while
                // remainingTime is still the -1 sentinel; a value that formats as "0" is shown
                // blank. For example, 30 - 12.6 = 17.4 formats as "17".
                timerText.text = (((int)remainingTime != -1 ? remainingTime : currentTime) - countdownFillTimer).ToString("F0") != "0" ? (((int)remainingTime != -1 ? remainingTime : currentTime) - countdownFillTimer).ToString("F0") : string.Empty;

                if(foreground != null) {
                    // The ring fills linearly from 0 to 1 over fillDuration; the clamp makes the
                    // last step land exactly on 1, so the else branch is reached.
                    if(foreground.fillAmount < 1) {
                        currentFillDuration += Time.deltaTime;
                        if(currentFillDuration > fillDuration) {
                            currentFillDuration = fillDuration;
                        }

                        foreground.fillAmount = Mathf.Lerp(0.0f, 1.0f, currentFillDuration/fillDuration);
                    }

                    else {
                        if(skipReady){
                            SwitchState(InteractiveTimerState.Running);
                        }

                        else {
                            SwitchState(InteractiveTimerState.ReadyAnimation);
                        }
                    }
                }

                break;
            }
            case(InteractiveTimerState.ReadyAnimation): {
                timerText.text = (((int)remainingTime != -1 ? remainingTime : currentTime) - countdownFillTimer).ToString("F0") != "0" ? (((int)remainingTime != -1 ? remainingTime : currentTime) - countdownFillTimer).ToString("F0") : string.Empty;

                if(readyText != null) {
                    if(readyText.text == MCP.Text("sessions_ready")) {
                        // The ready beep plays once per pass; InitTimer, ResetTimer and StartTimer
                        // clear playedShortBeep.
                        if(!playedShortBeep) {
                            // ready sound effect
                            SoundManager.Instance.PlaySFXDuck(readyBeep);
                            playedShortBeep = true;
                        }

                        // The steps are: wait readyTextFadeDelay, fade "ready" from 1 to 0 over
                        // readyTextFadeDuration, then swap to "begin" at zero alpha and start the
                        // delay again.
                        if(currentReadyTextFadeDelay < 0) {
                            readyTextFadeTimer += Time.deltaTime;
                            if(readyTextFadeTimer > readyTextFadeDuration) { 
                                readyTextFadeTimer = 0;
                                readyText.text = MCP.Text("sessions_begin");
                                
                                readyText.alpha = 0;
                                currentReadyTextFadeDelay = readyTextFadeDelay;
                            }

                            else {
                                readyText.alpha = Mathf.Lerp(1, 0, readyTextFadeTimer/readyTextFadeDuration);
                            }
                        }

                        else {
                            currentReadyTextFadeDelay -= Time.deltaTime;
                        }

                    }

                    else if (readyText.text == MCP.Text("sessions_begin")) {
                        // 'begin' prompt
                        if(!playedGoBeep && readyTextFadeTimer != 0) {
                            SoundManager.Instance.PlaySFXDuck(goBeep);
                            playedGoBeep = true;
                        }

                        if(currentReadyTextFadeDelay <= 0) {
                            readyTextFadeTimer += Time.deltaTime;
                            if(readyTextFadeTimer > beginTextFadeDuration) {
                                currentReadyTextFadeDelay = readyTextFadeDelay; 
                                readyText.alpha = 0;

                                // SwitchState would restart the countdown coroutine and zero
                                // countdownFillTimer; when a countdown is already live, the state
                                // is set directly so both carry on.
                                if(!isCountingDown) {
                                    SwitchState(InteractiveTimerState.Running);
                                }

                                else {
                                    // non-deviant case for if the timer is continued after pausing during ready animation
                                    interactiveTimerState = InteractiveTimerState.Running;     // state change, but keep the countdown fill timer
                                }
                            }

                            else {
                                readyText.alpha = Mathf.Lerp(1, 0, readyTextFadeTimer/beginTextFadeDuration);
                            }
                        }

                        else {
                            currentReadyTextFadeDelay -= Time.deltaTime;
                        }
                    }
                }

                break;
            }
            case(InteractiveTimerState.Running): {
                timerText.text = (((int)remainingTime != -1 ? remainingTime : currentTime) - countdownFillTimer).ToString("F0") != "0" ? (((int)remainingTime != -1 ? remainingTime : currentTime) - countdownFillTimer).ToString("F0") : string.Empty;

                if(foreground != null) {
                    if(foreground.fillAmount > 0) {
                        // On the first Running frame after a press, remainingTime takes the whole
                        // count. With 30, the fill after 12 seconds is Lerp(1, 0, 12/30) = 0.6.
                        if(Mathf.Approximately(remainingTime, -1)) { remainingTime = currentTime; }
                        countdownFillTimer += Time.deltaTime;
                        // Clamping keeps the ratio at most 1, so the fill stops at exactly 0.
                        if(countdownFillTimer > remainingTime) {
                            countdownFillTimer = remainingTime;
                        }

                        foreground.fillAmount = Mathf.Lerp(1.0f, 0.0f, countdownFillTimer/remainingTime);
                    }
                }

                break;
            }
        }

        // The ring is shown only while the play button is hidden.
        foreground.enabled = !playButton.enabled;
    }

    public bool IsPaused() {
        return interactiveTimerState == InteractiveTimerState.Paused;
    }

    public bool IsRunning() {
        // The Running state alone is not enough; the play button must also be hidden.
        return interactiveTimerState == InteractiveTimerState.Running && !playButton.enabled;
    }

    void SetResponseToTrue() {
        activeResponse = true;
    }

    /// <summary>
    /// Reading clears the flag, so each countdown end or button-mode press is reported to only one
    /// call.
    /// </summary>
    public bool TimerResponse() {
        bool ret = activeResponse;
        activeResponse = false;
        return ret;
    }

    public bool CheckIfButtonHasBeenPaused() {
        return hasUserPaused;
    }

    public bool IsInBegin() {
        if(readyText != null) {
            return readyText.text == MCP.Text("sessions_begin");
        }
        return false;
    }

    /// <summary>
    /// Stops any live countdown first, so a restarted timer never has two coroutines lowering
    /// currentTime. The default interval of -1 disables interval beeps. Zero still counts as a
    /// countdown; only negative values give button mode.
    /// </summary>
    public void InitTimer(float _maxTime, float _intervalTime = -1f) {
        if(timerCoroutine != null) {
            isCountingDown = false;
            StopCoroutine(timerCoroutine);
        }

        playedGoBeep = false;
        playedShortBeep = false;
        playedIntervalBeep = false;

        maxTime = _maxTime;
        intervalTime = _intervalTime;
        currentTime = maxTime;
        
        if(timerText != null) {
            timerText.text = _maxTime.ToString("F0");
        }

        if(maxTime >= 0) { 
            SwitchState(InteractiveTimerState.Paused);
        }

        else {
            SwitchState(InteractiveTimerState.ButtonInit);
        }

        // Runs after SwitchState, so in button mode it replaces the "done" text that
        // InitState(ButtonInit) just set. It also makes the play button fully transparent.
        SetReadyTextToSkip();
    }

    /// <summary>
    /// Unlike InitTimer, this leaves the state, intervalTime and any running coroutine alone; it
    /// only refills the count, clears the beep flags and hides the timer text.
    /// </summary>
    public void ResetTimer(float _maxTime) {
        playedGoBeep = false;
        playedShortBeep = false;
        playedIntervalBeep = false;

        maxTime = _maxTime;
        currentTime = maxTime;

        if(timerText != null) {
            timerText.text = _maxTime.ToString("F0");
        }

        StartCoroutine(RestartTimerDelay());
    }

    /// <summary>
    /// Works as a toggle: from Paused it starts the press animation, from Running it pauses, and in
    /// button mode it raises the response flag. Presses in any other state are ignored.
    /// </summary>
    public void StartTimer() {
        switch(interactiveTimerState) {
            case InteractiveTimerState.Paused:
                // Unity cannot start coroutines on an inactive GameObject, so the press is dropped
                // while the widget is hidden.
                if(gameObject.activeInHierarchy) {
                    StartCoroutine(PressedPlay());
                }
                break;
            case InteractiveTimerState.Running:
                // Assigned directly, so CleanUpState(Running) and InitState(Paused) do not run;
                // Update's Paused case re-enables the play button on the next frame.
                interactiveTimerState = InteractiveTimerState.Paused;
                playedGoBeep = false;
                playedShortBeep = false;
                playedIntervalBeep = false;
                if(timerCoroutine != null) {
                    isCountingDown = false;
                    StopCoroutine(timerCoroutine);
                }
                break;
            case InteractiveTimerState.ButtonInit:
                SetResponseToTrue();
                break;
        }
    }

    /// <summary>
    /// Uses the same direct assignment as pausing through StartTimer, but keeps the beep flags, so
    /// cues already played in this cycle stay silent on resume.
    /// </summary>
    public void PauseTimer() {
        interactiveTimerState = InteractiveTimerState.Paused;
        if(timerCoroutine != null) { 
            isCountingDown = false;
            StopCoroutine(timerCoroutine); 
        }
    }

    /// <summary>
    /// Enters ReadyAnimation without InitState, so the prompt text and fade timers are not reset.
    /// After PauseTimer, isCountingDown is false, so when the begin phase ends, SwitchState starts
    /// a new countdown from the current currentTime.
    /// </summary>
    public void UnpauseTimer() {
        interactiveTimerState = InteractiveTimerState.ReadyAnimation;
        playButton.enabled = false;
    }

    /// <summary>
    /// Ticks whole seconds with WaitForSeconds, which follows scaled game time; the ring in Update
    /// drains separately, from Time.deltaTime.
    /// </summary>
    IEnumerator CountDownTimer() {
        isCountingDown = true;
        // Starting one below intervalTime makes the first beep land exactly intervalTime seconds
        // in. With intervalTime 10 and maxTime 30, the counter reaches 0 on the tenth tick, so
        // beeps play at 20 and 10 left. The check on currentTime 0 skips a beep at the end, where
        // the end beep plays instead.
        float currentIntervalTime = intervalTime - 1f;

        // A fractional remainder is dropped: maxTime 2.5 ticks to 1.5 and then 0.5, and the loop
        // exits.
        while(currentTime >= 1) {
            yield return new WaitForSeconds(1);
            currentTime -= 1;

            if(intervalTime != -1f) {
                if(currentIntervalTime <= 0 && !Mathf.Approximately(currentTime, 0f)) {
                    currentIntervalTime = intervalTime;
                    playedIntervalBeep = true;
                    SoundManager.Instance.PlaySFX(intervalBeep);
                } 
                currentIntervalTime -= 1;
            }

            yield return null;
        }
        
        if(currentTime < 0) { 
            currentTime = 0; 
        }

        // Stops an interval beep that is still sounding so it does not overlap the end beep.
        SoundManager.Instance.StopSound(intervalBeep);
        SoundManager.Instance.PlaySFX(endBeep);

        // ResetTimer restores currentTime to maxTime before the switch, so CleanUpState(Running)
        // writes the full length back into the hidden timer text.
        ResetTimer(maxTime);
        SetResponseToTrue();
        SwitchState(InteractiveTimerState.Paused);
        isCountingDown = false;
    }

    /// <summary>
    /// Fades the play button from playButtonFadeColor to the same color at full opacity, then
    /// starts the fill by entering PressedPlay.
    /// </summary>
    IEnumerator PressedPlay() {
        if(interactiveTimerState != InteractiveTimerState.ButtonInit) {
            Color targetColor = playButtonFadeColor;
            targetColor.a = 1;

            if(playButton != null) {
                // The exit test needs an exact color match and the fade does not move while the
                // "ready" text is up, so a "ready" left by a pause in the lead-in is cleared first.
                if(readyText.text == MCP.Text("sessions_ready")) {
                    readyText.text = string.Empty;
                }
                // Exits only on an exact color match; clamping the fade timer to
                // playButtonFadeDuration makes the last Lerp return targetColor exactly. The fade
                // holds still while "ready" is shown.
                while(playButton.color != targetColor) {
                    if(readyText.text != MCP.Text("sessions_ready")) {
                        playButtonFadeTimer += Time.deltaTime;
                        if(playButtonFadeTimer > playButtonFadeDuration) {
                            playButtonFadeTimer = playButtonFadeDuration;
                        }

                        playButton.color = Color.Lerp(playButtonFadeColor, targetColor, playButtonFadeTimer/playButtonFadeDuration);
                    }

                    yield return null;
                }
            }

            // The -1 sentinel tells the first Running frame to take currentTime as the drain
            // length.
            remainingTime = -1f;
            SwitchState(InteractiveTimerState.PressedPlay);
        }

        else {
            SwitchState(InteractiveTimerState.ButtonPress);
        }

        yield return null;
    }

    /// <summary>
    /// Hides the timer text at once; the coroutine then only waits restartTimerDelay seconds and
    /// ends.
    /// </summary>
    IEnumerator RestartTimerDelay() {
        if(timerText != null) {
            timerText.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(restartTimerDelay);
    }

    /// <summary>
    /// A call with the current state does nothing. InitState runs while interactiveTimerState still
    /// holds the old state, and prevInteractiveTimerState records that old state afterwards.
    /// </summary>
    void SwitchState(InteractiveTimerState newState) {
        if (interactiveTimerState != newState)
        {
            CleanUpState(interactiveTimerState);
            InitState(newState);

            prevInteractiveTimerState = interactiveTimerState;
            interactiveTimerState = newState;
        }
    }

    void InitState(InteractiveTimerState state) {
        switch(state) {
            case(InteractiveTimerState.Paused): {
                if(playButton != null) {
                    playButton.enabled = true;
                    playButton.color = new Color(playButtonStartColor.r, playButtonStartColor.g, playButtonStartColor.b, 0.5f);
                }
                break;
            }
            case(InteractiveTimerState.PressedPlay): {
                // Fill progress restarts from zero each time PressedPlay is entered, but only when
                // a foreground exists.
                if(foreground != null) {
                    playButton.color = new Color(playButton.color.r, playButton.color.g, playButton.color.b, 1.0f);
                    foreground.color = fillColor;
                    foreground.fillAmount = 0.0f;
                    currentFillDuration = 0.0f;
                }
                
                break;
            }

            case(InteractiveTimerState.ReadyAnimation): {
                if(readyText != null) {
                    readyText.gameObject.SetActive(true);
                    readyText.color = fillColor;
                    readyText.fontStyle = FontStyles.Bold;
                    readyTextFadeTimer = 0;

                    // The prompt text marks the ReadyAnimation phase: Update branches on it, and
                    // IsInBegin checks for the "begin" text.
                    readyText.text = MCP.Text("sessions_ready");
                    currentReadyTextFadeDelay = readyTextFadeDelay;
                }

                break;
            }

            case(InteractiveTimerState.Running): {
                if(timerText != null) {
                    timerText.color = fillColor;    // sets color of timer to fillColor

                    timerText.text = currentTime.ToString("F0");
                    timerText.gameObject.SetActive(true);
                    // Stopping the previous coroutine first keeps only one countdown live.
                    if(timerCoroutine != null) {
                        StopCoroutine(timerCoroutine);
                    }
                    timerCoroutine = StartCoroutine(CountDownTimer());
                }

                // Zeroed on every entry, so the ring starts full and the shown number starts at
                // the whole remaining count.
                countdownFillTimer = 0f;
                break;
            }
            case(InteractiveTimerState.ButtonInit): {
                if(playButton != null) {
                    playButton.enabled = false;
                }

                if(readyText != null) {
                    readyText.gameObject.SetActive(true);
                    readyText.color = fillColor;
                    readyText.fontStyle = FontStyles.Bold;
                    readyTextFadeTimer = 0;

                    readyText.text = MCP.Text("sessions_done");
                    currentReadyTextFadeDelay = readyTextFadeDelay;
                }

                break;
            }

            case(InteractiveTimerState.ButtonPress): {
                // SwitchState assigns the new state only after InitState returns, so this nested
                // call still sees the old state. Coming from ButtonInit, it does nothing, and the
                // state ends as ButtonPress.
                SwitchState(InteractiveTimerState.ButtonInit);
                break;
            }
        }
    }

    void CleanUpState(InteractiveTimerState state) { 
        switch(state) {
            case(InteractiveTimerState.Paused): {
                // Update's Paused case re-enables the button every frame, so this only matters
                // when leaving Paused.
                if(playButton != null) { playButton.enabled = false; }
                break;
            }
            case(InteractiveTimerState.PressedPlay): {
                currentFillDuration = 0.0f;
                break;
            }

            case(InteractiveTimerState.Running): {
                if(timerText != null) {
                    timerText.text = currentTime.ToString("F0");
                    timerText.gameObject.SetActive(false);
                }
                break;
            }
            case(InteractiveTimerState.ButtonInit): {
                if(readyText != null) {
                    readyTextFadeTimer = 0;
                    readyText.alpha = 1;
                    // Alpha and delay are reset so the next prompt starts fully visible.
                    readyText.gameObject.SetActive(false);
                    currentReadyTextFadeDelay = readyTextFadeDelay;
                }

                break;
            }
        }
    }

    public void SetFillAmount(float percent) {
        if(foreground != null) {
            foreground.fillAmount = percent;
        }
    }

    /// <summary>
    /// Shows the skip prompt at full opacity and hides the play button by alpha only; the button
    /// itself stays enabled.
    /// </summary>
    public void SetReadyTextToSkip() {
        if(readyText != null) {
            readyText.gameObject.SetActive(true);

            readyText.text = MCP.Text("sessions_skip");
            
            readyText.fontStyle = FontStyles.Bold;
            readyText.color = new Color(readyText.color.r, readyText.color.g, readyText.color.b, 1.0f);
        }

        if(playButton != null) {
            playButton.color = new Color(playButton.color.r, playButton.color.g, playButton.color.b, 0.0f);
        }
    }

    /// <summary>
    /// Hides the prompt object and also zeroes the text alpha.
    /// </summary>
    public void HideReadyText() {
        if(readyText != null) {
            readyText.gameObject.SetActive(false);
            readyText.color = new Color(readyText.color.r, readyText.color.g, readyText.color.b, 0.0f);
        }
    }

    /// <summary>
    /// Returns the widget to its idle look: empty ring, hidden prompt, and play button shown at
    /// half opacity. The state field is not changed.
    /// </summary>
    void OnDisable() {
        SetFillAmount(0.0f);
        if(readyText != null) { readyText.alpha = 0.0f; }

        if(playButton != null) { 
            playButton.enabled = true;
            playButton.color = new Color(playButtonStartColor.r, playButtonStartColor.g, playButtonStartColor.b, 0.5f);
        }
    }
}
