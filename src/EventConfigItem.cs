using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One row of the map event table (EventConfig): an event cutscene, the tasks that must be active
/// for it, and the characters and fun facts it unlocks.
/// </summary>
public class EventConfigItem
{
    public string id;
    public List<string> conditions;
    public string[] unlockCharactors;
    public string[] unlockFacts;

    public EventConfigItem(string id_, MTJSONObject row)
    {
        id = id_;
        conditions = ConfigTableReader.GetStringList(row, "conditions");
        unlockCharactors = ConfigTableReader.GetStringList(row, "unlockCharactors").ToArray();
        unlockFacts = ConfigTableReader.GetStringList(row, "unlockFacts").ToArray();
    }
}
