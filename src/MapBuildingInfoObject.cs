/*
 * Shows a build-progress marker for the task whose id is this object's name. The marker appears
 * only while the environment status is Normal, no overlay box is open, and the task has config
 * with status Build. Overlay, environment and task-data events re-run that check, and camera-zoom
 * events rescale the marker. While the building child is active, each frame refreshes its
 * countdown; when time runs out the finished child takes over, and a click on the own map
 * completes the task.
 */
using QuabeRex;
using QuabeRex.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

public class MapBuildingInfoObject : MonoBehaviour
{
    public static float minScale = 1f;
    public static float maxScale = 2f;

    public string id;
    public GameObject finished;
    public GameObject building;

    void Awake()
    {
        // The object's name must match a task id, since every lookup uses it.
        id = gameObject.name;
        EventTriggerListener.Get(gameObject).onClick += this.OnClick;
        // Subscriptions last from Awake to OnDestroy rather than across enable and disable, so
        // these events can reactivate the object after UpdateActive has hidden it.
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        ModelBinder.BindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
        EventManager.RegisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);
        UpdateActive();
    }

    void Update()
    {
        if (building.activeSelf)
        {
            UpdateView();
        }
    }

    void OnDestroy()
    {
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, OnUIBoxOverlayInfoChangedEvent);
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        ModelBinder.UnbindProp(ModelPropKey.UserTask.ToString(), OnUserTaskChanged);
        EventManager.UnregisterEvent(MapCamera.OrthographicUpdateEvent, OnOrthographicUpdate);
    }

    public void OnOrthographicUpdate()
    {
        if (MapManager.Current != null)
        {
            // Scale runs linearly from minScale to maxScale: with the defaults, a size percent of
            // 0.5 gives 1 × 0.5 + 1 = 1.5.
            transform.localScale = Vector3.one * ((maxScale - minScale) * MapManager.Current.mapCamera.CurrOrthographicSizePercent() + minScale);
        }
    }

    public void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        UpdateActive();
    }

    public void OnUIBoxOverlayInfoChangedEvent()
    {
        UpdateActive();
    }

    public void OnUserTaskChanged(object value)
    {
        UpdateActive();
    }

    private void UpdateActive()
    {
        if (HopEnvController.Current.Status != HopEnvStatus.Normal || UIBoxOverlay.HasBox())
        {
            gameObject.SetActive(false);
            return;
        }
        TaskInfo ti = MapManager.Current.User.GetTaskInfo(id);
        TaskItem item = TaskConfig.Current.GetItem(id);
        if (item != null && ti.Status == TaskStatus.Build)
        {
            gameObject.SetActive(true);
            UpdateView();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void UpdateView()
    {
        TaskInfo ti = MapManager.Current.User.GetTaskInfo(id);
        TaskItem item = TaskConfig.Current.GetItem(id);
        if (item != null && ti.Status == TaskStatus.Build)
        {
            // For example, a build start of 1000, buildTime 300 and now 1200 leave 100; at 0 or
            // below the finished child shows, unless buildFree keeps the building child visible.
            long timeRemain = ti.SBuildTime + item.buildTime - TimeUtil.GetUTCTimestamp(true);
            building.SetActive(timeRemain > 0L || item.buildFree);
            finished.SetActive(!building.gameObject.activeSelf);
            if (building.activeSelf)
            {
                // Negative remainders are clamped, so the label never shows less than zero.
                building.GetComponentInChildren<Text>().text = StringUtil.FormatTime(Math.Max(0, (int)timeRemain));
            }
        }
    }

    #region action

    private void OnClick(GameObject obj)
    {
        //click start cutscene is playing it
        if (CutsceneManager.Current != null && CutsceneManager.Current.Has(CutsceneStartType.Block))
        {
            return;
        }

        // Only the owner's map reacts: an unfinished build opens the speed-up box, and a finished
        // one sets the task to Finish and plays its end-build cutscene.
        if (MapManager.Current.IsSelfMap())
        {
            if (building.activeSelf)
            {
                PopupPanelManager.Current.ShowTimeSpeedUpBox(id, PopupPanelWayType.Normal, null);
            }
            else
            {
                TaskInfo ti = MapManager.Current.User.GetTaskInfo(id);
                ti.SetStatus(TaskStatus.Finish, true);
                CutsceneManager.Current.Play(TaskConfig.Current.GetItem(id).GetEndBuildCutsceneIdPath(), CutsceneStartType.Task, true);
            }
        }
    }

    #endregion
}
