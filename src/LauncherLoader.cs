/*
 * Runs the launch screen: a coroutine waits until the main Google Play OBB file exists, then loads
 * scene index 1. While the file is missing, it asks for storage permissions through an on-screen
 * prompt, starts the download once, and refreshes a progress bar every 0.1 seconds. The pending
 * permission lives in _askPermission: CheckPermission sets it, the grant callback in OnAsk clears
 * it, resuming the app rechecks it, and the coroutine waits until it is empty. A PlayerPrefs flag
 * records an earlier denial and chooses between first-time wording and settings wording.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using QuabeRex;
using UnityEngine;

public class LauncherLoader : MonoBehaviour
{
    private const string READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
    private const string WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
    private const int LAUNCHER_SCENE_INDEX = 1;

    public UITextLocalLanguage notice;
    public GameObject ask;
    public UITextLocalLanguage askText;
    public UITextLocalLanguage quitText;
    public UITextLocalLanguage obbDownloadText;
    public ProgressBar obbDownloadProgressBar;

    //是否已启动
    private bool _launched;
    private string _askPermission = string.Empty;
    private bool _isDownloading = false;

    private IGooglePlayObbDownloader m_obbDownloader;


    public static bool HasAskPermission(string permission)
    {
        // The key is "AskPermission_" plus the permission name. A value of 1 means the denied
        // callback in OnAsk has fired at least once, and a missing key reads as 0.
        return PlayerPrefs.GetInt(string.Format("AskPermission_{0}", permission), 0) == 1;
    }

    public static void SetHasAskPermission(string permission, bool value)
    {
        PlayerPrefs.SetInt(string.Format("AskPermission_{0}", permission), value ? 1 : 0);
    }

    void Awake()
    {
        quitText.Refresh("quit.game");
        StartCoroutine(Launch());
    }

    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // Coming back from the system dialog or the settings screen resumes the app, so the
            // pending permission is checked again, and the prompt clears if it was granted.
            CheckPermission(_askPermission);
        }
    }

    private void CheckPermission(string permission)
    {
        // An empty value means nothing is pending, so the prompt is left alone.
        if (string.IsNullOrEmpty(permission))
        {
            return;
        }
        var newAskPermission = string.Empty;
        if (!AndroidPermissionsManager.IsPermissionGranted(permission))
        {
            // When the system version reads above 23, a missing read permission is not requested,
            // and _askPermission keeps its current value.
            if (READ_EXTERNAL_STORAGE == permission && NativeUtil.GetSystemVersion() > 23)
            {
                return;
            }
            newAskPermission = permission;
            if (!HasAskPermission(newAskPermission))
            {
                notice.Refresh("READ_EXTERNAL_STORAGE.first");
                askText.Refresh("button.first");
            }
            else
            {
                notice.Refresh("READ_EXTERNAL_STORAGE");
                askText.Refresh("button");
            }
        }
        // A granted permission leaves newAskPermission empty, which hides the prompt and releases
        // the waiting loops in Launch.
        SetAskingPermission(newAskPermission);
    }

    private void SetAskingPermission(string permission)
    {
        _askPermission = permission;
        // The prompt is visible exactly while a permission name is pending.
        ask.SetActive(_askPermission.Length > 0);
    }

    private IEnumerator Launch()
    {
        Tracker.Instance.TrackLauncherLoaderStep(LauncherLoaderStep.Launch);
        Tracker.Instance.UpdateProgileSet();

        var waitSecond = new WaitForSeconds(0.1f);

        yield return waitSecond;

        m_obbDownloader = GooglePlayObbDownloadManager.GetGooglePlayObbDownloader();

        while (true)
        {
            // Each pass first checks for the OBB path, and the loop ends only once it is non-null.
            if (m_obbDownloader.GetMainOBBPath() == null)
            {
                CheckPermission(READ_EXTERNAL_STORAGE);
                // This is captured before waiting, because the grant callback empties
                // _askPermission.
                var askingReadPermission = !string.IsNullOrEmpty(_askPermission);

                while (!string.IsNullOrEmpty(_askPermission))
                {
                    yield return null;
                }

                // After a read prompt resolves, the pass restarts so the OBB path is checked again
                // before write permission is considered.
                if (askingReadPermission)
                {
                    continue;
                }

                CheckPermission(WRITE_EXTERNAL_STORAGE);
                while (!string.IsNullOrEmpty(_askPermission))
                {
                    yield return null;
                }

                // The flag makes FetchOBB start only once across all passes.
                if (!_isDownloading)
                {
                    _isDownloading = true;
                    obbDownloadProgressBar.gameObject.SetActive(true);
                    obbDownloadText.Refresh("common.downloading");
                    m_obbDownloader.PublicKey = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
                    m_obbDownloader.FetchOBB();
                }

                if (_isDownloading)
                {
                    // Progress is polled once per pass, so the bar updates every 0.1 seconds.
                    OnDownloadObbProgress(m_obbDownloader.GetDownloadProgress());
                }

                yield return waitSecond;
            }
            else
            {
                break;
            }
        }

        _isDownloading = false;
        yield return waitSecond;

        Tracker.Instance.TrackLauncherLoaderStep(LauncherLoaderStep.LoadLaunchScene);
        SceneManager.LoadSceneAsync(LAUNCHER_SCENE_INDEX);
    }

    public void OnDownloadObbProgress(float progress)
    {
        obbDownloadProgressBar.SetValueTween(progress);
    }
    public void OnQuit()
    {
        GameManager.QuitGame();
    }

    public void OnAsk()
    {
        // The first request uses the system dialog. After a denial has been recorded, the button
        // opens the settings instead, and OnApplicationPause rechecks on return.
        if (!HasAskPermission(_askPermission))
        {
            var permissions = new string[] { _askPermission };
            AndroidPermissionsManager.RequestPermission(permissions, new AndroidPermissionCallback(
                grantedPermission =>
                {
                    SetAskingPermission(string.Empty);
                },
                deniedPermission =>
                {
                    // A denial only records the flag. The prompt stays up with its old text until
                    // the next CheckPermission call.
                    SetHasAskPermission(_askPermission, true);
                }
            ));
        }
        else
        {
            NativeUtil.GotoSetting();
        }
    }
}
