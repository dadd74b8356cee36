using UnityEngine;

/// <summary>
/// An item of a LoopList, made from one of the list's templates.
/// </summary>
public abstract class LoopListItemBase : MonoBehaviour
{
    /// <summary>
    /// Index in the list this item shows now, -1 when unused.
    /// </summary>
    public int ItemIndex { get; set; }

    /// <summary>
    /// True when this item shows the given data.
    /// </summary>
    public abstract bool ItemWithData(object data);

    /// <summary>
    /// Drops the bound data before the item leaves the list.
    /// </summary>
    public virtual void Clear()
    {
    }
}
