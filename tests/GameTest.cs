using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh stand-in engine with the start's build list, and a temporary save folder.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string dataPath;

    protected GameTest()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        EngineLoop.Reset();
        Scenes.Register();
    }

    /// <summary>Clicks an active object by path, as the start's `click` does.</summary>
    protected static void Click(string path)
    {
        GameObject go = GameConsole.FindPath(path);
        Assert.True(go != null, "no active object at " + path);
        UnityEngine.EventSystems.EventSystem.Click(go);
        EngineLoop.Step();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
