/*
 * Confirm popup for leaving a level during the cake-baking event. On show it displays either an
 * oven with a progress count or, once collecting is complete, a cake with the activity's skin. The
 * static quitSource, set before showing, decides what the buttons do. Closing runs the
 * failed-level path or confirms the quit. Keeping play reopens the add-five box after a failed
 * game. Both buttons, and escape through OnClose, do nothing while IsShowingOrHiding is true.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class BakeEventLevelQuitConfirm : PopupPanel
{   
    public const string CLOSE_EVENT = "BakeEventLevelQuitConfirm_CLOSE_EVENT";
    public enum QuitSource
    {
        QuitWithMove,
        GameFailedQuit
    }

    /// <summary>
    /// Static, so it keeps its value across shows and is not reset here; callers set it before
    /// showing the panel.
    /// </summary>
    public static QuitSource quitSource = QuitSource.QuitWithMove;

    [SerializeField]
    private GameObject _ovenContainer;
    [SerializeField]
    private GameObject _cakeContainer;
    [SerializeField]
    private Spine.Unity.SkeletonGraphic _oven;
    [SerializeField]
    private Spine.Unity.SkeletonGraphic _cake;

    [SerializeField]
    private UITextLanguage _ovenText;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();

        // Completion picks which container is visible, so exactly one of the oven or the cake is
        // active.
        bool isCompeleted = LevelController.Current.levelLog.BakingEventCollectCompeleted();

        _ovenContainer.SetActive(!isCompeleted);
        _cakeContainer.SetActive(isCompeleted);

        _ovenText.arg = LevelController.Current.levelLog.currentCakeBakingEvent.ToString();

        // The check that target is not 0 guards the division below.
        if (!isCompeleted && _oven.AnimationState != null && LevelController.Current.levelLog.targetCakeBakingEvent != 0)
        {
            _oven.AnimationState.SetAnimation(0, "still_1", false);
            Spine.TrackEntry entry = _oven.AnimationState.SetAnimation(1, "plus", false);
            if (entry != null)
            {
                entry.TimeScale = 0f;
                // Track 1 is frozen (TimeScale 0) at a time proportional to progress, which maps
                // 0..target onto 0..10/3 seconds. For example, current 3 of target 6 gives 3 *
                // 3.333 / 6 ≈ 1.667 s into "plus".
                entry.TrackTime = LevelController.Current.levelLog.currentCakeBakingEvent * (10.0f / 3) / LevelController.Current.levelLog.targetCakeBakingEvent;
            }
        }

        // The cake skin is set only when the activity reports that awards can be earned in the
        // current level status.
        if (isCompeleted && Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.HappyCooking, Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            BakeActivityController bakeActInContrl = Singleton<ActivityManager>.Instance.GetController(ActivityType.HappyCooking, false) as BakeActivityController;
            if (bakeActInContrl != null)
            {
                string cakeSkin = bakeActInContrl.GetLevelCakeSkin();
                if (!string.IsNullOrEmpty(cakeSkin))
                {
                    // A failing SetSkin is caught and logged, so the panel still shows. A missing
                    // Skeleton only logs and returns early, and this is the last step anyway.
                    try
                    {
                        if (_cake.Skeleton == null)
                        {
                            MTDebug.LogError("BakeEventLevelQuitConfirm::_anim.Skeleton 为空");
                            return;
                        }

                        _cake.Skeleton.SetSkin(cakeSkin);
                    }
                    catch
                    {
                        MTDebug.LogError("BakeEventLevelQuitConfirm 找不到糕点皮肤：" + cakeSkin);
                    }
                }
                else
                {
                    MTDebug.LogError("找不到糕点皮肤：(空)");
                }
            }
        }
    }

    public void KeepPlaying()
    {
        if (IsShowingOrHiding())
        {
            return;
        }

        // Hides first. For a failed game the add-five box is then shown again, with false as its
        // argument.
        PopupPanelManager.Current.HideBakeEventLevelQuitConfirm(this);

        if (quitSource == QuitSource.GameFailedQuit)
        {
            PopupPanelManager.Current.ShowAdd5Box(false);
        }
    }

    public override bool CanEscape()
    {
        if(!base.CanEscape()){
            return false;
        }

        OnClose();
        return true;
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }

        // The quit action for the current source runs before the panel hides.
        switch (quitSource)
        {
            case QuitSource.GameFailedQuit:
                LevelController.Current.OnAddFiveLevelHide();
                break;

            case QuitSource.QuitWithMove:
                LevelController.Current.ComfirmQuitGame();
                break;

        }

        PopupPanelManager.Current.HideBakeEventLevelQuitConfirm(this);
    }
}
