/*
 * Keeps three maps from model objects to their views: elements, obstacles and collections. Init
 * must run first, because SyncViews does nothing without a model. Each SyncViews walks every cell
 * and records every model it finds. It makes or moves the view of each model, then RemoveGone
 * pools the views whose models were not seen. Chain obstacle views are also entered in
 * chainController by cell position and dropped from it when pooled. The foam corners and the red
 * carpet are refreshed last, once the item views are in place.
 */
using System.Collections.Generic;
using QuabeRex.Actions;
using UnityEngine;

/// <summary>
/// View of the board. Cell (row, col) sits at local (col, row); every kind of item has its own
/// layer (holder). SyncViews brings the views in line with the model after each step of a round:
/// views of new items are made, views of cleared items put away and moved pieces slide to their
/// cells. It also draws the foam corners around cotton candy and the red carpet's smooth edges.
/// </summary>
public class Grid : MonoBehaviour
{
    /// <summary>
    /// The obstacle and collection type names are appended to these prefixes. The same path serves
    /// both for making a view and as its pool key when it is put away.
    /// </summary>
    private const string OBSTACLE_PREFAB = "Level/Obstacles/";
    private const string COLLECTION_PREFAB = "Level/Collections/";
    /// <summary>
    /// Obstacles use a more negative z than elements (-0.2 against -0.1). Collections keep the
    /// plain ELEMENT_Z, while elements add the row step.
    /// </summary>
    private const float ELEMENT_Z = -0.1f;
    private const float OBSTACLE_Z = -0.2f;
    /// <summary>
    /// Added once per row by GetZOrder. Row 5 gives an element z of -0.1 + 0.005 = -0.095.
    /// </summary>
    private const float ROW_Z_STEP = 0.001f;

    public Finger toucher;

    public ChainController chainController = new ChainController();

    private GridModel _model;
    private Dictionary<GridHolderType, Transform> _holders = new Dictionary<GridHolderType, Transform>();
    /// <summary>
    /// The keys of these maps are what RemoveGone compares against the models found on the board.
    /// </summary>
    private Dictionary<ElementModel, Element> _elements = new Dictionary<ElementModel, Element>();
    private Dictionary<ObstacleModel, Obstacle> _obstacles = new Dictionary<ObstacleModel, Obstacle>();
    private Dictionary<CollectionModel, Collection> _collections = new Dictionary<CollectionModel, Collection>();
    private FoamCornerItemChecker _foam;
    private RedCarpetSmoothGrid _redCarpet;

    public GridModel model
    {
        get { return _model; }
    }

    /// <summary>
    /// If no Finger is assigned, one is added. The first SyncViews with time 0 puts every view
    /// straight onto its cell.
    /// </summary>
    public void Init(GridModel gridModel)
    {
        _model = gridModel;
        if (toucher == null)
        {
            toucher = gameObject.AddComponent<Finger>();
        }
        _foam = new FoamCornerItemChecker(gridModel);
        _redCarpet = new RedCarpetSmoothGrid();
        SyncViews(0f);
    }

    public Transform GetHolder(GridHolderType type)
    {
        Transform holder;
        // A holder is made the first time it is asked for, and again if its object was destroyed.
        // It is a child of the grid named after its type.
        if (!_holders.TryGetValue(type, out holder) || holder == null)
        {
            holder = new GameObject(type.ToString()).transform;
            holder.SetParent(transform, false);
            _holders[type] = holder;
        }
        return holder;
    }

    public Element GetElement(ElementModel element)
    {
        Element view;
        // Returns null for a null model, a model with no view, or a view whose object was
        // destroyed.
        if (element != null && _elements.TryGetValue(element, out view) && view != null)
        {
            return view;
        }
        return null;
    }

    public Obstacle GetObstacle(ObstacleModel obstacle)
    {
        Obstacle view;
        if (obstacle != null && _obstacles.TryGetValue(obstacle, out view) && view != null)
        {
            return view;
        }
        return null;
    }

    /// <summary>
    /// Takes in the view of an element made elsewhere.
    /// </summary>
    public void AddItem(Element element)
    {
        if (element == null || element.elementModel == null)
        {
            return;
        }
        element.transform.SetParent(GetHolder(GridHolderType.Element), false);
        // Any entry already held for the same model is replaced.
        _elements[element.elementModel] = element;
    }

    /// <summary>
    /// Shakes what the curtain over cell covers.
    /// </summary>
    public void ShakeCurtain(CellModel cell)
    {
        if (cell == null || !cell.HasCurtain)
        {
            return;
        }
        Element view = GetElement(cell.element);
        if (view != null)
        {
            // Moves right 0.1, left 0.2 and right 0.1 over 0.2 seconds in all, so the piece ends
            // where it began.
            view.RunActions(new MTMoveBy(0.05f, new Vector3(0.1f, 0f, 0f)), new MTMoveBy(0.1f, new Vector3(-0.2f, 0f, 0f)), new MTMoveBy(0.05f, new Vector3(0.1f, 0f, 0f)));
        }
    }

    /// <summary>
    /// Depth of items in the cell: higher rows lie a little further back.
    /// </summary>
    public float GetZOrder(int row, int col)
    {
        // Only the row counts; col is ignored. Row 3 gives 0.003.
        return row * ROW_Z_STEP;
    }

    public Vector3 GetCellWorldPosition(int row, int col)
    {
        // Cell (row 2, col 4) maps to local (4, 2, 0) and is then turned into a world position.
        return transform.TransformPoint(new Vector3(col, row, 0f));
    }

    /// <summary>
    /// Makes the views follow the model; moved pieces slide over moveTime.
    /// </summary>
    public void SyncViews(float moveTime)
    {
        if (_model == null)
        {
            return;
        }
        // These sets hold every model still on the board in this pass. Anything held in the maps
        // but missing here is put away.
        HashSet<ElementModel> elements = new HashSet<ElementModel>();
        HashSet<ObstacleModel> obstacles = new HashSet<ObstacleModel>();
        HashSet<CollectionModel> collections = new HashSet<CollectionModel>();
        HashSet<GridPosition> redCarpet = new HashSet<GridPosition>();
        for (int r = 0; r < _model.rowSpan; r++)
        {
            for (int c = 0; c < _model.colSpan; c++)
            {
                CellModel cell = _model.GetCell(r, c);
                if (cell == null)
                {
                    continue;
                }
                if (cell.element != null)
                {
                    elements.Add(cell.element);
                    SyncElement(cell, moveTime);
                }
                if (cell.obstacle != null)
                {
                    obstacles.Add(cell.obstacle);
                    SyncObstacle(cell);
                }
                if (cell.collection != null)
                {
                    collections.Add(cell.collection);
                    SyncCollection(cell, moveTime);
                }
                if (cell.addition != null && cell.addition.type == AdditionType.RedCarpet)
                {
                    redCarpet.Add(cell.pos);
                }
            }
        }
        // Runs only after the full walk, so a piece that moved to another cell is still in the set
        // and keeps its view.
        RemoveGone(_elements, elements, element => element.prefabPath);
        RemoveGone(_obstacles, obstacles, obstacle => OBSTACLE_PREFAB + obstacle.type);
        RemoveGone(_collections, collections, collection => COLLECTION_PREFAB + collection.type);
        // Refreshed after the obstacles are synced, on the obstacle layer.
        _foam.Refresh(GetHolder(GridHolderType.Obstacle));
        _redCarpet.Refresh(redCarpet);
    }

    private void SyncElement(CellModel cell, float moveTime)
    {
        Element view = GetElement(cell.element);
        // Cell (row 2, col 3) gets target (3, 2, -0.1 + 0.002 = -0.098).
        Vector3 target = new Vector3(cell.col, cell.row, ELEMENT_Z + GetZOrder(cell.row, cell.col));
        if (view == null)
        {
            view = AssetUtility.CreateElement(cell.element);
            if (view == null)
            {
                return;
            }
            AddItem(view);
            // A new piece dropped in by a generator comes from one cell above its cell.
            view.transform.localPosition = moveTime > 0f ? target + Vector3.up : target;
        }
        // Named by its cell, so a piece can be found by where it lies.
        view.gameObject.name = "Element_" + cell.row + "_" + cell.col;
        // A view already at its target returns here and keeps any action it is running.
        if (view.transform.localPosition == target)
        {
            return;
        }
        // Running actions are stopped first, so an older move does not compete with the new one.
        view.gameObject.StopAllActions();
        if (moveTime > 0f)
        {
            view.RunAction(new MTMoveTo(moveTime, target));
        }
        else
        {
            view.transform.localPosition = target;
        }
    }

    private void SyncObstacle(CellModel cell)
    {
        Obstacle view = GetObstacle(cell.obstacle);
        if (view == null)
        {
            // If the prefab is missing, nothing is registered and the next sync tries again.
            GameObject go = AssetUtility.InstantiatePrefab(OBSTACLE_PREFAB + cell.obstacle.type);
            if (go == null)
            {
                return;
            }
            view = go.GetComponent<Obstacle>();
            if (view == null)
            {
                // A prefab without an Obstacle component gets a ChainView for chain obstacles and
                // a plain Obstacle otherwise.
                view = cell.obstacle.type == ObstacleType.Chain ? go.AddComponent<ChainView>() : go.AddComponent<Obstacle>();
            }
            view.transform.SetParent(GetHolder(GridHolderType.Obstacle), false);
            view.transform.localPosition = new Vector3(cell.col, cell.row, OBSTACLE_Z);
            view.Init(cell.obstacle);
            _obstacles[cell.obstacle] = view;
            ChainView chain = view as ChainView;
            if (chain != null)
            {
                // Chain views are entered by position, and RemoveGone later drops them by the
                // obstacle's pos.
                chainController.Add(cell.pos, chain);
            }
        }
        // Runs on every sync, for new and existing views alike.
        view.UpdateView();
    }

    private void SyncCollection(CellModel cell, float moveTime)
    {
        Collection view;
        if (!_collections.TryGetValue(cell.collection, out view) || view == null)
        {
            GameObject go = AssetUtility.InstantiatePrefab(COLLECTION_PREFAB + cell.collection.type);
            if (go == null)
            {
                return;
            }
            view = go.GetComponent<Collection>();
            if (view == null)
            {
                view = go.AddComponent<Collection>();
            }
            // Collection views share the Element layer but take no row depth step.
            view.model = cell.collection;
            view.transform.SetParent(GetHolder(GridHolderType.Element), false);
            view.transform.localPosition = new Vector3(cell.col, cell.row, ELEMENT_Z);
            _collections[cell.collection] = view;
        }
        Vector3 target = new Vector3(cell.col, cell.row, ELEMENT_Z);
        // Unlike elements, a collection gets a new MoveTo on every sync with moveTime above 0,
        // even when it is already in place.
        if (moveTime > 0f)
        {
            view.RunAction(new MTMoveTo(moveTime, target));
        }
        else
        {
            view.transform.localPosition = target;
        }
    }

    /// <summary>
    /// Puts away the views whose models left the board, into the pool of their prefab.
    /// </summary>
    private void RemoveGone<TModel, TView>(Dictionary<TModel, TView> views, HashSet<TModel> alive, System.Func<TModel, string> prefabPath) where TView : Component
    {
        // The gone keys are collected first, because removing entries from a Dictionary while
        // enumerating it throws.
        List<TModel> gone = new List<TModel>();
        foreach (KeyValuePair<TModel, TView> pair in views)
        {
            if (!alive.Contains(pair.Key))
            {
                gone.Add(pair.Key);
            }
        }
        for (int i = 0; i < gone.Count; i++)
        {
            TView view = views[gone[i]];
            views.Remove(gone[i]);
            if (view != null)
            {
                // Only obstacle models can have a chainController entry, so other models skip this
                // step.
                ObstacleModel obstacle = gone[i] as ObstacleModel;
                if (obstacle != null)
                {
                    chainController.Remove(obstacle.pos);
                }
                view.gameObject.StopAllActions();
                // The pool key comes from the same path function that names the prefab, so the
                // view returns to the pool of its own kind.
                ObjectPool.PoolDestroy(view.gameObject, 0f, prefabPath(gone[i]));
            }
        }
    }
}
