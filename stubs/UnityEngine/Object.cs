// Stand-in for the Unity engine's object model (Unity can't be had here): objects, components,
// transforms and their lifecycle messages, run by EngineHost. Nothing is rendered or simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] private string m_Name;
        public HideFlags hideFlags;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        public static Object Instantiate(Object original)
        {
            return EngineHost.Clone(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineHost.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            EngineHost.Destroy(obj);
        }

        /// <summary>
        /// This goes through the same host call as Destroy, whereas in Unity Destroy waits until
        /// after the current update loop and DestroyImmediate removes the object at once.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            EngineHost.Destroy(obj);
        }

        public static Object FindObjectOfType(Type type)
        {
            return EngineHost.FindObjectsOfType(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        // The array's element type is the type asked for, so callers may cast it (as T[]).
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = EngineHost.FindObjectsOfType(type);
            Object[] result = (Object[])Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result[i] = found[i];
            return result;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_Destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_Destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : (other == null && m_Destroyed);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// This uses the type's short name, as in "Body (MeshRenderer)", where Unity prints the
        /// full name, as in "Body (UnityEngine.MeshRenderer)".
        /// </summary>
        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefab;
        private readonly Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (register) EngineHost.Register(this);
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            EngineHost.ActiveChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            EngineHost.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        }

        public T[] GetComponents<T>()
        {
            return m_Components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren(typeof(T)).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(this, type, found);
            return found.ToArray();
        }

        private static void CollectInChildren(GameObject go, Type type, List<Component> found)
        {
            if (!go.activeInHierarchy && !go.m_IsPrefab) return;
            found.AddRange(go.GetComponents(type));
            foreach (Transform child in go.transform.m_Children.ToList())
                CollectInChildren(child.gameObject, type, found);
        }

        /// <summary>
        /// The whole name is compared, so a name containing '/' is not read as a path of parent and
        /// child names as Unity's Find reads it.
        /// </summary>
        public static GameObject Find(string name)
        {
            return EngineHost.SceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject.transform; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        public override string name
        {
            get { return m_GameObject.name; }
            set { m_GameObject.name = value; }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type); }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                EngineHost.EnabledChanged(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineHost.StartCoroutine(this, routine);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator m_Routine;
        internal MonoBehaviour m_Owner;
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Setting a parent keeps localPosition and localRotation, so the object moves with its new
        /// parent, whereas Unity's parent setter keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get { return m_Parent; }
            set
            {
                if (m_Parent != null) m_Parent.m_Children.Remove(this);
                m_Parent = value;
                if (value != null) value.m_Children.Add(this);
            }
        }

        public int childCount { get { return m_Children.Count; } }

        public Transform GetChild(int index) { return m_Children[index]; }

        public Transform FindChild(string name)
        {
            return m_Children.FirstOrDefault(c => c.name == name);
        }

        /// <summary>
        /// No parent's localScale is applied, unlike Unity, where a parent's scale also scales its
        /// children's local offsets.
        /// </summary>
        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.position + m_Parent.rotation * localPosition; }
            set { localPosition = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? localRotation : m_Parent.rotation * localRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }
    }
}
