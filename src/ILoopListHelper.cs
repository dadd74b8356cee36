/// <summary>
/// Supplies a LoopList with its items: which template each index uses and the data bound to it.
/// </summary>
public interface ILoopListHelper
{
    /// <summary>
    /// Name of the template child the item at itemIndex is made from.
    /// </summary>
    string GetItemName(int itemIndex);

    void OnItemIndexChanged(LoopListItemBase item, int itemIndex);
}
