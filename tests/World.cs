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

    /// <summary>A first run up to owning the first car, its messages answered.</summary>
    public RGKGameUIHelper FirstCar()
    {
        RGKGameUIHelper ui = Menu();
        Run("call _GameUI btnMessageBoxOkClick btnOk",
            "call _GameUI btnPurchaseCarClick btnPurchase",
            "call _GameUI btnMessageBoxYesClick btnYes",
            "frame 45",
            "call _GameUI btnMessageBoxOkClick btnOk",
            "frame 1");
        return ui;
    }

    /// <summary>
    /// From the menu: a series' list (e.g. PolutateAmateurChampionship), a race button (e.g.
    /// 1-EventPanel-2-1/btnRaceButtton1), Race, then frames of the race scene (the countdown takes 31).
    /// </summary>
    public RGKDaikonUIPauseMenu Race(string listMethod, string raceButton, int frames = 35)
    {
        Run("call _GameUI " + listMethod,
            "call _GameUI btnRaceSelected " + raceButton,
            "call _GameUI StartRace",
            "frame 1");
        Assert.Equal(RaceScene.Name, EngineHost.CurrentScene);
        Frames(frames);
        return Commands.Find("_GameUI").GetComponent<RGKDaikonUIPauseMenu>();
    }

    public static RacingGameKit.Race_Manager RaceManager
    {
        get { return Commands.Find("_RaceManager").GetComponent<RacingGameKit.Race_Manager>(); }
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

    /// <summary>The text of a label or button.</summary>
    public static string Text(string path)
    {
        dfControl control = Control<dfControl>(path);
        return control is dfButton ? ((dfButton)control).Text : ((dfLabel)control).Text;
    }

    public static bool Visible(string path)
    {
        return Control<dfControl>(path).IsVisible;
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
