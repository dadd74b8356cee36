/// <summary>
/// Progress icon types starting at Bear = 1, so the default value 0 matches no member.
/// </summary>
public enum LevelProgressIconType
{
    Bear=1,
    Compote,
    Cup,
    MusicBox,
    Sofa,
    Vase,
    Compote2,
    Cup2,
    Sofa2,
    Vase2
}
