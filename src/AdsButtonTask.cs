/*
 * Rewarded-video button in the map task list that pays taskCoinsReward cash per watched ad. On
 * success it spends one task view, adds the cash, queues the amount on the gold display and opens
 * the reward box. Whenever the button ends up inactive, it also hides its content's parent and
 * refreshes _mapUITask. Two curve templates are built once in Awake and reused for the slide
 * animations. SlideIn parks the content 3000 + index * itemWidth to the right and moves it back to
 * local x 0. SlideOut moves it left by that distance. Each item waits an extra 0.04 s per index.
 */
using System;
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

public class AdsButtonTask: AdsButton
{
    private CurveTemplate _curveIn;
    private CurveTemplate _curveOut;

    private Vector3 _cachedWorldPosition;

    [SerializeField]
    private Transform _content;
    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private MapUITask _mapUITask;

    protected override void Awake()
    {
        base.Awake();
        InitAnimInOut();
    }

    /// <summary>
    /// CacheWorldPosition and RestoreCachedWorldPosition form a pair: store the content's world
    /// position and later put it back.
    /// </summary>
    public void CacheWorldPosition()
    {
        _cachedWorldPosition = _content.position;
    }

    public void RestoreCachedWorldPosition()
    {
        _content.position = _cachedWorldPosition;
    }

    private void InitAnimInOut(){
        _curveIn = AssetUtility.CreateCurveTemplate("window2_in");
        _curveIn.target = _content;
        // With autoDestroy off, the same templates survive and can run again on every SlideIn,
        // SlideOut or MoveContent.
        _curveIn.info.autoDestroy = false;
        _curveIn.info.duration = 1;

        _curveOut = AssetUtility.CreateCurveTemplate("window2_out");
        _curveOut.target = _content;
        _curveOut.info.autoDestroy = false;
        _curveOut.info.duration = 0.3f;
    }
    protected override void ShowAds()
    {
        base.ShowAds();
        // If the object is inactive after base.ShowAds, the surrounding content is hidden and the
        // task view redrawn, as ShowOver also does.
        if(!gameObject.activeSelf)
        {
            _content.transform.parent.gameObject.SetActive(false);
            _mapUITask.UpdateView();
        }
    }

    protected override string placement
    {
        get
        {
            return "EXTRA_TASKS" + (GameManager.Instance.User == null || GameManager.Instance.User.videoAdsModel.adsConfigIndex == 0 ? string.Empty :
                  GameManager.Instance.User.videoAdsModel.adsConfigIndex.ToString());
        }
    }

    public override void ShowOver(bool succ)
    {
        base.ShowOver(succ);
        if (succ)
        {
            TrackReward();
            GameManager.Instance.User.videoAdsModel.remainCountTask--;
            GameManager.Instance.User.AddCash(VideoAdsConfig.Current.taskCoinsReward, TrackGotSource.VideoAds);
            UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, VideoAdsConfig.Current.taskCoinsReward);
            PopupPanelManager.Current.ShowVideoAdsRewardBox();
        }
             
        CheckVisibleAndSetActive(false);
        // This is the same hide-and-refresh step as in ShowAds, applied after the visibility
        // recheck above.
        if(!gameObject.activeSelf)
        {
            _content.transform.parent.gameObject.SetActive(false);
            _mapUITask.UpdateView();
        }
    }

    /// <summary>
    /// This field is static, so it is shared by every task button; while it is true, CheckVisible
    /// reports visible.
    /// </summary>
    public static bool forceShow = false;
    public override bool CheckVisible()
    {
        // The base check still runs first even when forceShow overrides its result.
        bool result = base.CheckVisible();
        if(forceShow)
        {
            return true;
        }

        return result;
    }

    protected override bool CheckCountEnough()
    {
        return GameManager.Instance.User.videoAdsModel.remainCountTask <= 0;
    }

    protected override bool CheckTaskAnimationBlock()
    {
        return GameManager.Instance.User.taskLastAndNewState.WillHasAnimation();
    }

    public void SlideIn(int moveIndex, float itemWidth)
    {
        // The curve is switched off before its delay and distance change, then switched on again
        // after the new settings are in place.
        if (_curveIn.isExecute)
        {
            _curveIn.isExecute = false;
        }

        _canvasGroup.alpha = 1;
        SetContentOutScreenPos(moveIndex, itemWidth);
        // Stagger example: index 3 waits 0.12 s.
        _curveIn.info.delay = moveIndex * 0.04f;
        // The distance is the negative of the off-screen x, so the move ends at local x 0; for
        // index 2 and width 200 the content starts at 3400 and moves -3400.
        _curveIn.info.distanceX = -_content.localPosition.x;
        _curveIn.isExecute = true;
    }

    public void SlideOut(int moveIndex, float itemWidth)
    {
        if (_curveOut.isExecute)
        {
            _curveOut.isExecute = false;
        }

        // The move goes left from wherever the content is; for index 2 and width 200 that is 3400
        // units.
        float distanceX = 3000 + moveIndex * itemWidth;
        _curveOut.info.delay = moveIndex * 0.04f;
        _curveOut.info.distanceX = -distanceX;
        _curveOut.isExecute = true;
    }

    public void SetContentOutScreenPos(int index, float itemWidth){
        float distanceX = 3000 + index * itemWidth;
        // Only x is changed; y and z keep their current values.
        _content.localPosition = new Vector3(distanceX, _content.localPosition.y, _content.localPosition.z);
    }

    public void FadeAway(Action over){
        // The content fades over 0.5 s, then this button's GameObject is deactivated and over is
        // called if given.
        _content.gameObject.RunActions(
            new MTFadeOut(0.5f),
            new MTCallFunc(()=>
                {
                    gameObject.SetActive(false);
                    if(over != null)
                    {
                        over();
                    }
                })
        );
    }

    /// <summary>
    /// This works like SlideIn without resetting the content off screen: the content slides from
    /// its current x back to 0.
    /// </summary>
    public void MoveContent(int moveIndex)
    {
        if (_curveIn.isExecute)
        {
            _curveIn.isExecute = false;
        }

        _canvasGroup.alpha = 1;
        _curveIn.info.delay = moveIndex * 0.04f;
        _curveIn.info.distanceX = -_content.localPosition.x;
        _curveIn.isExecute = true;
    }

    public override bool CheckClosed()
    {
        return VideoAdsConfig.Current.taskShowCountMax <= 0;
    }

    public override VideoAdsTrackSource GetTrackSource()
    {
        return VideoAdsTrackSource.Task;
    }

    public override string GetAward()
    {
        // The award is the Diamond id, a dot, then taskCoinsReward; a reward of 30 gives id +
        // ".30".
        return UserModel.GetSystemId(SysteItemType.Diamond) + "." + VideoAdsConfig.Current.taskCoinsReward;
    }

    protected override bool AllTaskComplete()
    {
        // This returns true when the user has no tasks in Active or Build status.
        return GameManager.Instance.User.GetTasks(TaskStatus.Active, TaskStatus.Build).Count == 0;
    }

    protected override int GetUnlockLevel()
    {
        return VideoAdsConfig.Current.taskUnlockLevel;
    }
}
