using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Lives counter of the info bar: the player's lives and the time to the next one, or the time of
/// unlimited lives left. Event maps put their own counter in its place by deriving from it.
/// Tapping it opens the energy box.
/// </summary>
public class EnergyPropertyBaseView : CommonPropertyView<EnergyStruct>
{
    public Text energyCountText;
    public Text energyTimeText;

    private float _refreshTimeLeft;

    protected override void Awake()
    {
        onDelayInfoChanged += UpdateView;
        base.Awake();
        ModelBinder.BindProp(ModelPropKey.UserUnlimitedEnergy.ToString(), OnInfoChanged);
    }

    protected override void OnDestroy()
    {
        onDelayInfoChanged -= UpdateView;
        ModelBinder.UnbindProp(ModelPropKey.UserUnlimitedEnergy.ToString(), OnInfoChanged);
        base.OnDestroy();
    }

    public override string GetPropertyKey()
    {
        return ModelPropKey.UserEnergy.ToString();
    }

    public override CommonPropertyViewType GetPropertyViewType()
    {
        return CommonPropertyViewType.Energy;
    }

    /// <summary>
    /// Lives and unlimited seconds still in flight are left out of the numbers shown; lives only
    /// while the count is not full, as lives given past full are not kept.
    /// </summary>
    public override void UpdateView()
    {
        UserModel user = Singleton<GameManager>.Instance.User;
        if (user == null || energyCountText == null)
        {
            return;
        }
        EnergyStatus status = user.EnergyStatus;
        int energy = status.RealEnegy;
        int unlimitedTime = status.UnLimitEnergyRemainTime;
        for (int i = 0; i < DelayInfo.Count; i++)
        {
            if (!DelayInfo[i].Check())
            {
                energy -= status.IsFull ? 0 : DelayInfo[i].Value.num;
                unlimitedTime -= DelayInfo[i].Value.unlimitedTime;
            }
        }
        energy = Mathf.Clamp(energy, 0, status.MaxEnergy);

        if (unlimitedTime > 1)
        {
            energyCountText.text = status.MaxEnergy.ToString();
            SetTimeText(UserInfo.FormatUnlimitedTime(unlimitedTime));
        }
        else
        {
            energyCountText.text = energy.ToString();
            SetTimeText(energy >= status.MaxEnergy ? string.Empty : UserInfo.FormatUnlimitedTime(status.lastEnergyCount));
        }
    }

    private void SetTimeText(string text)
    {
        if (energyTimeText != null)
        {
            energyTimeText.text = text;
        }
    }

    /// <summary>
    /// The countdowns move every second, so the counter redraws once a second.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        _refreshTimeLeft -= Time.unscaledDeltaTime;
        if (_refreshTimeLeft <= 0f)
        {
            _refreshTimeLeft = 1f;
            ShowNewUnlimitedTime();
            UpdateView();
        }
    }

    /// <summary>
    /// Unlimited lives won are kept back until they are shown: the counter shows them, and so
    /// starts their time, once none of its gains is still on its way to it.
    /// </summary>
    private void ShowNewUnlimitedTime()
    {
        UserModel user = Singleton<GameManager>.Instance.User;
        if (user != null && user.EnergyStatus.NeedShowUnLimitEnergyTips && DelayInfo.TrueForAll(info => info.Check()))
        {
            user.EnergyStatus.NeedShowUnLimitEnergyTips = false;
            user.EnergyStatus.UpdateUnlimitedEnergyTime(TrackGotSource.none);
        }
    }

    public virtual void OnClick()
    {
        PopupPanelManager.Current.ShowEnergyBox(new EnergyBoxInfo(typeof(UserInfo)), PopupPanelWayType.Normal);
    }
}
