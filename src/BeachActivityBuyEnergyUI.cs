/*
 * Shows the beach event's out-of-energy purchase popup. On open it reads the event's user model,
 * picks the empty or has-energy view and sets three energy icons. Update then counts down the
 * recovery timer each frame and closes the popup once energy returns. Buy spends cash to refill
 * energy or sends the player to the diamond shop, and ClosePanel and CanEscape share one close
 * path. Each outcome goes to the tracker with code "0" on show, "1" after a purchase attempt and
 * "2" on close.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine.UI;

public class BeachActivityBuyEnergyUI : PopupPanel
{
    //无法游玩
    public GameObject outOfEnergy;
    //可以游玩
    public GameObject hasEnergy;
    //有体力
    public SkeletonGraphic energy1;
    public SkeletonGraphic energy2;
    public SkeletonGraphic energy3;

    public Text timeLabel;
    public Text priceLabel;
    public FlyProp flyProp;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no popup object exists.
    /// </summary>
    public static BeachActivityBuyEnergyUI instance{ get; private set; }

    private BeachActivityUserModel _userModel;

    protected override void Awake ()
    {
        base.Awake ();
        instance = this;
    }

    protected override void OnDestroy ()
    {
        base.OnDestroy ();
        instance = null;
    }

    protected override void OnShowEffectStart ()
    {
        base.OnShowEffectStart ();

        // Forces the first Update after showing to write the timer label, since a countdown shown
        // on the label is never -1.
        _lastSec = -1;
        _userModel = QuabeRex.Singleton<ActivityManager>.Instance.GetUserModel<BeachActivityUserModel> (ActivityType.Summer_Event_A);
        if (_userModel != null) {
            // 能量显示
            outOfEnergy.SetActive (_userModel.energyLeft == 0);
            hasEnergy.SetActive (_userModel.energyLeft > 0);

            // Icon k plays "still_1" when energyLeft is at least k, else "still_0"; any value
            // above 2 fills all three. For energyLeft 2, icons 1 and 2 are filled and icon 3 is
            // empty.
            if (_userModel.energyLeft == 0) {
                energy1.AnimationState.SetAnimation (0, "still_0", false);
                energy2.AnimationState.SetAnimation (0, "still_0", false);
                energy3.AnimationState.SetAnimation (0, "still_0", false);

            } else if (_userModel.energyLeft == 1) {
                energy1.AnimationState.SetAnimation (0, "still_1", false);
                energy2.AnimationState.SetAnimation (0, "still_0", false);
                energy3.AnimationState.SetAnimation (0, "still_0", false);
            } else if (_userModel.energyLeft == 2) {
                energy1.AnimationState.SetAnimation (0, "still_1", false);
                energy2.AnimationState.SetAnimation (0, "still_1", false);
                energy3.AnimationState.SetAnimation (0, "still_0", false);
            } else {
                energy1.AnimationState.SetAnimation (0, "still_1", false);
                energy2.AnimationState.SetAnimation (0, "still_1", false);
                energy3.AnimationState.SetAnimation (0, "still_1", false);
            }
        }

        priceLabel.text = BeachActivityConfig.Current.energyPrice.ToString ();

        Tracker.Instance.TrackBeachAttemptsPanel (QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId (LevelGroupType.BeachActivity), "0");
    }

    private int _lastSec = -1;

    void Update ()
    {
        // With no user model there is nothing to show or buy, so the popup closes itself.
        if (_userModel == null) {
            ClosePanel ();
            return;
        }

        if (_userModel.energyLeft == 0) {
            // Remaining seconds are the recovery period minus the time since recovery started;
            // e.g. energyRecoverSec 1800, lastRefreshTime 1000600 and energyRecoverStartTime
            // 1000000 give 1800 - 600 = 1200.
            int time = BeachActivityConfig.Current.energyRecoverSec - ((int)(_userModel.lastRefreshTime - _userModel.energyRecoverStartTime));
            // Negative values are skipped, and the label is only rewritten when the second
            // changes.
            if ((time >= 0) && _lastSec != time) {
                timeLabel.text = UserInfo.FormatUnlimitedTime (time);
                _lastSec = time;
            }
        } else {
            // hasEnergy is only switched on at show time, so an inactive hasEnergy while energy is
            // above zero means energy came back while the popup was open.
            if (!hasEnergy.activeSelf)
                PopupPanelManager.Current.HideBeachActivityBuyEnergyUI (this);
        }
    }

    public void Buy ()
    {
        // Does nothing unless energy is empty, so a repeated click after a refill is ignored.
        if (_userModel.energyLeft == 0) {
            UserModel userModel = QuabeRex.Singleton<GameManager>.Instance.User;

            int price = BeachActivityConfig.Current.energyPrice;
            // Not enough cash opens the diamond shop and closes this popup without changing
            // energy.
            if (price > userModel.Cash) {
                PopupPanelManager.Current.ShowDiamondShopBox (new DiamondShopBoxInfo (PaySourceVia.BeachActivityBuyEnergyBox, null, null), false);
                PopupPanelManager.Current.HideBeachActivityBuyEnergyUI (this);
            } else {
                userModel.ReduceCash (price, UseCashSourceType.BeachActivityEnergyBuy, "-1");
                _userModel.energyLeft = BeachActivityController.MAX_ENERGY_COUNT;

                // Energy is set before the coroutine starts because FlyEnergy loops energyLeft
                // times.
                StartCoroutine (FlyEnergy ());
                PopupPanelManager.Current.HideBeachActivityBuyEnergyUI (this);

                // Reports the refill amount and the period counted from one.
                Tracker.Instance.TrackBeachPartyGotEnergy (BeachActivityController.MAX_ENERGY_COUNT.ToString (), "1", (_userModel.period + 1).ToString ());
            }

            Tracker.Instance.TrackBeachAttemptsPanel (QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId (LevelGroupType.BeachActivity), "1");
        }
    }

    private IEnumerator FlyEnergy ()
    {
        // One fly per energy point, 0.1 seconds apart; with energyLeft 3 the flies start at 0, 0.1
        // and 0.2 seconds. The bound is reread on each iteration.
        for (int i = 0; i < _userModel.energyLeft; i++) {
            flyProp.Fly ();
            yield return new WaitForSeconds (0.1f);
        }
    }

    public void ClosePanel ()
    {
        // IsHiding blocks a second close, and its tracking event, while a hide is already under
        // way.
        if (!IsHiding ()) {
            Tracker.Instance.TrackBeachAttemptsPanel (QuabeRex.Singleton<ActivityManager>.Instance.GetNextLevelId (LevelGroupType.BeachActivity), "2");

            PopupPanelManager.Current.HideBeachActivityBuyEnergyUI (this);
        }
    }

    public override bool CanEscape ()
    {
        // When the base refuses escape the popup stays open; otherwise it closes through
        // ClosePanel.
        if (!base.CanEscape ())
            return false;

        ClosePanel ();
        return true;
    }
}
