using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// The game's bridge to the device: system version, free storage, the app's system settings page
    /// and the device's identifiers (read from Android through its Java classes).
    /// </summary>
    public static class NativeUtil
    {
        /// <summary>
        /// The Android API level, read from the system description ("... API-26 ..."); 0 if unknown.
        /// </summary>
        public static int GetSystemVersion()
        {
            Match match = Regex.Match(SystemInfo.operatingSystem ?? string.Empty, @"API-(\d+)");
            return match.Success ? int.Parse(match.Groups[1].Value) : 0;
        }

        /// <summary>
        /// Free bytes on the storage holding the game's data.
        /// </summary>
        public static long GetFreeDiskSpace()
        {
            try
            {
                string root = Path.GetPathRoot(Path.GetFullPath(Application.persistentDataPath));
                return new DriveInfo(root).AvailableFreeSpace;
            }
            catch (Exception e)
            {
                MTDebug.LogError("[NativeUtil]GetFreeDiskSpace: " + e.Message);
                return 0;
            }
        }

        /// <summary>
        /// Opens the system settings page of this app (where denied permissions can be granted).
        /// </summary>
        public static void GotoSetting()
        {
            using (AndroidJavaObject activity = CurrentActivity())
            using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.settings.APPLICATION_DETAILS_SETTINGS"))
            using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
            using (AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("fromParts", "package", Application.identifier, null))
            {
                intent.Call<AndroidJavaObject>("setData", uri);
                activity.Call("startActivity", intent);
            }
        }

        public static string GetDeviceIdentifier()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        public static string GetAndroidID()
        {
            using (AndroidJavaObject activity = CurrentActivity())
            using (AndroidJavaObject resolver = activity.Call<AndroidJavaObject>("getContentResolver"))
            using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
            {
                return secure.CallStatic<string>("getString", resolver, "android_id");
            }
        }

        public static string GetIMEI()
        {
            try
            {
                using (AndroidJavaObject activity = CurrentActivity())
                using (AndroidJavaObject telephony = activity.Call<AndroidJavaObject>("getSystemService", "phone"))
                {
                    return telephony.Call<string>("getDeviceId");
                }
            }
            catch (Exception e)
            {
                // Reading the IMEI needs a permission the game does not ask for.
                return e.Message;
            }
        }

        public static string GetGoogleAdvertisingId()
        {
            try
            {
                using (AndroidJavaObject activity = CurrentActivity())
                using (AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient"))
                using (AndroidJavaObject info = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", activity))
                {
                    return info.Call<string>("getId");
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        private static AndroidJavaObject CurrentActivity()
        {
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }
    }
}
