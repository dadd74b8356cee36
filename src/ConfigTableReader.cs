using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Reads the rows of a config table, from the packed configs or, for the editor, from the table's
/// JSON source (GameConfig.GetEditorConfigPath). A table is one object holding one sheet whose
/// entries are the rows by key.
/// </summary>
public static class ConfigTableReader
{
    public static Dictionary<string, MTJSONObject> GetRows(string confName, bool fromEditorConfig)
    {
        if (!fromEditorConfig)
        {
            return GameConfig.Instance.GetConfigDic(confName);
        }
        string text = FileUtil.ReadAllText(GameConfig.GetEditorConfigPath(confName), null);
        MTJSONObject json = text == null ? null : MTJSON.Deserialize(text, true);
        if (json == null || json.dict == null || json.dict.Count != 1)
        {
            MTDebug.LogError("[ConfigTableReader]GetRows: Editor config is missing or has not one sheet. confName = " + confName);
            return null;
        }
        Dictionary<string, MTJSONObject>.Enumerator enumerator = json.dict.GetEnumerator();
        enumerator.MoveNext();
        return enumerator.Current.Value.dict;
    }

    /// <summary>
    /// The strings of a list cell; a single string cell gives one entry, an empty or missing cell
    /// none.
    /// </summary>
    public static List<string> GetStringList(MTJSONObject row, string column)
    {
        List<string> result = new List<string>();
        MTJSONObject cell = row.Get(column);
        if (cell == null)
        {
            return result;
        }
        if (cell.isList)
        {
            for (int i = 0; i < cell.list.Count; i++)
            {
                result.Add(cell.list[i].s);
            }
        }
        else if (!string.IsNullOrEmpty(cell.s))
        {
            result.Add(cell.s);
        }
        return result;
    }
}
