// Stand-in for the Unity engine's rendering, audio and physics components (Unity can't be had
// here). Nothing is drawn, played or simulated: these keep the values the scripts set, and GUI
// records what a frame drew so the host can print it.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;

        public static void Label(Rect position, string text)
        {
            EngineHost.GuiDrawn.Add("Label " + position + " \"" + text + "\"");
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            EngineHost.GuiDrawn.Add("DrawTexture " + position + " " + (image == null ? "none" : image.name) + " color " + color + " depth " + depth);
        }
    }

    public static class Gizmos
    {
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class Graphics
    {
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public int[] triangles;
        public Vector2[] uv;
        public void RecalculateNormals() { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Cubemap : Texture { }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader == null ? "Material" : shader.name; }

        public Material(Material source) : this(source.shader)
        {
            name = source.name;
            foreach (var p in source.m_Floats) m_Floats[p.Key] = p.Value;
            foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
            foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        /// <summary>
        /// There is always one pass and SetPass always succeeds, whatever the shader, whereas in
        /// Unity both depend on the shader.
        /// </summary>
        public int passCount { get { return 1; } }
        public bool SetPass(int pass) { return true; }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float v; return m_Floats.TryGetValue(propertyName, out v) ? v : 0f; }
        public void SetColor(string propertyName, Color value) { m_Colors[propertyName] = value; }
        public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetTexture(string propertyName, Texture value) { m_Textures[propertyName] = value; }
        public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
    }

    public class Renderer : Behaviour
    {
        public Material[] sharedMaterials = new Material[0];
        [System.NonSerialized] private Material[] m_Instances;

        /// <summary>The renderer's own copies of its shared materials, made on first use, so a change sticks to this renderer.</summary>
        public Material[] materials
        {
            // The copies keep the shared material's name, where Unity names each copy with "
            // (Instance)" appended.
            get
            {
                if (m_Instances == null)
                {
                    m_Instances = new Material[sharedMaterials.Length];
                    for (int i = 0; i < sharedMaterials.Length; i++) m_Instances[i] = new Material(sharedMaterials[i]);
                }
                return m_Instances;
            }
            set { m_Instances = value; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class ParticleRenderer : Renderer { }

    public class Skybox : Behaviour
    {
        public Material material;
    }

    public class Camera : Behaviour { }
    public class GUILayer : Behaviour { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool mute;
        [System.NonSerialized] private bool m_Playing;
        public bool isPlaying { get { return m_Playing; } }
        /// <summary>
        /// isPlaying stays true from Play on, while in Unity it turns false when the clip ends.
        /// </summary>
        public void Play() { m_Playing = true; }
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center;
        public bool isTrigger;
    }

    public enum RigidbodyConstraints { None = 0, FreezePosition = 14 }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
    }
}

namespace UnityEngine.UI
{
    // Stand-in for Unity's UI image: it keeps its colour.
    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
