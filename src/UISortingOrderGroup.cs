/*
 * Gives a base sorting order from this object's position in the hierarchy. Each level, from the
 * root down, adds its sibling index plus 1, capped at length. Each level's weight is the previous
 * one divided again by length, starting from sortingMaxOrder. Update checks the sibling index and
 * parent each frame and recomputes when either changes. New values are passed to the
 * UISortingOrders on this object and its children. length is static and shared by all groups.
 */
using UnityEngine;

public class UISortingOrderGroup : MonoBehaviour
{
    private int _lastSiblingIndex = -1;
    private int _order;
    private Transform _lastParent;

    private UISortingOrder[] _selfUISortingOrders;
    private UISortingOrder[] _childrenUISortingOrders;

    /// <summary>
    /// The upper bound that the level weights are divided down from.
    /// </summary>
    static int sortingMaxOrder = 32767;
    static int length = 10;

    /// <summary>
    /// Changing length changes every group's weights, so every group in the scene recomputes.
    /// </summary>
    static void UpdateLength(int value)
    {
        length = value;
        UISortingOrderGroup[] groups = FindObjectsOfType<UISortingOrderGroup>();
        for (int i = 0; i < groups.Length; i++)
        {
            groups[i].UpdateOrder();
        }
    }

    public int Order
    {
        get { return _order; }
    }

    public void CheckAndUpdateUISortingOrders()
    {
        _selfUISortingOrders = GetComponents<UISortingOrder>();
        _childrenUISortingOrders = GetComponentsInChildren<UISortingOrder>();
        // If a group holds more orders than length, length is raised to the count plus 5. For
        // example, 12 orders with length 10 sets length to 15.
        int length = _selfUISortingOrders.Length + _childrenUISortingOrders.Length;
        if (length > UISortingOrderGroup.length)
        {
            UpdateLength(length + 5);
        }
    }

    void Start()
    {
        CheckAndUpdateUISortingOrders();
    }

    void Update()
    {
        int siblingIndex = transform.GetSiblingIndex();
        Transform parent = transform.parent;
        if (siblingIndex != _lastSiblingIndex || parent != _lastParent)
        {
            _lastSiblingIndex = siblingIndex;
            _lastParent = parent;
            UpdateOrder();
        }
    }

    /// <summary>
    /// Entries are added from this object upward, so the loop below goes from the root down. For
    /// example, with length 10, this group at sibling index 2 under a root at index 0 gives entries
    /// 3 and 1, and an order of 3276 * 1 + 327 * 3 = 4257. With length 10, the weight drops to 0 at
    /// the fifth level below the root, so deeper levels add nothing.
    /// </summary>
    void UpdateOrder()
    {
        int i = 0;
        Transform root = transform;
        System.Collections.Generic.List<int> numbers = new System.Collections.Generic.List<int>();
        do
        {
            i = root.GetSiblingIndex() + 1;
            // Capping at length keeps one level's value inside its own weight step.
            if (i > length)
            {
                i = length;
            }
            numbers.Add(i);
            root = root.parent;
        } while (root != null);

        int id = UISortingOrderGroup.sortingMaxOrder;
        int order = 0;
        for (i = numbers.Count - 1; i > -1; i--)
        {
            id = id / length;
            order += id * numbers[i];
        }
        // Child orders are updated only when the result actually changes.
        if (_order != order)
        {
            _order = order;
            UpdateUISortingOrders();
        }
    }

    private void UpdateUISortingOrders()
    {
        // Nothing is done until CheckAndUpdateUISortingOrders has collected the arrays.
        if (_selfUISortingOrders == null || _childrenUISortingOrders == null)
        {
            return;
        }
        for (int i = 0; i < _selfUISortingOrders.Length; i++)
        {
            _selfUISortingOrders[i].UpdateOrder();
        }
        for (int i = 0; i < _childrenUISortingOrders.Length; i++)
        {
            _childrenUISortingOrders[i].UpdateOrder();
        }
    }
}
