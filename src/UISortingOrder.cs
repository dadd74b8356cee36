/*
 * Applies a sorting order to its object's Canvas and Renderers and to descendants, recursively.
 * The recursion stops at any child that has its own UISortingOrder. The applied order is the local
 * _order plus the Order of the nearest UISortingOrderGroup at or above this object. The group is
 * looked up again on Start and whenever the parent changes.
 */
using UnityEngine;

public class UISortingOrder : MonoBehaviour
{
    [SerializeField]
    private int _order;
    private UISortingOrderGroup _group;

    public int Order
    {
        get { return _order; }
        // The order is applied again only when the value actually changes.
        set
        {
            if (_order != value)
            {
                _order = value;
                UpdateOrder();
            }
        }
    }

    void Start()
    {
        UpdateUISortingOrderGroup();
    }

    void OnTransformParentChanged()
    {
        UpdateUISortingOrderGroup();
    }

    /// <summary>
    /// Searches from this object upward and stops at the first group found. The group recounts its
    /// orders before this one applies its own. With no group, only the local order is used.
    /// </summary>
    private void UpdateUISortingOrderGroup()
    {
        _group = null;
        Transform root = transform;
        while (root != null)
        {
            _group = root.GetComponent<UISortingOrderGroup>();
            if (_group != null)
            {
                break;
            }
            root = root.parent;
        }

        if (_group != null)
        {
            _group.CheckAndUpdateUISortingOrders();
        }

        UpdateOrder();
    }

    void SetOrder(Transform value, int order)
    {
        Canvas canvas = value.GetComponent<Canvas>();
        if (canvas != null)
        {
            // Before sorting is overridden, the root canvas's layer is copied so the element stays
            // on the same sorting layer.
            if (!canvas.overrideSorting)
            {
                canvas.overrideSorting = true;
                canvas.sortingLayerID = canvas.rootCanvas.sortingLayerID;
            }
            canvas.sortingOrder = order;
        }

        Renderer[] renderers = value.GetComponents<Renderer>();
        foreach (Renderer item in renderers)
        {
            item.sortingOrder = order;
        }

        Transform childTransform = null;
        for (int i = 0, length = value.childCount; i < length; i++)
        {
            childTransform = value.GetChild(i);
            // Children with their own UISortingOrder are skipped, because they apply their own
            // value.
            if (childTransform.GetComponent<UISortingOrder>() == null)
            {
                SetOrder(childTransform, order);
            }
        }
    }

    public void UpdateOrder()
    {
        int newOrder = _order;

        if (_group != null)
        {
            newOrder += _group.Order;
        }

        SetOrder(transform, newOrder);
    }
}
