/// <summary>
/// One queued step of the map's popup order, run by OrderActionManager.ExecuteActions. Execute
/// returns true when it showed something, which ends that round.
/// </summary>
public interface IOrderAction
{
    IOrderActionType CurrOrderActionType();

    bool Execute();
}
