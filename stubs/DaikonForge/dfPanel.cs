// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
using UnityEngine;

public class dfPanel : dfControl
{
    [SerializeField] private Color m_backgroundColor = Color.white;

    public Color BackgroundColor
    {
        get { return m_backgroundColor; }
        set { m_backgroundColor = value; }
    }
}
