using UnityEngine;

/// <summary>The scene ContactScreen: the support popup that the side menus load over the screen.</summary>
public static partial class Scenes
{
	[Scene("ContactScreen")]
	static void ContactScreen()
	{
		GameObject canvas = Make.Canvas("ContactCanvas");
		var support = canvas.AddComponent<SupportPopup>();
		GameObject popup = Make.Panel("SupportPopup", canvas.transform, 0, 0, 800, 500);
		Make.Button("SupportLinkButton", popup.transform, support.OpenSupportLink, "Support", 0, 60, 300);
		Make.Button("CloseButton", popup.transform, support.ClosePopup, "Close", 0, -150);
	}
}
