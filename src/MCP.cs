using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The app's hub: its settings, its texts, its log and every request to its server. The server calls
/// are coroutines that post a form to serverURL and call back; a failure hands the caller retry + 1.
/// </summary>
public static class MCP
{
	public enum AppBuild { Debug, Staging, Production }

	public enum ScreenAspect { SIXTEEN_BY_NINE, SIXTEEN_BY_TEN, THREE_BY_TWO, FOUR_BY_THREE }

	/// <summary>Levels for Log, lowest first.</summary>
	public static class logLevel
	{
		public const int SpamCaller = 0;
	}

	public class MemberProfile
	{
		public string tutorialStep;
		public int todaysExerciseCount;
		public string themeIndex;
	}

	public class CourseInfo
	{
		public string duration;
		public string product_guid;
	}

	/// <summary>The logged-in user, as the server describes them.</summary>
	public class UserInfo
	{
		public string guid;
		public string firstName;
		public string loginSuccess;
		public string hasPaid;
		public DateTime courseStart;
		public bool eulaAgreed, disclaimerAgreed;
		public bool eulaAgreedGame, disclaimerAgreedGame;
		public bool isMentor;
		public string nextProductType;
		public string zingBits;
		public MemberProfile memberProfile;
		public CourseInfo currentCourseInfo;
	}

	/// <summary>The address of the app's server: the setting GAME_SERVER_URL, else the local server stand-in.</summary>
	static readonly string serverBase = Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://localhost:8765/";

	const string notSetYet = "NOT_SET_YET";
	const string appVersion = "1.0.0.9.1";
	const string defaultTextFile = "Text/Localisation";

	static AppBuild appBuild = AppBuild.Production;
	static Dictionary<string, string> appLinks = new Dictionary<string, string>();
	static Dictionary<string, string> texts;

	public static string serverURL = serverBase;
	public static string siteURL = serverBase + "site/";
	public static string secretKey = "582937461";
	public static string salt = "gamesalt";
	public static string appType = "1";
	public static string appTypeVanity = "1";
	public static string menuMusic = "SwayThisWayIntro";

	public static string ppSoundEnabled = "ppSoundEnabled";
	public static string ppMusicEnabled = "ppMusicEnabled";
	public static string ppSoundVolume = "ppSoundVolume";
	public static string ppMusicVolume = "ppMusicVolume";

	/// <summary>Debug UI and tools; the setting GAME_DEBUG=1 turns it on.</summary>
	public static bool isDebug = Environment.GetEnvironmentVariable("GAME_DEBUG") == "1";

	public static UserInfo userInfo;
	public static bool loginSuccess;
	public static bool loginCompleted;
	public static bool fullDataReady;
	public static bool courseWindowValid;
	public static bool foundConnection;
	public static string cortexVersion;
	public static string debugCortexVersion = appVersion;
	public static int daysOnCourse;
	public static int commitmentDone;
	public static bool hasDayTripped;
	public static bool shouldCheckIdle = true;
	public static DateTime recentZingSessionDate = DateTime.MinValue;
	public static bool shownHomescreenToast;
	public static ScreenAspect screenAspect = ScreenAspect.SIXTEEN_BY_NINE;

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - //
	// Builds, log and helpers

	public static AppBuild GetAppBuild()
	{
		return appBuild;
	}

	/// <summary>
	/// Points serverURL and siteURL at the build's server: the Debug build's addresses hold "dev",
	/// the Staging build's "stag". The flag also keeps the choice in PlayerPrefs.
	/// </summary>
	public static void SetToAppBuild(AppBuild _build, bool _remember)
	{
		appBuild = _build;
		string folder = _build == AppBuild.Debug ? "dev/" : _build == AppBuild.Staging ? "stag/" : string.Empty;
		serverURL = serverBase + folder;
		siteURL = serverBase + folder + "site/";
		if (_remember)
		{
			PlayerPrefs.SetInt("AppBuild", (int)_build);
		}
		Log("App build set to " + _build + ": " + serverURL);
	}

	/// <summary>Writes to the log; spam-level lines show only in debug.</summary>
	public static void Log(string _message, int _level = 1)
	{
		if (_level > logLevel.SpamCaller || isDebug)
		{
			Debug.Log("[MCP] " + _message);
		}
	}

	/// <summary>The MD5 hash of the UTF-8 text, as 32 lower-case hex characters.</summary>
	public static string Md5Sum(string _text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(_text));
			StringBuilder hex = new StringBuilder();
			foreach (byte b in hash)
			{
				hex.Append(b.ToString("x2"));
			}
			return hex.ToString();
		}
	}

	/// <summary>The link for an id that the server's app-link table names, "NOT_SET_YET" when unknown.</summary>
	public static string GetAppLinkByID(string _id)
	{
		string link;
		return appLinks.TryGetValue(_id, out link) ? link : notSetYet;
	}

	/// <summary>Sets screenAspect to the listed ratio nearest the screen's.</summary>
	public static void AspectRatioProcess()
	{
		float aspect = (float)Screen.width / Screen.height;
		float[] ratios = { 16f / 9f, 16f / 10f, 3f / 2f, 4f / 3f };
		int nearest = 0;
		for (int i = 1; i < ratios.Length; i++)
		{
			if (Mathf.Abs(aspect - ratios[i]) < Mathf.Abs(aspect - ratios[nearest]))
			{
				nearest = i;
			}
		}
		screenAspect = (ScreenAspect)nearest;
	}

	public static void SetResolutionLevel(int _level, bool _applyExpensiveChanges)
	{
		QualitySettings.SetQualityLevel(_level, _applyExpensiveChanges);
	}

	/// <summary>
	/// A connection-error popup under the parent: its button closes it and runs the retry.
	/// </summary>
	public static void CreateErrorPopup(Action _retry, GameObject _parent)
	{
		GameObject popup = new GameObject("ErrorPopup", typeof(RectTransform));
		popup.transform.SetParent(_parent.transform, false);
		popup.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.8f);
		((RectTransform)popup.transform).anchorMin = Vector2.zero;
		((RectTransform)popup.transform).anchorMax = Vector2.one;
		((RectTransform)popup.transform).sizeDelta = Vector2.zero;

		AddPopupText(popup.transform, "Title", Text("error_popup_title"), new Vector2(0f, 80f));
		AddPopupText(popup.transform, "Description", Text("error_popup_body"), Vector2.zero);

		GameObject buttonObj = new GameObject("RetryButton", typeof(RectTransform));
		buttonObj.transform.SetParent(popup.transform, false);
		buttonObj.transform.localPosition = new Vector3(0f, -100f, 0f);
		((RectTransform)buttonObj.transform).sizeDelta = new Vector2(240f, 60f);
		Button button = buttonObj.AddComponent<Button>();
		button.targetGraphic = buttonObj.AddComponent<Image>();
		AddPopupText(buttonObj.transform, "Text", Text("error_popup_button"), Vector2.zero);
		button.onClick.AddListener(() =>
		{
			UnityEngine.Object.Destroy(popup);
			_retry();
		});
	}

	static void AddPopupText(Transform _parent, string _name, string _text, Vector2 _position)
	{
		GameObject textObj = new GameObject(_name, typeof(RectTransform));
		textObj.transform.SetParent(_parent, false);
		textObj.transform.localPosition = _position;
		UnityEngine.UI.Text text = textObj.AddComponent<UnityEngine.UI.Text>();
		text.text = _text;
		text.alignment = TextAnchor.MiddleCenter;
		text.raycastTarget = false;
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - //
	// Texts

	/// <summary>Loads the text file (a JSON object of key and text) from Resources.</summary>
	public static IEnumerator LoadTextResources(Action _onLoaded, string _path, bool _isDefault)
	{
		ResourceRequest request = Resources.LoadAsync<TextAsset>(_path);
		yield return request;
		TextAsset file = request.asset as TextAsset;
		if (file == null)
		{
			Debug.LogError("Text file not found: " + _path);
			yield break;
		}
		texts = JsonMapper.ToObject<Dictionary<string, string>>(file.text);
		if (_onLoaded != null)
		{
			_onLoaded();
		}
	}

	/// <summary>
	/// The text of a key, from the text file (the default one when none is loaded yet); a missing key
	/// gives the key back.
	/// </summary>
	public static string Text(string _key)
	{
		if (texts == null)
		{
			TextAsset file = Resources.Load<TextAsset>(defaultTextFile);
			texts = file != null ? JsonMapper.ToObject<Dictionary<string, string>>(file.text) : new Dictionary<string, string>();
		}
		string text;
		return _key != null && texts.TryGetValue(_key, out text) ? text : _key;
	}

	public static string Text(int _id)
	{
		return Text(_id.ToString());
	}

	// - - - - - - - - - - - - - - - - - - - - - - - - - - - - //
	// Server requests

	/// <summary>Posts the form to a page of the server; the reply is JSON.</summary>
	static WWW Request(string _page, WWWForm _form)
	{
		return new WWW(serverURL + _page, _form);
	}

	/// <summary>A form that names the logged-in user, with the hash the server checks.</summary>
	static WWWForm UserForm()
	{
		WWWForm form = new WWWForm();
		string guid = userInfo != null ? userInfo.guid : string.Empty;
		form.AddField("guid", guid);
		form.AddField("hash", Md5Sum(guid + secretKey));
		return form;
	}

	/// <summary>The parsed reply of a request that succeeded, else null (and the failure is logged).</summary>
	static JsonData Reply(WWW _www, string _what)
	{
		if (_www.error != null)
		{
			Log(_what + " failed: " + _www.error, 1);
			return null;
		}
		try
		{
			return JsonMapper.ToObject(_www.text);
		}
		catch (JsonException)
		{
			Log(_what + " failed: unreadable reply " + _www.text, 1);
			return null;
		}
	}

	static string Str(JsonData _data, string _key)
	{
		return _data.Keys.Contains(_key) && _data[_key] != null ? _data[_key].ToString() : null;
	}

	static void Fail(Action<int> _onFail, int _retry)
	{
		if (_onFail != null)
		{
			_onFail(_retry + 1);
		}
	}

	public static IEnumerator GetAppLinks(Action _onSuccess, Action<int> _onFail, int _retry = 0)
	{
		WWWForm form = new WWWForm();
		form.AddField("appType", appType);
		form.AddField("hash", Md5Sum(appType + secretKey));
		WWW www = Request("App/GetAppLinks.php", form);
		yield return www;
		JsonData reply = Reply(www, "GetAppLinks");
		if (reply == null)
		{
			Fail(_onFail, _retry);
			yield break;
		}
		appLinks = new Dictionary<string, string>();
		foreach (string id in reply.Keys)
		{
			appLinks[id] = reply[id].ToString();
		}
		_onSuccess();
	}

	/// <summary>
	/// Asks the server how this version stands: cortexVersion "0" means a mandatory update, "2" an
	/// optional one. Offline, foundConnection is false and cortexVersion null, and the caller is told
	/// through the failure callback.
	/// </summary>
	public static IEnumerator CheckVersion(Action _onSuccess, Action<int> _onFail, int _retry)
	{
		WWWForm form = new WWWForm();
		string version = string.IsNullOrEmpty(debugCortexVersion) ? appVersion : debugCortexVersion;
		form.AddField("version", version);
		form.AddField("appType", appType);
		form.AddField("hash", Md5Sum(version + secretKey));
		WWW www = Request("App/CheckVersion.php", form);
		yield return www;
		JsonData reply = Reply(www, "CheckVersion");
		if (reply == null)
		{
			foundConnection = false;
			cortexVersion = null;
			Fail(_onFail, _retry);
			yield break;
		}
		foundConnection = true;
		cortexVersion = Str(reply, "cortexVersion");
		_onSuccess();
	}

	/// <summary>
	/// Logs in with the user name and the hash of the password. A good login fills userInfo; an
	/// account the server refuses leaves its code in userInfo.loginSuccess; bad credentials leave
	/// userInfo null.
	/// </summary>
	public static IEnumerator CheckLogin(Action _onSuccess, Action _onLoginFailed, Action<int> _onNetworkError, string _username, string _passwordHash, int _retry)
	{
		WWWForm form = new WWWForm();
		form.AddField("username", _username);
		form.AddField("password", _passwordHash);
		form.AddField("appType", appType);
		form.AddField("hash", Md5Sum(_username + _passwordHash + secretKey));
		WWW www = Request("Login/CheckLogin.php", form);
		yield return www;
		JsonData reply = Reply(www, "CheckLogin");
		if (reply == null)
		{
			Fail(_onNetworkError, _retry);
			yield break;
		}
		loginCompleted = true;
		string status = Str(reply, "loginSuccess");
		if (status == null || status == "0")
		{
			userInfo = null;
			loginSuccess = false;
			_onLoginFailed();
			yield break;
		}

		userInfo = new UserInfo();
		userInfo.loginSuccess = status;
		userInfo.guid = Str(reply, "guid");
		userInfo.firstName = Str(reply, "firstName");
		userInfo.hasPaid = Str(reply, "hasPaid");
		userInfo.nextProductType = Str(reply, "nextProductType");
		userInfo.zingBits = Str(reply, "zingBits");
		userInfo.eulaAgreed = Str(reply, "eulaAgreed") == "1";
		userInfo.disclaimerAgreed = Str(reply, "disclaimerAgreed") == "1";
		userInfo.isMentor = Str(reply, "isMentor") == "1";
		DateTime.TryParse(Str(reply, "courseStart"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out userInfo.courseStart);

		if (status != "1")
		{
			loginSuccess = false;
			_onLoginFailed();
			yield break;
		}
		loginSuccess = true;
		_onSuccess();
	}

	/// <summary>Posts the form for the logged-in user and hands the reply on, or the failure.</summary>
	static IEnumerator UserRequest(string _page, WWWForm _form, Action<JsonData> _onReply, Action<int> _onFail, int _retry)
	{
		WWW www = Request(_page, _form);
		yield return www;
		JsonData reply = Reply(www, _page);
		if (reply == null)
		{
			Fail(_onFail, _retry);
			yield break;
		}
		_onReply(reply);
	}

	public static IEnumerator GetMemberProfile(Action _onSuccess, Action<int> _onFail, int _retry)
	{
		return UserRequest("Member/GetMemberProfile.php", UserForm(), reply =>
		{
			MemberProfile profile = new MemberProfile();
			profile.tutorialStep = Str(reply, "tutorialStep");
			int.TryParse(Str(reply, "todaysExerciseCount"), out profile.todaysExerciseCount);
			profile.themeIndex = Str(reply, "themeIndex");
			userInfo.memberProfile = profile;
			_onSuccess();
		}, _onFail, _retry);
	}

	public static IEnumerator GetMemberPrefs(Action _onSuccess, Action<int> _onFail, int _retry)
	{
		return UserRequest("Member/GetMemberPrefs.php", UserForm(), reply =>
		{
			if (_onSuccess != null)
			{
				_onSuccess();
			}
		}, _onFail, _retry);
	}

	/// <summary>Hands on the game EULA state as "e,d": each "1" when agreed, else "0".</summary>
	public static IEnumerator GetGameEULAState(Action<string> _onSuccess, Action<int> _onFail, int _retry)
	{
		return UserRequest("Member/GetGameEULAState.php", UserForm(), reply =>
		{
			_onSuccess(Str(reply, "eulaAgreedGame") + "," + Str(reply, "disclaimerAgreedGame"));
		}, _onFail, _retry);
	}

	public static IEnumerator UpdateLastGameLogin(Action _onSuccess, Action<int> _onFail, int _retry)
	{
		return UserRequest("Member/UpdateLastGameLogin.php", UserForm(), reply => _onSuccess(), _onFail, _retry);
	}

	/// <summary>Fills userInfo.currentCourseInfo; it stays null when the user has no course.</summary>
	public static IEnumerator GetCourseInfo(Action _onSuccess, Action<int> _onFail, int _retry)
	{
		return UserRequest("Course/GetCourseInfo.php", UserForm(), reply =>
		{
			CourseInfo course = null;
			if (Str(reply, "duration") != null)
			{
				course = new CourseInfo();
				course.duration = Str(reply, "duration");
				course.product_guid = Str(reply, "product_guid");
			}
			userInfo.currentCourseInfo = course;
			_onSuccess();
		}, _onFail, _retry);
	}

	public static IEnumerator GetDaysOnCourse(Action _onSuccess, Action<int> _onFail, int _retry)
	{
		return UserRequest("Course/GetDaysOnCourse.php", UserForm(), reply =>
		{
			int.TryParse(Str(reply, "daysOnCourse"), out daysOnCourse);
			_onSuccess();
		}, _onFail, _retry);
	}

	/// <summary>Tells the server of this login; nothing waits for the answer.</summary>
	public static IEnumerator UpdateLastLogin()
	{
		return UserRequest("Member/UpdateLastLogin.php", UserForm(), reply => { }, null, 0);
	}

	public static IEnumerator EULAagreed(Action _onSuccess, Action<int> _onFail, int _retry = 0)
	{
		return UserRequest("Member/EULAagreed.php", UserForm(), reply =>
		{
			userInfo.eulaAgreedGame = true;
			_onSuccess();
		}, _onFail, _retry);
	}

	public static IEnumerator DisclaimerAgreed(Action _onSuccess, Action<int> _onFail, int _retry = 0)
	{
		return UserRequest("Member/DisclaimerAgreed.php", UserForm(), reply =>
		{
			userInfo.disclaimerAgreedGame = true;
			_onSuccess();
		}, _onFail, _retry);
	}

	/// <summary>Hands on the user's rank in a game's table.</summary>
	public static IEnumerator GetUserRank(Action<string> _onSuccess, Action<int> _onFail, int _retry, string _gameDatabase)
	{
		WWWForm form = UserForm();
		form.AddField("game", _gameDatabase);
		return UserRequest("Games/GetUserRank.php", form, reply => _onSuccess(Str(reply, "rank")), _onFail, _retry);
	}

	/// <summary>Hands on the server's message, when it has one.</summary>
	public static IEnumerator GetServerMessage(Action<string> _onSuccess)
	{
		WWWForm form = new WWWForm();
		form.AddField("appType", appType);
		form.AddField("hash", Md5Sum(appType + secretKey));
		return UserRequest("App/GetServerMessage.php", form, reply =>
		{
			string message = Str(reply, "message");
			if (!string.IsNullOrEmpty(message))
			{
				_onSuccess(message);
			}
		}, null, 0);
	}
}
