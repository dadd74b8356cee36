/// <summary>
/// Which part of the level bar a tutorial step cuts out of its mask; the arrow is placed to suit.
/// </summary>
public enum TOTUR_UNMASKED_OBJECT
{
    None = 0,
    Targets,
    Moves,
}
