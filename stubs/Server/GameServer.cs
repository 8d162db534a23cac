// Stand-in for the app's server: a small HTTP server on localhost that answers the requests that MCP
// and TopButtons send, from the data file data.json. It checks the hashes it is sent, keeps what it is
// told (EULA agreed, last logins) in memory while it runs, and answers every user as unpaid unless a
// test in this same process calls SetPaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;

public class GameServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();
	readonly JsonData data;
	readonly object gate = new object();
	readonly HashSet<string> paid = new HashSet<string>();
	Thread thread;

	public int Port { get; private set; }
	public string Url { get { return "http://localhost:" + Port + "/"; } }

	public GameServer(int port, string dataFile)
	{
		Port = port;
		data = JsonMapper.ToObject(File.ReadAllText(dataFile));
		listener.Prefixes.Add(Url);
	}

	/// <summary>A port on this machine that nothing listens on now.</summary>
	public static int FreePort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	public void Start()
	{
		listener.Start();
		thread = new Thread(Serve) { IsBackground = true };
		thread.Start();
	}

	public void Dispose()
	{
		if (listener.IsListening) listener.Stop();
		listener.Close();
	}

	/// <summary>Sets a user paid or unpaid. Only code in this process can call it: no request does.</summary>
	public void SetPaid(string username, bool paid)
	{
		lock (gate)
		{
			if (paid) this.paid.Add(username);
			else this.paid.Remove(username);
		}
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			try { Handle(context); }
			catch (Exception e)
			{
				Console.Error.WriteLine("Server error: " + e);
				Send(context, 500, Error("server error"));
			}
		}
	}

	static string Md5(string text)
	{
		using (MD5 md5 = MD5.Create())
			return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
	}

	static JsonData Error(string message)
	{
		var e = new JsonData();
		e["error"] = message;
		return e;
	}

	static void Send(HttpListenerContext context, int status, JsonData body)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(body.ToJson());
		context.Response.StatusCode = status;
		context.Response.ContentType = "application/json";
		context.Response.ContentLength64 = bytes.Length;
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.OutputStream.Close();
	}

	static Dictionary<string, string> ReadForm(HttpListenerRequest request)
	{
		string body;
		using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
		var form = new Dictionary<string, string>();
		foreach (string pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
		{
			int eq = pair.IndexOf('=');
			string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
			form[key] = eq < 0 ? "" : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
		}
		return form;
	}

	JsonData User(string key, string value)
	{
		foreach (JsonData u in data["users"])
			if ((string)u[key] == value) return u;
		return null;
	}

	string Key { get { return (string)data["secretKey"]; } }

	static string Field(Dictionary<string, string> form, string key)
	{
		string v;
		return form.TryGetValue(key, out v) ? v : "";
	}

	static int CompareVersions(string a, string b)
	{
		int[] x = a.Split('.').Select(p => { int n; int.TryParse(p, out n); return n; }).ToArray();
		int[] y = b.Split('.').Select(p => { int n; int.TryParse(p, out n); return n; }).ToArray();
		for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
		{
			int c = (i < x.Length ? x[i] : 0).CompareTo(i < y.Length ? y[i] : 0);
			if (c != 0) return c;
		}
		return 0;
	}

	void Handle(HttpListenerContext context)
	{
		if (context.Request.HttpMethod != "POST") { Send(context, 405, Error("POST only")); return; }
		string[] segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
		string page = segments.Length >= 2 ? segments[segments.Length - 2] + "/" + segments[segments.Length - 1] : "";
		Dictionary<string, string> form = ReadForm(context.Request);
		lock (gate)
		{
			int status = 200;
			JsonData reply = Answer(page, form, ref status);
			Send(context, status, reply);
		}
	}

	JsonData Answer(string page, Dictionary<string, string> form, ref int status)
	{
		var reply = new JsonData();
		reply.SetJsonType(JsonType.Object);
		switch (page)
		{
			case "App/GetAppLinks.php":
			case "App/GetServerMessage.php":
				if (Field(form, "hash") != Md5(Field(form, "appType") + Key)) { status = 403; return Error("bad hash"); }
				if (page == "App/GetAppLinks.php") return data["appLinks"];
				reply["message"] = data["message"];
				return reply;
			case "App/CheckVersion.php":
			{
				string version = Field(form, "version");
				if (Field(form, "hash") != Md5(version + Key)) { status = 403; return Error("bad hash"); }
				reply["cortexVersion"] = CompareVersions(version, (string)data["version"]["minimum"]) < 0 ? "0"
					: CompareVersions(version, (string)data["version"]["current"]) < 0 ? "2" : "1";
				return reply;
			}
			case "Login/CheckLogin.php":
				return Login(form);
		}

		JsonData user = User("guid", Field(form, "guid"));
		if (user == null || Field(form, "hash") != Md5(Field(form, "guid") + Key)) { status = 403; return Error("unknown user or bad hash"); }
		switch (page)
		{
			case "Member/GetMemberProfile.php": return user["profile"];
			case "Member/GetMemberPrefs.php": return reply;
			case "Member/GetGameEULAState.php":
				reply["eulaAgreedGame"] = user["eulaAgreedGame"];
				reply["disclaimerAgreedGame"] = user["disclaimerAgreedGame"];
				return reply;
			case "Member/UpdateLastGameLogin.php": user["lastGameLogin"] = DateTime.Now.ToString("s"); return reply;
			case "Member/UpdateLastLogin.php": user["lastLogin"] = DateTime.Now.ToString("s"); return reply;
			case "Member/EULAagreed.php": user["eulaAgreedGame"] = "1"; return reply;
			case "Member/DisclaimerAgreed.php": user["disclaimerAgreedGame"] = "1"; return reply;
			case "Course/GetCourseInfo.php": return user.Keys.Contains("course") ? user["course"] : reply;
			case "Course/GetDaysOnCourse.php":
			{
				DateTime start = DateTime.ParseExact((string)user["courseStart"], "yyyy-MM-dd", CultureInfo.InvariantCulture);
				reply["daysOnCourse"] = (int)(DateTime.Now.Date - start).TotalDays + 1;
				return reply;
			}
			case "Games/GetUserRank.php":
			{
				string game = Field(form, "game");
				reply["rank"] = user["ranks"].Keys.Contains(game) ? user["ranks"][game] : "0";
				return reply;
			}
			case "Insight/GetCommitmentData.php": return user["commitments"];
		}
		status = 404;
		return Error("no such page: " + page);
	}

	/// <summary>A good name and password hash give the user, unpaid unless SetPaid says otherwise; an
	/// account in another state gives its code, anything else a failed login ("0").</summary>
	JsonData Login(Dictionary<string, string> form)
	{
		var reply = new JsonData();
		string name = Field(form, "username"), password = Field(form, "password");
		JsonData user = User("username", name);
		if (user == null || Field(form, "hash") != Md5(name + password + Key) || (string)user["passwordHash"] != password)
		{
			reply["loginSuccess"] = "0";
			return reply;
		}
		reply["loginSuccess"] = user["state"];
		if ((string)user["state"] != "1") return reply;
		reply["hasPaid"] = paid.Contains(name) ? "1" : "0";
		foreach (string key in new[] { "guid", "firstName", "courseStart", "eulaAgreed", "disclaimerAgreed", "isMentor", "nextProductType", "zingBits" })
			reply[key] = user[key];
		return reply;
	}
}
