// Stand-in for Daikon Forge GUI (a GUI library that can't be had here): the members the game calls.
// Rendering and layout are not rebuilt.
using System.Collections.Generic;
using UnityEngine;

public class dfControl : MonoBehaviour
{
    [SerializeField] private bool m_isVisible = true;
    [SerializeField] private float m_opacity = 1f;
    [SerializeField] private int m_zindex;
    [SerializeField] private int m_zorder;
    [SerializeField] private float m_width;
    [SerializeField] private float m_height;
    [SerializeField] private dfAnchorStyle m_anchor;

    public bool IsVisible
    {
        get { return m_isVisible; }
        set { m_isVisible = value; }
    }

    public float Opacity
    {
        get { return m_opacity; }
        set { m_opacity = value; }
    }

    public int zindex
    {
        get { return m_zindex; }
        set { m_zindex = value; }
    }

    public int ZOrder
    {
        get { return m_zorder; }
        set { m_zorder = value; }
    }

    public float Width
    {
        get { return m_width; }
        set { m_width = value; }
    }

    public float Height
    {
        get { return m_height; }
        set { m_height = value; }
    }

    public dfAnchorStyle Anchor
    {
        get { return m_anchor; }
        set { m_anchor = value; }
    }

    // A new list each call, so callers may remove children while going through it.
    public List<dfControl> Controls
    {
        get
        {
            List<dfControl> controls = new List<dfControl>();
            for (int i = 0; i < transform.childCount; i++)
            {
                dfControl child = transform.GetChild(i).GetComponent<dfControl>();
                if (child != null)
                {
                    controls.Add(child);
                }
            }
            return controls;
        }
    }

    public void AddControl(dfControl child)
    {
        child.transform.parent = transform;
    }

    public void RemoveControl(dfControl child)
    {
        if (child.transform.parent == transform)
        {
            child.transform.parent = null;
        }
    }

    public dfControl Find(string controlName)
    {
        return FindIn(transform, controlName);
    }

    private static dfControl FindIn(Transform parent, string controlName)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.gameObject.name == controlName)
            {
                dfControl control = child.GetComponent<dfControl>();
                if (control != null)
                {
                    return control;
                }
            }
            dfControl found = FindIn(child, controlName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public void Show()
    {
        IsVisible = true;
    }

    public void Hide()
    {
        IsVisible = false;
    }

    /// <summary>
    /// Empty in this stub, so no control gets input focus, unlike Daikon Forge, where Focus gives
    /// this control the keyboard focus.
    /// </summary>
    public void Focus()
    {
    }

    public void SuspendLayout()
    {
    }

    public void ResumeLayout()
    {
    }

    /// <summary>
    /// Always 1 in this stub, whereas Daikon Forge works the ratio out from the GUI manager's
    /// setup.
    /// </summary>
    public float PixelsToUnits()
    {
        return 1f;
    }
}
