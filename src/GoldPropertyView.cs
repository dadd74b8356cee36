/*
 * Shows the user's cash with every delay entry still pending taken off, then formats it. Awake
 * subscribes PlayArrivedAni and UpdateView to the base class's delay events, and OnDestroy removes
 * them, so a landing plays the effect and any change to the delay entries redraws the number.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Gold (cash) counter of the info bar. Coins still in flight are left out of the number until
/// they land, each landing plays the arrival effect; tapping it opens the shop.
/// </summary>
public class GoldPropertyView : CommonPropertyView<int>
{
    public Text text;

    public override CommonPropertyViewType GetPropertyViewType()
    {
        return CommonPropertyViewType.Gold;
    }

    public override string GetPropertyKey()
    {
        return ModelPropKey.UserCash.ToString();
    }

    protected override void Awake()
    {
        // The handlers are attached before base.Awake, so they are already in place when the base
        // Awake runs.
        onDelayComplete += PlayArrivedAni;
        onDelayInfoChanged += UpdateView;
        base.Awake();
    }

    protected override void OnDestroy()
    {
        onDelayComplete -= PlayArrivedAni;
        onDelayInfoChanged -= UpdateView;
        base.OnDestroy();
    }

    public override void UpdateView()
    {
        UserModel user = Singleton<GameManager>.Instance.User;
        if (user == null || text == null)
        {
            return;
        }
        int cash = user.Cash;
        // Each entry whose Check() is false still counts as pending, so its Value is taken off.
        // For example, cash 500 with one pending 120 shows 380.
        foreach (PropertyViewDelayInfo<int> data in DelayInfo)
        {
            if (!data.Check())
            {
                cash -= data.Value;
            }
        }
        // The value is clamped at 0, so pending amounts above the cash never show a negative
        // number.
        text.text = QuabeRex.Utils.StringUtil.FormatNum(Mathf.Max(0, cash), 2);
    }

    public void PlayArrivedAni()
    {
        GameObject particle = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_arrived", true, true, true);
        if (particle != null)
        {
            particle.transform.position = icon.position;
            // The effect is placed at the icon and goes back to the pool after 1.5 seconds.
            AssetUtility.PoolDestroy(particle, 1.5f);
        }
        SoundManager.Instance.GainGold();
    }

    public void OnClick()
    {
        PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.UserBar, null, null));
    }
}
