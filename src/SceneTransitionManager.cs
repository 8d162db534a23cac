/*
 * Loads one gameplay scene at a time on top of a persistent manager scene and a LoadingScreen
 * scene. Start checks that the SceneTransitionManager scene is loaded and can be made active, then
 * loads LoadingScreen additively. RequestSceneToLoad starts two global coroutines.
 * SceneRemovalTimer silences the outgoing scene. SceneTransition loads the target with activation
 * held back, unloads the other scenes, makes the target active and runs the
 * ISceneTransitionTrigger callbacks. Progress and scene name are kept as strings for readers
 * through the getters.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.SceneManagement;

/// <summary>
/// Plain-class singleton. Its coroutines run through SolriVioUtility under unique IDs and must each
/// be declared finished.
/// </summary>
public class SceneTransitionManager
{
    #region INSTANCE
    /// <summary>
    /// Created lazily by GetInstance; after DestroyInstance the next call builds a new one and runs
    /// Start again.
    /// </summary>
    static SceneTransitionManager Instance;
    #endregion

    #region STATE
    /// <summary>
    /// A request is accepted only while both this and UnloadState are Inactive.
    /// </summary>
    enum TransitionState
    {
        Inactive,
        Active
    }

    enum UnloadState
    {
        Inactive,
        Active
    }
    #endregion

    #region FIELDS
    /// <summary>
    /// Set by SceneTransition once the target scene is found; the code treats buildIndex -1 as
    /// having no previous scene to remove.
    /// </summary>
    Scene activeScene;
    GameObject loadingScreenCanvasGameObject;

    /// <summary>
    /// Kept so SceneTransition can stop the removal timer when it does the unloading itself.
    /// </summary>
    private Coroutine activeUnloadCourotine;

    TransitionState transitionState;
    UnloadState unloadState;

    string activeSceneStr = string.Empty;
    string percentLoadedStr = string.Empty;

    /// <summary>
    /// Becomes true only after the loading screen has shown for one second; it gates when
    /// activation is allowed.
    /// </summary>
    bool delayTriggered;

    /// <summary>
    /// Makes sure the before-callbacks run only once for each transition.
    /// </summary>
    bool beforeCalled;
    /// <summary>
    /// Set only at the end of Start, after both manager-scene checks and the switch of the active
    /// scene back have succeeded.
    /// </summary>
    bool hasInit;

    #endregion

    #region PUBLIC_METHODS
    public static SceneTransitionManager GetInstance()
    {
        if (Instance == null)
        {
            Instance = new SceneTransitionManager();
            Instance.Start();
        }
        return Instance;
    }

    public static void DestroyInstance()
    {
        Instance = null;
    }
    #endregion

    #region PRIVATE_METHODS
    void Start()
    {
        // Activates the manager scene and then restores the current one, to confirm both can be
        // made active before anything else is set up.
        Scene savedSelf = SceneManager.GetActiveScene();
        if (SceneManager.GetSceneByName("SceneTransitionManager").IsValid())
        {
            if (SceneManager.GetSceneByName("SceneTransitionManager").isLoaded)
            {
                if (!SceneManager.SetActiveScene(SceneManager.GetSceneByName("SceneTransitionManager")))
                {
                    Debug.LogError("Failed to init start at scene transition manager");
                    return;
                }

                if (!SceneManager.SetActiveScene(savedSelf))
                {
                    Debug.LogError("Failed to init start at active scene");
                    return;
                }
            }
            else
            {
                Debug.LogWarning("SceneTransitionManager Scene does not exist");
                return;
            }
        }
        else
        {
            Debug.LogWarning("SceneTransitionManager Scene does not exist");
            return;
        }

        delayTriggered = false;

        unloadState = UnloadState.Inactive;
        transitionState = TransitionState.Inactive;

        savedSelf = SceneManager.GetActiveScene();

        Debug.Log("Loading Screen Created");
        // LoadingScreen is loaded once per init; later its root objects are only toggled.
        SceneManager.LoadScene("LoadingScreen", LoadSceneMode.Additive);
        hasInit = true;
    }

    public void RequestSceneToLoad(string levelToLoad, bool setForceLoading = false, bool waitForNetwork = false)
    {
        if (hasInit)
        {
            // Each coroutine gets its own ID, which it passes to DeclareGlobalCoroutineFinished
            // when it ends.
            string result;
            result = SolriVioUtility.GenerateUniqueID();

            MCP.Log("REACHED INNER ################# LOADING SCENE:  " + levelToLoad + " #################", 1);

            //Only run if we aren't busy, if it is the same scene ignore it, but only if the index isn't -1 which means, inital scene
            if (transitionState == TransitionState.Inactive && unloadState == UnloadState.Inactive)
            {
                // Scenes are compared by handle, so a request for the scene that is already active
                // is ignored unless no previous scene is recorded.
                if (SceneManager.GetSceneByName(levelToLoad) != activeScene || activeScene.buildIndex == -1)
                {
                    if (activeScene.buildIndex != -1)
                    {
                        // Only started when a previous scene exists to silence.
                        activeUnloadCourotine = SolriVioUtility.RunGlobalCoroutine("SceneRemovalTimer", result, SceneRemovalTimer(result));
                    }

                    result = SolriVioUtility.GenerateUniqueID();
                    SolriVioUtility.RunGlobalCoroutine("SceneTransition", result, SceneTransition(levelToLoad, setForceLoading, waitForNetwork, result));
                    // Cleared again once activation of the new scene is allowed.
                    SetCurrentSceneText(levelToLoad);
                }
            }
        }
        else
        {
            // Retries init only; the request itself is dropped, so the caller has to request
            // again.
            Instance.Start();
        }
    }

    IEnumerator SceneRemovalTimer(string uniID = "")
    {
        // Stays Active for 0.1 s. During that time SceneTransition skips the loading-screen step,
        // but it may already allow activation.
        unloadState = UnloadState.Active;

        // Turns off the outgoing scene's EventSystem so it stops handling input while both scenes
        // are loaded.
        GameObject[] gameObjects = (SceneManager.GetSceneByName(activeScene.name)).GetRootGameObjects();

        for (int i = 0; i < gameObjects.Length; i++)
        {
            if (gameObjects[i].name == "EventSystem")
            {
                gameObjects[i].SetActive(false);
            }

            if (gameObjects[i].name == "Main Camera" && gameObjects[i].GetComponent<AudioListener>() != null)
            {
                gameObjects[i].GetComponent<AudioListener>().enabled = false; //Stops duplicates
            }
        }

        yield return new WaitForSeconds(0.1f);
        unloadState = UnloadState.Inactive;

        SolriVioUtility.DeclareGlobalCoroutineFinished(uniID);
    }

    //if load then leaving page then coming back cause it to re load scene
    IEnumerator SceneTransition(string levelToLoad, bool setForceLoading, bool waitForNetwork, string uniID = "")
    {
        // Resets the flags for this transition before any waiting, so stale values from a previous
        // run are not used.
        SetCurrentLoadingPercentage(string.Empty);
        delayTriggered = false;
        beforeCalled = false;
        transitionState = TransitionState.Active;

        if (setForceLoading)
        {
            yield return new WaitForSeconds(1f);
        }

        // kick in the new scene here
        if (!SceneManager.GetSceneByName(levelToLoad).isLoaded)
        {
            // With allowSceneActivation false, Unity holds progress at 0.9 and isDone false until
            // activation is allowed, so this loop cannot end before then.
            AsyncOperation async = SceneManager.LoadSceneAsync(levelToLoad, LoadSceneMode.Additive);
            async.allowSceneActivation = false;

            SetCurrentLoadingPercentage((async.progress * 100f).ToString("F0") + "%");

            while (!async.isDone)
            {
                SetCurrentLoadingPercentage((async.progress * 100f).ToString("F0") + "%");

                // Runs once, when the removal timer is not running: it shows the loading screen
                // without the network text, unloads every other scene, then waits one second.
                if (unloadState == UnloadState.Inactive && !delayTriggered)
                {
                    SetActiveStateForLoadingScreen(true);
                    SetActiveStateForLoadingScreenNetworkText(false);
                    UnloadAllScenes(levelToLoad);

                    yield return new WaitForSeconds(1f);
                    delayTriggered = true;
                }

                if (async.progress >= 0.9f)
                {
                    // Activation is allowed either after the one-second delay or while the removal
                    // timer is still active. Example: the load reaches 0.9 within 0.1 s,
                    // unloadState is still Active, so the scene activates before any loading
                    // screen appears.
                    if (unloadState == UnloadState.Inactive && delayTriggered || unloadState == UnloadState.Active)
                    {
                        async.allowSceneActivation = true;
                        Resources.UnloadUnusedAssets();
                        SetCurrentSceneText(string.Empty);
                    }
                }

                SetCurrentLoadingPercentage((async.progress * 100f).ToString("F0") + "%");

                yield return null;
            }

            //Shows a loading screen that starts after a second. If we are faster than a second then this won't get removed.
            if (!delayTriggered)
            {
                // Reached only if the delay step never ran. The removal timer is stopped here and
                // this code unloads the other scenes itself, so unloadState has to be cleared here
                // as well.
                if (activeUnloadCourotine != null)
                {
                    SolriVioUtility.StopGlobalCoroutine(activeUnloadCourotine);
                }

                UnloadAllScenes(levelToLoad);
                activeUnloadCourotine = null;
                unloadState = UnloadState.Inactive;
            }

            //Don't judge me. An asynctask finishing does not instant equal the scene being valid.
            int maxAttempts = 6;
            // attempts goes up only on frames where the scene path is null; seven of them end the
            // search with the error below.
            int attempts = 0;
            while (attempts <= maxAttempts)
            {
                activeScene = SceneManager.GetSceneByName(levelToLoad);
                if (activeScene.path != null)
                {
                    // Another scene can be made active only once it is loaded, so this is checked
                    // again on every frame until it takes effect.
                    SceneManager.SetActiveScene(activeScene);
                    if (SceneManager.GetActiveScene() != SceneManager.GetSceneByName(levelToLoad))
                    {
                        Debug.LogError("Current scene has failed to be set as the active scene, expect scene navigation to break");
                    }
                    else
                    {
                        //This is needed because we were having a race condition with the pointer control stuff. Game updating responses are being sent out before the
                        //level we need to actually grab them is even there.
                        if (!beforeCalled)
                        {
                            // The before-callbacks run as soon as the scene is active, before any
                            // network wait; the after-callbacks run only once that wait is over.
                            FindAndRunAllBeforeSceneTransitionFunctions();
                            beforeCalled = true;
                        }

                        while (true)
                        {
                            //Causes delay until network requests are over
                            if (!waitForNetwork || SolriVioUtility.GetGlobalCoroutineCount() <= 0)
                            {
                                FindAndRunAllAfterSceneTransitionFunctions();
                                SetActiveStateForLoadingScreen(false);
                                break;
                            }
                            else
                            {
                                SetActiveStateForLoadingScreen(true);
                                SetActiveStateForLoadingScreenNetworkText(true);
                                yield return new WaitForEndOfFrame();
                            }
                        }
                        // Leaves the search loop once the scene has been set and its callbacks
                        // have run.
                        break;
                    }
                }
                else
                {
                    attempts++;
                }
                yield return new WaitForEndOfFrame();
            }

            if (attempts > maxAttempts)
            {
                Debug.LogError("Current scene could not be found, expect scene navigation to break");
            }

            delayTriggered = false;

            // Allows the next request; cleared in both branches.
            transitionState = TransitionState.Inactive;
        }
        else
        {
            //Company removal routine if we didn't UnloadAllScenes earlier - not sure why this happens in erroring scenarios
            if (activeUnloadCourotine != null)
            {
                // Taken when the target is already loaded: there is no async load, so the timer is
                // stopped, the other scenes are unloaded and the loading screen is hidden at once.
                SolriVioUtility.StopGlobalCoroutine(activeUnloadCourotine);
            }

            UnloadAllScenes(levelToLoad);
            activeUnloadCourotine = null;
            unloadState = UnloadState.Inactive;

            SetActiveStateForLoadingScreen(false);

            // Logs only if setting the scene failed and the target is still not active.
            if (!SceneManager.SetActiveScene(SceneManager.GetSceneByName(levelToLoad)) && (SceneManager.GetActiveScene() != SceneManager.GetSceneByName(levelToLoad)))
            {
                Debug.LogError("Current scene has failed to be set as the active scene, expect scene navigation to break");
            }

            transitionState = TransitionState.Inactive;
        }

        // Reached at the end of both branches, so every accepted transition declares its ID
        // finished.
        SolriVioUtility.DeclareGlobalCoroutineFinished(uniID);
    }

    void SetActiveStateForLoadingScreen(bool isActive)
    {
        // Nothing happens when LoadingScreen is not loaded; otherwise every root object is
        // switched.
        if (SceneManager.GetSceneByName("LoadingScreen").isLoaded)
        {
            foreach (GameObject go in SceneManager.GetSceneByName("LoadingScreen").GetRootGameObjects())
            {
                go.SetActive(isActive);
            }
        }
    }

    void SetActiveStateForLoadingScreenNetworkText(bool isActive)
    {
        // Searches only two levels: children named LoadingPopup under each root, then their direct
        // children tagged LSNetworkInfo.
        if (SceneManager.GetSceneByName("LoadingScreen").isLoaded)
        {
            foreach (GameObject go in SceneManager.GetSceneByName("LoadingScreen").GetRootGameObjects())
            {
                //I think should put this into an array at some point similar to percentage.
                foreach (Transform child in go.transform)
                {
                    //This was done because getting all the child objs seperately was erroring
                    if (child.name == "LoadingPopup")
                    {
                        foreach (Transform grandChild in child.transform)
                        {
                            //This was done because getting all the child objs seperately was erroring
                            if (grandChild.tag == "LSNetworkInfo")
                            {
                                grandChild.gameObject.SetActive(isActive);
                            }
                        }
                    }
                }
            }
        }
    }

    void SetCurrentLoadingPercentage(string percentageLoaded)
    {
        // The Canvas root is looked up only until it is found and then kept; the text is stored
        // either way. Example: progress 0.45 is passed in as "45%".
        if (loadingScreenCanvasGameObject == null)
        {
            if (SceneManager.GetSceneByName("LoadingScreen").isLoaded)
            {
                GameObject[] gameObjects = (SceneManager.GetSceneByName("LoadingScreen")).GetRootGameObjects();

                for (int i = 0; i < gameObjects.Length; i++)
                {
                    if (gameObjects[i].name == "Canvas")
                    {
                        loadingScreenCanvasGameObject = gameObjects[i];
                        break;
                    }
                }
            }
        }
        percentLoadedStr = percentageLoaded;
    }

    public String GetCurrentLoadingPercentage()
    {
        return percentLoadedStr;
    }

    void SetCurrentSceneText(String setScene)
    {
        activeSceneStr = setScene;
    }

    public String GetCurrentSceneText()
    {
        return activeSceneStr;
    }

    /// <summary>
    /// Gathers every loaded scene except the manager, LoadingScreen, DontDestroyOnLoad and
    /// sceneToIgnore, growing the array by one for each match. It then starts an async unload for
    /// each, without waiting for any of them.
    /// </summary>
    void UnloadAllScenes(String sceneToIgnore)
    {
        Scene[] scenes = new Scene[0];

        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            String sceneName = SceneManager.GetSceneAt(i).name;
            // probably should have done this sooner, but it's not too late
            if ((sceneName != "SceneTransitionManager") && (sceneName != "LoadingScreen") && (sceneName != "DontDestroyOnLoad") && sceneName != sceneToIgnore)
            {
                //Don't judge. It was doing some stupid zero index thing and the clear was being a bit wonky, didn't have anything that was expandable
                Scene[] tempScene = (Scene[])scenes.Clone();
                scenes = new Scene[tempScene.Length + 1];

                for (int j = 0; j < tempScene.Length; j++)
                {
                    if (j < scenes.Length)
                    {
                        scenes[j] = tempScene[j];
                    }
                    else
                    {
                        Debug.LogError("An error has occured gathering scenes");
                    }
                }
                // The copy above keeps earlier matches, and the new scene goes into the added last
                // slot.
                scenes[scenes.Length - 1] = SceneManager.GetSceneAt(i);
            }
        }

        for (int i = 0; i < scenes.Length; i++)
        {
            // Scenes with build index -1 are left loaded.
            if (scenes[i].buildIndex != -1)
            {
                SceneManager.UnloadSceneAsync(scenes[i].name);
            }
        }
    }

    /// <summary>
    /// Runs on the active scene, which is the target here, and calls each ISceneTransitionTrigger
    /// under its root objects; GetComponentsInChildren skips inactive objects.
    /// </summary>
    void FindAndRunAllBeforeSceneTransitionFunctions()
    {
        for (int i = 0; i < SceneManager.GetActiveScene().GetRootGameObjects().Length; ++i)
        {
            GameObject root = SceneManager.GetActiveScene().GetRootGameObjects()[i];
            for (int j = 0; j < root.GetComponentsInChildren(typeof(ISceneTransitionTrigger)).Length; ++j)
            {
                ISceneTransitionTrigger desiredInterface = root.GetComponentsInChildren(typeof(ISceneTransitionTrigger))[j] as ISceneTransitionTrigger;
                desiredInterface.DoBeforeEnterSceneTransition();
            }
        }
    }

    /// <summary>
    /// Same search as the before-callbacks, but calls DoAfterEnterSceneTransition; it is called
    /// only after the network wait ends.
    /// </summary>
    void FindAndRunAllAfterSceneTransitionFunctions()
    {
        for (int i = 0; i < SceneManager.GetActiveScene().GetRootGameObjects().Length; ++i)
        {
            GameObject root = SceneManager.GetActiveScene().GetRootGameObjects()[i];
            for (int j = 0; j < root.GetComponentsInChildren(typeof(ISceneTransitionTrigger)).Length; ++j)
            {
                ISceneTransitionTrigger desiredInterface = root.GetComponentsInChildren(typeof(ISceneTransitionTrigger))[j] as ISceneTransitionTrigger;
                desiredInterface.DoAfterEnterSceneTransition();
            }
        }
    }
    #endregion
}
