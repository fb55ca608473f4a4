// The start of the game: what the Unity player does for a built game. It registers the scene builders and
// the prefabs, loads the boot scene and runs frames, then reads commands from standard input, one a line.
using System;
using System.Net;
using System.Net.Sockets;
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
        StartServer();
        Scenes.Register();
        Prefabs.Register();
        Application.LoadLevel("scene_void");
        Engine.RunFrames(StartFrames);
    }

    // The game's server: the one named by SOV_SERVER, else the stand-in, started here on a free loopback port.
    private static void StartServer()
    {
        if (System.Environment.GetEnvironmentVariable("SOV_SERVER") != null)
            return;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        System.Environment.SetEnvironmentVariable("SOV_SERVER", GameServer.Start(port).Url);
    }
}
