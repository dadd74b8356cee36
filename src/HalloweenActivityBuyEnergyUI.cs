/*
 * Runs the popup for buying Halloween energy. Each time it is shown, it reads the player's energy
 * from the activity user model and shows either the energy icons or the out-of-energy view. While
 * it is open, Update keeps the recovery countdown current and closes the panel when the model is
 * missing or energy comes back. Buy only works at zero energy: it either opens the diamond shop or
 * takes cash, refills energy to the maximum, plays the fly effect and hides the panel. Every path
 * that closes the panel goes through ClosePanel, which skips the hide call if the panel is already
 * hiding.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Spine.Unity;

public class HalloweenActivityBuyEnergyUI : PopupPanel
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it points to the panel instance most recently
    /// awakened.
    /// </summary>
    public static HalloweenActivityBuyEnergyUI instance { get; private set; }
    public GameObject outOfEnergy;
    public GameObject hasEnergy;
    public SkeletonGraphic[] energies;
    public Text timeLabel;
    public Text priceLabel;

    public FlyProp flyProp;

    HalloweenActivityUserModel _userModel;
    /// <summary>
    /// Last countdown value written to timeLabel. The value -1 forces the first Update after
    /// showing to write the label, because a real countdown is never negative when it is written.
    /// </summary>
    int _lastSec = -1;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }
    /// <summary>
    /// The model is fetched again on every show, so Update and Buy always use the model current at
    /// show time. If it is null, Update closes the panel on the next frame.
    /// </summary>
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _lastSec = -1;
        _userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
        if (_userModel != null)
        {
            outOfEnergy.SetActive(_userModel.energyLeft == 0);
            hasEnergy.SetActive(_userModel.energyLeft > 0);
            if (_userModel.energyLeft > 0)
            {
                // Lights as many icons as there is energy. For example, with energyLeft 2 and 5
                // icons, icons 0 and 1 get "still_1" and icons 2 to 4 get "still_0".
                for (int i = energies.Length, j = 0; j < i; j++)
                {
                    if (_userModel.energyLeft >= j + 1)
                    {
                        energies[j].AnimationState.SetAnimation(0, "still_1", false);
                    }
                    else
                    {
                        energies[j].AnimationState.SetAnimation(0, "still_0", false);
                    }
                }
            }
        }
        priceLabel.text = HalloweenActivityConfig.Current.energyPrice.ToString();

        // Reports that the panel was opened. Buy, OnCloseBtnClicked and BackToMainMap report the
        // same level id with codes "1", "2" and "3".
        Tracker.Instance.TrackHalloweenAttemptsPanel(QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId(LevelGroupType.HalloweenActivity), "0");
    }

    void Update()
    {
        if (_userModel == null)
        {
            this.ClosePanel();
            return;
        }
        if (_userModel.energyLeft == 0)
        {
            // 倒时间
            int timeCountDown = HalloweenActivityConfig.Current.energyRecoverSec - (int)(_userModel.lastRefreshTime - _userModel.energyRecoverStartTime);
            if (timeCountDown >= 0 && _lastSec != timeCountDown)
            {
                timeLabel.text = UserInfo.FormatUnlimitedTime(timeCountDown);
                _lastSec = timeCountDown;
            }
        }
        else if(!hasEnergy.activeSelf)
        {
            this.ClosePanel();
        }
    }

    public void Buy()
    {
        // Does nothing when the player still has energy. The "1" attempt event at the end is sent
        // both after a purchase and when the shop is opened for lack of cash.
        if (_userModel.energyLeft == 0)
        {
            var user = QuabeRex.Singleton<GameManager>.Instance.User;
            int price = HalloweenActivityConfig.Current.energyPrice;
            if (price > user.Cash)
            {
                // 钱不够弹出充值框
                PopupPanelManager.Current.ShowDiamondShopBox(new DiamondShopBoxInfo(PaySourceVia.HalloweenActivityBuyEnergyBox, null, null), false);
            }
            else
            {
                user.ReduceCash(price, UseCashSourceType.HalloweenActivityEnergyBuy);
                // Sets energy to the maximum rather than adding to it. The setter raises the
                // energy-count property change, which other bound views listen to.
                _userModel.energyLeft = HalloweenActivityController.MAX_ENERGY_COUNT;
                // Started before the hide call. It reads energyLeft, which has just been refilled,
                // so it runs one fly per energy unit.
                StartCoroutine(FlyEnergy());
                PopupPanelManager.Current.HideHalloweenActivityBuyEnergyUI(this);
                Tracker.Instance.TrackHalloweenGotEnergy(HalloweenActivityController.MAX_ENERGY_COUNT.ToString(), "1", (_userModel.period + 1).ToString());
            }
            Tracker.Instance.TrackHalloweenAttemptsPanel(QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId(LevelGroupType.HalloweenActivity), "1");
        }
    }

    /// <summary>
    /// Fires one flyProp.Fly per current unit of energy, 0.12 seconds apart. With 5 energy the
    /// flights start at 0, 0.12, 0.24, 0.36 and 0.48 seconds.
    /// </summary>
    IEnumerator FlyEnergy()
    {
        for (int i = 0; i < _userModel.energyLeft; i++)
        {
            flyProp.Fly();
            yield return new WaitForSeconds(0.12f);
        }
    }

    public void BackToMainMap()
    {
        Tracker.Instance.TrackHalloweenAttemptsPanel(QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId(LevelGroupType.HalloweenActivity), "3");
        this.ClosePanel();
        QuabeRex.EventManager.ExecuteEvent("LeaveHalloweenActivityMap");
    }

    public void OnCloseBtnClicked()
    {
        if (!this.IsHiding())
        {
            Tracker.Instance.TrackHalloweenAttemptsPanel(QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId(LevelGroupType.HalloweenActivity), "2");
            this.ClosePanel();
        }
    }
    public void ClosePanel()
    {
        if (!this.IsHiding())
        {
            PopupPanelManager.Current.HideHalloweenActivityBuyEnergyUI(this);
        }
    }

    /// <summary>
    /// When the base allows escape, pressing escape closes this panel the same way the close paths
    /// do, without sending a tracking event, and reports the escape as handled.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
