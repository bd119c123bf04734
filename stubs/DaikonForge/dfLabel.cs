// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
using UnityEngine;

public class dfLabel : dfControl
{
    [SerializeField] private string m_text = "";
    [SerializeField] private Color m_color = Color.white;

    public string Text
    {
        get { return m_text; }
        set { m_text = value; }
    }

    public Color Color
    {
        get { return m_color; }
        set { m_color = value; }
    }
}
