using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One row of the map task table (TaskConfig); the columns are KeyTaskConfigEnum.
/// </summary>
public class TaskItem
{
    public string id;
    /// <summary>
    /// Tasks that must be finished before this one becomes active.
    /// </summary>
    public List<string> activeTaskArr;
    /// <summary>
    /// The task before this one in its group; empty when the task starts a group or has none.
    /// </summary>
    public string groupPre;
    public string icon;
    public int star;
    public int buildTime;
    public bool buildFree;
    public string sBuildCSID;
    public string eBuildCSID;
    public string buildIcon;
    public string[] localMailWhenFinish;
    public string areaId;
    public string[] UnLockCharactors;
    public string[] UnlockFunFacts;
    public string NAME;

    public TaskItem(string id_, MTJSONObject row)
    {
        id = id_;
        activeTaskArr = ConfigTableReader.GetStringList(row, KeyTaskConfigEnum.active.ToString());
        groupPre = row.GetString(KeyTaskConfigEnum.groupPre.ToString(), string.Empty);
        icon = row.GetString(KeyTaskConfigEnum.icon.ToString(), string.Empty);
        star = row.GetInt(KeyTaskConfigEnum.star.ToString(), 0);
        buildTime = row.GetInt(KeyTaskConfigEnum.buildTime.ToString(), 0);
        buildFree = row.GetBool(KeyTaskConfigEnum.buildFree.ToString(), false);
        sBuildCSID = row.GetString(KeyTaskConfigEnum.sBuildCSID.ToString(), string.Empty);
        eBuildCSID = row.GetString(KeyTaskConfigEnum.eBuildCSID.ToString(), string.Empty);
        buildIcon = row.GetString(KeyTaskConfigEnum.buildIcon.ToString(), string.Empty);
        localMailWhenFinish = ConfigTableReader.GetStringList(row, KeyTaskConfigEnum.localMailWhenFinish.ToString()).ToArray();
        areaId = row.GetString(KeyTaskConfigEnum.areaId.ToString(), string.Empty);
        UnLockCharactors = ConfigTableReader.GetStringList(row, KeyTaskConfigEnum.unLockCharactor.ToString()).ToArray();
        UnlockFunFacts = ConfigTableReader.GetStringList(row, KeyTaskConfigEnum.unLockFunFact.ToString()).ToArray();
        NAME = row.GetString(KeyTaskConfigEnum.NAME.ToString(), string.Empty);
    }

    /// <summary>
    /// The cutscene that plays when the building of this task is done; empty when it has none.
    /// </summary>
    public string GetEndBuildCutsceneIdPath()
    {
        return eBuildCSID;
    }

    public override string ToString()
    {
        return string.Format("[TaskItem] id = {0}, star = {1}, active = {2}", id, star, string.Join(",", activeTaskArr.ToArray()));
    }
}
