using UnityEngine;

namespace ZenmerexGames
{
    /// <summary>
    /// One component of type T for the scene: the scene's own T, or a new object holding one.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_Instance;

        public static T instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = (T)FindObjectOfType(typeof(T));
                    if (m_Instance == null)
                    {
                        m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return m_Instance;
            }
        }
    }
}
