/*
 * Builds the GameBase scene: one GameBase component plus canvases for instructions, level select,
 * gameplay, game over and highscores, with each button bound to a GameBase method, and a side menu
 * driven by GameGizmoMenu. A game's scene builder, as BlockPairs' does, calls HandedOverToGameBase
 * first. With no GameBase running, it stores the scene name, starts a coroutine that fades in the
 * menu music and loads GameBase, and tells the caller to build nothing. The toast prefab carries a
 * resource path, and HexConnect's scene loads it by that path with Resources.Load.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The scene GameBase, its prefabs, and the shared toast prefab.</summary>
public static partial class Scenes
{
	/// <summary>A game started on its own hands over to GameBase as the games menu's Play does, with the menu's
	/// music playing, and GameBase loads it again beside itself. False where GameBase already runs.</summary>
	static bool HandedOverToGameBase(string scene)
	{
		// With a GameBase instance present, the caller goes on to build its own scene.
		if (GameBase.Instance != null) return false;
		// The name is set before the coroutine starts, so it is in place when GameBase loads.
		GameBase.sceneToLoad = scene;
		SolriVioUtility.RunGlobalCoroutine("LoadMenu", SolriVioUtility.GenerateUniqueID(), HandOverToGameBase());
		return true;
	}

	static IEnumerator HandOverToGameBase()
	{
		// The sound manager made while a scene is built wakes a frame later.
		yield return null;
		SoundManager.Instance.CrossFadeMusic(MCP.menuMusic, 2.5f);
		// Yielding LoadMenu's enumerator makes this coroutine wait until it ends; the 2.5 second
		// music fade was started first and runs alongside it.
		yield return SolriVioUtility.LoadMenu("GameBase");
	}

	[Prefab("Prefabs/GUI Elements/ToastMessage")]
	static GameObject Toast()
	{
		// A root panel of 400 by 80. The text inside is 380 by 60, leaving a margin of 10 on each
		// side over the background.
		GameObject toast = Make.Panel("ToastMessage", null, 0, 0, 400, 80);
		toast.AddComponent<ToastMessage>();
		var anim = toast.AddComponent<Animation>();
		// An empty 0.3 second clip named ToastAppear. With playAutomatically off, it does not run
		// when a toast is made.
		anim.clip = new AnimationClip { name = "ToastAppear", length = 0.3f };
		anim.playAutomatically = false;
		Make.Image("Background", toast.transform, 0, 0, 400, 80);
		Make.Text("Text", toast.transform, "", 0, 0, 380, 60);
		return toast;
	}

	static GameObject LevelButton()
	{
		// A 120 by 120 button with no handler or label. The lock icon's centre is 40 from the
		// middle, so its 30-wide square spans 25 to 55 inside the 60 half-width, near the top
		// right corner.
		Button button = Make.Button("LevelButton", null, null, null, 0, 0, 120, 120);
		GameObject graphics = Make.Panel("LevelButtonGraphics", button.transform, 0, 0, 120, 120);
		Make.Image("Background", graphics.transform, 0, 0, 120, 120);
		Make.Image("LockIcon", graphics.transform, 40, 40, 30, 30);
		Make.Text("Text", graphics.transform, "", 0, 0, 100, 60);
		var select = button.gameObject.AddComponent<LevelSelectButton>();
		// The sprites for the locked and unlocked states are loaded from Resources when the prefab
		// is built.
		select.lockedSprite = Resources.Load<Sprite>("GUI/lock");
		select.unlockedSprite = Resources.Load<Sprite>("GUI/unlock");
		select.lockedTile = Resources.Load<Sprite>("GUI/tileLocked");
		select.unlockedTile = Resources.Load<Sprite>("GUI/tileUnlocked");
		return button.gameObject;
	}

	/// <summary>A button of the in-game side menu, with the colours it shows while the menu is closed, open and hovered.</summary>
	static void GizmoButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick, string label, float y)
	{
		// Only these four colours are set; the component's other colours keep their defaults.
		// fgDisabledColor is fgNormalColor at alpha 0.25.
		var look = Make.Button(name, parent, onClick, label, 0, y, 300).gameObject.AddComponent<ChangeButtonTextColorManual>();
		look.bgHoverColor = new Color(0.114f, 0.431f, 0.702f);
		look.bgDisabledColor = new Color(1f, 1f, 1f, 0.25f);
		look.fgNormalColor = new Color(0.251f, 0.251f, 0.251f);
		look.fgDisabledColor = new Color(0.251f, 0.251f, 0.251f, 0.25f);
	}

	[Scene("GameBase")]
	static void GameBaseScene()
	{
		var gameBase = new GameObject("GameBase").AddComponent<GameBase>();

		gameBase.instructionCanvas = Make.Canvas("InstructionCanvas");
		gameBase.titleText = Make.Text("Title", gameBase.instructionCanvas.transform, "", 0, 400, 1200, 80);
		gameBase.instructionText = Make.Text("Instruction", gameBase.instructionCanvas.transform, "", 0, 100, 1200, 400);
		Make.Button("PlayButton", gameBase.instructionCanvas.transform, gameBase.GoToLevelSelect, "Play", 0, -350);

		gameBase.levelSelectCanvas = Make.Canvas("LevelSelectCanvas");
		gameBase.difficultyParent = Make.Panel("Difficulties", gameBase.levelSelectCanvas.transform, 0, 400, 1200, 80).transform;
		gameBase.levelButtonParent = Make.Panel("Levels", gameBase.levelSelectCanvas.transform, 0, 0, 1600, 700).transform;
		Make.Button("BackButton", gameBase.levelSelectCanvas.transform, gameBase.GoToMenu, "Back", -800, 450);
		// Difficulty buttons are copies of a 200 by 60 button with an empty label and no handler.
		gameBase.difficultyButtonPrefab = EngineLoop.CreatePrefab(() => Make.Button("DifficultyButton", null, null, "", 0, 0, 200, 60).gameObject).transform;
		gameBase.levelButtonPrefab = EngineLoop.CreatePrefab(LevelButton).transform;

		gameBase.gameplayCanvas = Make.Canvas("GameplayCanvas");
		gameBase.pauseButton = Make.Button("PauseButton", gameBase.gameplayCanvas.transform, gameBase.PauseButtonPressed, "Pause", 850, 480, 120, 60);
		gameBase.timerText = Make.Text("Timer", gameBase.gameplayCanvas.transform, "", 0, 480, 200);
		gameBase.pauseElements = Make.Panel("PauseElements", gameBase.gameplayCanvas.transform, 0, 0, 800, 600, false);
		// Resume and Quit sit 60 above and 60 below the pause panel's centre.
		Make.Button("ResumeButton", gameBase.pauseElements.transform, gameBase.ResumeButtonPressed, "Resume", 0, 60);
		Make.Button("QuitButton", gameBase.pauseElements.transform, gameBase.GoToMenu, "Quit", 0, -60);

		gameBase.gameOverCanvas = Make.Canvas("GameOverCanvas");
		gameBase.gameOverTitleText = Make.Text("Title", gameBase.gameOverCanvas.transform, "", 0, 300, 800, 80);
		gameBase.scoreText = Make.Text("Score", gameBase.gameOverCanvas.transform, "", 0, 150, 400, 80);
		// Four buttons on y -300, spaced 300 apart from x -450 to 450.
		Make.Button("RestartButton", gameBase.gameOverCanvas.transform, gameBase.Restart, "Restart", -450, -300);
		gameBase.nextLevelButton = Make.Button("NextButton", gameBase.gameOverCanvas.transform, gameBase.NextLevel, "Next", -150, -300);
		Make.Button("HighscoresButton", gameBase.gameOverCanvas.transform, gameBase.ShowHighscoresPage, "Highscores", 150, -300);
		Make.Button("MenuButton", gameBase.gameOverCanvas.transform, gameBase.GoToMenu, "Menu", 450, -300);

		gameBase.highscoreCanvas = Make.Canvas("HighscoreCanvas");
		// Five rows named Row1 to Row5, at y 300 down to -100 in steps of 100. Each row's
		// HighScoreSlot is added after its rank, player and score texts.
		gameBase.highscoreSlots = new HighScoreSlot[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject row = Make.Panel("Row" + (i + 1), gameBase.highscoreCanvas.transform, 0, 300 - i * 100, 1000, 80);
			Make.Text("Rank", row.transform, "", -400, 0, 100);
			Make.Text("Player", row.transform, "", -100, 0, 400);
			Make.Text("Score", row.transform, "", 350, 0, 200);
			gameBase.highscoreSlots[i] = row.AddComponent<HighScoreSlot>();
		}
		Make.Button("BackButton", gameBase.highscoreCanvas.transform, gameBase.BackToGameOver, "Back", 0, -350);

		// The side menu, closed until its button opens it.
		GameObject menuCanvas = Make.Canvas("SideMenuCanvas");
		// The blocker spans 1920 by 1080 around the canvas centre and is handed to the menu as
		// clickBlocker.
		GameObject blocker = Make.Panel("ClickBlocker", menuCanvas.transform, 0, 0, 1920, 1080, false);
		// The menu panel sits at x -700, left of centre, and its four buttons are stacked from y
		// 250 down to -50 in steps of 100.
		var gizmo = Make.Panel("SideMenu", menuCanvas.transform, -700, 0, 400, 800).AddComponent<GameGizmoMenu>();
		gizmo.clickBlocker = blocker.transform;
		gizmo.versionTextObj = Make.Text("Version", gizmo.transform, "", 0, -350);
		GizmoButton("SettingsButton", gizmo.transform, gizmo.OnSettingsButtonPress, "Settings", 250);
		GizmoButton("ContactButton", gizmo.transform, gizmo.OnSupportButtonPress, "Contact", 150);
		GizmoButton("SupportButton", gizmo.transform, gizmo.OpenSupportLink, "Support", 50);
		GizmoButton("LogoutButton", gizmo.transform, gizmo.OnLogoutButtonPress, "Log out", -50);
		// The toggle button sits on the menu canvas itself, outside the SideMenu panel, at (-880,
		// 480).
		Make.Button("SideMenuButton", menuCanvas.transform, gizmo.ToggleSideGizmo, "Menu", -880, 480, 120, 60);
	}
}
