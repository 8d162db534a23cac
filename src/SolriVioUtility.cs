using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Shared utilities of the app: its singletons, scene loading through SceneTransitionManager, global
/// coroutines through CoroutineManager, the palette and fonts, and weighted random picks.
/// </summary>
public class SolriVioUtility
{
	public enum ColorType
	{
		White,
		GreyDark,
		Error
	}

	public static bool isInit;
	static int initFrame = int.MaxValue;
	static bool anyGlobalCoroutine;

	public static Color color_primary = new Color(0.114f, 0.431f, 0.702f);
	public static Color color_secondaryDark = new Color(0.835f, 0.361f, 0.067f);
	public static Color color_greyDark = new Color(0.251f, 0.251f, 0.251f);
	public static Color color_extra = new Color(0.298f, 0.686f, 0.314f);

	public static Font defaultFont;
	public static Font defaultFontBold;

	/// <summary>
	/// Loads the scene SceneTransitionManager beside the current one, starts the singletons and loads
	/// the fonts. A call made while another one loads the scene waits for it (for a second at most).
	/// </summary>
	public static IEnumerator Init()
	{
		isInit = true;
		while (Time.frameCount >= initFrame && Time.frameCount - initFrame < 60 && !SceneManager.GetSceneByName("SceneTransitionManager").isLoaded)
		{
			yield return null;
		}
		if (!SceneManager.GetSceneByName("SceneTransitionManager").isLoaded)
		{
			initFrame = Time.frameCount;
			AsyncOperation load = SceneManager.LoadSceneAsync("SceneTransitionManager", LoadSceneMode.Additive);
			while (load != null && !load.isDone)
			{
				yield return null;
			}
		}
		SceneTransitionManager.GetInstance();
		CoroutineManager.GetInstance();
		defaultFont = Resources.Load<Font>("Fonts/Regular");
		defaultFontBold = Resources.Load<Font>("Fonts/Bold");
	}

	public static string GetLocalizationFilePath()
	{
		return "Text/Localisation";
	}

	/// <summary>Asks SceneTransitionManager for the scene, after Init when it has not run.</summary>
	public static IEnumerator LoadMenu(string _scene)
	{
		return LoadScene(_scene, false, false);
	}

	protected static IEnumerator LoadScene(string _scene, bool _setForceLoading, bool _waitForNetwork)
	{
		if (!SceneManager.GetSceneByName("SceneTransitionManager").isLoaded)
		{
			yield return Init();
		}
		SceneTransitionManager.GetInstance().RequestSceneToLoad(_scene, _setForceLoading, _waitForNetwork);
	}

	/// <summary>Logs the user out, as the idle timeout does, and returns to the splash screen.</summary>
	public static void Logout()
	{
		MCP.loginSuccess = false;
		ZingUpUtility.isInit = false;
		MCP.recentZingSessionDate = DateTime.MinValue;
		RunGlobalCoroutine("Logout", GenerateUniqueID(), ZingUpUtility.LoadMenu("Splash_Screen", false, true, false, true, string.Empty));
	}

	/// <summary>The edition index, 0 to 4, from MCP.appTypeVanity "1" to "5".</summary>
	public static int GetBuildIndex()
	{
		int vanity;
		return int.TryParse(MCP.appTypeVanity, out vanity) ? Mathf.Clamp(vanity - 1, 0, 4) : 0;
	}

	public static Color SetColorFromColorType(ColorType _type, float _alpha = 1f)
	{
		Color c;
		switch (_type)
		{
			case ColorType.White: c = Color.white; break;
			case ColorType.GreyDark: c = color_greyDark; break;
			default: c = Color.magenta; break;
		}
		c.a = _alpha;
		return c;
	}

	/// <summary>A colour from 0-255 channel values.</summary>
	public static Color ConvertColor(int _r, int _g, int _b)
	{
		return new Color(_r / 255f, _g / 255f, _b / 255f);
	}

	/// <summary>
	/// Picks one item by weight: an item is chosen with the chance of its weight in the sum of all
	/// weights, so a weight of 0 never wins.
	/// </summary>
	public static T ObjectRandomChance<T>(T[] _items, float[] _chances)
	{
		float total = 0f;
		for (int i = 0; i < _items.Length; i++)
		{
			total += Mathf.Max(0f, _chances[i]);
		}
		float pick = UnityEngine.Random.Range(0f, total);
		T last = _items[0];
		for (int i = 0; i < _items.Length; i++)
		{
			if (_chances[i] <= 0f)
			{
				continue;
			}
			last = _items[i];
			if (pick < _chances[i])
			{
				return _items[i];
			}
			pick -= _chances[i];
		}
		return last;
	}

	/// <summary>True with the given chance, in percent.</summary>
	public static bool SimpleRandomChance(float _percent)
	{
		return UnityEngine.Random.Range(0f, 100f) < _percent;
	}

	/// <summary>True when a game runs inside the GameBase scene that SceneTransitionManager loaded.</summary>
	public static bool IsSceneTransitionManagerAndGameBaseActive()
	{
		return SceneManager.GetSceneByName("SceneTransitionManager").isLoaded && SceneManager.GetSceneByName("GameBase").isLoaded;
	}

	/// <summary>True on the frame of a click or of a touch's start.</summary>
	public static bool GetGameClick()
	{
		return Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);
	}

	public static string GenerateUniqueID()
	{
		return Guid.NewGuid().ToString("N");
	}

	public static Coroutine RunGlobalCoroutine(string _name, string _uniqueID, IEnumerator _routine)
	{
		anyGlobalCoroutine = true;
		return CoroutineManager.GetInstance().RunGlobalCoroutine(_name, _uniqueID, _routine, false);
	}

	public static void StopGlobalCoroutine(Coroutine _coroutine)
	{
		CoroutineManager.GetInstance().StopGlobalCoroutine(_coroutine);
	}

	/// <summary>Declares a global coroutine finished; before any has run there is nothing to finish.</summary>
	public static void DeclareGlobalCoroutineFinished(string _uniqueID)
	{
		if (anyGlobalCoroutine)
		{
			CoroutineManager.GetInstance().DeclareGlobalCoroutineFinished(_uniqueID);
		}
	}

	public static int GetGlobalCoroutineCount()
	{
		return CoroutineManager.GetInstance().GetCoroutineCount();
	}
}
