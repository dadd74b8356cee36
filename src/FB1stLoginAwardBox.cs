/*
 * Claim panel for the first Facebook connection reward. Showing it resets the claim flag and shows
 * the diamond amount. Claiming, or escaping, grants the diamonds only if the user model still
 * allows it, saves, then hides the panel.
 */
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// Reward for the first Facebook connection: shows the diamonds and gives them on claim, once per
/// player.
/// </summary>
public class FB1stLoginAwardBox : PopupPanel
{
    public Text awardText;

    private bool _claimed;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _claimed = false;
        awardText.text = CommonConfig.facebookConnectBoxDiamondAward.ToString();
    }

    public void OnClaim()
    {
        if (IsShowingOrHiding() || _claimed)
        {
            return;
        }
        // The flag is set before granting, so a second tap while the panel hides cannot grant
        // twice.
        _claimed = true;
        UserModel user = Singleton<GameManager>.Instance.User;
        if (user.CouldReward1stConnGift())
        {
            user.MarkGot1stConnGift();
            user.AddCash(CommonConfig.facebookConnectBoxDiamondAward, TrackGotSource.none);
            if (UserInfo.Current != null)
            {
                UserInfo.Current.goldPropertyView.PlayArrivedAni();
            }
            Singleton<GameManager>.Instance.SaveData();
        }
        PopupPanelManager.Current.HideFB1stLoginAwardBox(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        // Escaping also claims, so closing the panel this way still gives the reward.
        OnClaim();
        return true;
    }
}
