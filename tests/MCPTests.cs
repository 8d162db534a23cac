/*
 * Starts a fresh GameServer on a free port for each test and points MCP's static serverURL at it;
 * Dispose stops that server before the base cleanup. The tests cover login and version failures
 * against a stopped server, text lookups, and two ciphers that must return their input.
 */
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
		// MCP's fields are static, so a login left by an earlier test is cleared here.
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
		// The password is sent as the MD5 of itself plus MCP.secretKey; RunUntil waits up to 5 s
		// for either callback.
		runner.StartCoroutine(MCP.CheckLogin(() => outcome = "ok", () => outcome = "failed", r => failedWith = r, user, MCP.Md5Sum(password + MCP.secretKey), retry));
		Assert.True(EngineLoop.RunUntil(() => outcome != null || failedWith >= 0, 5));
	}

	[Fact]
	public void AStoppedServerHandsTheFailureTheNextRetryNumber()
	{
		server.Dispose();
		Login("player", "player1", 3);
		Assert.Null(outcome);
		// The failure callback gets the retry number plus one: 3 gives 4 here, and 0 gives 1
		// below.
		Assert.Equal(4, failedWith);

		int versionRetry = -1;
		runner.StartCoroutine(MCP.CheckVersion(() => { }, r => versionRetry = r, 0));
		Assert.True(EngineLoop.RunUntil(() => versionRetry >= 0, 5));
		Assert.Equal(1, versionRetry);
		Assert.False(MCP.foundConnection);
	}

	[Fact]
	public void TextsComeFromTheTextFile()
	{
		Assert.Equal("Ready", MCP.Text("sessions_ready"));
		// An unknown key comes back unchanged.
		Assert.Equal("no_such_key", MCP.Text("no_such_key"));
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
		Assert.Equal("another message", Crypto_JAS.DECRYPT(jas));
	}
}
