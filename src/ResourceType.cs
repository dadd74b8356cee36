/// <summary>
/// Resource formats: text, JSON, binary, texture or prefab.
/// </summary>
public enum ResourceType
{
    Text,
    Json,
    Bin,
    Texture,
    Prefab
}
