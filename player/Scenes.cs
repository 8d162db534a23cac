/*
 * Builds the app's screens and prefabs in code and makes them loadable. Register first adds an
 * audio mixer and a GUI skin under fixed keys. It then uses reflection to find every static method
 * of Scenes, across all its partial parts, that is marked [Scene] or [Prefab]. Each marked method
 * is handed to EngineLoop as a scene or prefab builder. Each builder creates its objects through
 * Make, adds the project's components, and fills the fields and click listeners those components
 * read. Helpers here (LoginPopup, EditionSprites, SideGizmoButton, GameButtonPrefab) build the
 * pieces that several screens repeat.
 */
using System;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Marks a builder of Scenes as the scene of that name.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class SceneAttribute : Attribute
{
	/// <summary>
	/// The key that Register passes to EngineLoop.RegisterScene for the marked method.
	/// </summary>
	public readonly string Name;
	public SceneAttribute(string name) { Name = name; }
}

/// <summary>Marks a builder of Scenes as the prefab that Resources.Load finds at that path.</summary>
[AttributeUsage(AttributeTargets.Method)]
public class PrefabAttribute : Attribute
{
	/// <summary>
	/// The key that Register passes to EngineLoop.RegisterPrefab for the marked method.
	/// </summary>
	public readonly string Path;
	public PrefabAttribute(string path) { Path = path; }
}

/// <summary>
/// The scene files' part: a builder for each scene that the code loads, creating the scene's objects
/// with the project's own components and wiring the fields and events that the code reads, and for
/// each prefab that it loads by path. Each builder carries [Scene(name)] or [Prefab(path)].
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Scenes and prefabs become reachable through EngineLoop only after this call has registered
	/// them. Register itself just binds each name to a delegate and runs no builder.
	/// </summary>
	public static void Register()
	{
		// The mixer is created with the group names listed, and its name matches its key. The skin
		// is built the same way.
		EngineLoop.RegisterAsset("ZingAudioMixer", new UnityEngine.Audio.AudioMixer("Master", "sfx", "sfxreverb", "sfxdelay", "duck", "music") { name = "ZingAudioMixer" });
		EngineLoop.RegisterAsset("GUI/NewZingSkin", new GUISkin { name = "NewZingSkin" });
		// Sorting by name gives a fixed registration order, because reflection does not promise
		// any order. Private builders are found too, through NonPublic.
		foreach (MethodInfo m in typeof(Scenes).GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).OrderBy(m => m.Name))
		{
			var scene = (SceneAttribute)Attribute.GetCustomAttribute(m, typeof(SceneAttribute));
			// CreateDelegate throws if a [Scene] method is not a parameterless void method. The
			// mismatch therefore shows up inside Register itself.
			if (scene != null) EngineLoop.RegisterScene(scene.Name, (Action)Delegate.CreateDelegate(typeof(Action), m));
			var prefab = (PrefabAttribute)Attribute.GetCustomAttribute(m, typeof(PrefabAttribute));
			// A [Prefab] method must take no arguments and return GameObject. Otherwise this cast
			// to Func<GameObject> throws during Register.
			if (prefab != null) EngineLoop.RegisterPrefab(prefab.Path, (Func<GameObject>)Delegate.CreateDelegate(typeof(Func<GameObject>), m));
		}
	}

	/// <summary>
	/// Builds no objects. Registering it still makes the name a scene that can be loaded.
	/// </summary>
	[Scene("SceneTransitionManager")]
	static void SceneTransitionManagerScene() { }

	[Scene("LoadingScreen")]
	static void LoadingScreen()
	{
		GameObject canvas = Make.Canvas("Canvas");
		Make.Image("Background", canvas.transform, 0, 0, 1920, 1080);
		GameObject popup = Make.Panel("LoadingPopup", canvas.transform, 0, 0, 600, 300);
		Make.Text("LoadingText", popup.transform, "Loading");
		// No field is given a reference to this text. Its tag is the only handle this builder
		// attaches to it.
		Make.Text("NetworkText", popup.transform, "Waiting for the network", 0, -60).gameObject.tag = "LSNetworkInfo";
		// Added last, after every child exists under the canvas.
		canvas.AddComponent<LoadingBackground>();
		// SceneTransitionManager shows the loading screen only while a transition waits.
		canvas.SetActive(false);
	}

	[Scene("Splash_Screen")]
	static void SplashScreen()
	{
		GameObject canvas = Make.Canvas("Canvas");
		var splash = canvas.AddComponent<Splash_Screen>();
		splash.localCanvas = canvas;
		splash.logoImage = Make.Image("Logo", canvas.transform, 0, 0, 600, 300);
		// Gives the logo one sprite per edition, loaded from "GUI/Logos/logo1" through
		// "GUI/Logos/logo5".
		splash.logoImage.gameObject.AddComponent<BuildSpriteSwapper>().m_asMapper = EditionSprites("GUI/Logos/logo");
		// The splash names the login scene, which is registered further down in this class.
		splash.levelToLoad = "Login_Screen";
		splash.fadeInDuration = 1f;
		splash.holdDuration = 1f;
		splash.fadeOutDuration = 0.5f;
		splash.logoEndPos = new Vector3(0, 350, 0);
		splash.logoEndSize = new Vector2(300, 150);
	}

	/// <summary>A popup laid out as Login_Screen reads it: Background with Title, Description, LeaveButton and NextButton/Text.</summary>
	static GameObject LoginPopup(string name, Transform parent, UnityEngine.Events.UnityAction next, UnityEngine.Events.UnityAction leave)
	{
		// Popups here are created with the trailing false argument, which the always-visible
		// panels do not pass.
		GameObject popup = Make.Panel(name, parent, 0, 0, 800, 500, false);
		GameObject background = Make.Image("Background", popup.transform, 0, 0, 800, 500).gameObject;
		// The children are named Title and Description and sit under Background, which matches the
		// path the summary gives. Renaming them or moving them out of Background breaks that
		// layout.
		Make.Text("Title", background.transform, "", 0, 180, 700);
		Make.Text("Description", background.transform, "", 0, 60, 700, 150);
		Make.Button("NextButton", background.transform, next, "OK", 150, -180);
		// Leave shows only where the code switches it on (an optional update, some login problems).
		Make.Button("LeaveButton", background.transform, leave, "Leave", -150, -180).gameObject.SetActive(false);
		return popup;
	}

	[Scene("Login_Screen")]
	static void LoginScreen()
	{
		GameObject canvas = Make.Canvas("Canvas");
		Transform c = canvas.transform;
		var login = canvas.AddComponent<Login_Screen>();
		login.localCanvas = canvas;

		login.usernameInputObj = Make.InputField("UsernameInput", c, 0, 100);
		login.usernameIcon = (RectTransform)Make.Image("UsernameIcon", c, -240, 100, 40, 40).transform;
		login.passwordInputObj = Make.InputField("PasswordInput", c, 0, 20, true);
		login.passwordIcon = (RectTransform)Make.Image("PasswordIcon", c, -240, 20, 40, 40).transform;
		// Each input calls EditionSprites separately, so the two inputs get separate mapper arrays
		// built from the same sprite path.
		login.usernameInputObj.gameObject.AddComponent<BuildSpriteSwapper_Input>().m_asMapper = EditionSprites("GUI/Inputs/inputHighlight");
		login.passwordInputObj.gameObject.AddComponent<BuildSpriteSwapper_Input>().m_asMapper = EditionSprites("GUI/Inputs/inputHighlight");
		login.rememberMeObj = Make.Toggle("RememberMe", c, -180, -50);
		// Only two editions get toggle colours. The other three editions have no entry in this
		// array.
		login.rememberMeObj.gameObject.AddComponent<ChangeToggleColor>().m_asMapper = new[]
		{
			new ToggleColorTypeMapper(EBuildID.ZP3050W, ZingUpUtility.ColorType.White, ZingUpUtility.ColorType.GreyDark, ZingUpUtility.ColorType.GreyDark, ZingUpUtility.ColorType.White, 1f, 1f, 1f, 0.25f),
			new ToggleColorTypeMapper(EBuildID.ZP30Y, ZingUpUtility.ColorType.GreyDark, ZingUpUtility.ColorType.White, ZingUpUtility.ColorType.White, ZingUpUtility.ColorType.GreyDark, 1f, 1f, 1f, 0.25f)
		};
		// The new toggle value is dropped, so OnRememberMeClicked gets no argument.
		login.rememberMeObj.onValueChanged.AddListener(on => login.OnRememberMeClicked());
		// The lambda always passes true to LoginClicked.
		login.loginButton = Make.Button("LoginButton", c, () => login.LoginClicked(true), "Log in", 0, -130);
		Make.Button("ForgotPasswordButton", c, login.ResetPassword, "Forgot password", 0, -210, 300);
		Make.Button("SupportButton", c, login.OpenSupportLink, "Support", 0, -290);
		login.incorrectUsernameOrPasswordObj = Make.Text("IncorrectUsernameOrPassword", c, "Incorrect username or password", 0, 170, 600).gameObject;
		login.incorrectUsernameOrPasswordObj.SetActive(false);

		// The same handler serves both OK and Leave on the login-problem popup.
		login.loginProblemPopupObj = LoginPopup("LoginProblemPopup", c, login.ResetLoginProblem, login.ResetLoginProblem);
		login.outOfDateProblemPopupObj = LoginPopup("OutOfDatePopup", c, login.UpdateApp, login.DismissUpdatePopup);
		// Works only because LoginPopup names its child Background. If the name differs, Find
		// returns null and the next calls throw.
		Transform outOfDate = login.outOfDateProblemPopupObj.transform.Find("Background");
		// An x scale of 0 gives the progress bar zero width when it starts.
		Make.Image("Progress", outOfDate, 0, -60, 600, 20).transform.localScale = new Vector3(0, 1, 1);
		Make.Text("ProgressPercentage", outOfDate, "", 0, -100);
		Make.Button("CancelButton", outOfDate, () => login.CancelWindowsDownload(false), "Cancel", 0, -240);

		// Built directly rather than through LoginPopup, so it has no Background child and no
		// Title.
		login.connectionProblemPopupObj = Make.Panel("ConnectionProblemPopup", c, 0, 0, 800, 500, false);
		Make.Text("Description", login.connectionProblemPopupObj.transform, "There is no connection to the server.", 0, 60, 700);
		Make.Button("DismissButton", login.connectionProblemPopupObj.transform, login.DismissConnectionProblem, "Quit", 0, -180);

		login.purchacePopupObj = Make.Panel("PurchasePopup", c, 0, 0, 800, 500, false);
		Make.Text("Description", login.purchacePopupObj.transform, "Your course has not started yet.", 0, 60, 700);
		// The label is left empty, and the text comes from a StringLocalizer with the given string
		// ID. Find("Text") must match Make.Button's label child, or .gameObject throws.
		Make.Button("DismissButton", login.purchacePopupObj.transform, null, "", 0, -180).transform.Find("Text").gameObject.AddComponent<StringLocalizer>().stringID = "login_popup_button01";

		login.loggingInPopupObj = Make.Panel("LoggingInPopup", c, 0, 0, 600, 200, false);
		Make.Text("Text", login.loggingInPopupObj.transform, "Logging in...");

		login.incompatibleLogingPopupObj = Make.Panel("IncompatibleLoginPopup", c, 0, 0, 800, 500, false);
		Make.Button("ForceLoginButton", login.incompatibleLogingPopupObj.transform, login.ForceLogin, "Log in anyway", 0, -180, 300);

		// The debug tools show only in debug builds (DisableOnCondition NonDebug).
		GameObject debugPanel = Make.Panel("DebugPanel", c, 700, 0, 400, 600);
		debugPanel.AddComponent<DisableOnCondition>().condition = new[] { DisableOnCondition.Condition.NonDebug };
		// These three buttons get no click action here. Login_Screen receives only their
		// GameObjects.
		login.debugButton = Make.Button("DebugButton", debugPanel.transform, null, "Debug", 0, 200).gameObject;
		login.stagingButton = Make.Button("StagingButton", debugPanel.transform, null, "Staging", 0, 120).gameObject;
		login.productionButton = Make.Button("ProductionButton", debugPanel.transform, null, "Production", 0, 40).gameObject;
		login.cortexInputField = Make.InputField("CortexInput", debugPanel.transform, 0, -40);
		login.skipSessionCheckToggle = Make.Toggle("SkipSessionCheck", debugPanel.transform, 0, -120);
		login.buildAndCortexVersionText = Make.Text("BuildAndCortexVersion", debugPanel.transform, "", 0, -200, 400, 80);
		// The version text gets its own NonDebug condition, on top of the one on its parent panel.
		login.buildAndCortexVersionText.gameObject.AddComponent<DisableOnCondition>().condition = new[] { DisableOnCondition.Condition.NonDebug };

		// The DEV and STAGING labels both set reverseCondition, which the debug panel above leaves
		// unset.
		login.devText = Make.Text("DevText", c, "DEV", -800, 480).gameObject.AddComponent<DisableOnCondition>();
		login.devText.condition = new[] { DisableOnCondition.Condition.Dev };
		login.devText.reverseCondition = true;
		login.stagText = Make.Text("StagText", c, "STAGING", -800, 440).gameObject.AddComponent<DisableOnCondition>();
		login.stagText.condition = new[] { DisableOnCondition.Condition.Staging };
		login.stagText.reverseCondition = true;
	}

	[Scene("EULA_Screen")]
	static void EulaScreen()
	{
		GameObject canvas = Make.Canvas("Canvas");
		Transform c = canvas.transform;
		var eula = canvas.AddComponent<EULA_Screen>();
		eula.localCanvas = canvas;
		eula.titleObject = Make.Text("Title", c, "", 0, 450, 800);

		// Each page holds its scroll view, check box and continue button; the disclaimer page waits
		// 1100 pixels to the right until the EULA is agreed.
		Transform[] pages = new Transform[2];
		for (int i = 0; i < 2; i++)
		{
			string name = i == 0 ? "Eula" : "Disclaimer";
			pages[i] = Make.Panel(name + "Page", c, i * 1100, 0, 1000, 800).transform;
			// Content is parented to scroll.viewport, so viewport must be assigned first. Until
			// then the property is null and Content would be created at the scene root.
			var scroll = Make.Add<ScrollRect>(name + "ScrollView", pages[i], 0, 60, 900, 600);
			scroll.viewport = (RectTransform)Make.Panel("Viewport", scroll.transform, 0, 0, 900, 600).transform;
			scroll.content = (RectTransform)Make.Panel("Content", scroll.viewport, 0, 0, 900, 600).transform;
			Make.Text("Text", scroll.content, "", 0, 0, 860, 600);
			Toggle agree = Make.Toggle("AgreeCheckbox", pages[i], -300, -300);
			// Both pages' check boxes call the same handler, and neither passes its page or the
			// toggle's value.
			agree.onValueChanged.AddListener(on => eula.CheckboxClicked());
			Button next = Make.Button("ContinueButton", pages[i], eula.ContinueClicked, "Continue", 300, -300);
			// Continue starts disabled on both pages.
			next.interactable = false;
			if (i == 0)
			{
				eula.eulaScrollview = scroll.gameObject;
				eula.eulaScrollContent = scroll.content.gameObject;
				eula.agreeCheckboxEula = agree;
				eula.continueButtonEula = next;
			}
			else
			{
				eula.disclaimerScrollview = scroll.gameObject;
				eula.disclaimerScrollContent = scroll.content.gameObject;
				eula.agreeCheckboxDisclaimer = agree;
				eula.continueButtonDisclaimer = next;
			}
		}
	}

	/// <summary>A games-menu tile: Icon (image and button), GameNameText and PlayButton.</summary>
	static GameObject GameButtonPrefab()
	{
		// A null parent leaves the tile at the root. EngineLoop.CreatePrefab receives it as a
		// prefab through this method group.
		GameObject tile = Make.Panel("GameButton", null, 0, 0, 300, 400);
		Button icon = Make.Button("Icon", tile.transform, null, null, 0, 60, 260, 260);
		var font = Make.Text("GameNameText", tile.transform, "", 0, -100, 280).gameObject.AddComponent<BuildFontSwapper>();
		// One mapper per edition, with i from 0 to 4 cast to ZP3050W through ZP30J, and
		// ERROR_NOT_SET gets no entry. For example, i = 3 gives ZP30Y, "Fonts/Edition4TMP" and
		// Bold, because only i < 3 is Normal.
		font.m_asMapper = new FontTypeMapper[5];
		for (int i = 0; i < 5; i++)
		{
			font.m_asMapper[i] = new FontTypeMapper((EBuildID)i, null, Resources.Load<TMP_FontAsset>("Fonts/Edition" + (i + 1) + "TMP"), 1f, i < 3 ? FontStyles.Normal : FontStyles.Bold, 0);
		}
		// Only ZP30Y and ZP30J get an outline.
		font.gameObject.AddComponent<BuildOutlineSwapper>().m_asMapper = new[]
		{
			new OutlineMapper(EBuildID.ZP30Y, ZingUpUtility.ColorType.GreyDark, 1f, 0.2f),
			new OutlineMapper(EBuildID.ZP30J, ZingUpUtility.ColorType.GreyDark, 1f, 0.3f)
		};
		Make.Button("PlayButton", tile.transform, null, "Play", 0, -160);
		return tile;
	}

	/// <summary>A sprite for each of the five editions, from the path with the edition's number after it.</summary>
	static SpriteMapper[] EditionSprites(string path)
	{
		// Entry i pairs (EBuildID)i with path + (i + 1). For example, i = 0 maps ZP3050W to
		// "GUI/Logos/logo1".
		var map = new SpriteMapper[5];
		for (int i = 0; i < 5; i++)
		{
			map[i] = new SpriteMapper((EBuildID)i, Resources.Load<Sprite>(path + (i + 1)));
		}
		return map;
	}

	/// <summary>A side-menu button: while the menu is open, a press on it does not close the menu.</summary>
	static void SideGizmoButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick, string label, float x, float y, float w = 200)
	{
		// Every side-menu button is tagged with the event trigger name "SideGizmo".
		Make.Button(name, parent, onClick, label, x, y, w).gameObject.AddComponent<ButtonHighlightCheck>().eventTriggerName = "SideGizmo";
	}

	[Scene("Games_Screen")]
	static void GamesScreenScene()
	{
		GameObject canvas = Make.Canvas("Canvas");
		Transform c = canvas.transform;
		// The side menu slides the whole canvas aside with its animator.
		canvas.AddComponent<Animator>();
		// Gives the background one colour for each of the five editions.
		Make.Image("Background", c, 0, 0, 1920, 1080).gameObject.AddComponent<BuildColorSwapperManual>().m_asMapper = new[]
		{
			new ColorMapperRGB(EBuildID.ZP3050W, new Color(0.114f, 0.431f, 0.702f)),
			new ColorMapperRGB(EBuildID.BUSINESS, new Color(0.2f, 0.24f, 0.31f)),
			new ColorMapperRGB(EBuildID.SPORT, new Color(0.298f, 0.686f, 0.314f)),
			new ColorMapperRGB(EBuildID.ZP30Y, new Color(0.835f, 0.361f, 0.067f)),
			new ColorMapperRGB(EBuildID.ZP30J, new Color(0.61f, 0.35f, 0.71f))
		};
		// GamesScreen lives on its own GameObject rather than on the canvas, unlike the other
		// screens' controllers.
		var menu = new GameObject("GamesScreen").AddComponent<GamesScreen>();
		menu.localCanvas = canvas;
		menu.gameDisplay = Make.Panel("GameDisplay", c, 0, 0, 1600, 600);
		// Game tiles are parented to the display panel itself.
		menu.gamesButtonsParent = menu.gameDisplay.transform;
		menu.pipsParent = Make.Panel("Pips", c, 0, -380, 400, 40).transform;
		menu.leftButton = Make.Button("LeftArrow", c, menu.DecrementPage, "<", -880, 0, 80, 80).transform;
		menu.rightButton = Make.Button("RightArrow", c, menu.IncrementPage, ">", 880, 0, 80, 80).transform;
		menu.debugAppInfoPanel = Make.Panel("DebugAppInfoPanel", c, 0, 0, 600, 400, false);
		menu.debugTextFileObj = Make.Text("TextFile", menu.debugAppInfoPanel.transform, "");
		menu.pipColours = new[] { Color.white, Color.gray };
		// The pip prefab is built from an inline builder. Each pip is a bare 30 by 30 button with
		// no action.
		menu.pipPrefab = EngineLoop.CreatePrefab(() =>
		{
			Button pip = Make.Button("Pip", null, null, null, 0, 0, 30, 30);
			return pip.gameObject;
		}).transform;
		menu.gameButtonPrefab = EngineLoop.CreatePrefab(GameButtonPrefab).transform;
		Make.Button("AppInfoButton", c, () => menu.ToggleAppInfoPanel(true), "Info", 850, -480, 120, 60).gameObject.AddComponent<DebugOnly>();
		Make.Button("CloseButton", menu.debugAppInfoPanel.transform, () => menu.ToggleAppInfoPanel(false), "Close", 0, -150);

		GameObject top = Make.Panel("TopButtons", c, 0, 480, 600, 80);
		var topButtons = top.AddComponent<TopButtons>();
		Make.Button("GamesButton", top.transform, topButtons.OnGamesButtonPressed, "Games", -150, 0);
		Make.Button("WebsiteButton", top.transform, topButtons.OpenWebsite, "Website", 150, 0);
		Make.Button("CompanionAppButton", c, OpenAppUtility.OpenZPTabletApp, "Get the app", 500, 480, 240, 60);
		Button share = Make.Button("ShareButton", c, null, "Share", 780, 480);
		// The button is created without an action because the listener comes from a component that
		// can only be added once the button exists. The back button below is wired the same way.
		share.onClick.AddListener(share.gameObject.AddComponent<ShareCommitment>().ShareWeeklyCommitment);

		// Back follows the history of menu screens; editions 1 and 2 show the label beside the icon.
		Button back = Make.Button("BackButton", c, null, null, -700, 480, 120, 60);
		back.onClick.AddListener(back.gameObject.AddComponent<Back>().BackButton);
		// The icon is a child of the back button, and the label is a child of the icon, placed 60
		// to its right.
		Make.Text("BackText", Make.Image("Icon", back.transform, 0, 0, 60, 60).transform, "Back", 60, 0, 100);
		// For these two editions the button moves from x = -700 to -680, which is 20 to the right.
		back.gameObject.AddComponent<BuildPositionOffset>().m_asMapper = new[]
		{
			new PositionOffset(EBuildID.ZP3050W, new Vector3(-680, 480, 0)),
			new PositionOffset(EBuildID.BUSINESS, new Vector3(-680, 480, 0))
		};

		GameObject message = Make.Panel("ServerMessage", c, 0, 360, 1000, 120);
		message.AddComponent<ServerMessage>();
		GameObject messagePanel = Make.Image("ServerMessagePanel", message.transform, 0, 0, 1000, 120).gameObject;
		// The message panel starts hidden.
		messagePanel.SetActive(false);
		messagePanel.AddComponent<BuildColorSwapper>().m_asMapper = new[]
		{
			new ColorTypeMapper(EBuildID.ZP3050W, ZingUpUtility.ColorType.GreyDark, 0.8f),
			new ColorTypeMapper(EBuildID.ZP30J, ZingUpUtility.ColorType.White, 0.9f)
		};
		Make.Text("Server Message", messagePanel.transform, "", 0, 10, 900, 80).gameObject.AddComponent<BuildTextColorSwapper>().m_asMapper = new[]
		{
			new ColorTypeMapper(EBuildID.ZP3050W, ZingUpUtility.ColorType.White, 1f),
			new ColorTypeMapper(EBuildID.ZP30J, ZingUpUtility.ColorType.GreyDark, 1f)
		};
		// GoToScene is added to the panel only so the X button can call its DisableThisObject on
		// the panel.
		var closeMessage = messagePanel.AddComponent<GoToScene>();
		Make.Button("CloseButton", messagePanel.transform, closeMessage.DisableThisObject, "X", 460, 30, 60, 60);

		GameObject side = Make.Panel("SideGizmo", c, -640, 0, 240, 600);
		var gizmo = side.AddComponent<SideGizmo>();
		gizmo.localCanvas = canvas;
		gizmo.versionTextObj = Make.Text("Version", side.transform, "", 0, -260, 240);
		SideGizmoButton("SettingsButton", side.transform, gizmo.OnSoundButtonPress, "Settings", 0, 200);
		SideGizmoButton("ContactButton", side.transform, gizmo.OnContactButtonPress, "Contact", 0, 100);
		SideGizmoButton("LogoutButton", side.transform, gizmo.OnLogoutButtonPress, "Log out", 0, 0);
		SideGizmoButton("QuitButton", side.transform, gizmo.ExitApp, "Quit", 0, -100);
		// The Menu button hangs off the canvas rather than the side panel, yet it carries the same
		// SideGizmo trigger name.
		SideGizmoButton("MenuButton", c, gizmo.MoveSideGizmo, "Menu", -880, 480, 120);

		// Idle gets a GameObject of its own in the menu scene.
		new GameObject("Idle").AddComponent<Idle>();
	}
}
