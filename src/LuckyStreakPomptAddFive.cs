/*
 * Popup for the lucky streak activity, shown when a level is being left or has failed. When the
 * show effect starts, it loads a grade icon and writes the streak count into the text. The static
 * quitSource, set by callers beforehand, decides in OnClose whether to confirm a quit with or
 * without moves or to raise CLOSE_EVENT. After that the panel is hidden. KeepPlaying hides it
 * without any quit action.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class LuckyStreakPomptAddFive : PopupPanel
{
    public enum QuitSource
    {
        QuitWithMove,
        QuitWithoutMove,
        GameFailedQuit
    }
    public const string CLOSE_EVENT = "LuckyStreakPomptAddFive_CLOSE_EVENT";

    public Image icon;
    public UITextLanguage text;

    /// <summary>
    /// Static, so one value is shared by every instance and stays set between showings.
    /// </summary>
    public static QuitSource quitSource;

  

    /// <summary>
    /// 放弃退出的时候.调用                     
    /// 关卡失败的Close调用              
    /// 关卡成功退出的时候调用这个方法
    /// </summary>
    public void KeepPlaying()
    {
        // Ignored during the show or hide transition, so repeated taps do not queue extra hides.
        if (IsShowingOrHiding())
            return;
        
        //只是关闭界面而已
        PopupPanelManager.Current.HideLuckyStreakPomptAddFive(this);
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        LuckyStreakActivityController activity = ActivityManager.Instance
            .GetController<LuckyStreakActivityController>(ActivityType.DailyEvent_LuckyStreak, false);
        if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_LuckyStreak, GameManager.Instance.CurrLevelStatus) 
            && activity != null)
        {
            // The icon index is the streak count capped above by MAX_STREAK_COUNT with no lower
            // bound; for example, a count of 7 with a cap of 5 loads icon 5.
            icon.sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_GradeIcon{0}.png", Mathf.Min(activity.GetStreakCount(true), LuckyStreakActivityController.MAX_STREAK_COUNT)));
            // The count is normally wrapped in a colour tag, but for Arabic the plain number
            // replaces it. Refresh runs once, after the final value is chosen.
            text._arg = string.Format("<color=#FC3F05>{0}</color>", activity.GetStreakCount(true).ToString());

            if (LangConfig.Current.IsArabic())
            {
                text._arg = activity.GetStreakCount(true).ToString();
            }

            text.Refresh();
        }
    }
    public void OnClose()
    {
        if (IsShowingOrHiding())
            return;

        switch (quitSource)
        {
            // Each quit source maps to one level action; the GameFailedQuit case defers to
            // listeners of CLOSE_EVENT instead of calling the level controller.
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

        PopupPanelManager.Current.HideLuckyStreakPomptAddFive(this);
    }

    public override bool CanEscape()
    {
        // Escape counts as closing the panel, so it runs OnClose and its quit action.
        if (!base.CanEscape()) return false;

        OnClose();

        return true;
    }
}
