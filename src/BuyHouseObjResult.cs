/// <summary>
/// Outcome of unlocking a piece of furniture in a time-limited decor house with inspiration.
/// </summary>
public enum BuyHouseObjResult
{
    Success,
    HouseNotExist,
    HouseNotOpen,
    ObjectNotExist,
    ObjectAlreadyUnlocked,
    InspirationNotEnough
}
