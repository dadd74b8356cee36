using QuabeRex;

/// <summary>
/// Shows the unlimited energy the found ducks have earned; collecting it lets the energy counter
/// show the gain, which was held back until now.
/// </summary>
public class FindDucksActivityMapEnergyUI : PopupPanel
{
    public SystemAwardItemView awardView;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        awardView.UpdateView(FindDucksActivityController.ENEGY_AWARD_ITEM);
    }

    public void OnCollect()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        FindDucksActivityController controller = Singleton<ActivityManager>.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks, false);
        if (controller != null)
        {
            controller.ClearDelayInfos();
        }
        PopupPanelManager.Current.HideFindDucksActivityMapEnegyUI(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnCollect();
        return true;
    }
}
