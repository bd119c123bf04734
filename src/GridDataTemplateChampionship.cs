/// <summary>One row of the championship standings grid.</summary>
public class GridDataTemplateChampionship
{
    public int Pos;
    public string PlayerName;
    public string PlayerTeam;
    public int Points;
}
