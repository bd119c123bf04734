using System;
using System.IO;
using GameDataItems;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start for a test: an empty data folder (a first run), a clear engine and game state,
/// and the example's scenes registered. Commands run as the example runs them.
/// </summary>
public sealed class World : IDisposable
{
    public readonly string Folder;

    public World()
    {
        Folder = Path.Combine(Path.GetTempPath(), "rgk-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        EngineHost.Reset();
        Commands.Report(TextWriter.Null);
        RGKGameData.PlayerProfile = null;
        RGKGameData.PlayerProgress = null;
        RGKGameData.AppSettings = null;
        RGKGameData.RuningRaceInfo = null;
        RGKGameData.FromGame = false;
        AppStore.PaidAnswerForTests = false;
        RGKBannerManager.Instance.EnableBanners = false;
        RGKBannerManager.Instance.EnableIntBanners = false;
        Scenes.Register();
        EngineHost.DataPath = Path.Combine(Folder, "Data");
    }

    public string SaveFile(string name)
    {
        return Path.Combine(Folder, name + ".rgk");
    }

    /// <summary>Loads the main menu and runs its first frames.</summary>
    public RGKGameUIHelper Menu(int frames = 2)
    {
        EngineHost.LoadScene(MainMenuScene.Name);
        Frames(frames);
        return Commands.Find("_GameUI").GetComponent<RGKGameUIHelper>();
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame(Commands.FrameStep);
        }
        Assert.Empty(EngineHost.Errors);
    }

    /// <summary>Runs the example's commands and gives back what they printed.</summary>
    public string Run(params string[] lines)
    {
        StringWriter output = new StringWriter();
        foreach (string line in lines)
        {
            Commands.Execute(line, output);
        }
        Assert.Empty(EngineHost.Errors);
        return output.ToString();
    }

    public static T Control<T>(string path) where T : dfControl
    {
        return Commands.Find(path).GetComponent<T>();
    }

    public void Dispose()
    {
        try { Directory.Delete(Folder, true); } catch (IOException) { }
    }
}
