// Stand-in for the speech service that TextToSpeech asks: a small HTTP server on localhost that
// answers a request with the text in its "q" parameter by speaking it with espeak-ng into a WAV file.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

public class SpeechServer : IDisposable
{
	readonly HttpListener listener = new HttpListener();

	public string Url { get; private set; }

	public SpeechServer(int port)
	{
		Url = "http://localhost:" + port + "/";
		listener.Prefixes.Add(Url);
	}

	public void Start()
	{
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Dispose()
	{
		if (listener.IsListening) listener.Stop();
		listener.Close();
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext context;
			try { context = listener.GetContext(); }
			catch (Exception) { return; }
			string text = context.Request.QueryString["q"];
			byte[] body = string.IsNullOrEmpty(text) ? null : Speak(text);
			context.Response.StatusCode = body == null ? 400 : 200;
			context.Response.ContentType = "audio/wav";
			body = body ?? new byte[0];
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.OutputStream.Close();
		}
	}

	/// <summary>The text spoken by espeak-ng, as WAV data; null when espeak-ng fails.</summary>
	static byte[] Speak(string text)
	{
		string file = Path.Combine(Path.GetTempPath(), "speech-" + Guid.NewGuid().ToString("N") + ".wav");
		var start = new ProcessStartInfo("espeak-ng", "-w \"" + file + "\" --stdin") { UseShellExecute = false, RedirectStandardInput = true };
		using (Process p = Process.Start(start))
		{
			p.StandardInput.Write(text);
			p.StandardInput.Close();
			p.WaitForExit();
			if (p.ExitCode != 0 || !File.Exists(file)) return null;
		}
		byte[] wav = File.ReadAllBytes(file);
		File.Delete(file);
		return wav;
	}
}
