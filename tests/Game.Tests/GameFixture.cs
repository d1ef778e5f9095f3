using System;
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One game world for the whole run: the engine stand-in and the game's statics live once per process,
// so the tests share it, each driving the game from where the last one left it.
public class GameFixture : IDisposable
{
	public readonly string DataRoot = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	public GameFixture()
	{
		Host.Boot(DataRoot, 0);
	}

	public void Dispose()
	{
		ServerStandIn.Stop();
	}

	// Runs frames until the condition holds, failing the test when it does not.
	public void Until(Func<bool> condition, string what, int maxFrames = 3000)
	{
		Assert.True(Host.RunUntil(condition, maxFrames), "waited for " + what + "\n" + Host.Screen());
	}

	// A wait's condition that taps the object now and then until the game answers (a screen takes taps once it waits
	// for them).
	public static Func<bool> Tapping(string path, Func<bool> answered)
	{
		return () =>
		{
			if (answered())
				return true;
			if (Time.frameCount % 30 == 0)
				Host.Tap(path);
			return false;
		};
	}

	// The text of the label at the path, or null when it is not on screen.
	public static string Label(string path)
	{
		GameObject go = Host.Find(path);
		return go != null ? go.GetComponent<UILabel>().text : null;
	}

	public static string Scene { get { return SceneManager.GetActiveScene().name; } }

	// A second's wait, so that the game's clock, set at login in whole seconds and so perhaps a second behind the
	// server's, has caught up before the AP it counts from it is read.
	public static void LetTheClockCatchUp()
	{
		System.Threading.Thread.Sleep(1000);
	}

	// The user past the tutorial, as the test sets it on the server, logged in again so the game reads it.
	public void LogInPastTheTutorial(Action<JsonObject> edit)
	{
		StartUpTests.LogIn(this);
		StartUpTests.BackToTitle(this);
		EditServerUser(user =>
		{
			user["tutorial"] = 1024;
			edit?.Invoke(user);
		});
		StartUpTests.LogIn(this);
	}

	string ServerDir { get { return Path.Combine(DataRoot, "server"); } }

	// The server stand-in's user, as it saved it.
	public JsonObject ServerUser()
	{
		return JsonNode.Parse(File.ReadAllText(Path.Combine(ServerDir, "user.json"))).AsObject();
	}

	// Sets the server's user up for a test: once the game's requests are answered, the server starts again on
	// its address with the user changed.
	public void EditServerUser(Action<JsonObject> edit)
	{
		Until(() => EngineHost.PendingRequests == 0, "the game's requests answered");
		int port = new Uri(Environment.GetEnvironmentVariable("http_proxy")).Port;
		ServerStandIn.Stop();
		JsonObject user = ServerUser();
		edit(user);
		File.WriteAllText(Path.Combine(ServerDir, "user.json"), user.ToJsonString());
		ServerStandIn.Start(port, ServerDir);
	}
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
