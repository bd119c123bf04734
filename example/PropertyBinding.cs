using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The GUI's property binding, as the scene editor sets it up: each frame a control's property
/// (a label's text, a slider's value, a sprite and its visibility) shows the value of a
/// component's property.
/// </summary>
public class PropertyBinding : MonoBehaviour
{
    public Component Source;
    public string Property;
    public Component Target;
    public string TargetProperty;

    public static void Bind(Component target, string targetProperty, Component source, string property)
    {
        PropertyBinding binding = target.gameObject.AddComponent<PropertyBinding>();
        binding.Source = source;
        binding.Property = property;
        binding.Target = target;
        binding.TargetProperty = targetProperty;
    }

    void LateUpdate()
    {
        object value = Source.GetType().GetProperty(Property).GetValue(Source);
        PropertyInfo target = Target.GetType().GetProperty(TargetProperty);
        target.SetValue(Target, target.PropertyType == typeof(string) ? Convert.ToString(value, CultureInfo.InvariantCulture) : Convert.ChangeType(value, target.PropertyType, CultureInfo.InvariantCulture));
    }
}
