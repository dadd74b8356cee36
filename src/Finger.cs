using UnityEngine;

/// <summary>
/// Touch input of the board. Pressing an element and moving a finger's step toward a neighbour
/// swaps the two; a tap uses the selected prop on the cell, or sets off a bomb there.
/// </summary>
public class Finger : MonoBehaviour
{
    /// <summary>
    /// Screen distance a press must move to count as a swipe.
    /// </summary>
    public float swipeThreshold = 20f;

    private CellModel _touchCell;
    private Vector2 _dragDistance;
    private bool _swiped;

    public void CancelTouch()
    {
        _touchCell = null;
        _dragDistance = Vector2.zero;
    }

    public void OnCellDown(CellModel cell)
    {
        _swiped = false;
        _dragDistance = Vector2.zero;
        _touchCell = cell;
    }

    public void OnCellDrag(Vector2 delta)
    {
        if (_touchCell == null || _swiped)
        {
            return;
        }
        _dragDistance += delta;
        if (_dragDistance.magnitude < swipeThreshold)
        {
            return;
        }
        int dRow = 0;
        int dCol = 0;
        if (Mathf.Abs(_dragDistance.x) >= Mathf.Abs(_dragDistance.y))
        {
            dCol = _dragDistance.x > 0 ? 1 : -1;
        }
        else
        {
            dRow = _dragDistance.y > 0 ? 1 : -1;
        }
        CellModel from = _touchCell;
        _swiped = true;
        CancelTouch();
        LevelController controller = LevelController.Current;
        if (controller == null || !controller.IsOperatable(false))
        {
            return;
        }
        CellModel to = from.grid.GetActiveCellAt(from.row + dRow, from.col + dCol);
        if (to == null)
        {
            return;
        }
        controller.swapActiveCell = from;
        controller.swapPassiveCell = to;
        controller.DoSwap();
    }

    public void OnCellUp()
    {
        _touchCell = null;
    }

    /// <summary>
    /// A tap that was no swipe.
    /// </summary>
    public void OnCellClick(CellModel cell)
    {
        if (_swiped || cell == null)
        {
            return;
        }
        if (LevelBottomBar.Current != null && LevelBottomBar.Current.UsingProps(cell, cell.row, cell.col))
        {
            return;
        }
        LevelController controller = LevelController.Current;
        if (controller == null || !controller.IsOperatable(false))
        {
            return;
        }
        if (cell.HasElement() && cell.element.isBomb)
        {
            Engine.Instance.TriggerBombByClick(cell);
        }
    }
}
