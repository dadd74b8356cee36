using QuabeRex.Utils;

/// <summary>
/// One row of the prop table (PropConf): a booster (type 1, id a StartPropType) or an in-level
/// prop (type 2, id a PropsType), the pack sold in the shop and when it unlocks.
/// </summary>
public class PropItem
{
    public const int TYPE_START_PROP = 1;
    public const int TYPE_GAME_PROP = 2;

    public string key;
    public int id;
    public int type;
    public int num;
    public int price;
    public int unlockLv;
    public int initNum;

    public PropItem(string key_, MTJSONObject row)
    {
        key = row.GetString(KeyPropConfEnum.key.ToString(), key_);
        id = row.GetInt(KeyPropConfEnum.id.ToString(), 0);
        type = row.GetInt(KeyPropConfEnum.type.ToString(), 0);
        num = row.GetInt(KeyPropConfEnum.num.ToString(), 0);
        price = row.GetInt(KeyPropConfEnum.price.ToString(), 0);
        unlockLv = row.GetInt(KeyPropConfEnum.unlockLv.ToString(), 0);
        initNum = row.GetInt(KeyPropConfEnum.initNum.ToString(), 0);
    }
}
