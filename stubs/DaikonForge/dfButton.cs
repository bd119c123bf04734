// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
using UnityEngine;

public class dfButton : dfControl
{
    [SerializeField] private string m_text = "";
    [SerializeField] private string m_backgroundSprite = "";

    public string Text
    {
        get { return m_text; }
        set { m_text = value; }
    }

    public string BackgroundSprite
    {
        get { return m_backgroundSprite; }
        set { m_backgroundSprite = value; }
    }
}
