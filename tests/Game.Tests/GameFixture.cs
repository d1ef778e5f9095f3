using System;
using System.IO;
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
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
