using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>MCP's server calls against the server stand-in, its texts, and the ciphers that use its keys.</summary>
public class MCPTests : EngineTest
{
	class Runner : MonoBehaviour { }

	readonly GameServer server;
	readonly Runner runner;

	public MCPTests()
	{
		server = new GameServer(GameServer.FreePort(), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));
		server.Start();
		MCP.serverURL = server.Url;
		MCP.userInfo = null;
		runner = new GameObject("Runner").AddComponent<Runner>();
	}

	public override void Dispose()
	{
		server.Dispose();
		base.Dispose();
	}

	string outcome;
	int failedWith = -1;

	void Login(string user, string password, int retry = 0)
	{
		runner.StartCoroutine(MCP.CheckLogin(() => outcome = "ok", () => outcome = "failed", r => failedWith = r, user, MCP.Md5Sum(password + MCP.secretKey), retry));
		Assert.True(EngineLoop.RunUntil(() => outcome != null || failedWith >= 0, 5));
	}

	[Fact]
	public void AGoodLoginFillsTheUserAndTheCallsAfterItFillProfileCourseAndDays()
	{
		Login("player", "player1");
		Assert.Equal("ok", outcome);
		Assert.True(MCP.loginSuccess && MCP.loginCompleted);
		Assert.Equal("guid-0001", MCP.userInfo.guid);
		Assert.Equal("0", MCP.userInfo.hasPaid);
		Assert.Equal(new DateTime(2026, 1, 5), MCP.userInfo.courseStart);

		string eula = null;
		bool chainDone = false;
		runner.StartCoroutine(MCP.GetMemberProfile(() =>
			runner.StartCoroutine(MCP.GetGameEULAState(state =>
			{
				eula = state;
				runner.StartCoroutine(MCP.GetCourseInfo(() =>
					runner.StartCoroutine(MCP.GetDaysOnCourse(() => chainDone = true, null, 0)), null, 0));
			}, null, 0)), null, 0));
		Assert.True(EngineLoop.RunUntil(() => chainDone, 5));
		Assert.Equal("0", MCP.userInfo.memberProfile.tutorialStep);
		Assert.Equal(2, MCP.userInfo.memberProfile.todaysExerciseCount);
		Assert.Equal("0,0", eula);
		Assert.Equal("0", MCP.userInfo.currentCourseInfo.duration);
		Assert.Equal((DateTime.Now.Date - new DateTime(2026, 1, 5)).Days + 1, MCP.daysOnCourse);
	}

	[Fact]
	public void AWrongPasswordLeavesNoUserAndFails()
	{
		Login("player", "wrong");
		Assert.Equal("failed", outcome);
		Assert.Null(MCP.userInfo);
		Assert.False(MCP.loginSuccess);
	}

	[Fact]
	public void ADisabledAccountHandsItsCodeToTheCaller()
	{
		Login("blocked", "blocked1");
		Assert.Equal("failed", outcome);
		Assert.Equal("disabled", MCP.userInfo.loginSuccess);
		Assert.False(MCP.loginSuccess);
	}

	[Fact]
	public void AStoppedServerHandsTheFailureTheNextRetryNumber()
	{
		server.Dispose();
		Login("player", "player1", 3);
		Assert.Null(outcome);
		Assert.Equal(4, failedWith);

		int versionRetry = -1;
		runner.StartCoroutine(MCP.CheckVersion(() => { }, r => versionRetry = r, 0));
		Assert.True(EngineLoop.RunUntil(() => versionRetry >= 0, 5));
		Assert.Equal(1, versionRetry);
		Assert.False(MCP.foundConnection);
	}

	[Fact]
	public void AgreeingToTheEulaIsKeptByTheServer()
	{
		Login("player", "player1");
		bool agreed = false;
		string state = null;
		runner.StartCoroutine(MCP.EULAagreed(() =>
			runner.StartCoroutine(MCP.GetGameEULAState(s => { state = s; agreed = true; }, null, 0)), null));
		Assert.True(EngineLoop.RunUntil(() => agreed, 5));
		Assert.Equal("1,0", state);
		Assert.True(MCP.userInfo.eulaAgreedGame);
	}

	[Fact]
	public void AppLinksAndVersionComeFromTheServer()
	{
		bool done = false;
		Assert.Equal("NOT_SET_YET", MCP.GetAppLinkByID("nothing"));
		runner.StartCoroutine(MCP.GetAppLinks(() =>
			runner.StartCoroutine(MCP.CheckVersion(() => done = true, null, 0)), null));
		Assert.True(EngineLoop.RunUntil(() => done, 5));
		Assert.EndsWith("/site/paymentgatewaymain", MCP.GetAppLinkByID("paymentGatewayMainURL" + MCP.appType));
		Assert.Equal("NOT_SET_YET", MCP.GetAppLinkByID("nothing"));
		Assert.True(MCP.foundConnection);
		Assert.Equal("1", MCP.cortexVersion);
	}

	[Fact]
	public void TextsComeFromTheTextFile()
	{
		Assert.Equal("Ready", MCP.Text("sessions_ready"));
		Assert.Equal("no_such_key", MCP.Text("no_such_key"));
		Assert.Equal(MCP.Text("completion_maintenance_popovertext03"), MCP.Text("completion_maintenance_popovertext03 "));
		Assert.NotEqual("completion_maintenance_popovertext03", MCP.Text("completion_maintenance_popovertext03"));
		Assert.StartsWith("Something went wrong", MCP.Text(13));
	}

	[Fact]
	public void TheCiphersGiveTheTextBack()
	{
		string secret = Crypto.Encrypt("a message of some length");
		Assert.NotEqual("", secret);
		Assert.Equal("a message of some length", Crypto.Decrypt(secret));

		Crypto_JAS.key = "0123456789abcdef0123456789abcdef";
		string jas = Crypto_JAS.ENCRYPT("another message");
		Assert.Equal("another message", Crypto_JAS.DECRYPT(jas).TrimEnd('\0'));
	}
}
