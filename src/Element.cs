using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// View of a board element. It shows the element's colour as the skeleton's skin, sits at its
/// cell's place in the grid and can be drawn in another sorting layer while it flies (shuffle).
/// isGridMasked tells whether the grid's mask clips it. Touches on it go to the board's input.
/// </summary>
public class Element : ItemView, IPointerDownHandler, IDragHandler, IPointerUpHandler, IPointerClickHandler
{
    public const string BOMB_ANIM = "born";

    public bool isGridMasked = true;

    public ElementModel elementModel
    {
        get { return model as ElementModel; }
    }

    protected override void InitView()
    {
        ElementModel element = elementModel;
        if (_anim != null && element != null && element.color != ElementColor.None)
        {
            _anim.Skeleton.SetSkin(element.color.ToString());
        }
    }

    public void ShowBombAnim()
    {
        ShowAnim(BOMB_ANIM, false, 0f, true);
    }

    /// <summary>
    /// Back to the place of the element's cell in the grid.
    /// </summary>
    public void ResetPosition()
    {
        if (model != null)
        {
            transform.localPosition = new Vector3(model.col, model.row, transform.localPosition.z);
        }
    }

    public void SetSortingLayer(string layerName)
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sortingLayerName = layerName;
        }
    }

    public void SetSortingOrder(int order)
    {
        Renderer renderer = GetComponent<Renderer>();
        if (renderer != null)
        {
            renderer.sortingOrder = order;
        }
    }

    public void SetChildLayerAndOrder(string layerName, int order)
    {
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerName = layerName;
            renderers[i].sortingOrder = order;
        }
    }

    private CellModel Cell
    {
        get
        {
            LevelController controller = LevelController.Current;
            if (controller == null || controller.currGridView == null || model == null)
            {
                return null;
            }
            return controller.currGridView.model.GetCell(model.row, model.col);
        }
    }

    private Finger Toucher
    {
        get
        {
            LevelController controller = LevelController.Current;
            return controller != null && controller.currGridView != null ? controller.currGridView.toucher : null;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Finger toucher = Toucher;
        CellModel cell = Cell;
        if (toucher != null && cell != null)
        {
            toucher.OnCellDown(cell);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        Finger toucher = Toucher;
        if (toucher != null)
        {
            toucher.OnCellDrag(eventData.delta);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Finger toucher = Toucher;
        if (toucher != null)
        {
            toucher.OnCellUp();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Finger toucher = Toucher;
        if (toucher != null)
        {
            toucher.OnCellClick(Cell);
        }
    }
}
