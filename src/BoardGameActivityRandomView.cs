using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex.Actions;

/// <summary>
/// The dice of the board game: rolls once when shown, shows the number thrown, then closes and
/// hands the number to the main panel, which moves the piece. A cheat can fix the number.
/// </summary>
public class BoardGameActivityRandomView : PopupPanel
{
    public const int DICE_MIN = 1;
    public const int DICE_MAX = 6;
    private const float RESULT_SHOW_TIME = 1.0f;

    public SkeletonGraphic diceSpine;
    public Text resultLabel;

    private int _result;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _result = CheatPanel.gameBoardRoolNum > 0 ? CheatPanel.gameBoardRoolNum : MTRandom.GetRandomInt(DICE_MIN, DICE_MAX);
        resultLabel.gameObject.SetActive(false);
        float rollTime = SpineUtil.PlayAnim(diceSpine, "roll", false, 0f);
        gameObject.RunActions(new MTDelayTime(rollTime), new MTCallFunc(ShowResult), new MTDelayTime(RESULT_SHOW_TIME), new MTCallFunc(Finish));
    }

    private void ShowResult()
    {
        resultLabel.text = _result.ToString();
        resultLabel.gameObject.SetActive(true);
        SpineUtil.PlayAnim(diceSpine, "still" + _result, false, 0f);
    }

    private void Finish()
    {
        PopupPanelManager.Current.HideBoardGameActivityRandomView(this);
        if (BoardGameActivityMainUI.Current != null)
        {
            BoardGameActivityMainUI.Current.OnRolled(_result);
        }
    }

    public override bool CanEscape()
    {
        return false;
    }
}
