/*
 * Turns one row of the map object table into fields. The "active" column becomes a list of task
 * sets, and the text columns are read with the empty string as their default. An entry of "active"
 * that is a list gives its strings as one set, and an entry that is not a list becomes a set of
 * that one string.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One row of the map object table (ObjectConfig); the columns are KeyObjectConfigEnum.
/// </summary>
public class MapObjectItem
{
    public string id;
    /// <summary>
    /// Alternative task sets ("active" column, a list of lists); empty ids are allowed.
    /// </summary>
    public List<List<string>> activeTasks = new List<List<string>>();
    public string areaId;
    public string skinId;
    public string clickAnim;
    public string clickPointId;
    public string clickSound;

    public MapObjectItem(string id_, MTJSONObject row)
    {
        id = id_;
        // When the active column is missing or is not a list, activeTasks stays empty.
        MTJSONObject active = row.Get(KeyObjectConfigEnum.active.ToString());
        if (active != null && active.isList)
        {
            for (int i = 0; i < active.list.Count; i++)
            {
                List<string> tasks = new List<string>();
                MTJSONObject set = active.list[i];
                if (set.isList)
                {
                    for (int j = 0; j < set.list.Count; j++)
                    {
                        tasks.Add(set.list[j].s);
                    }
                }
                else
                {
                    // For example, an active value of [["t1","t2"],"t3"] gives the two sets {t1,
                    // t2} and {t3}.
                    tasks.Add(set.s);
                }
                activeTasks.Add(tasks);
            }
        }
        areaId = row.GetString(KeyObjectConfigEnum.areaId.ToString(), string.Empty);
        skinId = row.GetString(KeyObjectConfigEnum.skinId.ToString(), string.Empty);
        clickAnim = row.GetString(KeyObjectConfigEnum.clickAnim.ToString(), string.Empty);
        clickPointId = row.GetString(KeyObjectConfigEnum.clickPoint.ToString(), string.Empty);
        clickSound = row.GetString(KeyObjectConfigEnum.clickSound.ToString(), string.Empty);
    }

    public override string ToString()
    {
        return string.Format("[MapObjectItem] id = {0}, areaId = {1}, skinId = {2}", id, areaId, skinId);
    }
}
