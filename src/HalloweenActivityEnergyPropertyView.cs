/*
 * Shows the Halloween energy count in the energy property bar. When the shown value drops to zero
 * or below, it shows the recovery countdown instead. It refreshes when either bound model property
 * changes, and clicking it opens the buy-energy popup while the activity is running.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class HalloweenActivityEnergyPropertyView : EnergyPropertyBaseView
{
    public Text label;

    protected override void Awake()
    {
        base.Awake();
        // These bindings must be removed with the same keys and handlers in OnDestroy.
        ModelBinder.BindProp("HalloweenActivity.energyCount", OnEnergyCountChanged);
        ModelBinder.BindProp("HalloweenActivity.energyRrecoverSec", OnEnergyRecoverSecChanged);
        UpdateView();
    }

    /// <summary>
    /// 跟新view，只考虑大于0和等于0的情况
    /// </summary>
    public override void UpdateView()
    {
        var userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
        if (userModel == null)
        {
            this.label.text = "0";
        }
        else
        {
            // Energy from pending delayed entries (those whose Check() is still false) is
            // subtracted so the label does not run ahead of an effect still in progress. For
            // example, energyLeft 3 with one pending entry of num 1 shows 2.
            int currNum = userModel.energyLeft;
            for (int i = 0; i < DelayInfo.Count; i++)
            {
                if (!DelayInfo[i].Check())
                {
                    currNum -= DelayInfo[i].Value.num;
                }
            }

            if (currNum > 0)
            {
                label.text = currNum.ToString();
            }
            else
            {
                // 倒时间
                int timeCountDown = HalloweenActivityConfig.Current.energyRecoverSec - (int)(userModel.lastRefreshTime - userModel.energyRecoverStartTime);
                if (timeCountDown < 0)
                {
                    timeCountDown = 0;
                }
                label.text = UserInfo.FormatUnlimitedTime(timeCountDown);
            }
        }
    }
    
    void OnEnergyCountChanged(object changeValue)
    {
        this.UpdateView();
    }

    void OnEnergyRecoverSecChanged(object changeValue)
    {
        this.UpdateView();
    }

    public override void OnClick()
    {
        //活动时间内打开体力条打开弹窗
        ActivityPeriod period = QuabeRex.Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.Halloween_Event_A);
        // Outside the Started period the click does nothing beyond the base class handling.
        if (period == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowHalloweenActivityBuyEnergyUI();
        }
    }

    protected override void OnDestroy()
    {
        ModelBinder.UnbindProp("HalloweenActivity.energyCount", OnEnergyCountChanged);
        ModelBinder.UnbindProp("HalloweenActivity.energyRrecoverSec", OnEnergyRecoverSecChanged);
        base.OnDestroy();
    }
}
