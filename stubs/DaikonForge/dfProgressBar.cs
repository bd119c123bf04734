// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
using UnityEngine;

public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

public class dfProgressBar : dfControl
{
    [SerializeField] private float m_value;

    public event PropertyChangedEventHandler<float> ValueChanged;

    public float Value
    {
        get { return m_value; }
        set
        {
            if (value == m_value) return;
            m_value = value;
            if (ValueChanged != null) ValueChanged(this, value);
        }
    }
}
