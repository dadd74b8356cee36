/*
 * Tracks the server's emergency-stop state, caches it in PlayerPrefs, and shows a MaintenanceBox
 * with a blocking collider. Init replays the cached state at startup. The box is shown if the
 * stored state is nonzero and the running version is in the stop list or not newer than its last
 * entry. UpdateState requests fresh stop info, also on resume from pause. OnUpdateStateDone either
 * saves the info and shows or refreshes the box, or clears the cache, hides the box and removes
 * the mask. Boxes from server replies are shown only after Init has run.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class MaintenanceWatcher : Singleton<MaintenanceWatcher>
{
    private const string DATA_KEY_STATE = "MaintenanceWatcher.State";
    private const string DATA_KEY_TEXT = "MaintenanceWatcher.Text";
    private const string DATA_KEY_STOP_VERSIONS = "MaintenanceWatcher.StopVersions";
    private const string DATA_KEY_HAS_NEW_VERSION = "MaintenanceWatcher.HasNewVersion";
    
    private bool _inited;
    private bool _updatingState;
    private GameObject _maskObj;
    
    private MaintenanceWatcher() { }
    
    void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            UpdateState();
        }
    }
    
    public void Init()
    {
        _inited = true;
        
        string curVer = Application.version;
        
        int state = PlayerPrefs.GetInt(DATA_KEY_STATE, 0);
        if (state != 0)
        {
            string stopVersions = PlayerPrefs.GetString(DATA_KEY_STOP_VERSIONS, null);
            if (!string.IsNullOrEmpty(stopVersions))
            {
                // Versions are stored comma-separated, with new ones prepended, so the last entry
                // is compared as the minimum. For "1.4.0,1.3.2", version 1.3.0 shows the box,
                // while 1.5.0 does not. With no comma, LastIndexOf gives -1 and the whole string
                // is used.
                int lastCommaIndex = stopVersions.LastIndexOf(',') + 1;
                string stopMinVer = stopVersions.Substring(lastCommaIndex);
                if (stopVersions.Contains(curVer) || CompAppVer(curVer, stopMinVer) != 1)
                {
                    string text = PlayerPrefs.GetString(DATA_KEY_TEXT, null);
                    int hasNewVersion = PlayerPrefs.GetInt(DATA_KEY_HAS_NEW_VERSION, 0);
                    ShowBox(true, text, hasNewVersion != 0);
                }
            }
            
            // 异常情况
            if (MaintenanceBox.Current == null)
            {
                ClearLocalState();
            }
        }
    }
    
    public void UpdateState()
    {
        // Only one request runs at a time; the flag is cleared at the start of the callback.
        if (!_updatingState)
        {
            _updatingState = true;
            GameServerHelper.Instance.GetEmergencyStopInfo(OnUpdateStateDone);
        }
    }
    
    private void OnUpdateStateDone(int state, MTJSONObject stopInfo)
    {
        _updatingState = false;
        
        string text = stopInfo.GetString("text", null);
        string stopVersions = stopInfo.GetString("stopVersions", null);
        string task = stopInfo.GetString("task", null);
        int hasNewVersion = stopInfo.GetInt("hasNewVersion", 0);
        
        // A nonzero state applies only when no task is named or the named task is finished;
        // otherwise it is treated as no maintenance.
        if (state != 0 && (string.IsNullOrEmpty(task) || GameManager.Instance.User.GetTaskInfo(task).Status == TaskStatus.Finish))
        {
            string curVer = Application.version; 
            // Adds the running version to the stored list if absent, so later launches of this
            // version still show the box from the cache.
            if (string.IsNullOrEmpty(stopVersions))
            {
                stopVersions = curVer;
            }
            else if (!stopVersions.Contains(curVer))
            {
                stopVersions = curVer + ',' + stopVersions;
            }
            
            PlayerPrefs.SetInt(DATA_KEY_STATE, state);
            PlayerPrefs.SetString(DATA_KEY_TEXT, text);
            PlayerPrefs.SetString(DATA_KEY_STOP_VERSIONS, stopVersions);
            PlayerPrefs.SetInt(DATA_KEY_HAS_NEW_VERSION, hasNewVersion);
            PlayerPrefs.Save();
            // Before Init the info is only saved. A box that exists but is not in its init state
            // is left unchanged.
            if (_inited)
            {
                if (MaintenanceBox.Current == null)
                {
                    ShowBox(false, null, false);
                }
                // 在state值变为2时，会先弹出新版本提示，此时已维护弹窗已在显示状态，因此需改变其内容
                else if (MaintenanceBox.Current.IsInInitState())
                {
                    ShowBox(true, text, hasNewVersion != 0);
                }
            }
        }
        else
        {
            // 本地无维护信息
            ClearLocalState();
            if (MaintenanceBox.Current != null)
            {
                MaintenanceBox.Current.Hide();
            }
            if (_maskObj != null)
            {
                Destroy(_maskObj);
                _maskObj = null;
            }
        }
    }
    
    
    private void ShowBox(bool init, string msg, bool hasNewVersion)
    {
        if (MaintenanceBox.Current == null)
        {
            GameObject boxPrefab = Resources.Load<GameObject>("MaintenanceBox");
            Instantiate(boxPrefab);
        }
        MaintenanceBox.Current.Show(init, msg, hasNewVersion);
        // A single full-screen collider is kept while the box is shown, placed at z -100 and scaled 100.
        CreateMaskObj();
    }
    
    private void CreateMaskObj()
    {
        // Reuses the existing mask, so repeated ShowBox calls keep one collider.
        if (_maskObj != null)
        {
            return;
        }
        GameObject maskObj = new GameObject();
        _maskObj = maskObj;
        maskObj.AddComponent<BoxCollider2D>();
        maskObj.transform.position = new Vector3(0, 0, -100);
        maskObj.transform.localScale = Vector3.one * 100;
    }
    
    private void ClearLocalState()
    {
        // Only the state key is checked, but all four keys are deleted together.
        if (PlayerPrefs.HasKey(DATA_KEY_STATE))
        {
            PlayerPrefs.DeleteKey(DATA_KEY_STATE);
            PlayerPrefs.DeleteKey(DATA_KEY_STOP_VERSIONS);
            PlayerPrefs.DeleteKey(DATA_KEY_HAS_NEW_VERSION);
            PlayerPrefs.DeleteKey(DATA_KEY_TEXT);
            PlayerPrefs.Save();
        }
    }
    
    /// <summary>
    /// Compares dot-separated parts as integers, counting missing or unparsable parts as 0. "1.10"
    /// vs "1.9" returns 1, and "1.2" vs "1.2.0" returns 0.
    /// </summary>
    private int CompAppVer(string verA, string verB)
    {
        string[] partsA = verA.Split('.');
        string[] partsB = verB.Split('.');
        for (int i = 0, n = Mathf.Max(partsA.Length, partsB.Length); i < n; ++i)
        {
            int partA = 0;
            if (i < partsA.Length)
            {
                int.TryParse(partsA[i], out partA);
            }
            int partB = 0;
            if (i < partsB.Length)
            {
                int.TryParse(partsB[i], out partB);
            }
            if (partA != partB)
            {
                return partA > partB ? 1 : -1;
            }
        }
        return 0;
    }
}
