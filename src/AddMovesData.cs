using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One row of the add moves table: the price of extra moves after a number of failed tries, the
/// moves given and the boosters that come with them.
/// </summary>
public class AddMovesData
{
    public int FailedTime;
    public int Cost;
    public int AddMove;
    public SystemAwardItem[] AddBoosters;

    public AddMovesData(MTJSONObject row)
    {
        FailedTime = row.GetInt("FailedTime", 0);
        Cost = row.GetInt("Cost", 0);
        AddMove = row.GetInt("AddMove", 5);
        List<SystemAwardItem> boosters = new List<SystemAwardItem>();
        MTJSONObject list = row.Get("AddBoosters");
        if (list != null && list.isList)
        {
            for (int i = 0; i < list.list.Count; i++)
            {
                boosters.Add(new SystemAwardItem(list.list[i]));
            }
        }
        AddBoosters = boosters.ToArray();
    }
}
