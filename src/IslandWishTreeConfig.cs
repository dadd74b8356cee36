/// <summary>
/// The wishing tree table of the island map (IslandWishTreeConfig).
/// </summary>
public class IslandWishTreeConfig : WishingTreeConfig
{
    private static IslandWishTreeConfig _instance;
    public static IslandWishTreeConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new IslandWishTreeConfig();
            }
            return _instance;
        }
    }

    protected override string ConfName
    {
        get { return "IslandWishTreeConfig"; }
    }
}
