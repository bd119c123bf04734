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

    public List<dfControl> Controls
    {
        get
        {
            if (m_controls == null)
            {
                m_controls = new List<dfControl>();
            }
            return m_controls;
        }
    }

    public void UpdateControls()
    {
        dfPanel panel = GetComponent<dfPanel>();
        if (panel == null)
        {
            m_controls = new List<dfControl>();
            return;
        }
        m_controls = panel.Controls.OrderBy(c => c.zindex).ToList();
    }

    public void updateSlides()
    {
        UpdateControls();
        activeItem = ClampIndex(activeItem);

        dfPanel panel = GetComponent<dfPanel>();
        float width = panel != null ? panel.Width : 0f;
        for (int i = 0; i < m_controls.Count; i++)
        {
            m_controls[i].transform.localPosition = new Vector3((i - activeItem) * width, 0f, 0f);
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

    private int ClampIndex(int index)
    {
        int count = Controls.Count;
        if (count == 0 || index < 0)
        {
            return 0;
        }
        return index > count - 1 ? count - 1 : index;
    }

    private void RaiseSelectedIndexChanged()
    {
        if (SelectedIndexChanged != null)
        {
            SelectedIndexChanged(this, activeItem);
        }
    }
}
