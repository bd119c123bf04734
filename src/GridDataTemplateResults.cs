/// <summary>One row of the post-race results grid.</summary>
public class GridDataTemplateResults
{
    public int Pos;
    public string Name;
    public string DataField;
}
