/// <summary>
/// The prop offered by the claim box when it unlocks: id is the PropsType or StartPropType value,
/// type the SysteItemType number (Prop or StartProp).
/// </summary>
public class PropClaimInfo
{
    public int id;
    public int type;

    public PropClaimInfo(int id_, int type_)
    {
        id = id_;
        type = type_;
    }
}
