using UnityEngine;

/// <summary>
/// A cell holding a grid of the board (a row of BoardGameActivityRandomGrid): when the piece stops
/// on it, the grid's award goes to the player and shows over the cell.
/// </summary>
public class BoardGameActivityCellAward : BoardGameActivityCellBase
{
    public string gridId;

    public override string CellType()
    {
        return "2_0";
    }

    public override void OnArrived(bool isTarget)
    {
        base.OnArrived(isTarget);

        BoardGameActivityRandomGridConfig grid = BoardGameActivityConfig.Current.GetGrid(gridId);
        if (isTarget && grid != null && grid.Award != null)
        {
            QuabeRex.Singleton<GameManager>.Instance.User.GetAward(grid.Award, TrackGotSource.BoardGameActivity);
            GameObject view = AssetUtility.InstantiatePrefab(BoardGameActivityController.SYSTEMITEM_AWARD_VIEW);
            if (view != null)
            {
                view.transform.SetParent(transform, false);
                view.GetComponent<SystemAwardItemView>().UpdateView(grid.Award);
            }
        }
    }
}
