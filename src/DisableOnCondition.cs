/*
 * Decides whether the object stays active from a list of checks on platform, user data held in
 * MCP, app type, site URL and scene. Start begins from active, lets any matching condition switch
 * it off, then optionally inverts the result before calling SetActive. OnEnable and Refresh rerun
 * the same check.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DisableOnCondition : MonoBehaviour
{
	public enum Condition
	{
		Admin,
		NonDebug,
		Mobile,
		Tutorial,
		PinkDemo,
		AnimTest,
		Junior,
		Youth,
		Dev,
		Staging,
		TestBase,
		Sessions,
		Insight,
		iOS,
		Non_iOS
	}

	public bool reverseCondition;
	public Condition[] condition;

	void Start ()
	{
		// Any single matching condition turns the object off; with reverseCondition the object is
		// then shown only when at least one matched.
		bool tmpOn = true;

		for(int i = 0; i < condition.Length; ++i)
		{
			switch(condition[i])
			{
				case Condition.iOS:
					if(Application.platform == RuntimePlatform.IPhonePlayer)
					{
						tmpOn = false;
					}
					break;
				case Condition.Non_iOS:
					if(Application.platform != RuntimePlatform.IPhonePlayer)
					{
						tmpOn = false;
					}
					break;
				case Condition.Admin:
				{
					// Only a loaded, non-mentor user turns it off; with no user info the object
					// stays on.
					if(MCP.userInfo != null && !MCP.userInfo.isMentor)
					{
						tmpOn = false;
					}
					break;
				}
				case Condition.NonDebug:
				{
					if(!MCP.isDebug)
					{
						tmpOn = false;
					}
					break;
				}
				// Mobile, PinkDemo, AnimTest and TestBase have no check, so listing them changes
				// nothing.
				case Condition.Mobile:
					break;
				case Condition.Tutorial:
				{
					// tutorialStep is a string, and int.Parse throws when it is not a whole
					// number.
					if(MCP.userInfo != null && MCP.userInfo.memberProfile != null && MCP.userInfo.memberProfile.tutorialStep != null &&
							int.Parse(MCP.userInfo.memberProfile.tutorialStep) > 0)
					{
						tmpOn = false;
					}
					break;
				}
				case Condition.PinkDemo:
					break;
				case Condition.AnimTest:
					break;
				case Condition.Junior:
					if(MCP.appType == "5")
					{
						tmpOn = false;
					}
					break;
				case Condition.Youth:
					if(MCP.appType == "4")
					{
						tmpOn = false;
					}
					break;
				case Condition.Dev:
					if(MCP.siteURL.ToLower().Contains("dev"))
					{
						tmpOn = false;
					}
					break;
				case Condition.Staging:
					if(MCP.siteURL.ToLower().Contains("stag"))
					{
						tmpOn = false;
					}
					break;
				case Condition.TestBase:
					break;
				case Condition.Sessions:
				{
					if(SceneManager.GetActiveScene().name == "ZingSessions_Screen")
					{
						tmpOn = false;
					}
					break;
				}
				case Condition.Insight:
				{
					if(SceneManager.GetSceneByName("InsightIntro_Screen").name != null)
					{
						tmpOn = false;
					}
					break;
				}
			}
		}

		if(reverseCondition)
		{
			tmpOn = !tmpOn;
		}

		gameObject.SetActive(tmpOn);
	}

	public void Refresh()
	{
		Start();
	}

	void OnEnable()
	{
		Start();
	}
}
