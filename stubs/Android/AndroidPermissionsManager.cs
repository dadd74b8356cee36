// Stand-in for the Android runtime-permissions plug-in (AndroidPermissionsManager and
// AndroidPermissionCallback). On this device every permission is granted: a check answers granted,
// and a request grants each permission asked for at once, through the callback.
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

    static AndroidPermissionsManager()
    {
        UnityEngine.EngineHost.Initializing += RequestedPermissions.Clear;
    }

    public static bool IsPermissionGranted(string permissionName)
    {
        return true;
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
