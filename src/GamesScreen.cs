/*
 * Game selection screen that shows a fixed list of games four at a time. Start builds the list,
 * adds one pip per page and creates at most four button slots. Changing page swaps the games in
 * those same slots instead of creating new ones. The arrows, the pips and ChangeToPage all move
 * pageIndex, and the changingPage flag drops any request made while a change is still animating.
 * StartGame records the chosen scene and the current page, takes a screenshot and loads GameBase,
 * and returnPageIndex brings the screen back to the same page on its next Start. The rank methods
 * ask for one rank per entry of gameNames in turn, retrying on failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GamesScreen : MonoBehaviour
{
    [Serializable]
    public class AvailableGame
    {
        public Sprite gameIconSprite;
        public string gameNameText;
        public string playGameSceneToLoad;

        public AvailableGame(Sprite _gameIconSprite, string _gameNameText,string _playGameSceneToLoad)
        {
            this.gameIconSprite = _gameIconSprite;
            this.gameNameText = _gameNameText;
            this.playGameSceneToLoad = _playGameSceneToLoad;
        }
    }
    
    /// <summary>
    /// Holds the last frame captured by LoadMenuAfterScreenshot, kept static so it outlives this
    /// screen when the next scene loads.
    /// </summary>
    public static Texture2D screenshot;

    /// <summary>
    /// Set by StartGame and read in Start. The default of -1, like 0, leaves the screen on its
    /// first page.
    /// </summary>
    public static int returnPageIndex = -1;
    
    public GameObject localCanvas;
    public GameObject gameDisplay;
    public GameObject debugAppInfoPanel;

    public Transform leftButton;
    
    public Transform rightButton;

    public Transform pipsParent;
    public Transform gamesButtonsParent;

    public Transform pipPrefab;
    public Transform gameButtonPrefab;
    
    public TextMeshProUGUI debugTextFileObj;

    /// <summary>
    /// Index 0 colours the pip of the current page and index 1 colours every other pip.
    /// </summary>
    public Color[] pipColours;

    /// <summary>
    /// Parallel to availableGames in the same order. It holds the ids used for rank requests, and
    /// currentGameRankIndex is the position of the next one.
    /// </summary>
    private List<string> gameNames;
    private List<string> rankStrings;
    private int currentGameRankIndex;
    private const int maxRetryNumber = 5;

    private List<AvailableGame> availableGames;

    private List<Transform> orderedPips;
    private List<Transform> orderedGameButtons;
    /// <summary>
    /// True from the start of AnimateAndChangeGameButtons until it ends. ChangeToPage ignores
    /// requests while it is set.
    /// </summary>
    private bool changingPage;

    private int pageIndex;
    private const int NUMBER_OF_GAME_BUTTONS_ON_PAGE = 4;

    private void Start()
    {
        // Any GameBase still alive when this screen starts is destroyed.
        if (GameBase.Instance != null)
        {
            GameBase.DestroyGameBase();
        }

        debugTextFileObj.text = "Text File: " + SolriVioUtility.GetLocalizationFilePath();
        
        availableGames = new List<AvailableGame>();
        
        gameNames = new List<string>();
        rankStrings = new List<string>();

            // The order of these entries sets the paging: game i goes on page i / 4 in slot i % 4.
            // With these 11 games, page 0 holds games 0 to 3, page 1 holds 4 to 7 and page 2 holds
            // 8 to 10.
            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectJungleFrenzy"), MCP.Text("games_title_game08_maintitle01"), "JungleFrenzy"));
            gameNames.Add("junglefrenzy");
            
            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectSpikeBall"), MCP.Text("games_title_game11_maintitle01"), "Jezzball"));
            gameNames.Add("spikeball");

            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectDesertRush"), MCP.Text("games_title_game10_maintitle01"), "DesertRush"));
            gameNames.Add("desertrush");
            
            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectTropicalCrush"), MCP.Text("games_title_game09_maintitle01"), "InsAndOuts"));
            gameNames.Add("tropicalcrush");

            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectRobolink"), MCP.Text("games_title_game05_maintitle01"), "HexConnect"));
            gameNames.Add("hexconnect");
            
            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectMountBounce"), MCP.Text("games_title_game06_maintitle01"), "MountBounce"));
            gameNames.Add("montbounce");
            
            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectPlatformPlanet"), MCP.Text("games_title_game07_maintitle01"), "PlatformPlanet"));
            gameNames.Add("platformplanet");
        
            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectSpaceblocks"), MCP.Text("games_title_game04_maintitle01"), "BrainBlocks"));
            gameNames.Add("brainblocks");
        
            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectOceanRecall"), MCP.Text("games_title_game03_maintitle01"), "BlockPairs"));
            gameNames.Add("blockpairs");

            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectSheepTrail"), MCP.Text("games_title_game02_maintitle01"), "Mindstream"));
            gameNames.Add("mindstream");

            availableGames.Add(new AvailableGame(Resources.Load<Sprite>("Games/Games Home Screen/gamesSelectTempleOfGems"), MCP.Text("games_title_game01_maintitle01"), "Synapse"));
            gameNames.Add("synapse");

        orderedPips = new List<Transform>();
        orderedGameButtons = new List<Transform>();

        // One pip per page: with 11 games, 11 / 4 = 2.75 rounds up to 3 pips.
        for (int i = 0; i < Mathf.Ceil((float)availableGames.Count / (float)NUMBER_OF_GAME_BUTTONS_ON_PAGE); i++)
        {
            Transform pipObj = Instantiate(pipPrefab);
            pipObj.SetParent(pipsParent);
            pipObj.localPosition = Vector3.zero;
            pipObj.localScale = Vector3.one;
            // pageIndex is still 0 here, so the first pip gets the current-page colour.
            pipObj.GetComponent<Image>().color = (i == pageIndex) ? pipColours[0] : pipColours[1];
            if (availableGames.Count > NUMBER_OF_GAME_BUTTONS_ON_PAGE)
            {
                // Copying i gives each closure its own page number. A C# for loop shares a single
                // i across iterations, so capturing it directly would hand every pip the final
                // value.
                int requiredIndexForPageAction = i;
                pipObj.GetComponent<Button>().onClick.AddListener(delegate { ChangeToPage(requiredIndexForPageAction); });
                if (i == 0)
                {
                    // The current page's pip is not clickable, and AnimatePips moves this disabled
                    // state along with the page.
                    pipObj.GetComponent<Button>().enabled = false;
                }
            }
            orderedPips.Add(pipObj);
        }

        // Only the first page's games get slot objects, at most four. Later pages reuse these
        // slots through ChangeGameButton, which also replaces the listeners added here.
        for (int i = 0; i < NUMBER_OF_GAME_BUTTONS_ON_PAGE; i++)
        {
            int gameIndex = i;

            if (gameIndex <= availableGames.Count - 1)
            {
                Transform gameButtonObj = Instantiate(gameButtonPrefab);
                gameButtonObj.name = "GameButton~" + availableGames[gameIndex].gameNameText;
                gameButtonObj.SetParent(gamesButtonsParent);
                gameButtonObj.localPosition = Vector3.zero;
                gameButtonObj.localScale = Vector3.one;
                
                Transform icon = gameButtonObj.Find("Icon");

                icon.GetComponent<Image>().sprite = availableGames[gameIndex].gameIconSprite;
                gameButtonObj.Find("GameNameText").GetComponent<TextMeshProUGUI>().text = availableGames[gameIndex].gameNameText;
                gameButtonObj.Find("PlayButton").GetComponent<Button>().onClick.AddListener(delegate { StartGame(availableGames[gameIndex].playGameSceneToLoad); });
                icon.GetComponent<Button>().onClick.AddListener(delegate { StartGame(availableGames[gameIndex].playGameSceneToLoad); });
                
                orderedGameButtons.Add(gameButtonObj);
            }
        }

        // Page 0 is already on screen, so only a later page is restored, without the sound and
        // animation.
        if (returnPageIndex > 0)
        {
            ChangeToPage(returnPageIndex, false);
        }
        
        currentGameRankIndex = 0;
    }

    /// <summary>
    /// Requests the rank of the game at currentGameRankIndex. Each success moves on to the next
    /// game, so there is only one request at a time.
    /// </summary>
    void GetGameRanks()
    {
        StartCoroutine(MCP.GetUserRank(GetGameRanksSuccess, GetGameRanksFailed, 0, gameNames[currentGameRankIndex]));
    }

    void GetGameRanksSuccess(string rank)
    {
        // Ranks are stored as "#" plus the returned value. When every game is done they are logged
        // joined, as in "#3, #12, ".
        rankStrings.Add("#" + rank);

        currentGameRankIndex++;

        if (currentGameRankIndex < gameNames.Count)
        {
            GetGameRanks();
        }
        else
        {
            string log = string.Empty;
            for (int i = 0; i < rankStrings.Count; i++)
            {
                log += rankStrings[i] + ", ";
            }
            
            Debug.Log("Ranks: " + log);
        }
    }

    void RetryGetGameRanks()
    {
        // Restarts the request for the current game with a retry number of 0.
        GetGameRanksFailed(0);
    }

    void GetGameRanksFailed(int _retryNumber)
    {
        // Once _retryNumber is above 5, the game is recorded as rank "0" (stored as "#0") and the
        // chain moves on to the next game, so one failing game does not stop the rest.
        if (_retryNumber > maxRetryNumber)
        {
            GetGameRanksSuccess("0");
        }
        else
        {
            // Otherwise the request for the same game is made again, with _retryNumber passed back
            // to MCP.GetUserRank.
            StartCoroutine(MCP.GetUserRank(GetGameRanksSuccess, GetGameRanksFailed, _retryNumber, gameNames[currentGameRankIndex]));
        }
    }

    public void OnEnable()
    {
        Debug.Log("Playing menu music");
        // Runs each time the screen is enabled, fading the menu music in over 2.5 seconds.
        SoundManager.Instance.CrossFadeMusic(MCP.menuMusic, 2.5f);
    }

    System.Collections.IEnumerator LoadMenuAfterScreenshot()
    {
        // Waiting for the end of the frame lets rendering finish before ReadPixels copies the
        // screen. Apply then commits the pixels to the texture.
        yield return new WaitForEndOfFrame();

        if (screenshot != null)
        {
            screenshot = null;
        }
        screenshot = new Texture2D(Screen.width, Screen.height);
        screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenshot.Apply();
        
        // The scene changes only after the capture, so the screenshot shows this screen.
        StartCoroutine(SolriVioUtility.LoadMenu("GameBase"));
    }

    public void StartGame(string sceneName)
    {
        SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1, 1, 0);
        
        // GameBase reads sceneToLoad to know which game to start. Storing pageIndex lets Start
        // reopen this page on return.
        GameBase.sceneToLoad = sceneName;
        returnPageIndex = pageIndex;
        StartCoroutine(LoadMenuAfterScreenshot());
    }

    public void Update()
    {
        // With one page or fewer both arrows are hidden. Otherwise the first page hides the left
        // arrow, the last hides the right, and any middle page shows both. With 11 games, page 1
        // shows both arrows.
        if (availableGames.Count <= NUMBER_OF_GAME_BUTTONS_ON_PAGE)
        {
            leftButton.gameObject.SetActive(false);
            rightButton.gameObject.SetActive(false);
        }
        else
        {
            leftButton.gameObject.SetActive(true);
            rightButton.gameObject.SetActive(true);

           

            if (pageIndex == 0)
            {
               
                leftButton.gameObject.SetActive(false);
                rightButton.gameObject.SetActive(true);
            }
            else if (pageIndex == orderedPips.Count - 1)
            {
               
                leftButton.gameObject.SetActive(true);
                rightButton.gameObject.SetActive(false);
            }
        }
    }

    public void ToggleAppInfoPanel(bool _enable)
    {
        debugAppInfoPanel.SetActive(_enable);
    }

    public void OpenEULA()
    {
        StartCoroutine(SolriVioUtility.LoadMenu("EULA_Screen"));
    }
    
    public void IncrementPage()
    {
        // No bounds check is done here. Update keeps the pages in range by hiding the arrow that
        // would step past the first or last page.
        ChangeToPage(pageIndex + 1);
    }

    public void DecrementPage()
    {
        ChangeToPage(pageIndex - 1);
    }

    public void ChangeToPage(int index, bool animate = true)
    {
        Debug.Log("ChangeToPage: " + index);
        // A request for the current page, or one made while a change is animating, is dropped.
        // Pips do not check changingPage, so their animation is not covered by this flag.
        if (!changingPage && pageIndex != index)
        {
            // When animate is false, as when Start restores a page, no click sound is played.
            if (animate)
            {
                SoundManager.Instance.PlaySFX(SoundManager.buttonClick, 1f, 1f, 0);
            }
            int lastPageIndex = pageIndex;
            pageIndex = index;

            // StartCoroutine runs the button coroutine up to its first yield before returning, so
            // changingPage is already true here. The pip animation then runs alongside the
            // buttons.
            StartCoroutine(AnimateAndChangeGameButtons(animate));
            StartCoroutine(AnimatePips(orderedPips[pageIndex], orderedPips[lastPageIndex],animate));
        }
    }

    /// <summary>
    /// pip1 is the new page's pip and pip2 the old one. Both shrink to nothing, swap colours and
    /// button states, grow back, and then the new pip pulses to 1.3 and back. Without animate, only
    /// the swap happens.
    /// </summary>
    System.Collections.IEnumerator AnimatePips(Transform pip1, Transform pip2,bool animate)
    {
        if (animate)
        {
            StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(pip1.gameObject, 1, 0));
            yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(pip2.gameObject, 1, 0));
        }
        
        pip1.GetComponent<Image>().color = pipColours[0];
        pip2.GetComponent<Image>().color = pipColours[1];
        
        // The pip of the page now showing cannot be clicked, and the page left behind becomes
        // clickable again.
        pip1.GetComponent<Button>().enabled = false;
        pip2.GetComponent<Button>().enabled = true;
        
        if (animate)
        {
            StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(pip1.gameObject, 0, 1));
            yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(pip2.gameObject, 0, 1));
           
            yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(pip1.gameObject, 1, 1.3f, 5));
            yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(pip1.gameObject, 1.3f, 1, 5));
        }
    }

    IEnumerator AnimateAndChangeGameButtons(bool animate = true)
    {
        changingPage = true;
        
        yield return StartCoroutine(GameButtonsDisappear(animate));

        for (int i = 0; i < orderedGameButtons.Count; i++)
        {
            // Maps slot i to a game on the current page. For example, page 2 slot 1 gives 1 + 2 ×
            // 4 = game 9.
            int gameIndex = i + (pageIndex * NUMBER_OF_GAME_BUTTONS_ON_PAGE);

            // Slots past the last game keep their old contents. GameButtonsAppear skips them, so
            // they stay inactive.
            if (gameIndex < availableGames.Count)
            {
                ChangeGameButton(orderedGameButtons[i], availableGames[gameIndex].gameIconSprite, availableGames[gameIndex].gameNameText, availableGames[gameIndex].playGameSceneToLoad);
            }
        }

        yield return StartCoroutine(GameButtonsAppear(animate));
        
        changingPage = false;
    }

    IEnumerator GameButtonsDisappear(bool animate)
    {
        // All slots shrink at the same time with the same settings. Only the last one is waited
        // on, and it finishes alongside the others.
        for (int i = 0; i < orderedGameButtons.Count; i++)
        {
            if (i == orderedGameButtons.Count - 1)
            {
                //wait for last game button to disappear
                yield return StartCoroutine(GameButtonDisappear(orderedGameButtons[i], animate, true));
            }
            else
            {
                StartCoroutine(GameButtonDisappear(orderedGameButtons[i], animate, true));
            }
        }
    }
    
    IEnumerator GameButtonsAppear(bool animate)
    {
        for (int i = 0; i < orderedGameButtons.Count; i++)
        {
            // Only slots holding a game on this page are shown. If the last slot is unused, as on
            // page 2 of 11 games, nothing is waited on, and the coroutine ends while the other
            // buttons are still growing.
            if (i + (pageIndex * NUMBER_OF_GAME_BUTTONS_ON_PAGE) < availableGames.Count)
            {
                if (i == orderedGameButtons.Count - 1)
                {
                    //wait for last game button to appear
                    yield return StartCoroutine(GameButtonAppear(orderedGameButtons[i], animate, true));
                }
                else
                {
                    //don't wait for other buttons to appear
                    StartCoroutine(GameButtonAppear(orderedGameButtons[i], animate, true));
                }
            }
        }
    }

    void ChangeGameButton(Transform gameButton, Sprite newSprite, string newGameName, string newSceneToLoad)
    {
        gameButton.name = "GameButton~" + newGameName;
        
        Transform icon = gameButton.Find("Icon");
        Button iconButton = icon.GetComponent<Button>();

        icon.GetComponent<Image>().sprite = newSprite;
        // Clearing the listeners removes the previous game's handlers, including those added in
        // Start, so a click starts only the new scene. RemoveAllListeners leaves listeners set in
        // the inspector in place.
        iconButton.onClick.RemoveAllListeners();
        iconButton.onClick.AddListener(delegate { StartGame(newSceneToLoad); });
        
        gameButton.Find("GameNameText").GetComponent<TextMeshProUGUI>().text = newGameName;

        Transform playButton = gameButton.Find("PlayButton");
        Button playButtonButton = playButton.GetComponent<Button>();
        
        playButtonButton.onClick.RemoveAllListeners();
        playButtonButton.onClick.AddListener(delegate { StartGame(newSceneToLoad); });
    }
    
    IEnumerator GameButtonAppear(Transform gameButton, bool animate,bool activate = false)
    {
        if (activate)
        {
            // The slot is reactivated first, since GameButtonDisappear left it inactive.
            gameButton.gameObject.SetActive(true);
        }
        
        if (animate)
        {
            yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(gameButton.gameObject, 0, 1,2.5f, true));
        }
        else
        {
            gameButton.transform.localScale = Vector3.one;
        }
        // Clicks come back only after the button has reached full size.
        gameButton.Find("Icon").GetComponent<Button>().interactable = true;
        gameButton.Find("PlayButton").GetComponent<Button>().interactable = true;
    }
    
    IEnumerator GameButtonDisappear(Transform gameButton, bool animate, bool deactivate = false)
    {
        gameButton.name = "GameButtonUnused";
        // Clicks are turned off before the shrink starts, so a button on its way out cannot start
        // a game.
        gameButton.Find("Icon").GetComponent<Button>().interactable = false;
        gameButton.Find("PlayButton").GetComponent<Button>().interactable = false;
        if (animate)
        {
            yield return StartCoroutine(AnimateHelper.SmoothStepGameObjectScale(gameButton.gameObject, 1,0,2.5f, true));
        }
        else
        {
            // Without animation the slot collapses on x only, keeping 1 on y and z.
            gameButton.localScale = new Vector3(0,1,1);
        }
        
        if (deactivate)
        {
            gameButton.gameObject.SetActive(false);
        }
    }
}
