using QuabeRex;

/// <summary>
/// Offered in place of the start box while a bonus level waits: playing it opens the bonus level's
/// start box, closing leaves it. Either way the offer is used up.
/// </summary>
public class GameBonusBox : PopupPanel
{
    public void OnPlay()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        BonusDataManager.Instance.GameBonusBoxState = 0;
        PopupPanelManager.Current.HideGameBonusBoxUI(this, PopupPanelCloseType.OK);
        int bonusLevel = BonusDataManager.Instance.GetBonusLevel();
        if (bonusLevel >= 0)
        {
            PopupPanelManager.Current.ShowStartBox(bonusLevel, PopupPanelWayType.Normal, ShowStartBoxReason.otherReason);
        }
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        BonusDataManager.Instance.GameBonusBoxState = 0;
        PopupPanelManager.Current.HideGameBonusBoxUI(this, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
