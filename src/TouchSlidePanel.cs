using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Sits on a dfPanel whose child controls are the slides; the active slide is laid out at the
/// panel's origin and the others a panel width apart on either side.
/// </summary>
public class TouchSlidePanel : MonoBehaviour
{
    public delegate void SelectedIndexChangedHandler(object sender, int index);

    public event SelectedIndexChangedHandler SelectedIndexChanged;

    public int activeItem;

    private List<dfControl> m_controls = new List<dfControl>();

    /// <summary>The slides in zindex order, as of the last UpdateControls or updateSlides.</summary>
    public List<dfControl> Controls
    {
        get { return m_controls; }
    }

    public void UpdateControls()
    {
        m_controls = GetComponent<dfPanel>().Controls.OrderBy(c => c.zindex).ToList();
    }

    public void updateSlides()
    {
        UpdateControls();
        activeItem = Math.Max(0, Math.Min(activeItem, m_controls.Count - 1));
        for (int i = 0; i < m_controls.Count; i++)
        {
            m_controls[i].transform.localPosition = new Vector3((i - activeItem) * GetComponent<dfPanel>().Width, 0f, 0f);
        }
    }

    public void MoveLeft()
    {
        activeItem--;
        updateSlides();
        RaiseSelectedIndexChanged();
    }

    public void MoveRight()
    {
        activeItem++;
        updateSlides();
        RaiseSelectedIndexChanged();
    }

    public void SetSelectedItem(int index)
    {
        activeItem = index;
        updateSlides();
    }

    private void RaiseSelectedIndexChanged()
    {
        if (SelectedIndexChanged != null)
        {
            SelectedIndexChanged(this, activeItem);
        }
    }
}
