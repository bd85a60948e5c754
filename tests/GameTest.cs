using System;
using System.IO;
using System.Reflection;
using Dandara.Save;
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
        FreshRun();
        Scenes.Register();
    }

    /// <summary>The game's run-wide statics as a new process has them: static events keep no destroyed listeners.</summary>
    public static void FreshRun()
    {
        MainMenuManager.HAS_SHOWN_LOGOS = false;
        SaveManager.SetCurrentSaveName(string.Empty);
        PlaythroughOnlySaver.ClearRecords();
        GameSaveWidget.CurrentBehaviour = GameSaveWidget.GameSaveButtonBehaviour.Load;
        const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
        typeof(GameSaveWidget).GetField("OnChangeCurrentBehaviour", statics).SetValue(null, null);
        foreach (string field in new[] { "OnSaveSystemUpdated", "OnCloudFileSystemSupportChanged", "_defaultFileSystem", "_cloudFileSystem", "_backupFileSystem", "_currentFileSystem" })
            typeof(FileSystemManager).GetField(field, statics).SetValue(null, null);
        typeof(FileSystemManager).GetField("_initHasBeenCalled", statics).SetValue(null, false);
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
