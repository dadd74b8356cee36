using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ice cream truck the food truck activity places on the map. Customers queue on the wait
/// points (the first point is at the truck's window), the truck serves the one at the window from
/// time to time, and served customers walk home to one of the end points and are kept for reuse.
/// The queue holds as many customers as the activity's progress asks for.
/// </summary>
public class IcecreamCar : ActivityMapBaseController
{
    public static IcecreamCar instance;

    [Tooltip("等待点，第一个在车窗前")]
    public Transform[] waitPoints;

    [Tooltip("顾客")]
    public IcecreamCarCustomer[] customers;

    public Transform EndPoint1;
    public Transform EndPoint2;

    public float minServeInterval = 3f;
    public float maxServeInterval = 6f;

    private Dictionary<Transform, IcecreamCarCustomer> _waitPointCustomers = new Dictionary<Transform, IcecreamCarCustomer>();
    private List<IcecreamCarCustomer> _freezeCustomers = new List<IcecreamCarCustomer>();
    private int _customerCount = 0;
    private float _nextServeTime = 0f;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
        _freezeCustomers.AddRange(customers);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// The truck can be tapped while it is shown.
    /// </summary>
    public bool IsCanClick()
    {
        return gameObject.activeInHierarchy;
    }

    public IcecreamCarCustomer CheckWaitPointCustomer(Transform waitPoint)
    {
        IcecreamCarCustomer customer;
        if (waitPoint != null && _waitPointCustomers.TryGetValue(waitPoint, out customer))
        {
            return customer;
        }
        return null;
    }

    /// <summary>
    /// The point one step nearer the window, or null at the window.
    /// </summary>
    public Transform GetNextWaitPoint(Transform waitPoint)
    {
        int index = System.Array.IndexOf(waitPoints, waitPoint);
        return index > 0 ? waitPoints[index - 1] : null;
    }

    public void ComeToWaitPoint(IcecreamCarCustomer customer, Transform waitPoint)
    {
        if (waitPoint != null)
        {
            _waitPointCustomers[waitPoint] = customer;
        }
        _freezeCustomers.Remove(customer);
    }

    public void LeaveWaitPoint(Transform waitPoint)
    {
        if (waitPoint != null)
        {
            _waitPointCustomers.Remove(waitPoint);
        }
    }

    /// <summary>
    /// A customer back home waits to be sent again; the queue is filled up to its size.
    /// </summary>
    public void AddFreezeCustomer(IcecreamCarCustomer customer)
    {
        if (!_freezeCustomers.Contains(customer))
        {
            _freezeCustomers.Add(customer);
        }
        customer.gameObject.SetActive(false);
        FillQueue();
    }

    /// <summary>
    /// Sets how many customers queue; 0 sends every customer away.
    /// </summary>
    public void RefreshCustomer(int count)
    {
        _customerCount = Mathf.Clamp(count, 0, waitPoints.Length);
        if (_customerCount == 0)
        {
            foreach (IcecreamCarCustomer customer in customers)
            {
                customer.Reset();
            }
            return;
        }
        FillQueue();
    }

    /// <summary>
    /// Lets the customers go on after a cutscene held them.
    /// </summary>
    public void RecoverCheckCustom()
    {
        foreach (IcecreamCarCustomer customer in customers)
        {
            customer.Resume();
        }
        _nextServeTime = Time.time + Random.Range(minServeInterval, maxServeInterval);
        FillQueue();
    }

    private int ActiveCustomerCount
    {
        get { return customers.Length - _freezeCustomers.Count; }
    }

    /// <summary>
    /// Sends customers to the rearmost free wait point until the queue holds the wanted number.
    /// </summary>
    private void FillQueue()
    {
        while (ActiveCustomerCount < _customerCount && _freezeCustomers.Count > 0)
        {
            Transform freePoint = null;
            for (int i = waitPoints.Length - 1; i >= 0; i--)
            {
                if (CheckWaitPointCustomer(waitPoints[i]) == null)
                {
                    freePoint = waitPoints[i];
                    break;
                }
            }
            if (freePoint == null)
            {
                return;
            }
            IcecreamCarCustomer customer = _freezeCustomers[0];
            customer.gameObject.SetActive(true);
            customer.Init(freePoint);
        }
    }

    private void Update()
    {
        if (_customerCount == 0 || Time.time < _nextServeTime)
        {
            return;
        }
        _nextServeTime = Time.time + Random.Range(minServeInterval, maxServeInterval);
        IcecreamCarCustomer front = waitPoints.Length > 0 ? CheckWaitPointCustomer(waitPoints[0]) : null;
        if (front != null && front.GetState() == IcecreamCarCustomer.ECustomerState.Wait)
        {
            front.DeliverIceCream();
        }
    }
}
