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
        dfControl grid = GetComponent<dfControl>();
        if (grid == null || RowTemplate == null || Items == null)
        {
            return;
        }

        grid.SuspendLayout();
        for (int i = 0; i < Items.Count; i++)
        {
            GridDataTemplateResults item = Items[i];
            dfPanel row = (dfPanel)Instantiate(RowTemplate);
            row.gameObject.name = "Row" + item.Pos;
            row.IsVisible = true;
            row.zindex = i;
            grid.AddControl(row);

            SetLabel(row, "lblPos", item.Pos.ToString());
            SetLabel(row, "lblName", item.Name);
            SetLabel(row, "lblDataField", item.DataField);
        }
        grid.ResumeLayout();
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
