using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The GUI's property binding, as the scene editor sets it up: each frame the label shows the
/// value of a component's property.
/// </summary>
public class PropertyBinding : MonoBehaviour
{
    public Component Source;
    public string Property;
    public dfLabel Target;

    public static void Bind(dfLabel target, Component source, string property)
    {
        PropertyBinding binding = target.gameObject.AddComponent<PropertyBinding>();
        binding.Source = source;
        binding.Property = property;
        binding.Target = target;
    }

    void LateUpdate()
    {
        PropertyInfo property = Source.GetType().GetProperty(Property);
        Target.Text = Convert.ToString(property.GetValue(Source), CultureInfo.InvariantCulture);
    }
}
