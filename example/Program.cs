using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does the engine's and the GUI's part for the game's scripts. It builds the scenes,
/// loads the main menu and reads commands from standard input (see README).
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "example-data");
        Directory.CreateDirectory(folder);
        Scenes.Start(folder);
        Commands.Report(Console.Out);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!Commands.Execute(line, Console.Out))
            {
                break;
            }
        }
        return 0;
    }
}

/// <summary>The scenes of the game as the build lists them: the main menu is index 0.</summary>
public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene(MainMenuScene.Name, MainMenuScene.Build);
        EngineHost.RegisterScene(RaceScene.Name, RaceScene.Build);
    }

    /// <summary>Saves go to the folder (a fresh folder is a first run); then the main menu loads.</summary>
    public static void Start(string dataFolder)
    {
        Register();
        EngineHost.DataPath = Path.Combine(dataFolder, "Data");
        EngineHost.LoadScene(MainMenuScene.Name);
    }
}
