using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

/// <summary>
/// Debug monitor of the save, switched on and off from the cheat panel: while on, it compares the
/// user's saved data every second and logs the parts that changed.
/// </summary>
public class UserDataMonitor : QuabeRex.Singleton<UserDataMonitor>
{
    private const float CHECK_INTERVAL = 1f;

    private bool _monitoring = false;
    private float _nextCheckTime = 0f;
    private Dictionary<string, string> _lastValues = new Dictionary<string, string>();

    public void SwitchSelf()
    {
        _monitoring = !_monitoring;
        _lastValues.Clear();
        Debug.Log("[UserDataMonitor] " + (_monitoring ? "on" : "off"));
    }

    private void Update()
    {
        if (!_monitoring || Time.realtimeSinceStartup < _nextCheckTime)
        {
            return;
        }
        _nextCheckTime = Time.realtimeSinceStartup + CHECK_INTERVAL;

        UserModel user = QuabeRex.Singleton<GameManager>.Instance.User;
        MTJSONObject data = user != null ? user.SerializeToJson(UserDataSerializeType.Local) : null;
        if (data == null || data.dict == null)
        {
            return;
        }
        foreach (KeyValuePair<string, MTJSONObject> pair in data.dict)
        {
            string value = pair.Value != null ? pair.Value.ToString() : "null";
            string lastValue;
            if (_lastValues.TryGetValue(pair.Key, out lastValue) && lastValue != value)
            {
                Debug.Log("[UserDataMonitor] " + pair.Key + ": " + lastValue + " -> " + value);
            }
            _lastValues[pair.Key] = value;
        }
    }
}
