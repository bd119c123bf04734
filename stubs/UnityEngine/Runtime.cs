// Stand-in for the Unity engine's runtime services (Unity can't be had here): time, application,
// input, screen, resources, logging and the attributes the scripts use.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1f;
        public static float time;
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer, Android }

    public static class Application
    {
        public static string dataPath { get { return EngineHost.DataPath; } }
        /// <summary>
        /// This is the same folder as dataPath, whereas in Unity the two are separate folders.
        /// </summary>
        public static string persistentDataPath { get { return EngineHost.DataPath; } }
        public static RuntimePlatform platform { get { return EngineHost.Platform; } }
        public static bool isEditor { get { return false; } }
        public static string loadedLevelName { get { return EngineHost.CurrentScene; } }

        /// <summary>The current scene is replaced by the named one at the end of the frame.</summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return EngineHost.RequestLoad(levelName);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return EngineHost.RequestLoad(EngineHost.SceneName(index));
        }

        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
        }

        public static void Quit()
        {
            EngineHost.QuitCalled = true;
        }
    }

    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        public float progress { get; internal set; }
        public bool isDone { get { return m_Done; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        internal float m_Until;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public static class Input
    {
        /// <summary>True during the frame after the host released that key.</summary>
        public static bool GetKeyUp(string name)
        {
            return EngineHost.KeysUp.Contains(name);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// These are plain fields fixed at 1280 by 720 until set, where Unity reports the real
        /// screen size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;
    }

    public static class QualitySettings
    {
        internal static int s_Level;
        public static void SetQualityLevel(int index) { s_Level = index; }
        public static int GetQualityLevel() { return s_Level; }
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to the error stream, which a caller can capture with Console.SetError,
        /// instead of Unity's console.
        /// </summary>
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>A registered prefab of that name, else the text file under Resources/ whose name without its extension is path.</summary>
        public static Object Load(string path)
        {
            // Registered prefabs are tried first, then text files in a Resources folder beside the
            // running assembly, whereas Unity loads assets built into the player.
            GameObject prefab = EngineHost.GetPrefab(path);
            if (prefab != null) return prefab;
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            if (!Directory.Exists(folder)) return null;
            string file = Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == path);
            if (file == null) return null;
            return new TextAsset { name = path, text = File.ReadAllText(file) };
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object found = Load(path);
            return found != null && systemTypeInstance.IsInstanceOfType(found) ? found : null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}
