using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>A placeholder title screen until the main menu joins: its button launches the game.</summary>
    static void MainMenu()
    {
        InitGame launcher = new GameObject("InitGame").AddComponent<InitGame>();
        Transform canvas = Canvas("Canvas");
        Label(canvas, "Title", "Main menu");
        Button(canvas, "PlayButton", "Play").onClick.AddListener(launcher.Launch);
    }

}
