using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using ObveZa.Android.Ad;
using ObveZa.Scene.Main;

// The scripts keep static state: one test at a time, each on a fresh engine with the Main scene built.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
	private readonly TextWriter console = Console.Out;
	private readonly StringWriter output = new StringWriter();

	protected EngineTest()
	{
		Console.SetOut(TextWriter.Synchronized(output));
		InterstitialAdManager.mode = InterstitialAdManager.Mode.None;
		MainScene.Open("http://localhost/never-called", "us");
	}

	public void Dispose()
	{
		Console.SetOut(console);
	}

	/// <summary>
	/// How often the stand-ins (Java plugins, server, Debug.Log) printed the text so far.
	/// </summary>
	protected int Printed(string text)
	{
		return Regex.Matches(output.ToString(), Regex.Escape(text)).Count;
	}

	/// <summary>
	/// Changes the scene as other game scripts do, switching as soon as it can, and runs frames until finish.
	/// </summary>
	protected static void ChangeTo(SceneManager.Scene scene)
	{
		bool finished = false;
		SceneManager.SceneChange(scene, SceneManager.Effect.None, operation => finished = true, true);
		Assert.True(MainScene.RunUntil(() => finished));
	}

	/// <summary>
	/// The database server stand-in on 127.0.0.1 at a free port, answering the file.
	/// </summary>
	protected static HttpListener Serve(string file, out string url)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		url = "http://127.0.0.1:" + port + "/";
		return DatabaseServer.Start(port, file);
	}

	protected static DatabaseServerManager.Receiver.AdStatus Ad(int id, DatabaseServerManager.Mode mode, int percentage, int state01)
	{
		return new DatabaseServerManager.Receiver.AdStatus { id = id, appearanceId = (int)mode, percentage = percentage, state01 = state01 };
	}
}
