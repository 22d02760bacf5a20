// The host's part: registers the scene `combat` and the prefab `Character`, loads the scene and runs it by the
// commands read from standard input (see Commands.cs). The save folder is the first argument, else ./save.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Start(string saveFolder)
    {
        Application.persistentDataPath = Path.GetFullPath(saveFolder);
        EngineHost.RegisterScene("combat", Scene.Build_Combat);
        EngineHost.RegisterPrefab("Character", Scene.Build_Character);
        SceneManager.LoadScene("combat");
    }

    public static void Main(string[] args)
    {
        Start(args.Length > 0 ? args[0] : "save");
        string line;
        while ((line = Console.ReadLine()) != null && !EngineHost.Quit)
        {
            string answer = Commands.Run(line);
            if (answer != null)
                Console.WriteLine(answer);
        }
    }
}
