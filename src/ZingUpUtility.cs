using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The app's own layer over SolriVioUtility: its global data and language, its TMP font, and menu
/// loading with the history of menu screens that Back returns through.
/// </summary>
public class ZingUpUtility : SolriVioUtility
{
	public new static bool isInit;

	/// <summary>The menu screens left by forward navigation, most recent last.</summary>
	public static List<string> lastMenuScreen;

	public static TMP_FontAsset defaultFontTMP;

	/// <summary>Loads the global data and the language: the shared utilities, the texts and the TMP font.</summary>
	public new static IEnumerator Init()
	{
		isInit = true;
		yield return SolriVioUtility.Init();
		yield return MCP.LoadTextResources(null, GetLocalizationFilePath(), true);
		defaultFontTMP = Resources.Load<TMP_FontAsset>("Fonts/RegularTMP");
	}

	/// <summary>Sets the app up again for the logged-in user's product; run on every login.</summary>
	public static IEnumerator RejigForSKU()
	{
		yield return Init();
	}

	public static int GetCurrentBuildIndex()
	{
		return GetBuildIndex();
	}

	/// <summary>
	/// Loads a menu screen through SceneTransitionManager. With _addToHistory the screen being left
	/// goes onto lastMenuScreen for Back. The fourth and sixth arguments are kept for the callers
	/// that pass them.
	/// </summary>
	public static IEnumerator LoadMenu(string _scene, bool _setForceLoading = false, bool _addToHistory = false, bool _reserved = false, bool _waitForNetwork = true, string _reservedText = "")
	{
		if (_addToHistory)
		{
			if (lastMenuScreen == null)
			{
				lastMenuScreen = new List<string>();
			}
			lastMenuScreen.Add(SceneManager.GetActiveScene().name);
		}
		return LoadScene(_scene, _setForceLoading, _waitForNetwork);
	}
}
