/*
 * Runs end-of-level reward panels one at a time from a queue. It then offers an interstitial ad
 * for main or bonus levels and returns to the map. Each panel action must call FinishOnePanel when
 * done, which clears the running flag and starts the next.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using System.Collections;

public class RewardPanelController
{
    private LevelController _levelController;
    private bool _showNormalPanel = true;

    private Queue<Action> _panelTypeActions = new Queue<Action>();
    private bool _running;
    public RewardPanelController(LevelController controller)
    {
        _levelController = controller;
    }

    public void StartShowRewardPanel()
    {
        InitActions();
        Run();
    }

    private void InitActions()
    {
        if (_showNormalPanel)
        {
            _panelTypeActions.Enqueue(ShowNormalPanel);
        }
    }

    /// <summary>
    /// Ignored while a panel is running; a null action is skipped straight to the next one.
    /// </summary>
    private void Run()
    {
        if (_running)
        {
            return;
        }
        if (_panelTypeActions.Count > 0)
        {
            Action action = _panelTypeActions.Dequeue();
            if (action != null)
            {
                _running = true;
                action();
            }
            else
            {
                //这是不做任务时
                FinishOnePanel();
            }
        }
        else
        {
            OverCheckAds();
        }
    }

    public void FinishOnePanel()
    {
        _running = false;
        Run();
    }

    /// <summary>
    /// Goes to the map either in the user sync box callback or directly when that box can't be
    /// shown.
    /// </summary>
    private void FinishAll()
    {
        if (!UserSyncChooseBox.CanShowUserSyncChooseBox((chooseServer) =>
         {
             GameManager.Instance.GotoMapScene();

         }))
        {
            GameManager.Instance.GotoMapScene();
        }
    }

    private void OverCheckAds()
    {
        if (!QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus.IsMainOrBonusLevel())
        {
            FinishAll();
            return;
        }
        // If no interstitial is shown, the map is entered at once; otherwise ShowAdsOver does it.
        if (!HopVideoAds.instance.ShowInterstitial(AdsPosition.LevelWin, ShowAdsOver))
        {
            FinishAll();
        }
    }

    private void ShowAdsOver(bool succ)
    {
        FinishAll();
    }

    private void ShowNormalPanel()
    {
        if (_levelController == null)
        {
            FinishOnePanel();
            return;
        }
        UILevelReward.Show(_levelController.StartDelayInfo, _levelController.GoldDelayInfo);
    }
}
