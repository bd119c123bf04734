using System.Linq;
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

    /// <summary>A button whose click only plays tweens: one panel's "Hide" and another's "Show" (`call BUTTON Play`).</summary>
    public static void ClickHidesAndShows(dfControl button, dfControl hide, dfControl show)
    {
        Tween(button, "Click", true, 1f).Tweens = new[] { TweenOf(hide, "Hide"), TweenOf(show, "Show") };
    }

    private static dfTweenGroup TweenOf(dfControl control, string name)
    {
        return control.GetComponents<dfTweenGroup>().First(t => t.TweenName == name);
    }

    /// <summary>
    /// The menu's options and the race's settings: the controls slide, whose selected item sets
    /// SettingsControl, and the sliders, each bound to its setting and its value-changed event to its handler.
    /// </summary>
    public static void SettingsControls(dfPanel panel, RGKGameUISettingsBase ui, PropertyChangedEventHandler<float> sensitivityChanged)
    {
        dfPanel controls = Panel("touchSlide-Controls", panel);
        controls.gameObject.AddComponent<TouchSlidePanel>().SelectedIndexChanged += (sender, index) => ui.SettingsControl = index;
        for (int i = 0; i < 8; i++)
        {
            Sprite("Control" + i, controls, "controls_" + i).zindex = i;
        }
        Slider(panel, "sliderMusicVolume", ui, "SettingsAudioMusic", ui.AudioSliderChanged);
        Slider(panel, "sliderFXVolume", ui, "SettingsAudioFX", ui.AudioSliderChanged);
        Slider(panel, "sliderControlSense", ui, "SettingsControlSensitivity", sensitivityChanged);
        Slider(panel, "sliderQuality", ui, "SettingsGraphQuality", ui.GraphicSettingsChanged);
    }

    private static void Slider(dfPanel panel, string name, Component ui, string property, PropertyChangedEventHandler<float> changed)
    {
        dfProgressBar slider = Control<dfProgressBar>(name, panel);
        slider.ValueChanged += changed;
        PropertyBinding.Bind(slider, "Value", ui, property);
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
