/*
 * Drives the app through the games menu's side menu, settings, contact and logout screens,
 * navigation history, pay popup, idle timeout, server message, debug info button and edition
 * colour. It starts scenes in the player and replays scripted input through Do, WaitFor and
 * ClickAt. Many tests log in through the splash and login screens first, while others start
 * straight at Games_Screen. Static state on MCP and ZingUpUtility outlives a test in this process,
 * so the constructor clears the menu history and tests that change MCP flags put them back in
 * finally blocks. Results are read from loaded scenes, objects, PlayerPrefs and the "OpenURL:"
 * lines captured in Debug.Lines.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The shell's side menus, settings, popups, navigation and services, used from the games menu.</summary>
public class ShellMenuTests : PlayerSession
{
	public ShellMenuTests()
	{
		// The history is static, so without this reset one test's screens would leak into the
		// exact history arrays checked after GamesButton and BackButton.
		ZingUpUtility.lastMenuScreen = null;
	}

	/// <summary>Logs a paid user in from the splash; a user who agreed to the EULA reaches the games menu.</summary>
	void LogIn(string user)
	{
		// Marked paid before the app starts, so the login sees a paid account and is not stopped
		// at a payment popup.
		server.SetPaid(user, true);
		player.Start("Splash_Screen", false);
		Assert.True(WaitFor("Login_Screen"));
		// The test server's accounts take the user name followed by 1 as their password, as
		// ShellTests also uses.
		Do("type UsernameInput " + user, "type PasswordInput " + user + "1", "click LoginButton");
	}

	void LogInToGames(string user)
	{
		LogIn(user);
		Assert.True(WaitFor("Games_Screen"));
		// Gives the menu a second of frames after it loads, before the tests click into it.
		Do("wait 1");
	}

	/// <summary>A new run of the app from the scene, in this process: MCP keeps what the last run learnt of the user.</summary>
	void RunFrom(string scene)
	{
		NewRun();
		player.Start(scene, true);
	}

	/// <summary>
	/// The gizmo's state reads true while the side menu is open, matching the canvas animator's
	/// SlideOn flag.
	/// </summary>
	static SideGizmo Gizmo() { return Object("SideGizmo").GetComponent<SideGizmo>(); }

	static string Text(string path) { return Object(path).GetComponent<TextMeshProUGUI>().text; }

	[Fact]
	public void TheSideMenuOpensClosesOnAClickOutsideAndOnceForItsOwnButtonAndQuits()
	{
		player.Start("Games_Screen", true);
		Do("wait 0.5", "click MenuButton");
		Assert.True(Gizmo().GetGizmoState());
		Assert.True(Object("Canvas").GetComponent<Animator>().GetBool("SlideOn"));
		// A press and release far from the menu, at (1000, 20), counts as a click outside and
		// closes it.
		Do("mouse 1000 20", "down", "up");
		Assert.False(Gizmo().GetGizmoState());
		// A press on its own button leaves the menu to that button, which closes it once.
		Do("click MenuButton");
		ClickAt("SideGizmo/ContactButton");
		Assert.False(Gizmo().GetGizmoState());
		// Quit ends the player run rather than loading a scene.
		Do("click QuitButton");
		Assert.True(player.Ended);
	}

	[Fact]
	public void SettingsStoreAndApplyTheVolumesTheSwitchesAndTheWindowSizeAndCancelCloses()
	{
		LogInToGames("member");
		Do("click MenuButton", "click SettingsButton", "wait 0.5");
		// Opening the settings also closes the side menu it came from.
		Assert.False(Gizmo().GetGizmoState());
		Assert.Equal(1f, Object("VolumeSlider").GetComponent<Slider>().value);
		// A drag from the slider's middle to a quarter along.
		Rect slider = EngineLoop.ScreenRect((RectTransform)Object("VolumeSlider").transform);
		Do(Mouse(slider.center), "down", Mouse(new Vector2(slider.x + slider.width / 4, slider.center.y)), "up");
		// The slider runs from 0 to 1 across its width, so a release a quarter of the way along
		// gives 0.25, checked to three decimal places, both stored and applied to the sound
		// manager.
		Assert.Equal(0.25f, PlayerPrefs.GetFloat(MCP.ppSoundVolume), 3);
		Assert.Equal(0.25f, SoundManager.Instance.GetSoundVolume(), 3);
		// Switching music off stores 0 and also disables the music slider.
		Do("click MusicSwitch", "wait 1");
		Assert.False(SoundManager.Instance.GetMusicEnabled());
		Assert.Equal(0, PlayerPrefs.GetInt(MCP.ppMusicEnabled));
		Assert.False(Object("MusicSlider").GetComponent<Slider>().interactable);
		// One click on the size slider gives a 1280-wide window and stores the toggle as 1 under
		// its own key.
		Do("click ScreenSizeSlider", "wait 0.1");
		Assert.Equal(1280, Screen.width);
		Assert.Equal(1, PlayerPrefs.GetInt("ToggleState_Game"));
		Do("click CancelButton", "wait 0.1");
		Assert.Null(Object("SettingsCanvas(Clone)"));
		// No exception was raised in the engine loop at any step of the settings flow.
		Assert.Empty(EngineLoop.Exceptions);
	}

	[Fact]
	public void ContactOpensTheSupportLinkAndClosesAndLogoutAsksThenReturnsToTheSplash()
	{
		LogInToGames("member");
		Do("click MenuButton", "click ContactButton");
		Assert.True(WaitFor("ContactScreen"));
		// The support link is followed by the popup's close button, which unloads the whole
		// contact screen.
		Do("click SupportLinkButton", "click ContactCanvas/SupportPopup/CloseButton", "wait 0.5");
		Assert.Contains("OpenURL: " + MCP.GetAppLinkByID("supportLink1"), Debug.Lines);
		Assert.False(Loaded("ContactScreen"));

		// Dismissing the confirmation removes the popup and leaves the user logged in; only its
		// logout button goes on.
		Do("click MenuButton", "click LogoutButton", "click LogoutPopup(Clone)/Background/DismissButton", "wait 0.1");
		Assert.Null(Object("LogoutPopup(Clone)"));
		Do("click MenuButton", "click LogoutButton", "click LogoutPopup(Clone)/Background/LogoutButton");
		Assert.True(WaitFor("Splash_Screen"));
		// Logging out clears the login flag, and the splash then goes on to the login screen as at
		// start.
		Assert.False(MCP.loginSuccess);
		Assert.True(WaitFor("Login_Screen"));
	}

	[Fact]
	public void InAGameTheSideMenuPausesAndOpensTheSettings()
	{
		LogInToGames("member");
		// Robolink sits on the second page of tiles, so the right arrow comes before its play
		// button.
		Do("click RightArrow", "wait 2", "click GameButton~Robolink/PlayButton");
		Assert.True(WaitFor("HexConnect"));
		// The game scene loads its base asynchronously, so clicks wait, for up to five seconds,
		// until GameBase exists and is in its Intro state.
		Assert.True(EngineLoop.RunUntil(() => GameBase.Instance != null && GameBase.Instance.GetCurrentState() == GameBase.InternalState.Intro, 5));
		Do("click InstructionCanvas/PlayButton", "wait 0.2", "click Level~1", "wait 1");
		Do("click SideMenuButton", "wait 2");
		Assert.True(GameBase.Instance.IsPaused());
		Do("click SideMenu/SettingsButton", "wait 1");
		Assert.NotNull(Object("SettingsCanvas(Clone)"));
		// The in-game side menu hides itself by scaling to zero width once the settings open.
		Assert.Equal(0f, Object("SideMenu").transform.localScale.x);
	}

	[Fact]
	public void TheTopButtonsOpenTheirLinksAValidCourseGoesToTheGamesAndBackReturnsThroughTheHistory()
	{
		LogInToGames("member");
		Do("click WebsiteButton", "click CompanionAppButton", "click ShareButton");
		Assert.Contains("OpenURL: " + MCP.GetAppLinkByID("websiteURL1"), Debug.Lines);
		Assert.Contains("OpenURL: " + MCP.GetAppLinkByID("updateAppURL1"), Debug.Lines);
		// The share link has its name placeholder replaced by the user's display name and its
		// percent placeholder by "0%25", a URL-encoded percent sign.
		Assert.Contains("OpenURL: " + MCP.GetAppLinkByID("facebookShareCommitmentURL1").Replace("ZING_NAME", "Member").Replace("ZING_PERCENT", "0%25"), Debug.Lines);
		Do("click GamesButton", "wait 1");
		Assert.Null(Object("PleasePayPopup(Clone)"));
		Assert.Contains(Debug.Lines, l => l.Contains("LOADING SCENE:  Games_Screen"));
		// Each menu screen is appended in order as it is reached.
		Assert.Equal(new[] { "Login_Screen", "Games_Screen" }, ZingUpUtility.lastMenuScreen);
		// Back loads the last screen in the history and removes it: [Login_Screen, Games_Screen]
		// reloads the games menu and leaves [Login_Screen], and a second Back loads Login_Screen
		// and leaves the list empty.
		Do("click BackButton", "wait 2");
		Assert.True(Loaded("Games_Screen"));
		Assert.Equal(new[] { "Login_Screen" }, ZingUpUtility.lastMenuScreen);
		Do("click BackButton");
		Assert.True(WaitFor("Login_Screen"));
		Do("wait 1");
		Assert.False(Loaded("Games_Screen"));
		Assert.Empty(ZingUpUtility.lastMenuScreen);
	}

	[Fact]
	public void ACourseOverStopsTheLoginAndTheGamesButtonShowsThePayPopupWithItsLink()
	{
		// This user is marked paid, yet the login stops at a course-over problem popup.
		LogIn("lapsed");
		Do("wait 3");
		Assert.Equal(MCP.Text("login_popup09_title"), Text("LoginProblemPopup/Background/Title"));
		Assert.False(Loaded("Games_Screen"));

		// Started behind the login, with what the refused login learnt of the user.
		RunFrom("Games_Screen");
		Do("wait 0.5", "click GamesButton");
		Assert.Equal(MCP.Text("completion_extension_popovertitle01"), Text("PleasePayPopup(Clone)/Background/Title"));
		// The popup body joins two localised texts with nothing between them.
		Assert.Equal(MCP.Text("completion_extension_popovertext04") + MCP.Text("completion_extension_popovertext05"), Text("PleasePayPopup(Clone)/Background/Body"));
		Do("click PleasePayPopup(Clone)/Background/PurchaseButton");
		Assert.Contains("OpenURL: " + MCP.GetAppLinkByID("paymentGatewayExtensionURL1"), Debug.Lines);
		// Closing the pay popup leaves the games menu loaded.
		Do("click PleasePayPopup(Clone)/Background/CloseButton", "wait 0.1");
		Assert.Null(Object("PleasePayPopup(Clone)"));
		Assert.True(Loaded("Games_Screen"));
	}

	[Fact]
	public void AnHourWithoutAClickLogsOutThroughTheTimeoutPopup()
	{
		LogInToGames("member");
		// The clock runs fast: a frame, and a fixed step, is a second of game time.
		Time.timeScale = 60;
		Time.fixedDeltaTime = 1;
		// The press between the waits restarts the idle count: 50 and 20 together would pass 60,
		// yet no popup shows, and it appears only after a further 45, with 65 since the press.
		Do("wait 50", "down", "up", "wait 20");
		Assert.Null(Object("TimeoutPopup(Clone)"));
		Do("wait 45");
		Do("click TimeoutPopup(Clone)/Background/NextButton");
		// Normal timing comes back before the splash is awaited, so the rest of the run is at the
		// usual pace.
		Time.timeScale = 1;
		Time.fixedDeltaTime = 0.02f;
		Assert.True(WaitFor("Splash_Screen"));
		Assert.False(MCP.loginSuccess);
	}

	[Fact]
	public void TheGamesMenuShowsTheServerMessageAndItsCloseButtonHidesIt()
	{
		player.Start("Games_Screen", true);
		Do("wait 1");
		// The message is the one served by the test server's data, shown in the menu's panel.
		Assert.Equal("The games will be unavailable on Sunday from 02:00 to 04:00 for maintenance.", Text("ServerMessagePanel/Server Message"));
		Do("click ServerMessagePanel/CloseButton");
		Assert.Null(Object("ServerMessagePanel"));
	}

	[Fact]
	public void TheAppInfoButtonShowsOnlyInDebugAndOpensTheAppInfo()
	{
		player.Start("Games_Screen", true);
		Do("wait 0.1");
		// With the debug flag off, the menu is built without the info button.
		Assert.Null(Object("AppInfoButton"));
		try
		{
			MCP.isDebug = true;
			// A new run builds the menu again with the flag now set.
			RunFrom("Games_Screen");
			Do("wait 0.1", "click AppInfoButton");
			Assert.Equal("Text File: Text/Localisation", Text("DebugAppInfoPanel/TextFile"));
		}
		finally
		{
			MCP.isDebug = false;
		}
	}

	[Fact]
	public void TheEditionSetsTheMenusBackgroundColour()
	{
		try
		{
			// The edition value is static and read at menu start; the finally block sets it back
			// to 1 for the tests that follow.
			MCP.appTypeVanity = "3";
			player.Start("Games_Screen", true);
			Do("wait 0.1");
			Assert.Equal(new Color(0.298f, 0.686f, 0.314f), Object("Canvas/Background").GetComponent<Image>().color);
		}
		finally
		{
			MCP.appTypeVanity = "1";
		}
	}
}
