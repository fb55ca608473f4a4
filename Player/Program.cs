// The start of the game: what the Unity player does for a built game. It registers the scene builders and
// the prefabs, loads the boot scene and runs frames, then reads commands from standard input, one a line.
using System;
using UnityEngine;

public static class Program
{
    public const int StartFrames = 30;

    public static int Main(string[] args)
    {
        Boot();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!Commands.Run(line))
                break;
        }
        return 0;
    }

    // Registers everything and loads scene_void, as the player does when the game is launched.
    public static void Boot()
    {
        Scenes.Register();
        Prefabs.Register();
        Application.LoadLevel("scene_void");
        Engine.RunFrames(StartFrames);
    }
}
