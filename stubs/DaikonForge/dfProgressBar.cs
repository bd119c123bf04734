// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
using UnityEngine;

public class dfProgressBar : dfControl
{
    [SerializeField] private float m_value;

    public float Value
    {
        get { return m_value; }
        set { m_value = value; }
    }
}
