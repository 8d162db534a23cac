using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>The scene Jezzball (the games menu's Spike Ball), its ball and its wall.</summary>
public static partial class Scenes
{
	/// <summary>A ball: the collider the walls' and balls' rays meet, and its spinning image.</summary>
	[Prefab("Games/JezzBall/Ball")]
	static GameObject JezzballBall()
	{
		GameObject ball = Make.Panel("Ball", null, 0, 0, 35, 35);
		ball.AddComponent<Jezzball.Ball>();
		ball.AddComponent<CircleCollider2D>().radius = 19.5f;
		Image image = Make.Image("BallImage", ball.transform, 0, 0, 35, 35);
		image.gameObject.AddComponent<RotateSpinner>();
		image.gameObject.AddComponent<SpriteAnim>();
		return ball;
	}

	/// <summary>Half of a wall pair: it grows from its foot, along its up.</summary>
	[Prefab("Games/Jezzball/Wall")]
	static GameObject JezzballWall()
	{
		Image wall = Make.Image("Wall", null, 0, 0, 20, 0);
		wall.rectTransform.pivot = new Vector2(0.5f, 0);
		wall.gameObject.AddComponent<BoxCollider2D>();
		var w = wall.gameObject.AddComponent<Jezzball.Wall>();
		w.movingCol = Color.yellow;
		w.finishedCol = Color.white;
		return wall.gameObject;
	}

	/// <summary>A debug control: its label as child 0 and its slider as child 1.</summary>
	static GameObject JezzballDebugSlider(string name, Transform parent, float x, float max, float value, UnityAction changed)
	{
		GameObject control = Make.Panel(name, parent, x, 0, 300, 60);
		Make.Add<Text>("Label", control.transform, 0, 15, 300, 30);
		Slider slider = Make.Slider("Slider", control.transform, 0, -20, 300, 20);
		slider.maxValue = max;
		slider.value = value;
		slider.onValueChanged.AddListener(v => changed());
		return control;
	}

	[Scene("Jezzball")]
	static void JezzballScene()
	{
		// The game takes the mouse position for a world position: its canvas is a screen overlay,
		// whose world units are screen pixels, laid out at 1920x1080 and scaled to the window.
		GameObject camera = MainCamera();
		GameObject canvas = Make.Canvas("Canvas");
		Transform c = canvas.transform;
		var manager = camera.AddComponent<Jezzball.GameManager>();
		manager.localCanvas = canvas.GetComponent<Canvas>();

		// The pitch: 1600 by 800 below the top bar, with edges that stop the balls and the walls.
		manager.pitchLinesImage = Make.Image("PitchLines", c, 0, -40, 1600, 800);
		manager.ingamePitchLinesCol = Color.white;
		manager.endgamePitchLinesCol = Color.grey;
		manager.fullPitchObj = Make.Image("FullPitch", c, 0, -40, 1600, 800).gameObject;
		manager.fullPitchObj.SetActive(false);
		foreach (Rect edge in new[] { new Rect(0, 370, 1640, 20), new Rect(0, -450, 1640, 20), new Rect(-810, -40, 20, 840), new Rect(810, -40, 20, 840) })
		{
			Make.Panel("PitchEdge", c, edge.x, edge.y, edge.width, edge.height).AddComponent<BoxCollider2D>().size = edge.size;
		}

		var walls = canvas.AddComponent<Jezzball.WallController>();
		manager.wallController = walls;
		walls.localCanvas = canvas;
		walls.wallParent = Make.Panel("Walls", c, 0, 0, 1920, 1080);
		walls.bordersObj = (RectTransform)Make.Panel("Borders", c, 0, -40, 1600, 800).transform;
		walls.damageFlashObj = Make.Image("DamageFlash", c, 0, -40, 1600, 800).gameObject;
		walls.damageFlashObj.SetActive(false);
		walls.footballerObjs = new List<GameObject>();
		foreach (Vector2 at in new[] { new Vector2(-600, 200), new Vector2(-600, -280), new Vector2(600, 200), new Vector2(600, -280) })
		{
			GameObject footballer = Make.Image("Footballer", c, at.x, at.y, 40, 60).gameObject;
			footballer.SetActive(false);
			walls.footballerObjs.Add(footballer);
		}
		manager.ballParent = Make.Panel("Balls", c, 0, -40, 1600, 800);
		walls.input = canvas.AddComponent<Jezzball.PlayerInput>();
		walls.input.startPosObj = Make.Image("StartPos", c, 0, 0, 40, 40).gameObject;
		walls.input.startPosObj.SetActive(false);

		// The digits of the level, the target, the covered percentage and the lives.
		manager.numberSprites = new List<Sprite>();
		for (int i = 0; i < 10; i++)
		{
			manager.numberSprites.Add(Resources.Load<Sprite>("Games/Jezzball/Numbers/" + i));
		}
		manager.levelTensObj = Make.Image("LevelTens", c, -800, 470, 40, 60);
		manager.levelOnesObj = Make.Image("LevelOnes", c, -760, 470, 40, 60);
		manager.targetTensObj = Make.Image("TargetTens", c, -400, 470, 40, 60);
		manager.targetOnesObj = Make.Image("TargetOnes", c, -360, 470, 40, 60);
		manager.percentTensObj = Make.Image("PercentTens", c, 300, 470, 40, 60);
		manager.percentOnesObj = Make.Image("PercentOnes", c, 340, 470, 40, 60);
		manager.livesOnesObj = Make.Image("LivesOnes", c, 600, 470, 40, 60);

		// The debug controls, shown in debug builds only; sliders start at level one's values.
		GameObject debug = Make.Panel("DebugControls", c, 0, -500, 1920, 80);
		debug.AddComponent<DisableOnCondition>().condition = new[] { DisableOnCondition.Condition.NonDebug };
		manager.wallSpeedObj = JezzballDebugSlider("WallSpeed", debug.transform, -750, 100, 30, manager.OnWallSpeedValChanged);
		manager.ballSizeObj = JezzballDebugSlider("BallSize", debug.transform, -400, 10, 4, manager.OnBallSizeValChanged);
		manager.ballSpeedObj = JezzballDebugSlider("BallSpeed", debug.transform, -50, 30, 5, manager.OnBallSpeedValChanged);
		manager.noOfBallsObj = Make.Add<Text>("Balls", debug.transform, 300, 0, 160, 40).gameObject;
		Make.Button("RemoveBall", debug.transform, () => manager.ChangeNumberOfBalls(-1), "-", 190, 0, 40, 40);
		Make.Button("AddBall", debug.transform, () => manager.ChangeNumberOfBalls(1), "+", 410, 0, 40, 40);
		manager.invincibleToggle = Make.Toggle("Invincible", debug.transform, 600, 0);
		manager.invincibleToggle.onValueChanged.AddListener(on => manager.ToggleInvincible());
		walls.debugImage = Make.Image("DebugHit", debug.transform, 0, 0, 10, 10).gameObject;
		walls.debugImage2 = Make.Image("DebugCast", debug.transform, 0, 0, 10, 10).gameObject;
	}
}
