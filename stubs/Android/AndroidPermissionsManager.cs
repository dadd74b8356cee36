// Stand-in for the Android runtime-permissions plug-in (AndroidPermissionsManager and
// AndroidPermissionCallback). On this device every permission is granted unless a test's own call
// denies it (DeniedPermissions): a check answers whether it is granted, and a request answers each
// permission asked for at once, through the callback, as the player's choice in the system dialog.
using System;
using System.Collections.Generic;

public class AndroidPermissionCallback
{
    private readonly Action<string> _onGranted;
    private readonly Action<string> _onDenied;

    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
    {
        _onGranted = onGrantedCallback;
        _onDenied = onDeniedCallback;
    }

    public virtual void OnPermissionGranted(string permissionName)
    {
        if (_onGranted != null)
        {
            _onGranted(permissionName);
        }
    }

    public virtual void OnPermissionDenied(string permissionName)
    {
        if (_onDenied != null)
        {
            _onDenied(permissionName);
        }
    }
}

public static class AndroidPermissionsManager
{
    /// <summary>Every permission asked for, in order.</summary>
    public static readonly List<string> RequestedPermissions = new List<string>();

    /// <summary>The permissions the player refuses; only a test's own call adds one.</summary>
    public static readonly HashSet<string> DeniedPermissions = new HashSet<string>();

    static AndroidPermissionsManager()
    {
        UnityEngine.EngineHost.Initializing += RequestedPermissions.Clear;
        UnityEngine.EngineHost.Initializing += DeniedPermissions.Clear;
    }

    public static bool IsPermissionGranted(string permissionName)
    {
        return !DeniedPermissions.Contains(permissionName);
    }

    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        foreach (string permissionName in permissionNames)
        {
            RequestedPermissions.Add(permissionName);
            if (IsPermissionGranted(permissionName))
            {
                callback.OnPermissionGranted(permissionName);
            }
            else
            {
                callback.OnPermissionDenied(permissionName);
            }
        }
    }
}
