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

    private List<dfPanel> m_rows = new List<dfPanel>();

    public void PopulateGrid()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            GridDataTemplateChampionship item = Items[i];
            m_rows.Add(RGKDaikonUIGridResults.AddRow(GetComponent<dfControl>(), RowTemplate, i, item.Pos,
                "lblPlayerName", item.PlayerName, "lblPlayerTeam", item.PlayerTeam, "lblPoints", item.Points.ToString()));
        }
    }

    public void ClearGrid()
    {
        foreach (dfPanel row in m_rows)
        {
            GetComponent<dfControl>().RemoveControl(row);
            Destroy(row.gameObject);
        }
        m_rows.Clear();
    }
}
