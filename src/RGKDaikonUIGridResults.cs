using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the results grid's dfScrollPanel: one row a item, copied from RowTemplate, with the
/// labels lblPos, lblName and lblDataField.
/// </summary>
public class RGKDaikonUIGridResults : MonoBehaviour
{
    public List<GridDataTemplateResults> Items = new List<GridDataTemplateResults>();
    public dfPanel RowTemplate;

    public void PopulateGrid()
    {
        for (int i = 0; i < Items.Count; i++)
        {
            GridDataTemplateResults item = Items[i];
            AddRow(GetComponent<dfControl>(), RowTemplate, i, item.Pos, "lblName", item.Name, "lblDataField", item.DataField);
        }
    }

    /// <summary>
    /// Adds a copy of the template under the grid as row number Pos, filling lblPos and the
    /// other labels given as name, text pairs.
    /// </summary>
    internal static dfPanel AddRow(dfControl Grid, dfPanel Template, int Index, int Pos, params string[] Labels)
    {
        dfPanel row = (dfPanel)Instantiate(Template);
        row.name = "Row" + Pos;
        row.IsVisible = true;
        row.zindex = Index;
        Grid.AddControl(row);
        ((dfLabel)row.Find("lblPos")).Text = Pos.ToString();
        for (int i = 0; i < Labels.Length; i += 2)
        {
            ((dfLabel)row.Find(Labels[i])).Text = Labels[i + 1];
        }
        return row;
    }
}
