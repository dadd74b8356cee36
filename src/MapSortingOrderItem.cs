using UnityEngine;

/// <summary>
/// Map item drawn in front of or behind others by its position: while enabled, the map sorts all
/// such items by CheckPositon every frame and hands each its order.
/// </summary>
public abstract class MapSortingOrderItem : MonoBehaviour
{
    public abstract Vector3 CheckPositon();

    public abstract void SetOrder(int order);

    protected virtual void OnEnable()
    {
        if (MapManager.Current != null)
        {
            MapManager.Current.AddSortingOrderItem(this);
        }
    }

    protected virtual void OnDisable()
    {
        if (MapManager.Current != null)
        {
            MapManager.Current.RemoveSortingOrderItem(this);
        }
    }
}
