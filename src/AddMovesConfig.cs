using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// The add moves table (AddMovesConfig): what buying extra moves costs and gives, by the number of
/// failed tries on the level.
/// </summary>
public class AddMovesConfig
{
    private static AddMovesConfig _instance;
    public static AddMovesConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AddMovesConfig();
            }
            return _instance;
        }
    }

    private List<AddMovesData> _items = new List<AddMovesData>();

    private AddMovesConfig()
    {
    }

    public void Init()
    {
        _items = new List<AddMovesData>();
        Dictionary<string, MTJSONObject> rows = GameConfig.Instance.GetConfigDic("AddMovesConfig");
        if (rows == null)
        {
            MTDebug.LogError("AddMovesConfig::Init: Config is null.");
            return;
        }
        foreach (MTJSONObject row in rows.Values)
        {
            _items.Add(new AddMovesData(row));
        }
        _items.Sort((a, b) => a.FailedTime.CompareTo(b.FailedTime));
    }

    /// <summary>
    /// The row with the most failed tries not above failedTime; the first row when failedTime is
    /// below all of them. Null when the table is empty.
    /// </summary>
    public AddMovesData GetAddMovesData(int failedTime)
    {
        AddMovesData result = _items.Count > 0 ? _items[0] : null;
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].FailedTime <= failedTime)
            {
                result = _items[i];
            }
        }
        return result;
    }
}
