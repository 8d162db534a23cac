/*
 * Opens companion apps. The two static openers fetch a link from MCP using an ID built from a
 * prefix plus MCP.appType. OpenAppAndroid goes through the Unity player's current Android activity
 * to ask the package manager for a launch intent for bundleID and start it; if either call throws,
 * it opens a store link instead, Amazon or Android according to AmazonStatus.
 */
using UnityEngine;

public class OpenAppUtility : MonoBehaviour {

	public static void OpenZPTabletApp()
	{
		Application.OpenURL(MCP.GetAppLinkByID("updateAppURL" + MCP.appType));
	}

	public static void OpenGamesApp()
	{
		Application.OpenURL(MCP.GetAppLinkByID("updateGamesAppURL" + MCP.appType));
	}
	
	public static void OpenAppAndroid(string bundleID)
	{
		bool hasCaught = false;

		AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = up.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
		AndroidJavaObject launchIntent = null;

		try
		{
			// An exception here is logged and sets hasCaught, so the store fallback below runs
			// instead of starting an activity.
			launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
		}
		catch(AndroidJavaException ex)
		{
			hasCaught = true;
			MCP.Log("FAILED OpenAppAndroid - " + bundleID + ex.Message + " " + ex.StackTrace);
		}

		if(hasCaught)
		{
			// Only the two listed bundle IDs have a fallback; for any other ID nothing is opened
			// after a failure.
			switch(bundleID)
			{
				case "com.melrazo.zptablet":
					if(AmazonStatus.Is(EAmazonStatus.ACTIVE))
					{
						Application.OpenURL(MCP.GetAppLinkByID("updateAppStoreTabletAmazonURL"+ MCP.appType));
					}
					else
					{
						Application.OpenURL(MCP.GetAppLinkByID("updateAppStoreTabletAndroidURL" + MCP.appType));
					}
					break;
				case "com.melrazo.zpgames":
					if(AmazonStatus.Is(EAmazonStatus.ACTIVE))
					{
						Application.OpenURL(MCP.GetAppLinkByID("updateGamesAppStoreTabletAmazonURL" + MCP.appType));
					}
					else
					{
						Application.OpenURL(MCP.GetAppLinkByID("updateGamesAppStoreTabletAndroidURL" + MCP.appType));
					}
					break;
			}
		}
		else
		{
			try
			{
				activity.Call("startActivity",launchIntent);
			}
			catch
			{
				switch(bundleID)
				{
					case "com.melrazo.zptablet":
						if(AmazonStatus.Is(EAmazonStatus.ACTIVE))
						{
							Application.OpenURL(MCP.GetAppLinkByID("updateAppStoreTabletAmazonURL"+ MCP.appType));
						}
						else
						{
							Application.OpenURL(MCP.GetAppLinkByID("updateAppStoreTabletAndroidURL"+ MCP.appType));
						}
						break;
					case "com.melrazo.zpgames":
						if(AmazonStatus.Is(EAmazonStatus.ACTIVE))
						{
							Application.OpenURL(MCP.GetAppLinkByID("updateGamesAppStoreTabletAmazonURL"+ MCP.appType));
						}
						else
						{
							Application.OpenURL(MCP.GetAppLinkByID("updateGamesAppStoreTabletAndroidURL"+ MCP.appType));
						}
						break;
				}
			}
		}

		// The JNI wrappers are released explicitly; launchIntent may still be null when the lookup
		// threw.
		up.Dispose();	
		activity.Dispose();	
		packageManager.Dispose();	
		if(launchIntent != null)
		{
			launchIntent.Dispose();	
		}
	}
}
