using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs of the shell loaded by path: the settings screen, and the logout, timeout and
/// please-pay popups.
/// </summary>
public static partial class Scenes
{
	// A prefab's events are wired to its own components, so that a copy calls its own: these pass
	// the argument that the settings screen's events give.
	static void SoundVolumeChanged(this Settings_Screen _settings, float _value) { _settings.SliderChangeClick("Sound"); }
	static void MusicVolumeChanged(this Settings_Screen _settings, float _value) { _settings.SliderChangeClick("Music"); }
	static void ScreenSizeChanged(this Settings_Screen _settings, float _value) { _settings.OnScreenSizeSelected((int)_value); }
	static void QualityChanged(this Settings_Screen _settings, float _value) { _settings.SetResolutionQuality((int)_value); }

	/// <summary>An on/off switch whose pip starts at its on side.</summary>
	static SimpleSwitch SettingsSwitch(string name, Transform parent, float x, float y)
	{
		Button button = Make.Button(name, parent, null, null, x, y, 80, 40);
		var sw = button.gameObject.AddComponent<SimpleSwitch>();
		sw.toggleSwitch = Make.Image("Pip", button.transform, 13, 0, 36, 36).transform;
		sw.switchBackgroundColours = new[] { Color.gray, new Color(0.298f, 0.686f, 0.314f) };
		sw.switchColours = new[] { Color.white, Color.white };
		button.onClick.AddListener(sw.ToggleSwitch);
		return sw;
	}

	static Slider SettingsSlider(string name, Transform parent, float x, float y, float max)
	{
		var slider = Make.Slider(name, parent, x, y, 500, 40);
		slider.maxValue = max;
		slider.wholeNumbers = max > 1;
		return slider;
	}

	[Prefab("Prefabs/SettingsCanvas")]
	static GameObject SettingsCanvas()
	{
		GameObject canvas = Make.Canvas("SettingsCanvas");
		var settings = canvas.AddComponent<Settings_Screen>();
		settings.mainPanel = Make.Panel("MainPanel", canvas.transform, 0, 0, 1000, 800);
		Transform p = settings.mainPanel.transform;
		settings.soundEnabledObj = SettingsSwitch("SoundSwitch", p, -350, 250);
		settings.volumeSlider = SettingsSlider("VolumeSlider", p, 150, 250, 1);
		settings.volumeSlider.onValueChanged.AddListener(settings.SoundVolumeChanged);
		settings.musicEnabledObj = SettingsSwitch("MusicSwitch", p, -350, 130);
		settings.musicSlider = SettingsSlider("MusicSlider", p, 150, 130, 1);
		settings.musicSlider.onValueChanged.AddListener(settings.MusicVolumeChanged);
		// The window sizes, from small to full screen.
		settings.screenSizeSlider = SettingsSlider("ScreenSizeSlider", Make.Panel("ScreenSize", p, 0, 10, 900, 80).transform, 150, 0, 3);
		settings.screenSizeSlider.onValueChanged.AddListener(settings.ScreenSizeChanged);
		settings.qualitySlider = SettingsSlider("QualitySlider", Make.Panel("Quality", p, 0, -110, 900, 80).transform, 150, 0, 2);
		settings.qualitySlider.onValueChanged.AddListener(settings.QualityChanged);
		Make.Button("CancelButton", p, settings.Cancel, "Close", 0, -300);
		return canvas;
	}

	[Prefab("Prefabs/GUI Elements/LogoutPopup")]
	static GameObject LogoutPopup()
	{
		GameObject canvas = Make.Canvas("LogoutPopup");
		var logout = canvas.AddComponent<LogoutPopup>();
		GameObject background = Make.Panel("Background", canvas.transform, 0, 0, 800, 400);
		Make.Text("Title", background.transform, "Log out?", 0, 100, 700);
		Make.Button("LogoutButton", background.transform, logout.Logout, "Log out", -150, -100);
		Make.Button("DismissButton", background.transform, logout.DismissLogoutPopup, "Cancel", 150, -100);
		return canvas;
	}

	/// <summary>Idle parents it to the screen's canvas and wires its NextButton.</summary>
	[Prefab("Prefabs/TimeoutPopup")]
	static GameObject TimeoutPopup()
	{
		GameObject popup = Make.Panel("TimeoutPopup", null, 0, 0, 1920, 1080);
		GameObject background = Make.Image("Background", popup.transform, 0, 0, 800, 400).gameObject;
		Make.Text("Title", background.transform, "You have been logged out after an hour without activity.", 0, 60, 700, 120);
		Make.Button("NextButton", background.transform, null, "OK", 0, -120);
		return popup;
	}

	/// <summary>TopButtons fills its title, its text and its two buttons' labels, by their order.</summary>
	[Prefab("Prefabs/PleasePayPopup")]
	static GameObject PleasePayPopup()
	{
		GameObject popup = Make.Panel("PleasePayPopup", null, 0, 0, 1920, 1080);
		var purchase = popup.AddComponent<PurchasePopupScript>();
		GameObject background = Make.Image("Background", popup.transform, 0, 0, 900, 500).gameObject;
		Make.Text("Title", background.transform, "", 0, 180, 800, 60);
		Make.Text("Body", background.transform, "", 0, 40, 800, 160);
		Make.Button("PurchaseButton", background.transform, purchase.openPurchasePage, "", -180, -170, 300);
		Make.Button("CloseButton", background.transform, purchase.closePurchasePop, "", 180, -170, 300);
		return popup;
	}
}
