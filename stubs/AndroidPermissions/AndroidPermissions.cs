// Stand-in for the Unity Android runtime-permissions plugin (stubs/AndroidPermissions), global namespace:
// this device grants every permission, so a request answers "granted" for each one asked.
using System;
using UnityEngine;

public class AndroidPermissionCallback
{
    readonly Action<string> mGranted, mDenied;

    public AndroidPermissionCallback(Action<string> onGrantedCallback, Action<string> onDeniedCallback)
    {
        mGranted = onGrantedCallback;
        mDenied = onDeniedCallback;
    }

    public void OnPermissionGranted(string permissionName) { if (mGranted != null) mGranted(permissionName); }
}

public static class AndroidPermissionsManager
{
    public static bool IsPermissionGranted(string permissionName) { return true; }

    public static void RequestPermission(string[] permissionNames, AndroidPermissionCallback callback)
    {
        foreach (string p in permissionNames)
        {
            Debug.Log("[AndroidPermissions] granted " + p);
            callback.OnPermissionGranted(p);
        }
    }
}
