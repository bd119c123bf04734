using UnityEngine;

/// <summary>
/// Loads a scene by name or build index.
/// </summary>
public class LoadingScreen : ZenmerexGames.Singleton<LoadingScreen>
{
    public void Load(string level)
    {
        Application.LoadLevelAsync(level);
    }

    public void Load(int index)
    {
        Application.LoadLevelAsync(index);
    }
}
