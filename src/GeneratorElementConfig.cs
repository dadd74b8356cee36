using QuabeRex.Utils;

/// <summary>
/// One element kind a generator can make: its weight among the kinds and the weights of its colours
/// (index 0 is ElementColor 1).
/// </summary>
public class GeneratorElementConfig
{
    public ElementType type;
    public int subType;
    public int weight;
    public bool useCustom;
    public int[] colorWeights;

    public GeneratorElementConfig(MTJSONObject json)
    {
        type = (ElementType)json.GetInt("type", 0);
        subType = json.GetInt("subType", 0);
        weight = json.GetInt("weight", 1);
        useCustom = json.GetBool("useCustom", false);
        MTJSONObject weights = json.Get("colorWeights");
        if (weights != null && weights.isList)
        {
            colorWeights = new int[weights.list.Count];
            for (int i = 0; i < colorWeights.Length; i++)
            {
                colorWeights[i] = weights.list[i].i;
            }
        }
    }
}
