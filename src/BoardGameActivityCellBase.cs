using UnityEngine;

/// <summary>
/// A cell of the board game's track, a plain one as it is. The cheer piece stands on its stand
/// point; the cell knows which side of the board it lies on (the piece's walk animation depends on
/// it) and reacts when the piece passes over it or stops on it.
/// </summary>
public class BoardGameActivityCellBase : MonoBehaviour
{
    public BoardGameActivitySideType sideType;

    [Tooltip("棋子停留的位置")]
    public Transform standPoint;

    [Tooltip("棋子停下时显示的高亮")]
    public GameObject arrivedHighlight;

    /// <summary>
    /// The cell's kind, as the board's layout names it.
    /// </summary>
    public virtual string CellType()
    {
        return "0_0";
    }

    public Vector3 StandPosition
    {
        get { return standPoint != null ? standPoint.position : transform.position; }
    }

    /// <summary>
    /// The piece reached the cell; isTarget when the move stops here.
    /// </summary>
    public virtual void OnArrived(bool isTarget)
    {
        if (arrivedHighlight != null)
        {
            arrivedHighlight.SetActive(isTarget);
        }
    }

    /// <summary>
    /// The piece moves on from the cell.
    /// </summary>
    public virtual void OnLeft()
    {
        if (arrivedHighlight != null)
        {
            arrivedHighlight.SetActive(false);
        }
    }
}
