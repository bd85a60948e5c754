using UnityEngine;

public static partial class Scenes
{
    static void Game()
    {
    }

    /// <summary>The rooms named in the map, after the four fixed scenes.</summary>
    static void RegisterRooms()
    {
    }
}
