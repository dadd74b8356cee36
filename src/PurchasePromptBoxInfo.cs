/*
 * Carries what the purchase result box needs: the result, the IAP item, and an optional exit
 * callback with its parameter.
 */
using QuabeRex.Purchase;

public class PurchasePromptBoxInfo
{
	public delegate bool OnExitEvent(object parameter);

	public object parameter;
	public OnExitEvent exitEvent;
    public MTPurchaseResult type;
    public IAPItem item;
    /// <summary>
    /// Finds the item from the store ID through IAPConfig; the item is null when no lookup matches.
    /// </summary>
    public PurchasePromptBoxInfo(MTPurchaseResult type_, string iapId, OnExitEvent eEvent = null, object parameter_ = null)
        : this(type_, IAPConfig.Current.GetIAPItemByID(iapId), eEvent, parameter_)
    {
    }

    public PurchasePromptBoxInfo(MTPurchaseResult type_, IAPItem item_, OnExitEvent eEvent = null, object parameter_ = null)
    {
        type = type_;
        item = item_;
        parameter = parameter_;
        exitEvent = eEvent;
    }
}
