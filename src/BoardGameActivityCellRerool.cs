/*
 * A board cell that, when the piece stops on it as the move's target, asks the main UI to roll
 * again.
 */
using UnityEngine;

/// <summary>
/// 再ロール。
/// </summary>
public class BoardGameActivityCellRerool : BoardGameActivityCellBase
{
    public override string CellType()
    {
        return "1_0";
    }

    public override void OnArrived(bool isTarget)
    {
        base.OnArrived(isTarget);
        
        if (isTarget)
        {
            BoardGameActivityMainUI.Current.Rerool();
        }
    }
}
