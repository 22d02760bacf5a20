using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the example does, on a fresh save folder and a fresh server, and types the player's lines.
static class Play
{
    public static string Save;

    public static void Start(params string[] lines)
    {
        Save = Path.Combine(Path.GetTempPath(), "game-save-" + Guid.NewGuid().ToString("N"));
        Begin(lines);
    }

    // Starts again on the same save folder, as a second run of the example would.
    public static void Begin(params string[] lines)
    {
        PhotonServer.Reset();
        EngineHost.SetTouches();
        foreach (string key in new[] { "w", "a", "s", "d", "f", "v", "r", "space", "1", "2", "3", "4" })
            EngineHost.SetKey(key, false);
        EngineHost.Quit = false;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Program.Start(Save);
        Do(lines);
    }

    public static string Do(params string[] lines)
    {
        string answer = null;
        foreach (string line in lines)
            answer = Commands.Run(line) ?? answer;
        return answer;
    }

    // The printed values of the paths, joined by "|".
    public static string Get(params string[] paths)
    {
        return string.Join("|", Array.ConvertAll(paths, path => Commands.Run("? " + path)));
    }

    // What the lines log (Debug.Log writes to standard output).
    public static string Log(params string[] lines)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { Do(lines); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }
}
