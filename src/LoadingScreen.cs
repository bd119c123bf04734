using UnityEngine;

/// <summary>
/// Loads a scene by name or build index; Progress follows the load.
/// </summary>
public class LoadingScreen : ZenmerexGames.Singleton<LoadingScreen>
{
    private AsyncOperation m_Operation;

    public float Progress
    {
        get { return m_Operation == null ? 0f : m_Operation.progress; }
    }

    public void Load(string level)
    {
        m_Operation = Application.LoadLevelAsync(level);
    }

    public void Load(int index)
    {
        m_Operation = Application.LoadLevelAsync(index);
    }
}
