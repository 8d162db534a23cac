/*
 * Drives start-up from the splash screen through the login gate, the EULA and disclaimer pages and
 * the games menu tile pages, using the player and scripted input. Some tests first edit the data
 * file the test server sends, with ServeChanged, or mark accounts paid, to reach the payment,
 * update and link cases. Each login goes through the same sequence: start at Splash_Screen, wait
 * for Login_Screen, type both fields and submit. Results are read from popup titles, button
 * states, MCP's user info and links, and the "OpenURL:" lines in Debug.Lines.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start of the app: the splash, the login gate, the EULA and the games menu.</summary>
public class ShellTests : PlayerSession
{
	/// <summary>
	/// Unlike the menu tests' helper, this one leaves the account's paid state as the server has it
	/// and takes the password explicitly.
	/// </summary>
	void LogIn(string user, string password)
	{
		player.Start("Splash_Screen", false);
		Assert.True(WaitFor("Login_Screen"));
		Do("type UsernameInput " + user, "type PasswordInput " + password, "click LoginButton", "wait 2");
	}

	/// <summary>
	/// Login problems of all kinds share one popup, and tests tell them apart by its title.
	/// </summary>
	static string PopupTitle() { return Object("LoginProblemPopup/Background/Title").GetComponent<TextMeshProUGUI>().text; }

	[Fact]
	public void TheSplashFadesInGetsTheLinksAndOpensTheLoginScreen()
	{
		player.Start("Splash_Screen", false);
		Do("wait 0.5");
		float alpha = Object("Canvas/Logo").GetComponent<Image>().color.a;
		// Half a second in, the logo is midway through its fade, with alpha between 0.3 and 0.7.
		Assert.InRange(alpha, 0.3f, 0.7f);
		Assert.True(WaitFor("Login_Screen"));
		Assert.False(Loaded("Splash_Screen"));
		// The splash has fetched the app links by now, so the reset link is no longer the
		// placeholder value.
		Assert.NotEqual("NOT_SET_YET", MCP.GetAppLinkByID("resetPasswordURL1"));
		Assert.NotNull(Object("UsernameInput"));
		Assert.NotNull(Object("PasswordInput"));
	}

	[Fact]
	public void TheLoginButtonWaitsForBothFieldsAndAWrongPasswordIsRefused()
	{
		player.Start("Splash_Screen", false);
		Assert.True(WaitFor("Login_Screen"));
		Do("type UsernameInput player", "wait 0.1");
		// With only the name typed, the login button stays disabled; it needs both fields.
		Assert.False(Object("LoginButton").GetComponent<Button>().interactable);
		Do("type PasswordInput wrong", "wait 0.1");
		Assert.True(Object("LoginButton").GetComponent<Button>().interactable);
		Do("click LoginButton", "wait 1");
		Assert.True(Object("IncorrectUsernameOrPassword").activeInHierarchy);
		// A refused login leaves no user info behind.
		Assert.Null(MCP.userInfo);
	}

	[Fact]
	public void AnUnpaidAccountStopsAtThePaymentPopupThoughTheServersDataFileSaysItPaid()
	{
		// Adds a paid flag to the user's record in the served data; the login below still stops at
		// the payment popup, so that flag does not decide payment.
		ServeChanged("\"firstName\": \"Player\",", "\"firstName\": \"Player\", \"hasPaid\": \"1\",");
		LogIn("player", "player1");
		Do("wait 3");
		Assert.Equal(MCP.Text("onboarding_dashboard_paymentpopover05_title"), PopupTitle());
		Assert.True(Loaded("Login_Screen"));
		Assert.False(Loaded("EULA_Screen") || Loaded("Games_Screen"));
		Do("click LoginProblemPopup/Background/NextButton");
		// The popup's next button opens the main payment gateway link.
		Assert.Contains("OpenURL: " + MCP.GetAppLinkByID("paymentGatewayMainURL1"), Debug.Lines);
	}

	[Fact]
	public void TabGoesFromTheClickedNameToThePasswordAndReturnLogsIn()
	{
		player.Start("Splash_Screen", false);
		Assert.True(WaitFor("Login_Screen"));
		// A real pointer click gives the name field focus, so Tab has a field to move from.
		ClickAt("UsernameInput");
		Do("key Tab");
		Assert.True(Object("PasswordInput").GetComponent<TMP_InputField>().isFocused);
		Assert.False(Object("UsernameInput").GetComponent<TMP_InputField>().isFocused);
		// Return submits the form like the login button; this account is unpaid, so it stops at
		// the payment popup.
		Do("type UsernameInput player", "type PasswordInput player1", "key Return", "wait 3");
		Assert.Equal(MCP.Text("onboarding_dashboard_paymentpopover05_title"), PopupTitle());
	}

	[Fact]
	public void ADisabledAccountIsShownItsProblem()
	{
		LogIn("blocked", "blocked1");
		// A blocked account is told its problem in the popup's description, not its title.
		Assert.Equal(MCP.Text("login_popup05_label01"), Object("LoginProblemPopup/Background/Description").GetComponent<TextMeshProUGUI>().text);
	}

	[Fact]
	public void APaidAccountAgreesToTheEulaAndDisclaimerAndReachesTheGames()
	{
		server.SetPaid("player", true);
		LogIn("player", "player1");
		Assert.True(WaitFor("EULA_Screen"));
		Do("wait 1");
		Assert.Equal(MCP.Text("onboarding_eula_maintitle"), Object("Canvas/Title").GetComponent<TextMeshProUGUI>().text);
		// Each page's continue button stays disabled until its agree checkbox is ticked.
		Assert.False(Object("EulaPage/ContinueButton").GetComponent<Button>().interactable);
		Do("click EulaPage/AgreeCheckbox", "wait 0.1", "click EulaPage/ContinueButton", "wait 2");
		Assert.Equal(MCP.Text("onboarding_disclaimer_maintitle"), Object("Canvas/Title").GetComponent<TextMeshProUGUI>().text);
		Do("click DisclaimerPage/AgreeCheckbox", "wait 0.1", "click DisclaimerPage/ContinueButton");
		Assert.True(WaitFor("Games_Screen"));
		// Both agreements are recorded on the user info once the games menu loads.
		Assert.True(MCP.userInfo.eulaAgreedGame && MCP.userInfo.disclaimerAgreedGame);
	}

	[Fact]
	public void AMandatoryUpdateOffersNoLeaveAndItsButtonOnlyOpensTheUpdate()
	{
		// Raising the served minimum version makes the running app too old, so the update is
		// mandatory.
		ServeChanged("\"minimum\": \"1.0.0.9.0\"", "\"minimum\": \"1.0.0.9.5\"");
		player.Start("Splash_Screen", false);
		Assert.True(WaitFor("Login_Screen"));
		Do("wait 2");
		Assert.NotNull(Object("OutOfDatePopup/Background/NextButton"));
		Assert.Null(Object("OutOfDatePopup/Background/LeaveButton"));
		Do("click OutOfDatePopup/Background/NextButton");
		Assert.Contains("OpenURL: " + MCP.GetAppLinkByID("updateGamesAppURL1"), Debug.Lines);
		// The only button opens the update link and also ends the app.
		Assert.True(player.Ended);
	}

	[Fact]
	public void AnOptionalUpdatesLeaveClosesThePopupAndTheLoginGoesOn()
	{
		// Raising only the current version makes the update optional, so the popup offers a leave
		// button.
		ServeChanged("\"current\": \"1.0.0.9.1\"", "\"current\": \"1.0.0.9.5\"");
		server.SetPaid("member", true);
		player.Start("Splash_Screen", false);
		Assert.True(WaitFor("Login_Screen"));
		Do("wait 2", "click OutOfDatePopup/Background/LeaveButton");
		Assert.Null(Object("OutOfDatePopup"));
		Do("type UsernameInput member", "type PasswordInput member1", "click LoginButton");
		Assert.True(WaitFor("Games_Screen"));
	}

	[Fact]
	public void StartedAtTheGamesMenuTheLinksAreTheServers()
	{
		// Changing the website path in the served data shows that the links come from the server
		// even when the splash is skipped.
		ServeChanged("/site/website", "/site/changed");
		player.Start("Games_Screen", true);
		Do("wait 0.5", "click WebsiteButton", "click CompanionAppButton", "click ContactButton", "wait 0.5", "click SupportLinkButton");
		Assert.Contains("OpenURL: http://localhost:8765/site/changed", Debug.Lines);
		Assert.Contains("OpenURL: http://localhost:8765/site/updateapp", Debug.Lines);
		Assert.Contains("OpenURL: http://localhost:8765/site/supportlink", Debug.Lines);
	}

	/// <summary>
	/// Only active tiles are read, in child order, so a partly filled last page yields fewer names.
	/// </summary>
	static string[] Tiles()
	{
		var names = new System.Collections.Generic.List<string>();
		foreach (Transform t in Object("Canvas/GameDisplay").transform)
			if (t.gameObject.activeSelf) names.Add(t.Find("GameNameText").GetComponent<TextMeshProUGUI>().text);
		return names.ToArray();
	}

	[Fact]
	public void AMousePressAndReleaseOnAButtonClicksIt()
	{
		player.Start("Games_Screen", true);
		Do("wait 0.5");
		ClickAt("RightArrow");
		Do("wait 2");
		Assert.Equal(new[] { "Robolink", "Mount Bounce", "Platform Planet", "Space Blocks" }, Tiles());
	}

	[Fact]
	public void TheGamesMenuShowsElevenGamesFourToAPageAndPlayOpensGameBase()
	{
		player.Start("Games_Screen", true);
		Do("wait 0.5");
		Assert.Equal(new[] { "Jungle Frenzy", "Spike Ball", "Desert Rush", "Tropical Crush" }, Tiles());
		Assert.False(Object("LeftArrow") != null);
		Do("click RightArrow", "wait 2");
		Assert.Equal(new[] { "Robolink", "Mount Bounce", "Platform Planet", "Space Blocks" }, Tiles());
		// The third page's pip jumps straight there, and the right arrow is gone on the last page,
		// as the left one is on the first.
		Do("click Pip(Clone)#3", "wait 2");
		Assert.Equal(new[] { "Ocean Recall", "Sheep Trail", "Temple of Gems" }, Tiles());
		Assert.Null(Object("RightArrow"));
		Do("click LeftArrow", "wait 2", "click GameButton~Robolink/PlayButton");
		// Play records the game's own scene, here HexConnect, and loads GameBase, which loads it.
		Assert.Equal("HexConnect", GameBase.sceneToLoad);
		Assert.True(WaitFor("GameBase"));
	}
}
