using System;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One row of the Halloween active point table: the map points that become active at a period and
/// progress of the activity. Rows sort by period, then progress.
/// </summary>
public class HalloweenActivePointConfigItem : IComparable<HalloweenActivePointConfigItem>
{
    public int period;
    public int progress;
    public List<string> activePoins;

    public HalloweenActivePointConfigItem(MTJSONObject json)
    {
        period = json.GetInt("period", 0);
        progress = json.GetInt("progress", 0);
        activePoins = ConfigTableReader.GetStringList(json, "activePoints");
    }

    public int CompareTo(HalloweenActivePointConfigItem other)
    {
        if (period != other.period)
        {
            return period.CompareTo(other.period);
        }
        return progress.CompareTo(other.progress);
    }
}
