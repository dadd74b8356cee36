using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Watches the screen's shape and tells listeners when the device turns between portrait and
/// landscape (wider than tall counts as landscape).
/// </summary>
public class DeviceOrientationInfo : MonoBehaviour
{
    [Serializable]
    public class OrientationChangedEvent : UnityEvent<bool>
    {
    }

    private static DeviceOrientationInfo _instance;

    public static DeviceOrientationInfo instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("DeviceOrientationInfo");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<DeviceOrientationInfo>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Raised with the new isLandscape each time the orientation flips.
    /// </summary>
    public OrientationChangedEvent orientationChanged = new OrientationChangedEvent();

    private bool _isLandscape;

    public bool isLandscape
    {
        get { return _isLandscape; }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        _isLandscape = ScreenIsLandscape();
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Update()
    {
        bool landscape = ScreenIsLandscape();
        if (landscape != _isLandscape)
        {
            _isLandscape = landscape;
            orientationChanged.Invoke(_isLandscape);
        }
    }

    private static bool ScreenIsLandscape()
    {
        return Screen.width > Screen.height;
    }
}
