using System;
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One task card of the map's task row. It shows the task's icon, name and star price and slides
/// in, out and along the row like the other cards. Tapping it pays the stars (they fly to the
/// card), starts the task, building it when it has a build time, and plays its start cutscene.
/// A card whose task is building opens the speed-up box instead; too few stars open the star box.
/// </summary>
public class MapUITaskItem : MonoBehaviour
{
    private const int FLY_STAR_MAX = 5;

    public MapUITask mapUiTask;

    public string taskKey = string.Empty;

    public TaskItem taskItem;

    /// <summary>
    /// Where the stars fly when this card is tapped; zero means the card itself.
    /// </summary>
    public Vector3 flyAnimationTargetWorld = Vector3.zero;

    [SerializeField]
    private Transform _content;
    [SerializeField]
    private CanvasGroup _canvasGroup;
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private UITextLanguage _name;
    [SerializeField]
    private Text _starNum;
    [SerializeField]
    private MapUiTaskFlyStars _flyStars;

    private CurveTemplate _curveIn;
    private CurveTemplate _curveOut;
    private Vector3 _cachedWorldPosition;
    private bool _clicked;

    private void Awake()
    {
        _curveIn = AssetUtility.CreateCurveTemplate("window2_in");
        _curveIn.target = _content;
        _curveIn.info.autoDestroy = false;
        _curveIn.info.duration = 1;

        _curveOut = AssetUtility.CreateCurveTemplate("window2_out");
        _curveOut.target = _content;
        _curveOut.info.autoDestroy = false;
        _curveOut.info.duration = 0.3f;

        EventTriggerListener.Get(_content.gameObject).onClick += OnClick;
    }

    public void ResetView(string key)
    {
        taskKey = key;
        taskItem = TaskConfig.Current.GetItem(key);
        _clicked = false;
        _content.gameObject.StopAllActions();
        _canvasGroup.alpha = 1;
        if (taskItem == null)
        {
            return;
        }
        _icon.sprite = AssetUtility.CreateTaskIcon(taskItem.icon);
        _name.langKey = taskItem.NAME;
        _name.Refresh();
        _starNum.text = taskItem.star.ToString();
    }

    public void CacheWorldPosition()
    {
        _cachedWorldPosition = _content.position;
    }

    public void RestoreCachedWorldPosition()
    {
        _content.position = _cachedWorldPosition;
    }

    /// <summary>
    /// Comes in from off screen to the right; each index starts 0.04 s later.
    /// </summary>
    public void SlideIn(int moveIndex, float itemWidth)
    {
        _curveIn.isExecute = false;
        _canvasGroup.alpha = 1;
        SetContentOutScreenPos(moveIndex, itemWidth);
        _curveIn.info.delay = moveIndex * 0.04f;
        _curveIn.info.distanceX = -_content.localPosition.x;
        _curveIn.isExecute = true;
    }

    public void SlideOut(int moveIndex, float itemWidth)
    {
        _curveOut.isExecute = false;
        float distanceX = 3000 + moveIndex * itemWidth;
        _curveOut.info.delay = moveIndex * 0.04f;
        _curveOut.info.distanceX = -distanceX;
        _curveOut.isExecute = true;
    }

    public void SetContentOutScreenPos(int index, float itemWidth)
    {
        float distanceX = 3000 + index * itemWidth;
        _content.localPosition = new Vector3(distanceX, _content.localPosition.y, _content.localPosition.z);
    }

    /// <summary>
    /// Moves from where the content is now back to its slot.
    /// </summary>
    public void MoveContent(int moveIndex)
    {
        _curveIn.isExecute = false;
        _canvasGroup.alpha = 1;
        _curveIn.info.delay = moveIndex * 0.04f;
        _curveIn.info.distanceX = -_content.localPosition.x;
        _curveIn.isExecute = true;
    }

    public void FadeAway(Action over)
    {
        _content.gameObject.RunActions(
            new MTFadeOut(0.5f),
            new MTCallFunc(() =>
            {
                gameObject.SetActive(false);
                if (over != null)
                {
                    over();
                }
            }));
    }

    public void StopCurves()
    {
        _curveIn.isExecute = false;
        _curveOut.isExecute = false;
    }

    private void OnClick(GameObject go)
    {
        if (_clicked || taskItem == null || mapUiTask == null || mapUiTask.IsAction)
        {
            return;
        }
        if (HopEnvController.Current == null || HopEnvController.Current.Status != HopEnvStatus.Normal || UIBoxOverlay.HasBox())
        {
            return;
        }
        UserModel user = Singleton<GameManager>.Instance.User;
        TaskInfo taskInfo = user.GetTaskInfo(taskKey);
        if (taskInfo.Status == TaskStatus.Build)
        {
            PopupPanelManager.Current.ShowTimeSpeedUpBox(taskKey, PopupPanelWayType.Normal, null);
            return;
        }
        if (taskInfo.Status != TaskStatus.Active)
        {
            return;
        }
        if (user.StarInfo.Star < taskItem.star)
        {
            PopupPanelManager.Current.ShowAddStarBox();
            return;
        }

        _clicked = true;
        mapUiTask.itemClicked = true;
        user.StarInfo.ReduceStar(taskItem.star, UseStarSourceType.Task);
        Vector3 target = flyAnimationTargetWorld == Vector3.zero ? _content.position : flyAnimationTargetWorld;
        int flyCount = Mathf.Clamp(taskItem.star, 1, FLY_STAR_MAX);
        if (_flyStars != null)
        {
            _flyStars.Fly(MapUiTaskFlyStars.PropType.STAR, flyCount, target, () => StartTask(taskInfo));
        }
        else
        {
            StartTask(taskInfo);
        }
    }

    /// <summary>
    /// A task with a build time is built first and finished from its building marker.
    /// </summary>
    private void StartTask(TaskInfo taskInfo)
    {
        taskInfo.SetStatus(taskItem.buildTime > 0 ? TaskStatus.Build : TaskStatus.Finish, true);
        // The card of a task that builds stays in the row and takes taps again.
        _clicked = taskInfo.Status != TaskStatus.Build;
        Singleton<GameManager>.Instance.SaveData();
        CutsceneManager.Current.Play(taskItem.sBuildCSID, CutsceneStartType.Task, true);
    }
}
