/*
 * Popup for the guitar streak activity, shown when a level is being left or has failed. When the
 * show effect starts, it picks the award icon skin from the current streak count. Callers set the
 * static quitSource before the panel is used, and OnClose reads it to confirm a quit or raise
 * CLOSE_EVENT before hiding the panel. KeepPlaying only hides the panel and leaves the level
 * alone.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using Spine.Unity;

public class GuitarStreakPomptAddFive : PopupPanel
{
    public enum QuitSource
    {
        QuitWithMove,
        QuitWithoutMove,
        GameFailedQuit
    }
    public const string CLOSE_EVENT = "GuitarStreakPomptAddFive_CLOSE_EVENT";

    public UITextLanguage text;

    [SerializeField]
    private SkeletonGraphic _awardIconAnim;

    /// <summary>
    /// Static, so one value is shared by every instance and stays set between showings until a
    /// caller changes it.
    /// </summary>
    public static QuitSource quitSource;


    /// <summary>
    /// 放弃退出的时候.调用                     
    /// 关卡失败的Close调用              
    /// 关卡成功退出的时候调用这个方法
    /// </summary>
    public void KeepPlaying()
    {
        // Taps during the show or hide transition are ignored, so the hide request is not sent
        // twice.
        if (IsShowingOrHiding())
            return;
        
        //只是关闭界面而已
        PopupPanelManager.Current.HideGuitarStreakPomptAddFive(this);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        GuitarStreakActivityController activity = ActivityManager.Instance
            .GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak, false);
        // The icon is updated only when the activity can give awards in the current level and its
        // controller exists; otherwise the skin keeps its previous value.
        if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_GuitarStreak, GameManager.Instance.CurrLevelStatus) 
            && activity != null)
        {
            // Skin name is "dj" plus the streak count clamped to 1..MAX_STREAK_COUTN; for example,
            // a count of 0 gives "dj1".
            _awardIconAnim.Skeleton.SetSkin("dj" + Mathf.Clamp(activity.GetStreakCount(true), 1, GuitarStreakActivityController.MAX_STREAK_COUTN));
        }
    }
    public void OnClose()
    {
        if (IsShowingOrHiding())
            return;

        switch (quitSource)
        {
            case QuitSource.QuitWithoutMove:
                LevelController.Current.ComfirmQuitGameWithoutMove();
                break;
            case QuitSource.GameFailedQuit:
                EventManager.ExecuteEvent(CLOSE_EVENT);
                break;
            case QuitSource.QuitWithMove:
                LevelController.Current.ComfirmQuitGame();
                break;
            default:
                break;
        }

        PopupPanelManager.Current.HideGuitarStreakPomptAddFive(this);
    }

    public override bool CanEscape()
    {
        // Escape counts as closing the panel, so it runs OnClose with its quit action rather than
        // KeepPlaying.
        if (!base.CanEscape()) return false;

        OnClose();

        return true;
    }

}
