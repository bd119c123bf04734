using UnityEngine;

/// <summary>
/// What the scene editor does for the example's scenes: objects, GUI controls and their tweens.
/// </summary>
public static class SceneKit
{
    public static GameObject Node(string name, Component parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        return go;
    }

    public static T Control<T>(string name, Component parent, bool visible = true) where T : dfControl
    {
        T control = Node(name, parent).AddComponent<T>();
        control.IsVisible = visible;
        control.Width = 200;
        control.Height = 40;
        return control;
    }

    public static dfPanel Panel(string name, Component parent, bool visible = true)
    {
        return Control<dfPanel>(name, parent, visible);
    }

    public static dfLabel Label(string name, Component parent, string text = "", bool visible = true)
    {
        dfLabel label = Control<dfLabel>(name, parent, visible);
        label.Text = text;
        return label;
    }

    public static dfButton Button(string name, Component parent, string text = "", bool visible = true)
    {
        dfButton button = Control<dfButton>(name, parent, visible);
        button.Text = text;
        return button;
    }

    public static dfSprite Sprite(string name, Component parent, string sprite = "", bool visible = true)
    {
        dfSprite image = Control<dfSprite>(name, parent, visible);
        image.SpriteName = sprite;
        return image;
    }

    public static dfTweenGroup Tween(dfControl control, string name, bool endVisible, float endOpacity)
    {
        dfTweenGroup tween = control.gameObject.AddComponent<dfTweenGroup>();
        tween.TweenName = name;
        tween.EndVisible = endVisible;
        tween.EndOpacity = endOpacity;
        return tween;
    }

    /// <summary>The "Show" and "Hide" tweens every panel has.</summary>
    public static T ShowHide<T>(T control) where T : dfControl
    {
        Tween(control, "Show", true, 1f);
        Tween(control, "Hide", false, 0f);
        return control;
    }

    /// <summary>A mesh whose materials use the given shaders, as a car body or glass.</summary>
    public static MeshRenderer Model(string name, Component parent, params string[] shaders)
    {
        MeshRenderer renderer = Node(name, parent).AddComponent<MeshRenderer>();
        renderer.sharedMaterials = new Material[shaders.Length];
        for (int i = 0; i < shaders.Length; i++)
        {
            renderer.sharedMaterials[i] = new Material(Shader.Find(shaders[i]));
        }
        return renderer;
    }
}
