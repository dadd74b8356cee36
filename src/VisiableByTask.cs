/*
 * Shows this object only while the user reports activeTask as active, and rechecks whenever any
 * task finishes.
 */
using QuabeRex;
using UnityEngine;

public class VisiableByTask : MonoBehaviour
{
    public string activeTask = string.Empty;

    /// <summary>
    /// Registered in Awake rather than OnEnable, so the handler still runs while the object is
    /// hidden and can turn it back on; the direct call sets the starting state.
    /// </summary>
    void Awake()
    {
        EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
        OnTaskFinished(string.Empty);
    }

    void OnTaskFinished(string task)
    {
        this.gameObject.SetActive (Singleton<GameManager>.Instance.User.IsActive(activeTask));
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
    }
}
