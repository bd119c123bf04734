using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the championship grid's dfScrollPanel: one row a item, copied from RowTemplate, with
/// the labels lblPos, lblPlayerName, lblPlayerTeam and lblPoints. ClearGrid removes the rows it
/// made.
/// </summary>
public class RGKDaikonUIGridChampionship : MonoBehaviour
{
    public List<GridDataTemplateChampionship> Items = new List<GridDataTemplateChampionship>();
    public dfPanel RowTemplate;

    private List<dfControl> m_rows = new List<dfControl>();

    public void PopulateGrid()
    {
        dfControl grid = GetComponent<dfControl>();
        if (grid == null || RowTemplate == null || Items == null)
        {
            return;
        }

        grid.SuspendLayout();
        for (int i = 0; i < Items.Count; i++)
        {
            GridDataTemplateChampionship item = Items[i];
            dfPanel row = (dfPanel)Instantiate(RowTemplate);
            row.gameObject.name = "Row" + item.Pos;
            row.IsVisible = true;
            row.zindex = i;
            grid.AddControl(row);
            m_rows.Add(row);

            SetLabel(row, "lblPos", item.Pos.ToString());
            SetLabel(row, "lblPlayerName", item.PlayerName);
            SetLabel(row, "lblPlayerTeam", item.PlayerTeam);
            SetLabel(row, "lblPoints", item.Points.ToString());
        }
        grid.ResumeLayout();
    }

    public void ClearGrid()
    {
        dfControl grid = GetComponent<dfControl>();
        foreach (dfControl row in m_rows)
        {
            if (row == null)
            {
                continue;
            }
            if (grid != null)
            {
                grid.RemoveControl(row);
            }
            Destroy(row.gameObject);
        }
        m_rows.Clear();
    }

    private static void SetLabel(dfControl row, string labelName, string text)
    {
        dfLabel label = row.Find(labelName) as dfLabel;
        if (label != null)
        {
            label.Text = text;
        }
    }
}
