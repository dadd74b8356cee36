/// <summary>
/// The wishing tree table of the house map (HouseWishTreeConfig).
/// </summary>
public class HouseWishTreeConfig : WishingTreeConfig
{
    private static HouseWishTreeConfig _instance;
    public static HouseWishTreeConfig Current
    {
        get
        {
            if (_instance == null)
            {
                _instance = new HouseWishTreeConfig();
            }
            return _instance;
        }
    }

    protected override string ConfName
    {
        get { return "HouseWishTreeConfig"; }
    }
}
