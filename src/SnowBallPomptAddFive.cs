/*
 * Popup for the snowball event, shown when a level is being left or has failed. When the show
 * effect starts, it plays a snow level transition and shows the total score. OnClose uses the
 * static quitSource to confirm a quit with or without moves, or to return the failed-level case to
 * the level controller, and then hides the panel. In the failed-level case, KeepPlaying also opens
 * the add-five box after hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class SnowBallPomptAddFive : PopupPanel
{
    public enum QuitSource
    {
        QuitWithMove,
        QuitWithoutMove,
        GameFailedQuit
    }

    [SerializeField]
    private SkeletonGraphic _awardAnim;
    [SerializeField]
    private UITextLanguage _des;

    /// <summary>
    /// Static, so one value is shared by every instance and stays set until a caller changes it.
    /// </summary>
    public static QuitSource quitSource;


    /// <summary>
    /// 放弃退出的时候.调用                     
    /// 关卡失败的Close调用              
    /// 关卡成功退出的时候调用这个方法
    /// </summary>
    public void KeepPlaying()
    {
        // Ignored during the show or hide transition, so a hide is not requested twice.
        if (IsShowingOrHiding())
            return;
        
        //只是关闭界面而已
        PopupPanelManager.Current.HideSnowBallPomptAddFive(this);
        // After a failed level, keeping playing leads on to the add-five box instead of just
        // closing the popup.
        if (quitSource == QuitSource.GameFailedQuit)
        {
            PopupPanelManager.Current.ShowAdd5Box(false);
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        SnowBallActivityController activity = ActivityManager.Instance
            .GetController<SnowBallActivityController>(ActivityType.SnowballEvent, false);
        if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.SnowballEvent, GameManager.Instance.CurrLevelStatus)
            && activity != null)
        {
            int lv = activity.GetSnowLevel(true);
            // The level is capped at snowMaxLv with no lower bound, so the animation names below
            // always refer to levels up to that cap.
            if (lv > SnowBallActivityConfig.Instance.staticItem.snowMaxLv)
            {
                lv = SnowBallActivityConfig.Instance.staticItem.snowMaxLv;
            }
            // Plays a drop from lv to lv-1 once and then loops the lower level; for example, lv 3
            // plays "lv3Tolv2" and then "lv2".
            _awardAnim.AnimationState.SetAnimation(0, string.Format("lv{0}Tolv{1}", lv.ToString(), (lv-1).ToString()), false);
            _awardAnim.AnimationState.AddAnimation(0, "lv" + (lv - 1).ToString(), true, 0);
            // The description argument is the activity's total score.
            _des.arg = activity.GetTotalScore(true).ToString();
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
                // In the failed-level case, control goes to the level controller's add-five hide
                // handler with a null argument.
                LevelController.Current.OnAddFiveLevelHide(null);
                break;
            case QuitSource.QuitWithMove:
                LevelController.Current.ComfirmQuitGame();
                break;
            default:
                break;
        }

        PopupPanelManager.Current.HideSnowBallPomptAddFive(this);
    }

    public override bool CanEscape()
    {
        // Escape counts as closing the panel, so it runs OnClose and its quit action.
        if (!base.CanEscape()) return false;

        OnClose();

        return true;
    }

}
