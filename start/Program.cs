using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The console start: plays the host's part. It registers the build list, loads scene 0 and runs the frame loop,
/// reading one command a line from standard input (see README.md).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.Register();
        // The host's gamepad (two rumble motors), the last active controller until the game switches modes.
        Rewired.InputFeed.SetLastActiveController(Rewired.ControllerType.Joystick, "Gamepad");
        SceneManager.LoadScene(0);
        EngineLoop.Step();
        EngineLoop.Step();
        var console = new GameConsole(Console.Out);
        string line;
        while (!Application.isQuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!console.Execute(line)) break;
        }
        console.Quit();
        return 0;
    }
}
