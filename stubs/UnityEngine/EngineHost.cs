// Stand-in for the Unity engine's player loop (Unity can't be had here): it builds scenes from
// builders the host registers, sends the lifecycle messages, runs frames, copies objects for
// Instantiate and records what a frame drew, which URL was opened and whether Quit was called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private static readonly List<string> s_SceneNames = new List<string>();
        private static readonly Dictionary<string, Action> s_SceneBuilders = new Dictionary<string, Action>();
        private static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        private static readonly List<GameObject> s_SceneObjects = new List<GameObject>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly HashSet<string> s_KeysReleased = new HashSet<string>();
        internal static readonly HashSet<string> KeysUp = new HashSet<string>();
        private static bool s_Building;
        private static string s_PendingScene;
        private static AsyncOperation s_PendingOperation;

        public static string DataPath = "Data";
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static readonly List<string> GuiDrawn = new List<string>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> ScenesLoaded = new List<string>();
        public static readonly List<string> ScenesMissing = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitCalled;
        public static string CurrentScene = string.Empty;

        private class Invocation
        {
            public MonoBehaviour Target;
            public string Method;
            public float Due;
        }

        public static IEnumerable<GameObject> SceneObjects { get { return s_SceneObjects.Where(g => !g.m_Destroyed).ToList(); } }

        /// <summary>Registers a scene; its index is the order of registration.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_SceneBuilders.ContainsKey(name)) s_SceneNames.Add(name);
            s_SceneBuilders[name] = build;
        }

        /// <summary>Takes the object and its children out of the scene: a prefab gets no messages and Find does not see it.</summary>
        public static GameObject RegisterPrefab(string name, GameObject prefab)
        {
            foreach (GameObject go in Hierarchy(prefab))
            {
                go.m_IsPrefab = true;
                s_SceneObjects.Remove(go);
            }
            if (name != null) s_Prefabs[name] = prefab;
            return prefab;
        }

        internal static GameObject GetPrefab(string name)
        {
            GameObject prefab;
            return s_Prefabs.TryGetValue(name, out prefab) ? prefab : null;
        }

        /// <summary>Clears the scene, the clock and what was recorded; the registered scenes stay.</summary>
        public static void Reset()
        {
            s_SceneObjects.Clear();
            s_Prefabs.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_KeysReleased.Clear();
            KeysUp.Clear();
            GuiDrawn.Clear();
            OpenedUrls.Clear();
            ScenesLoaded.Clear();
            ScenesMissing.Clear();
            Errors.Clear();
            QuitCalled = false;
            s_PendingScene = null;
            CurrentScene = string.Empty;
            Platform = RuntimePlatform.LinuxPlayer;
            Time.timeScale = 1f;
            Time.time = 0f;
            Time.deltaTime = 0f;
            QualitySettings.s_Level = 0;
        }

        /// <summary>Destroys the current scene (its objects now compare equal to null) and builds the named one, then wakes its objects.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!s_SceneBuilders.TryGetValue(name, out build))
            {
                ScenesMissing.Add(name);
                Debug.LogWarning("Scene '" + name + "' is not built by this host");
                return;
            }
            // Old scene objects are only marked destroyed. Unlike Unity, they get neither
            // OnDisable nor OnDestroy when the scene is replaced.
            foreach (GameObject old in s_SceneObjects)
            {
                old.m_Destroyed = true;
                foreach (Component c in old.m_Components) c.m_Destroyed = true;
            }
            s_SceneObjects.Clear();
            s_Invokes.Clear();
            s_Coroutines.Clear();
            s_Building = true;
            try { build(); }
            finally { s_Building = false; }
            CurrentScene = name;
            ScenesLoaded.Add(name);
            WakeUp(s_SceneObjects.ToList());
        }

        internal static string SceneName(int index)
        {
            return index >= 0 && index < s_SceneNames.Count ? s_SceneNames[index] : "#" + index;
        }

        internal static AsyncOperation RequestLoad(string name)
        {
            s_PendingScene = name;
            s_PendingOperation = new AsyncOperation();
            return s_PendingOperation;
        }

        public static void ReleaseKey(string name)
        {
            s_KeysReleased.Add(name);
        }

        /// <summary>Runs one frame of the given length: Start, Update, invokes and coroutines, LateUpdate, OnGUI.</summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            KeysUp.Clear();
            KeysUp.UnionWith(s_KeysReleased);
            s_KeysReleased.Clear();
            GuiDrawn.Clear();

            foreach (MonoBehaviour b in LiveBehaviours())
            {
                if (!b.m_Started && IsLive(b))
                {
                    b.m_Started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in LiveBehaviours()) if (b.m_Started && IsLive(b)) Send(b, "Update");
            foreach (Invocation inv in s_Invokes.Where(i => i.Due <= Time.time).ToList())
            {
                s_Invokes.Remove(inv);
                if (IsLive(inv.Target)) Send(inv.Target, inv.Method);
            }
            foreach (Coroutine co in s_Coroutines.ToList()) Step(co);
            foreach (MonoBehaviour b in LiveBehaviours()) if (b.m_Started && IsLive(b)) Send(b, "LateUpdate");
            foreach (MonoBehaviour b in LiveBehaviours()) if (b.m_Started && IsLive(b)) Send(b, "OnGUI");
            KeysUp.Clear();

            // A requested load finishes at the end of the same frame that asked for it, and
            // progress is set to 1 in one step. In Unity, an async load runs over later frames.
            if (s_PendingScene != null)
            {
                string scene = s_PendingScene;
                AsyncOperation op = s_PendingOperation;
                s_PendingScene = null;
                LoadScene(scene);
                op.progress = 1f;
                op.m_Done = true;
            }
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            return s_SceneObjects.Where(g => !g.m_Destroyed && g.activeInHierarchy)
                .SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList();
        }

        private static bool IsLive(Behaviour b)
        {
            return !b.m_Destroyed && b.m_Enabled && !b.gameObject.m_Destroyed && !b.gameObject.m_IsPrefab && b.gameObject.activeInHierarchy;
        }

        internal static void Register(GameObject go)
        {
            s_SceneObjects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (s_Building || c.gameObject.m_IsPrefab || !c.gameObject.activeInHierarchy) return;
            if (c is MonoBehaviour) Wake((MonoBehaviour)c);
        }

        private static void WakeUp(List<GameObject> objects)
        {
            foreach (GameObject go in objects)
            {
                if (go.m_Destroyed || !go.activeInHierarchy) continue;
                foreach (MonoBehaviour b in go.m_Components.OfType<MonoBehaviour>().ToList()) Wake(b);
            }
        }

        private static void Wake(MonoBehaviour b)
        {
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Send(b, "Awake");
            }
            if (b.m_Enabled && !b.m_Destroyed) Send(b, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (s_Building || go.m_IsPrefab) return;
            bool isActive = go.activeInHierarchy;
            if (wasActive == isActive) return;
            foreach (GameObject child in Hierarchy(go))
            {
                if (!child.m_ActiveSelf) continue;
                foreach (MonoBehaviour b in child.m_Components.OfType<MonoBehaviour>().ToList())
                {
                    if (isActive) Wake(b);
                    else if (b.m_Enabled) Send(b, "OnDisable");
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || s_Building || b.gameObject.m_IsPrefab || !b.gameObject.activeInHierarchy) return;
            if (b.m_Enabled) Wake(mb);
            else Send(mb, "OnDisable");
        }

        internal static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, so the object compares equal to null straight
            // away, and only OnDisable is sent. Unity defers destroying until the end of the
            // current frame and also sends OnDestroy.
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                bool active = go.activeInHierarchy;
                foreach (GameObject g in Hierarchy(go))
                {
                    foreach (Component c in g.m_Components.ToList())
                    {
                        if (active && !s_Building && c is MonoBehaviour && ((MonoBehaviour)c).m_Enabled) Send((MonoBehaviour)c, "OnDisable");
                        c.m_Destroyed = true;
                    }
                    g.m_Destroyed = true;
                    s_SceneObjects.Remove(g);
                }
                go.transform.parent = null;
                return;
            }
            Component comp = obj as Component;
            if (comp != null && !(comp is Transform))
            {
                if (comp is MonoBehaviour && ((MonoBehaviour)comp).m_Enabled && comp.gameObject.activeInHierarchy) Send((MonoBehaviour)comp, "OnDisable");
                comp.m_Destroyed = true;
                comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        internal static List<Object> FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return SceneObjects.Where(g => g.activeInHierarchy).Cast<Object>().ToList();
            return SceneObjects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed)).Cast<Object>().ToList();
        }

        /// <summary>The object and all its descendants, parents first.</summary>
        public static List<GameObject> Hierarchy(GameObject root)
        {
            List<GameObject> all = new List<GameObject> { root };
            for (int i = 0; i < all.Count; i++)
                all.AddRange(all[i].transform.m_Children.Select(t => t.gameObject));
            return all;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay)
        {
            s_Invokes.Add(new Invocation { Target = target, Method = method, Due = Time.time + delay });
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { m_Routine = routine, m_Owner = owner };
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        private static void Step(Coroutine co)
        {
            object current = co.m_Routine.Current;
            // Only WaitForSeconds and AsyncOperation hold a coroutine back. Any other yielded
            // value, including a yielded Coroutine, resumes it next frame, whereas Unity waits for
            // a yielded Coroutine to finish.
            if (current is WaitForSeconds && Time.time < ((WaitForSeconds)current).m_Until) return;
            if (current is AsyncOperation && !((AsyncOperation)current).isDone) return;
            bool more;
            // A disabled owner ends its coroutines here, because IsLive also checks that the
            // behaviour is enabled. Unity keeps a disabled script's coroutines running and stops
            // them only when the GameObject goes inactive or is destroyed.
            try { more = IsLive(co.m_Owner) && co.m_Routine.MoveNext(); }
            catch (Exception e) { Errors.Add(e); Debug.LogError(e); more = false; }
            if (!more) { s_Coroutines.Remove(co); return; }
            WaitForSeconds wait = co.m_Routine.Current as WaitForSeconds;
            if (wait != null) wait.m_Until = Time.time + wait.m_Seconds;
        }

        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

        /// <summary>Calls a message method by name, whatever its access; a failing script is logged, as Unity does.</summary>
        internal static void Send(MonoBehaviour target, string message)
        {
            string key = target.GetType().FullName + "." + message;
            MethodInfo method;
            if (!s_Methods.TryGetValue(key, out method))
            {
                for (Type t = target.GetType(); t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Methods[key] = method;
            }
            if (method == null) return;
            try { method.Invoke(target, null); }
            catch (TargetInvocationException e)
            {
                Errors.Add(e.InnerException);
                Debug.LogError(target.GetType().Name + "." + message + ": " + e.InnerException);
            }
        }

        // ---------- Instantiate ----------

        internal static Object Clone(Object original)
        {
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            List<GameObject> copies = new List<GameObject>();
            GameObject copy = CloneObject(root, null, map, copies);
            copy.name = root.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                Component from = pair.Key as Component;
                if (from == null || from is Transform) continue;
                CopyFields(from, (Component)pair.Value, map);
            }
            foreach (GameObject go in copies) s_SceneObjects.Add(go);
            if (!s_Building) WakeUp(copies);
            return map[original];
        }

        private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> copies)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.hideFlags = source.hideFlags;
            copies.Add(copy);
            map[source] = copy;
            Transform t = copy.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            t.parent = parent;
            map[source.transform] = t;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = copy;
                if (c is Behaviour) ((Behaviour)cc).m_Enabled = ((Behaviour)c).m_Enabled;
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_Children.ToList())
                CloneObject(child.gameObject, t, map, copies);
            return copy;
        }

        /// <summary>
        /// Every instance field is copied here, including private ones without SerializeField; only
        /// NonSerialized and delegate fields are skipped. Unity's Instantiate copies only
        /// serialized fields.
        /// </summary>
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            Object uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
            {
                object copy = s_MemberwiseClone.Invoke(value, null);
                CopyFields(value, copy, map);
                return copy;
            }
            // A reference object that is not an array, a generic list or marked Serializable ends
            // up shared by the original and the copy. Unity does not serialize such a field, so
            // its clone would keep the value the field initializer gives.
            return value;
        }

        private static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        private class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
