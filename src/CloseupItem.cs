using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// One row of the close-up dialogue table (Closeup): the two characters of a line (the speaker
/// first), the skins they show, the cutscene that plays with it and the next line.
/// </summary>
public class CloseupItem
{
    public string id;
    public List<string> objectId;
    public List<string> skins;
    public string cutsceneName;
    /// <summary>
    /// Empty when the dialogue ends with this line.
    /// </summary>
    public string nextId;

    public CloseupItem(string id_, MTJSONObject row)
    {
        id = id_;
        objectId = ConfigTableReader.GetStringList(row, "objectId");
        // Both sides always exist, so objectId[1] may be read for a one-character line.
        while (objectId.Count < 2)
        {
            objectId.Add(string.Empty);
        }
        skins = ConfigTableReader.GetStringList(row, "skin");
        cutsceneName = row.GetString("cutscene", string.Empty);
        nextId = row.GetString("nextId", string.Empty);
    }

    /// <summary>
    /// The side (index into objectId) of the character; -1 when the line does not hold it.
    /// </summary>
    public int HasCharactor(string charactorId)
    {
        if (string.IsNullOrEmpty(charactorId))
        {
            return -1;
        }
        return objectId.IndexOf(charactorId);
    }

    /// <summary>
    /// The skin of the character on that side; empty when the side shows nobody.
    /// </summary>
    public string SkinName(int index)
    {
        if (index < 0 || index >= skins.Count || string.IsNullOrEmpty(objectId[index]))
        {
            return string.Empty;
        }
        return skins[index];
    }

    public override string ToString()
    {
        return string.Format("[CloseupItem] id = {0}, objectId = {1}, nextId = {2}", id, string.Join(",", objectId.ToArray()), nextId);
    }
}
