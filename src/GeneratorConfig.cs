using QuabeRex.Utils;

/// <summary>
/// A generator of a level grid: where new elements drop in and which elements it makes. With
/// loopRound above 0 it makes one element only every loopRound rounds from round loopStart.
/// </summary>
public class GeneratorConfig
{
    public int generatorId = -1;
    public int row;
    public int col;
    public int loopRound;
    public int loopStart;
    public bool isGift;
    public GeneratorElementConfig[] elements;

    public GeneratorConfig(MTJSONObject json)
    {
        generatorId = json.GetInt("generatorId", -1);
        row = json.GetInt("row", 0);
        col = json.GetInt("col", 0);
        loopRound = json.GetInt("loopRound", 0);
        loopStart = json.GetInt("loopStart", 0);
        isGift = json.GetBool("isGift", false);
        MTJSONObject list = json.Get("elements");
        if (list != null && list.isList)
        {
            elements = new GeneratorElementConfig[list.list.Count];
            for (int i = 0; i < elements.Length; i++)
            {
                elements[i] = new GeneratorElementConfig(list.list[i]);
            }
        }
    }
}
