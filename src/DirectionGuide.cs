/*
 * Every DIR_INTERVAL seconds, while running and while no line is still on screen, a particle line
 * starts from each head cell that has a generator. Each line travels in its head's direction at
 * one cell per delayInternal seconds and shakes the chain view, obstacle and element of each cell
 * it reaches. When a cell turns, sits in a teleporter, can be crossed, or lists affected next
 * heads, new lines are queued through a coroutine after a delay. Finished lines are returned to
 * the pool after four idle seconds, at most one per frame. CheatShowDirection separately draws
 * coloured arrows on every directed cell for eight seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// 展示Generator方向的组件
/// </summary>
public class DirectionGuide : MonoBehaviour
{
    /// <summary>
    /// 每条线的发光时间间隔
    /// </summary>
    public float delayInternal = 0.15f;

    /// <summary>
    /// Only gates the start of new rounds; lines already running keep moving while this is false.
    /// </summary>
    private bool _isRunning;

    float _timeCount;

    [SerializeField]
    private AnimationCurve _animCurveMove;




    /// <summary>
    /// A round counts as active while this set is non-empty, so a new round waits until every line
    /// of the last one has been removed.
    /// </summary>
    HashSet<EffectOneLine> _effectList = new HashSet<EffectOneLine>();

    bool isGuiding { get { return _effectList.Count > 0; } }

    /// <summary>
    /// One moving glow that follows a chain of cells from one start cell until the chain ends or
    /// changes course.
    /// </summary>
    class EffectOneLine
    {
        DirectionGuide guide;

        public GameObject effectObj;

        public CellModel head;
        //发出这条line的CellModel

        CellModel _curCellAffected;
        /// <summary>
        /// Both counters start at -1. The constructor's first ShowEffectOnCellViews call raises the
        /// cell count to 0, so the start cell is index 0, and the first Update sees one cell
        /// passed.
        /// </summary>
        int preIndexOnPath = -1;
        int allPathCellsCount = -1;

        /// <summary>
        /// Counts travel time while moving, then is reset to 0 at the end so that it measures idle
        /// time for removal.
        /// </summary>
        public float passedTime = 0;

        private CellModel curCell;

        public bool isOver = false;

        public EffectOneLine(CellModel head, DirectionGuide guide)
        {
            this.guide = guide;

            this.head = head;

            effectObj = AssetUtility.InstantiatePrefab("Effects/Particle/Fanner/GridFanEffect");
            effectObj.transform.SetParent(guide.transform);

            effectObj.transform.localScale = Vector3.one;
            // Grid column and row map directly to local x and y under the guide's transform.
            effectObj.transform.localPosition = new Vector3(head.col, head.row, 0);
            if (head.direction == Vector2.up)
            {
                effectObj.transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else if (head.direction == Vector2.left)
            {
                effectObj.transform.localEulerAngles = new Vector3(0, 0, 90);
            }
            else if (head.direction == Vector2.down)
            {
                effectObj.transform.localEulerAngles = new Vector3(0, 0, 180);
            }
            else if (head.direction == Vector2.right)
            {
                effectObj.transform.localEulerAngles = new Vector3(0, 0, 270);
            }

            ShowEffectOnCellViews(head);
        }

        public void Update()
        {
            // Time is added before the isOver check, so finished lines keep ageing toward the
            // removal threshold.
            passedTime += Time.deltaTime;

            if (isOver)
            {
                return;
            }

            // For example, with delayInternal 0.15 and passedTime 0.32, posFactor is 2.13 and the
            // current index is 2; if the previous index was 1, one more cell is shown this frame.
            float posFactor = passedTime / guide.delayInternal;

            int curIndexOnPath = ((int)posFactor);
            //上面的值随passedTime而增加
            int passedCellCount = curIndexOnPath - preIndexOnPath;
            //距离上次检测又通过了多少个cell
            preIndexOnPath = curIndexOnPath;


            // Each call moves curCell to the next cell, so the loop stops early when the chain
            // ends or a cell sets curCell to null.
            while (curCell != null && passedCellCount > 0)
            {
                passedCellCount--;
                ShowEffectOnCellViews(curCell.next);
            }

            // The line stops half a cell past the last cell it counted, for example at posFactor
            // 3.5 after three cells beyond the start cell. A null curCell stops the count from
            // growing, so the glow halts near where the chain broke.
            if (posFactor >= allPathCellsCount + 0.5)
            {
                posFactor = allPathCellsCount + 0.5f;
                isOver = true;
                passedTime = 0;
            }

            // The position is the start cell plus direction times progress, so the glow slides
            // along a straight line and is clamped at the end.
            effectObj.transform.localPosition = new Vector3(head.col, head.row, 0) + new Vector3(head.direction.x, head.direction.y, 0) * posFactor;
        }

        /// <summary>
        /// Sets curCell to the given cell, shakes what is on it, and decides whether this line goes
        /// on or hands the rest of the chain to a delayed new line.
        /// </summary>
        private void ShowEffectOnCellViews(CellModel cellModel)
        {
            curCell = cellModel;

            if (curCell == null)
            {
                return;
            }

            // Only non-null cells are counted, which sets how far the glow may travel.
            allPathCellsCount++;



            Vector2 cellDir = cellModel.direction;
            cellDir *= 1;

            ChainController cc = LevelController.Current.currGridView.chainController;

            if (cc != null)
            {
                ChainView chainView = cc.GetChainViewByPos(cellModel.pos, cellModel.pos);
                if (chainView != null)
                {
                    chainView.BlowShake(guide._animCurveMove, cellDir, cellModel.pos, true);
                }

            }


            if (cellModel.HasObstacle())
            {
                Obstacle obstacle = LevelController.Current.currGridView.GetObstacle(cellModel.obstacle);

                if (obstacle != null)
                {
                    obstacle.BlowShake(guide._animCurveMove, cellDir);
                }

                // Halving the direction after an obstacle makes the element under it shake half as
                // far.
                cellDir *= 0.5f;
            }

            Element element = LevelController.Current.currGridView.GetElement(cellModel.element);
            if (element != null)
            {
                element.BlowShake(guide._animCurveMove, cellDir);
            }




            // A change of direction ends this line, and a new line starts from the next cell after
            // two intervals, for example 0.3 seconds at the default 0.15.
            if (cellModel.direction != head.direction)
            {
                //转向了
                curCell = null;
                guide.DelayShowEffect(cellModel.next, guide.delayInternal * 2);
            }

            // These checks are independent, so a cell that matches more than one queues more than
            // one new line from the same next cell.
            if (cellModel.isInTeleporter)
            {
                curCell = null;
                guide.DelayShowEffect(cellModel.next, guide.delayInternal * 2);
            }

            // The wait grows with the cross count; for example a count of 2 at 0.15 waits 0.45
            // seconds.
            if (cellModel.CanBeCrossedCellsCount() > 0)
            {
                curCell = null;
                //传送带
                guide.DelayShowEffect(cellModel.next, guide.delayInternal * (cellModel.CanBeCrossedCellsCount() + 1));
            }

            // These extra lines are queued without stopping the current one.
            if (cellModel.affectedNextHeadCells!=null&&cellModel.affectedNextHeadCells.Count > 0)
            {
                foreach (var item in cellModel.affectedNextHeadCells)
                {
                    guide.DelayShowEffect(item, guide.delayInternal * 2);
                }
            }
        }

    }

    void Start()
    {
        _isRunning = true;
        // Starting one second short of the interval makes the first round appear about one second
        // after Start.
        _timeCount = GameConfig.DIR_INTERVAL - 1;
    }

    void Update()
    {
        foreach (var item in _effectList)
        {
            item.Update();
        }

        // Removing from the set during foreach would break the enumeration, so the loop stops
        // after one removal and the rest wait for later frames.
        foreach (var item in _effectList)
        {
            if(item.isOver && item.passedTime > 4 )
            {
                AssetUtility.PoolDestroy(item.effectObj,0f);
                _effectList.Remove(item);
                break;
            }
        }


        // Also skips the timer, so the next interval is counted only after the set is empty.
        if (isGuiding)
        {
            return;
        }

        if (!_isRunning)
        {
            return;
        }

        _timeCount += Time.deltaTime;

        if (_timeCount >= GameConfig.DIR_INTERVAL)
        {
            _timeCount = 0f;
            ShowFanEffects();
        }
    }

    public void Pause()
    {
        _isRunning = false;
    }

    public void Resume()
    {
        _isRunning = true;
    }

    /// <summary>
    /// Only heads with a generator start lines, and all of them start in the same round.
    /// </summary>
    private void ShowFanEffects()
    {
        List<CellModel> heads = LevelController.Current.level.currentGrid.heads;
        for (int i = 0, count = heads.Count; i < count; i++)
        {
            CellModel head = heads[i];
            if (head.HasGenerator())
            {
                DelayShowEffect(head, 0);
            }
        }
    }

    private void DelayShowEffect(CellModel cellModel, float delay)
    {
        StartCoroutine(DelayShowEffectCoroutine(cellModel, delay));
    }

    /// <summary>
    /// The first statement always yields, so a new line is never added while Update is looping over
    /// _effectList. Null or disabled cells are dropped after the wait.
    /// </summary>
    private IEnumerator DelayShowEffectCoroutine(CellModel cellModel, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (cellModel == null || cellModel.enable == false)
        {
            yield break;
        }

        EffectOneLine effOneLine = new EffectOneLine(cellModel, this);
        _effectList.Add(effOneLine);

    }

    /// <summary>
    /// Walks every cell in the active range, with both bounds inclusive, and adds an arrow for each
    /// cell that has a direction.
    /// </summary>
    public void CheatShowDirection()
    {
        GridModel gridModel = LevelController.Current.level.currentGrid;

        GridRange range = gridModel.activeRange;
        for (int i = range.minRow; i <= range.maxRow; i++)
        {
            for (int j = range.minCol; j <= range.maxCol; j++)
            {
                CellModel cell = gridModel.cells[i][j];
                if (cell == null || cell.direction == Vector2.zero)
                {
                    continue;
                }
                Vector2 dir = cell.direction;
                float zOfEuler = 0;
                float posOffsetX = 0;
                float posOffsetY = 0;
                // Up gives z = 180 and down gives z = 0; right gives 90 and left gives -90.
                if (dir == Vector2.up || dir == Vector2.down)
                {
                    posOffsetX = j;
                    posOffsetY = i;
                    zOfEuler = 90 + dir.y * 90;

                }
                else if (dir == Vector2.left || dir == Vector2.right)
                {
                    posOffsetX = j;
                    posOffsetY = i;
                    zOfEuler = dir.x * 90;
                }
                else
                {
                    MTDebug.LogError("Cell" + cell.pos + " has wrong direction:" + dir);
                }


                GameObject arrow = AssetUtility.InstantiatePrefab("Level/Grid/arrow_down");
                arrow.name = "cheatArrow_r" + i + "c" + j;
                arrow.RunActions(new MTDelayTime(8f), new MTDestroy(0f));

                Transform arrowTransform = arrow.transform;
                SpriteRenderer arrowRenderer = arrow.GetComponent<SpriteRenderer>();
                float r = 1f;
                float g = 1f;
                float b = 1f;
                // An enabled generator is (0.6, 1, 0), a disabled generator is red, a cell with a
                // raw direction is (0, 1, 1), and any other cell stays white.
                if (cell.HasGenerator())
                {
                    b = 0f;
                    if (cell.generatorEnable)
                    {
                        r = 0.6f;
                    }
                    else
                    {
                        r = 1f;
                        g = 0;
                    }

                }
                else if (cell.rawDirection != Vector2.zero)
                {
                    r = 0;
                }

                arrowRenderer.color = new Color(r, g, b);

                arrowTransform.localPosition = new Vector3(posOffsetX, posOffsetY, -10);
                arrowTransform.localEulerAngles = new Vector3(0, 0, zOfEuler);

                GridModel currentGridModel = LevelController.Current.level.currentGrid;
                // Head cells get a double x scale and tail cells a double y scale, so a cell that
                // is both is doubled on both axes.
                if (currentGridModel.heads.Contains(cell))
                {
                    arrowTransform.localScale = new Vector3(2, arrowTransform.localScale.y, arrowTransform.localScale.z);
                }

                if (currentGridModel.tails.Contains(cell))
                {
                    arrowTransform.localScale = new Vector3(arrowTransform.localScale.x, 2, arrowTransform.localScale.z);
                }

                transform.AddChild(arrow.transform);
            }
        }
    }
}
