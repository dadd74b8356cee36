/// <summary>
/// A robot player the game server hands out for an event's ranking: its Facebook id and name.
/// </summary>
public class EvroRel
{
    public string fbId;
    public string name;

    public EvroRel(string fbId, string name)
    {
        this.fbId = fbId;
        this.name = name;
    }
}
