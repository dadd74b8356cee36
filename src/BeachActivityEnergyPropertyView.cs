/*
 * Shows the beach event's spendable energy on a label or, when none is left, the seconds until the
 * next recovery. Awake binds two model properties so that any change to either redraws the label,
 * and OnDestroy unbinds the same key strings. A tap opens the energy purchase popup, but only
 * while the event period is Started.
 */
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

public class BeachActivityEnergyPropertyView : EnergyPropertyBaseView
{
    public Text label;

    protected override void Awake()
    {
        base.Awake();
        ModelBinder.BindProp("BeachActivity.energyCount", OnEnergyCountChanged);
        ModelBinder.BindProp("BeachActivity.energyRrecoverSec", OnEnergyRecoverSecChanged);
        UpdateView();
    }

    public override void UpdateView()
    {
        BeachActivityUserModel userModel = Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel>(ActivityType.Summer_Event_A);

        if(userModel == null)
        {
            label.text = "0";
            return;
        }

        int left = userModel.energyLeft;

        // Each DelayInfo entry whose Check() returns false has its Value.num subtracted from the
        // model's energy before the count is shown.
        foreach (var info in DelayInfo)
        {
            if(info.Check()) continue;
            left -= info.Value.num;
        }

        if (left > 0)
        {
            label.text = left.ToString();
        }
        else
        {
            // The remaining wait is the configured recovery period minus the time elapsed at the
            // model's last refresh. For example, 600 configured and 250 elapsed shows 350 seconds,
            // and an overdue timer is clamped to 0.
            int sec = BeachActivityConfig.Current.energyRecoverSec - (int)(userModel.lastRefreshTime - userModel.energyRecoverStartTime);

            if(sec < 0) sec = 0;

            label.text = UserInfo.FormatUnlimitedTime(sec);
        }
    }

    private void OnEnergyCountChanged(object changeValue)
    {
        UpdateView();
    }

    private void OnEnergyRecoverSecChanged(object changeValue)
    {
        UpdateView();
    }


    public override void OnClick()
    {
        var period = Singleton<ActivityManager>.Instance.GetPeriod(ActivityType.Summer_Event_A);

        if (period == ActivityPeriod.Started)
        {
            PopupPanelManager.Current.ShowBeachActivityBuyEnergyUI();
        }
    }

    protected override void OnDestroy()
    {
        ModelBinder.UnbindProp("BeachActivity.energyCount", OnEnergyCountChanged);
        ModelBinder.UnbindProp("BeachActivity.energyRrecoverSec", OnEnergyRecoverSecChanged);
        base.OnDestroy();
    }
}
