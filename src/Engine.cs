/*
 * Drives the board model through coroutines run on the level controller. Swap, the bomb tap, props
 * and ShuffleBoard refuse to start while a round is running; otherwise they set the running flag
 * and hand a list of hit cells and found matches to Resolve. Resolve repeats Eliminate, Collapse
 * and CollectAtBottom, feeding each pass's new matches back in, and waits after each model change
 * so the grid view can animate it. Matches are found from runs and 2x2 blocks joined by a
 * union–find kept in dictionaries. Cleared items reach the level goals and the LevelLog through
 * CountTarget, and EndRound shuffles a stuck board before clearing the flag and raising
 * RoundEnded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// Rules of the level being played. A round starts with a swap, a bomb tap or a prop: the hit cells
/// are cleared (bombs in them go off and hit their range, blockers next to a match lose hp,
/// obstacles and additions lose a layer), bombs made by the matches are put in, elements fall and
/// generators refill, and new matches clear again until the board is still. Cleared items count for
/// the goals. When no swap is left the board is shuffled. The grid view follows the model after
/// every step.
/// </summary>
public class Engine
{
    /// <summary>
    /// Test that GetActiveCells uses to keep a cell; GetActiveCells treats a null filter as keeping
    /// every active cell.
    /// </summary>
    public delegate bool CellFilter(CellModel cell);

    /// <summary>
    /// Wait after each single Collapse step; Collapse moves an element at most one row per call, so
    /// a fall of three rows takes three steps, 0.45 s in all.
    /// </summary>
    private const float FALL_TIME = 0.15f;
    /// <summary>
    /// Delay handed with the second goal notice in CountTarget, after the first notice has already
    /// gone out at once.
    /// </summary>
    private const float TARGET_FLY_TIME = 0.8f;
    /// <summary>
    /// Most arrangements Shuffle tries; if none of them is free of matches with a swap left, the
    /// last arrangement tried stays on the board.
    /// </summary>
    private const int SHUFFLE_TRIES = 30;

    /// <summary>
    /// Set by every new Engine and nulled by Clear, so it points to the engine built last.
    /// </summary>
    public static Engine Instance { get; private set; }

    public readonly LevelModel level;
    /// <summary>
    /// Taken from level.currentGrid once, at construction; all queries and board changes below use
    /// this grid.
    /// </summary>
    public readonly GridModel grid;
    /// <summary>
    /// Per-round flags and counters: StartRound and JammingTime start it, EndRound and JammingTime
    /// end it, and the steps in between set its flags.
    /// </summary>
    public readonly RoundInfo round = new RoundInfo();

    private LevelLog _log;
    /// <summary>
    /// True from the start of an action until its end; Swap, TriggerBombByClick, UseProps and
    /// ShuffleBoard do nothing while it is set.
    /// </summary>
    private bool _isRoundRunning;

    /// <summary>
    /// Raised when a round has finished and the board is still.
    /// </summary>
    public event Action RoundEnded;

    public Engine(LevelModel level, LevelLog log)
    {
        this.level = level;
        grid = level.currentGrid;
        _log = log;
        Instance = this;
    }

    public static void Clear()
    {
        Instance = null;
    }

    public bool isRoundRunning
    {
        get { return _isRoundRunning; }
    }

    #region Queries

    public CellModel[] GetActiveCells(GridModel model, CellFilter filter)
    {
        List<CellModel> result = new List<CellModel>();
        // Walks the given model's active cells, which need not be this engine's grid.
        foreach (CellModel cell in model.ActiveCells())
        {
            if (filter == null || filter(cell))
            {
                result.Add(cell);
            }
        }
        return result.ToArray();
    }

    /// <summary>
    /// Every swap that does something, best first (see SwapablePair.weight).
    /// </summary>
    public List<SwapablePair> GetAllSwapablePairs(GridRange range)
    {
        List<SwapablePair> pairs = new List<SwapablePair>();
        // The range's bounds are inclusive on both ends.
        for (int r = range.minRow; r <= range.maxRow; r++)
        {
            for (int c = range.minCol; c <= range.maxCol; c++)
            {
                CellModel cell = grid.GetActiveCellAt(r, c);
                if (cell == null)
                {
                    continue;
                }
                // Only the right and lower neighbours are tried, so each adjacent pair is met
                // once; a neighbour outside the range is passed as null and AddPair skips it.
                AddPair(pairs, cell, range.Contains(r, c + 1) ? grid.GetActiveCellAt(r, c + 1) : null);
                AddPair(pairs, cell, range.Contains(r + 1, c) ? grid.GetActiveCellAt(r + 1, c) : null);
            }
        }
        // Highest weight first.
        pairs.Sort((a, b) => b.weight.CompareTo(a.weight));
        return pairs;
    }

    public SwapablePair GetRandomSwapablePairs(GridModel model, GridRange range)
    {
        List<SwapablePair> pairs = GetAllSwapablePairs(range);
        if (pairs.Count == 0)
        {
            return null;
        }
        // The int overload of Random.Range excludes its upper bound, so any index from 0 to
        // Count-1 can come out.
        return pairs[UnityEngine.Random.Range(0, pairs.Count)];
    }

    private void AddPair(List<SwapablePair> pairs, CellModel a, CellModel b)
    {
        if (b == null)
        {
            return;
        }
        SwapType type = SwapablePair.GetSwapType(a, b);
        if (type == SwapType.None)
        {
            return;
        }
        // Swaps involving bombs act without a match, so they are listed without the trial swap
        // below.
        if (type != SwapType.Normal)
        {
            pairs.Add(new SwapablePair(type, a, b));
            return;
        }
        // Trial swap: SwapElements is its own inverse, so the second call puts both elements, and
        // their row and col, back as they were.
        SwapElements(a, b);
        List<MatchInfo> matches = FindMatches(a, b);
        SwapElements(a, b);
        // After the trial swap a's element stood in b, so the match holding b is the one the moved
        // piece made; the match holding a is the one b's piece made.
        MatchInfo activeInfo = FindMatchOf(matches, b);
        MatchInfo passiveInfo = FindMatchOf(matches, a);
        if (activeInfo != null || passiveInfo != null)
        {
            pairs.Add(new SwapablePair(type, a, b, activeInfo, passiveInfo));
        }
    }

    private static MatchInfo FindMatchOf(List<MatchInfo> matches, CellModel cell)
    {
        for (int i = 0; i < matches.Count; i++)
        {
            if (matches[i].matchCells.Contains(cell))
            {
                return matches[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Lines of three or more same-coloured pieces and 2x2 blocks, grouped into matches. A line of
    /// five makes a colour bomb, crossing lines a square bomb, a line of four a striped bomb and a
    /// lone 2x2 block a cross bomb; the bomb goes to preferA or preferB when they are in the match.
    /// </summary>
    private List<MatchInfo> FindMatches(CellModel preferA, CellModel preferB)
    {
        // Union–find parents; a cell has no entry until it takes part in a run of three or a 2x2
        // block, so only those cells end up grouped.
        Dictionary<CellModel, CellModel> parent = new Dictionary<CellModel, CellModel>();
        // Length of the horizontal run a cell belongs to, set only for runs of three or more; vRun
        // does the same for columns.
        Dictionary<CellModel, int> hRun = new Dictionary<CellModel, int>();
        Dictionary<CellModel, int> vRun = new Dictionary<CellModel, int>();
        // Cells in at least one 2x2 block of one colour; a group touching one of them can become a
        // cross bomb.
        HashSet<CellModel> inSquare = new HashSet<CellModel>();

        for (int r = 0; r < grid.rowSpan; r++)
        {
            // Scans each row from column 0 to the right; the loop below scans each column upward
            // from row 0.
            ScanLine(r, 0, 0, 1, hRun, parent);
        }
        for (int c = 0; c < grid.colSpan; c++)
        {
            ScanLine(0, c, 1, 0, vRun, parent);
        }
        // Stops one short on both axes, as each block takes the cell at (r+1, c+1).
        for (int r = 0; r < grid.rowSpan - 1; r++)
        {
            for (int c = 0; c < grid.colSpan - 1; c++)
            {
                CellModel a = MatchableCell(r, c);
                CellModel b = MatchableCell(r, c + 1);
                CellModel d = MatchableCell(r + 1, c);
                CellModel e = MatchableCell(r + 1, c + 1);
                if (a == null || b == null || d == null || e == null)
                {
                    continue;
                }
                ElementColor color = a.element.color;
                if (b.element.color != color || d.element.color != color || e.element.color != color)
                {
                    continue;
                }
                CellModel[] block = { a, b, d, e };
                for (int i = 0; i < block.Length; i++)
                {
                    inSquare.Add(block[i]);
                    // Joins all four cells under a, so a block overlapping a run merges into the
                    // run's group.
                    Union(parent, a, block[i]);
                }
            }
        }

        Dictionary<CellModel, MatchInfo> groups = new Dictionary<CellModel, MatchInfo>();
        List<MatchInfo> result = new List<MatchInfo>();
        // The keys are copied first because Find can write to parent while the groups are being
        // built.
        foreach (CellModel cell in new List<CellModel>(parent.Keys))
        {
            CellModel root = Find(parent, cell);
            MatchInfo info;
            if (!groups.TryGetValue(root, out info))
            {
                info = new MatchInfo();
                groups.Add(root, info);
                result.Add(info);
            }
            info.matchCells.Add(cell);
        }

        for (int i = 0; i < result.Count; i++)
        {
            MatchInfo info = result[i];
            // The longest horizontal and vertical runs and whether any 2x2 block touch this group
            // decide the bomb below.
            int maxH = 0;
            int maxV = 0;
            bool square = false;
            for (int j = 0; j < info.matchCells.Count; j++)
            {
                CellModel cell = info.matchCells[j];
                int run;
                if (hRun.TryGetValue(cell, out run))
                {
                    maxH = Mathf.Max(maxH, run);
                }
                if (vRun.TryGetValue(cell, out run))
                {
                    maxV = Mathf.Max(maxV, run);
                }
                square |= inSquare.Contains(cell);
            }
            // Where the bomb goes: preferA if the group holds it, else preferB, else the group's
            // first cell.
            info.center = info.matchCells.Contains(preferA) ? preferA : (info.matchCells.Contains(preferB) ? preferB : info.matchCells[0]);
            BombType bomb = BombType.None;
            // Checked in this order, so a line of five wins over everything, and a line of four
            // crossed by a line of three (maxH 4, maxV 3) gives a square bomb, not a striped one;
            // a plain line of three with no block gives none.
            if (maxH >= 5 || maxV >= 5)
            {
                bomb = BombType.Color;
                info.matchType = MatchType.Horizontal;
            }
            else if (maxH >= 3 && maxV >= 3)
            {
                bomb = BombType.Square;
                info.matchType = MatchType.Vertical;
            }
            else if (maxH == 4)
            {
                bomb = BombType.Horizontal;
            }
            else if (maxV == 4)
            {
                bomb = BombType.Vertical;
            }
            else if (square)
            {
                // Reached only when no run is four or more and the runs do not cross, e.g. a lone
                // 2x2 block, or a 2x3 block whose rows each run three (maxH 3, maxV 2).
                bomb = BombType.Cross;
                info.matchType = MatchType.Foursquare;
            }
            if (bomb != BombType.None)
            {
                // The bomb model is only made here; Eliminate puts it into the centre cell once
                // that cell has been cleared.
                info.complex = new ElementModel(ElementType.Bomb, (int)bomb, ElementColor.None, 1, 1, 1, ElementColor.None, info.center.row, info.center.col, Direction.None);
            }
        }
        return result;
    }

    private CellModel MatchableCell(int row, int col)
    {
        CellModel cell = grid.GetActiveCellAt(row, col);
        // Empty, locked and non-matchable cells all break a run, as MatchableCell returns null for
        // them.
        if (cell == null || !cell.HasElement() || cell.isLocked || !cell.element.isMatchable)
        {
            return null;
        }
        return cell;
    }

    private void ScanLine(int row, int col, int dRow, int dCol, Dictionary<CellModel, int> runs, Dictionary<CellModel, CellModel> parent)
    {
        List<CellModel> run = new List<CellModel>();
        // dRow and dCol are 0 or 1, so the walk ends at the top or right edge of the grid.
        while (row < grid.rowSpan && col < grid.colSpan)
        {
            CellModel cell = MatchableCell(row, col);
            // A piece of the run's colour extends it; anything else closes the run and may start a
            // new one. Example: Red Red Red Blue closes a run of three at Blue, then starts a run
            // with Blue.
            if (cell != null && run.Count > 0 && run[0].element.color == cell.element.color)
            {
                run.Add(cell);
            }
            else
            {
                CloseRun(run, runs, parent);
                run.Clear();
                if (cell != null)
                {
                    run.Add(cell);
                }
            }
            row += dRow;
            col += dCol;
        }
        // Closes the run that reached the grid's edge.
        CloseRun(run, runs, parent);
    }

    private static void CloseRun(List<CellModel> run, Dictionary<CellModel, int> runs, Dictionary<CellModel, CellModel> parent)
    {
        // Runs of one or two make no match and leave no trace.
        if (run.Count < 3)
        {
            return;
        }
        for (int i = 0; i < run.Count; i++)
        {
            // Every cell of the run records the whole run's length, so any cell of a group can
            // report it.
            runs[run[i]] = run.Count;
            Union(parent, run[0], run[i]);
        }
    }

    private static CellModel Find(Dictionary<CellModel, CellModel> parent, CellModel cell)
    {
        CellModel p;
        if (!parent.TryGetValue(cell, out p))
        {
            // A cell seen for the first time becomes its own root.
            parent[cell] = cell;
            return cell;
        }
        if (p == cell)
        {
            return cell;
        }
        CellModel root = Find(parent, p);
        // Path compression: the cell now points straight at its root, so later lookups are short.
        parent[cell] = root;
        return root;
    }

    private static void Union(Dictionary<CellModel, CellModel> parent, CellModel a, CellModel b)
    {
        CellModel ra = Find(parent, a);
        CellModel rb = Find(parent, b);
        if (ra != rb)
        {
            // The root of b's tree is hung under a's root.
            parent[rb] = ra;
        }
    }

    #endregion

    #region Actions

    /// <summary>
    /// Plays the swap of two neighbouring cells; a plain swap that makes no match is undone and
    /// costs nothing.
    /// </summary>
    public IEnumerator Swap(CellModel active, CellModel passive)
    {
        // Cells must share a side; a busy board or a diagonal pair does nothing.
        if (_isRoundRunning || active == null || passive == null || !IsNeighbour(active, passive))
        {
            yield break;
        }
        SwapType type = SwapablePair.GetSwapType(active, passive);
        if (type == SwapType.None)
        {
            yield break;
        }
        // Set before the swap animation so no other action starts while it plays.
        _isRoundRunning = true;
        SwapElements(active, passive);
        yield return SyncViews(GameConfig.SWAP_TIME);

        if (type == SwapType.Normal)
        {
            // The piece the player moved now sits in passive, so a bomb made by its match goes
            // there.
            List<MatchInfo> matches = FindMatches(passive, active);
            if (matches.Count == 0)
            {
                // A plain swap with no match is swapped back: failedOperation grows, but no move
                // is spent, round is not started and RoundEnded is not raised.
                SwapElements(active, passive);
                yield return SyncViews(GameConfig.SWAP_TIME);
                _log.failedOperation++;
                _isRoundRunning = false;
                yield break;
            }
            // Costs one move.
            StartRound(true);
            _log.SwapCount++;
            round.isSwapDoneThisRound = true;
            yield return Resolve(new List<CellModel>(), matches);
        }
        else
        {
            StartRound(true);
            _log.SwapCount++;
            round.isSwapDoneThisRound = true;
            // Bomb swaps skip the match test; SwapHits turns the pair into the first list of hits.
            yield return Resolve(SwapHits(type, active, passive), new List<MatchInfo>());
        }
        yield return EndRound();
    }

    /// <summary>
    /// Tapping a bomb sets it off; it costs a move.
    /// </summary>
    public void TriggerBombByClick(CellModel cell)
    {
        // Only an unlocked bomb is tapped.
        if (_isRoundRunning || cell == null || !cell.HasElement() || !cell.element.isBomb || cell.isLocked || LevelController.Current == null)
        {
            return;
        }
        LevelController.Current.StartCoroutine(TriggerBombRound(cell));
    }

    private IEnumerator TriggerBombRound(CellModel cell)
    {
        _isRoundRunning = true;
        StartRound(true);
        _log.TriggerBombCount++;
        List<CellModel> hits = new List<CellModel>();
        // A tapped colour bomb takes its range from the grid and is removed itself before Resolve,
        // so HitCell treats its cell as empty; other bombs are hit in their cell and HitCell reads
        // their range.
        if (cell.element.isColorBomb)
        {
            hits.AddRange(grid.GetBombRangeCells(cell, cell.element));
            RemoveElement(cell, true);
        }
        else
        {
            hits.Add(cell);
        }
        yield return Resolve(hits, new List<MatchInfo>());
        yield return EndRound();
    }

    /// <summary>
    /// Uses a prop at (row, col): the spoon hits one cell, the cross clears its row and column,
    /// the colour bomb clears every piece of the cell's colour. Props cost no move. False when the
    /// board is busy or the prop does nothing there.
    /// </summary>
    public bool UseProps(PropsType type, CellModel cell, int row, int col)
    {
        if (_isRoundRunning || LevelController.Current == null)
        {
            return false;
        }
        List<CellModel> hits = new List<CellModel>();
        switch (type)
        {
            case PropsType.Spoon:
                if (cell != null)
                {
                    hits.Add(cell);
                }
                break;
            case PropsType.Cross:
                // Row line plus column line; their shared cell appears twice, and Eliminate hits
                // it only once.
                grid.AddLine(hits, row, -1);
                grid.AddLine(hits, -1, col);
                break;
            case PropsType.ColorBomb:
                if (cell != null && cell.HasElement())
                {
                    // A piece without a plain colour, such as a bomb or a blocker, uses the most
                    // common colour on the board instead.
                    ElementColor color = cell.element.isMatchable ? cell.element.color : grid.GetMostCommonColor();
                    foreach (CellModel other in grid.ActiveCells())
                    {
                        if (other.HasElement() && other.element.isMatchable && other.element.color == color)
                        {
                            hits.Add(other);
                        }
                    }
                    // The chosen cell is hit even when its element is not of the colour taken.
                    if (!hits.Contains(cell))
                    {
                        hits.Add(cell);
                    }
                }
                break;
        }
        // Nothing to hit: the prop is neither logged nor used up here.
        if (hits.Count == 0)
        {
            return false;
        }
        _log.AddPropUsed(type);
        LevelController.Current.StartCoroutine(PropRound(hits));
        return true;
    }

    private IEnumerator PropRound(List<CellModel> hits)
    {
        _isRoundRunning = true;
        // Props spend no move.
        StartRound(false);
        round.isUsedPropThisRound = true;
        yield return Resolve(hits, new List<MatchInfo>());
        yield return EndRound();
    }

    /// <summary>
    /// Puts created in the cell of old, e.g. a bomb made by a start prop.
    /// </summary>
    public void ReplaceElement(ElementModel old, ElementModel created)
    {
        // The cell is found from old's row and col, so those must match the cell old stands in.
        CellModel cell = grid.GetCell(old.row, old.col);
        if (cell == null)
        {
            return;
        }
        // The new element takes the cell's coordinates, whatever row and col it was created with.
        created.row = cell.row;
        created.col = cell.col;
        created.UpdateName();
        cell.element = created;
        if (created.isBomb)
        {
            _log.bombCreated++;
            _log.AddOneBombForEventC();
        }
        if (LevelController.Current != null && LevelController.Current.currGridView != null)
        {
            // Synced at once with no animation time.
            LevelController.Current.currGridView.SyncViews(0f);
        }
    }

    /// <summary>
    /// Bonus time after a won level: every move left turns a random plain piece into a striped
    /// bomb that goes off at once; onBomb runs for each of them.
    /// </summary>
    public IEnumerator JammingTime(Action onBomb)
    {
        // Runs without StartRound or EndRound: no shuffle and no RoundEnded follow, and the flag
        // is cleared only when the loop ends.
        _isRoundRunning = true;
        while (level.moves > 0)
        {
            List<CellModel> candidates = new List<CellModel>();
            foreach (CellModel cell in grid.ActiveCells())
            {
                if (cell.HasElement() && cell.element.isMatchable && !cell.isLocked)
                {
                    candidates.Add(cell);
                }
            }
            if (candidates.Count == 0)
            {
                // Ends early when no unlocked plain piece is left, even with moves remaining.
                break;
            }
            round.Start();
            // Each bomb spends one of the moves left.
            level.moves--;
            EventManager.ExecuteEvent<int>(LevelTopBar.LEVEL_MOVES_VIEW_UPDATE_INSTANT, level.moves);
            round.jammingTimeAutoBombTimes++;
            CellModel target = candidates[UnityEngine.Random.Range(0, candidates.Count)];
            // Random.Range(0, 2) gives 0 or 1, so each orientation is equally likely.
            BombType bombType = UnityEngine.Random.Range(0, 2) == 0 ? BombType.Horizontal : BombType.Vertical;
            ReplaceElement(target.element, new ElementModel(ElementType.Bomb, (int)bombType, ElementColor.None, 1, 1, 1, ElementColor.None, target.row, target.col, Direction.None));
            if (onBomb != null)
            {
                onBomb();
            }
            // Hitting the new bomb's cell sets it off, and the cascade runs fully before the next
            // move is spent.
            yield return Resolve(new List<CellModel> { target }, new List<MatchInfo>());
            round.End();
        }
        _isRoundRunning = false;
    }

    /// <summary>
    /// Shuffles the board now, as when no swap is left.
    /// </summary>
    public IEnumerator ShuffleBoard()
    {
        if (_isRoundRunning)
        {
            yield break;
        }
        _isRoundRunning = true;
        // Shuffle changes the model at once; ShuffleCmd then plays the pieces' flight to their new
        // cells.
        List<CellModel> shuffled = Shuffle();
        if (shuffled.Count > 0)
        {
            _log.shuffleCount++;
            ShuffleCmd cmd = new ShuffleCmd(shuffled);
            cmd.Start();
            // Waits frame by frame until the command reports done, then snaps the views to the
            // model.
            while (!cmd.isDone)
            {
                yield return null;
            }
            LevelController.Current.currGridView.SyncViews(0f);
        }
        _isRoundRunning = false;
    }

    /// <summary>
    /// Lets new elements fall into the empty cells before play starts.
    /// </summary>
    public void FillBoard()
    {
        // Repeats single collapse steps until nothing falls and no generator drops anything more.
        while (Collapse())
        {
        }
        List<CellModel> pieces = new List<CellModel>(GetActiveCells(grid, cell => cell.HasElement() && cell.element.isMatchable));
        // Picks up to initialInspirationElemCount distinct pieces; each pick is taken out of the
        // list, and the loop stops when the list runs out.
        for (int i = TimeLimitedDecorActivityCommonConf.Instance.initialInspirationElemCount; i > 0 && pieces.Count > 0; i--)
        {
            CellModel cell = pieces[UnityEngine.Random.Range(0, pieces.Count)];
            pieces.Remove(cell);
            MarkInspiration(cell, 1f);
        }
    }

    /// <summary>
    /// While the time-limited decor event counts the level, the piece in the cell carries
    /// inspiration with the given chance.
    /// </summary>
    private void MarkInspiration(CellModel cell, float chance)
    {
        // Drawn first; the piece is marked only when the draw is below chance and the activity
        // manager accepts the current level for the event.
        if (UnityEngine.Random.Range(0f, 1f) < chance && ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.TimeLimitedDecor, Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            cell.element.inspiration = true;
        }
    }

    #endregion

    #region Round

    private void StartRound(bool costMove)
    {
        round.Start();
        if (costMove)
        {
            // Moves never go below 0, and the top bar is told of the new count at once.
            level.moves = Mathf.Max(0, level.moves - 1);
            EventManager.ExecuteEvent<int>(LevelTopBar.LEVEL_MOVES_VIEW_UPDATE_INSTANT, level.moves);
        }
    }

    private IEnumerator EndRound()
    {
        round.End();
        // A shuffle is tried only when the level is not complete, moves remain and no swap
        // anywhere in the active range does anything.
        if (!level.isComplete && level.moves > 0 && GetAllSwapablePairs(grid.activeRange).Count == 0)
        {
            List<CellModel> shuffled = Shuffle();
            if (shuffled.Count > 0)
            {
                _log.shuffleCount++;
                ShuffleCmd cmd = new ShuffleCmd(shuffled);
                cmd.Start();
                while (!cmd.isDone)
                {
                    yield return null;
                }
                LevelController.Current.currGridView.SyncViews(0f);
            }
        }
        // Cleared before RoundEnded is raised, so its handlers can start the next action.
        _isRoundRunning = false;
        if (RoundEnded != null)
        {
            RoundEnded();
        }
    }

    private IEnumerator Resolve(List<CellModel> hits, List<MatchInfo> matches)
    {
        // Each pass clears what it was given, lets everything fall, collects at the bottom, then
        // looks for new matches; it stops when a pass leaves no match.
        while (hits.Count > 0 || matches.Count > 0)
        {
            Eliminate(hits, matches);
            yield return SyncViews(GameConfig.ELIMINATE_TIME);
            // One wait of FALL_TIME per one-row step, so the view shows each row of the fall.
            while (Collapse())
            {
                yield return SyncViews(FALL_TIME);
            }
            CollectAtBottom();
            hits = new List<CellModel>();
            // No preferred cell after a fall, so a bomb made by a cascade goes to the first cell
            // of its match.
            matches = FindMatches(null, null);
        }
    }

    private IEnumerator SyncViews(float time)
    {
        Grid view = LevelController.Current != null ? LevelController.Current.currGridView : null;
        if (view != null)
        {
            view.SyncViews(time);
        }
        // With time 0 the view is synced and nothing is waited for.
        if (time > 0f)
        {
            yield return new WaitForSeconds(time);
        }
    }

    #endregion

    #region Board changes

    private static bool IsNeighbour(CellModel a, CellModel b)
    {
        // Manhattan distance 1: (2,3) and (2,4) give 1; the diagonal (2,3) and (3,4) give 2.
        return Mathf.Abs(a.row - b.row) + Mathf.Abs(a.col - b.col) == 1;
    }

    private static void SwapElements(CellModel a, CellModel b)
    {
        ElementModel element = a.element;
        a.element = b.element;
        b.element = element;
        // Both moved elements take their new cell's row and col.
        PlaceElement(a);
        PlaceElement(b);
    }

    private static void PlaceElement(CellModel cell)
    {
        // An empty cell is left as it is.
        if (cell.element != null)
        {
            cell.element.row = cell.row;
            cell.element.col = cell.col;
            cell.element.UpdateName();
        }
    }

    /// <summary>
    /// The cells a swap involving a bomb hits. Both bombs of a pair are used up by the swap.
    /// </summary>
    private List<CellModel> SwapHits(SwapType type, CellModel active, CellModel passive)
    {
        List<CellModel> hits = new List<CellModel>();
        // Area combos below are centred on the passive cell.
        CellModel at = passive;
        switch (type)
        {
            case SwapType.Striped_Normal:
            case SwapType.Cross_Normal:
            case SwapType.Square_Normal:
                // A bomb with a plain piece: only the bomb's cell is hit, and HitCell then sets
                // the bomb off.
                hits.Add(active.element.isBomb ? active : passive);
                return hits;
            case SwapType.Color:
                {
                    CellModel bombCell = active.element.isColorBomb ? active : passive;
                    CellModel otherCell = bombCell == active ? passive : active;
                    // The colour is read from the other element before the colour bomb is removed.
                    ElementColor color = otherCell.element.color;
                    RemoveElement(bombCell, true);
                    AddColorCells(hits, color);
                    return hits;
                }
            case SwapType.Color_Color:
                RemoveElement(active, true);
                RemoveElement(passive, true);
                // Every active cell is hit.
                hits.AddRange(grid.ActiveCells());
                return hits;
            case SwapType.Color_Striped:
            case SwapType.Color_Square:
            case SwapType.Color_Cross:
                {
                    // The cell that is not the colour bomb; its subType picks which bomb the
                    // pieces turn into.
                    CellModel bombCell = active.element.isColorBomb ? passive : active;
                    int subType = bombCell.element.subType;
                    // The colour is chosen before either bomb is removed.
                    ElementColor color = grid.GetMostCommonColor();
                    RemoveElement(active, true);
                    RemoveElement(passive, true);
                    foreach (CellModel cell in grid.ActiveCells())
                    {
                        if (cell.HasElement() && cell.element.isMatchable && cell.element.color == color)
                        {
                            // Each piece of that colour becomes a bomb of the swapped bomb's kind
                            // and is hit, so all of them go off in the same Eliminate.
                            ReplaceElement(cell.element, new ElementModel(ElementType.Bomb, subType, ElementColor.None, 1, 1, 1, ElementColor.None, cell.row, cell.col, Direction.None));
                            hits.Add(cell);
                        }
                    }
                    return hits;
                }
        }

        // Reached only by pairs of non-colour bombs: both are used up before their combined area
        // is hit.
        RemoveElement(active, true);
        RemoveElement(passive, true);
        switch (type)
        {
            case SwapType.Striped_Striped:
            case SwapType.Cross_Striped:
                // One full row and one full column through the passive cell.
                grid.AddLine(hits, at.row, -1);
                grid.AddLine(hits, -1, at.col);
                break;
            case SwapType.Cross_Cross:
            case SwapType.Cross_Square:
            case SwapType.Square_Striped:
                // Three rows and three columns centred on the passive cell, i = -1, 0 and 1.
                for (int i = -1; i <= 1; i++)
                {
                    grid.AddLine(hits, at.row + i, -1);
                    grid.AddLine(hits, -1, at.col + i);
                }
                break;
            case SwapType.Square_Square:
                // A block around the passive cell, as AddBlock reads the size 2.
                grid.AddBlock(hits, at.row, at.col, 2);
                break;
        }
        return hits;
    }

    private void AddColorCells(List<CellModel> hits, ElementColor color)
    {
        foreach (CellModel cell in grid.ActiveCells())
        {
            // Cells already listed are not added again.
            if (cell.HasElement() && cell.element.isMatchable && cell.element.color == color && !hits.Contains(cell))
            {
                hits.Add(cell);
            }
        }
    }

    /// <summary>
    /// Clears the hit and matched cells; bombs among them go off and their range joins the hits.
    /// Blockers next to a match take one hit each. Bombs made by the matches are put in last.
    /// </summary>
    private void Eliminate(List<CellModel> hits, List<MatchInfo> matches)
    {
        Queue<CellModel> queue = new Queue<CellModel>();
        HashSet<CellModel> queued = new HashSet<CellModel>();
        HashSet<CellModel> matched = new HashSet<CellModel>();
        // hits first, then matched cells, each queued once thanks to queued.
        for (int i = 0; i < hits.Count; i++)
        {
            if (queued.Add(hits[i]))
            {
                queue.Enqueue(hits[i]);
            }
        }
        for (int i = 0; i < matches.Count; i++)
        {
            for (int j = 0; j < matches[i].matchCells.Count; j++)
            {
                CellModel cell = matches[i].matchCells[j];
                matched.Add(cell);
                if (queued.Add(cell))
                {
                    queue.Enqueue(cell);
                }
            }
        }
        // Counts every cell dequeued and hit this pass, whether or not its element was removed.
        int eliminated = 0;
        foreach (CellModel cell in matched)
        {
            foreach (CellModel neighbour in Neighbours(cell))
            {
                // Blockers next to a match take one hit, once per pass even when they touch
                // several matched cells; a blocker under an obstacle is not hit.
                if (!queued.Contains(neighbour) && neighbour.HasElement() && neighbour.element.combo == ElementModel.COMBO_LOCKED && !neighbour.HasObstacle())
                {
                    queued.Add(neighbour);
                    queue.Enqueue(neighbour);
                }
            }
        }

        // Breadth-first: a bomb's range joins the queue, so chains of bombs go off in the same
        // pass, and no cell is hit twice in one pass.
        while (queue.Count > 0)
        {
            CellModel cell = queue.Dequeue();
            List<CellModel> range = HitCell(cell);
            if (range != null)
            {
                round.isAnyBombExploded = true;
                for (int i = 0; i < range.Count; i++)
                {
                    if (queued.Add(range[i]))
                    {
                        queue.Enqueue(range[i]);
                    }
                }
            }
            eliminated++;
        }

        for (int i = 0; i < matches.Count; i++)
        {
            MatchInfo info = matches[i];
            // A bomb is put in only when the centre ended empty; if something still stands there,
            // no bomb is made.
            if (info.complex != null && info.center != null && !info.center.HasElement())
            {
                info.center.element = info.complex;
                PlaceElement(info.center);
                _log.bombCreated++;
                _log.AddOneBombForEventC();
            }
        }
        // The pass index picks a log slot, capped at the last: with five slots the seventh pass of
        // a round (collapseTimes 6) counts in slot 4.
        int bucket = Mathf.Clamp(round.collapseTimes, 0, _log.continuousElim.Length - 1);
        _log.continuousElim[bucket] += eliminated > 0 ? 1 : 0;
        round.collapseTimes++;
    }

    /// <summary>
    /// One hit on a cell: the obstacle over it takes it first, then the element (a blocker loses
    /// one hp, anything else is cleared), and a cleared element takes a layer off the addition.
    /// Returns the range of a bomb that went off here, else null.
    /// </summary>
    private List<CellModel> HitCell(CellModel cell)
    {
        // An obstacle takes the whole hit: it loses one hp and the element and addition beneath it
        // stay untouched.
        if (cell.obstacle != null)
        {
            cell.obstacle.hp--;
            if (cell.obstacle.hp <= 0)
            {
                ObstacleType type = cell.obstacle.type;
                cell.obstacle = null;
                CountTarget(ItemType.Obstacle, (int)type, cell);
            }
            return null;
        }
        List<CellModel> range = null;
        bool cleared = false;
        if (cell.element != null)
        {
            ElementModel element = cell.element;
            // Blockers lose one hp per hit unless isInvincible holds, and are removed only at 0;
            // hp 3 needs three hits, in three passes or three sources.
            if (element.combo == ElementModel.COMBO_LOCKED)
            {
                if (!element.isInvincible)
                {
                    element.hp--;
                    if (element.hp <= 0)
                    {
                        RemoveElement(cell, true);
                        cleared = true;
                    }
                }
            }
            else
            {
                if (element.isBomb)
                {
                    // The bomb's range is read before the element is removed.
                    range = grid.GetBombRangeCells(cell, element);
                }
                RemoveElement(cell, true);
                cleared = true;
            }
        }
        else
        {
            // An empty cell counts as cleared, so its addition still loses a layer.
            cleared = true;
        }
        // The addition loses a layer only when the element above it is gone; a blocker that
        // survived the hit shields it.
        if (cleared && cell.addition != null)
        {
            cell.addition.hp--;
            if (cell.addition.hp <= 0)
            {
                AdditionType type = cell.addition.type;
                cell.addition = null;
                CountTarget(ItemType.Addition, (int)type, cell);
            }
        }
        return range;
    }

    private void RemoveElement(CellModel cell, bool countTarget)
    {
        ElementModel element = cell.element;
        if (element == null)
        {
            return;
        }
        cell.element = null;
        // Each removal is logged for red pieces and inspiration before it counts for the goals.
        if (countTarget)
        {
            if (element.color == ElementColor.Red)
            {
                _log.AddRedElementElimCount();
            }
            if (element.inspiration)
            {
                _log.GotOneInInspiration();
            }
            CountTarget(ItemType.Element, (int)element.type, cell);
        }
    }

    /// <summary>
    /// Moves every element one cell down where the cell below is empty and refills the heads; true
    /// when anything moved or was dropped in.
    /// </summary>
    private bool Collapse()
    {
        bool changed = false;
        // Rows go upward, so a gap left at row r+1 by a move in this pass is filled from r+2 later
        // in the same pass; each element still falls at most one row per call.
        for (int r = 0; r < grid.rowSpan; r++)
        {
            for (int c = 0; c < grid.colSpan; c++)
            {
                CellModel cell = grid.GetCell(r, c);
                if (cell == null || !cell.enable || cell.isLocked || cell.HasElement() || cell.collection != null)
                {
                    continue;
                }
                CellModel above = grid.GetCell(r + 1, c);
                // Only the cell directly above whose next is this cell can feed it; a locked or
                // disabled cell above feeds nothing.
                if (above == null || above.next != cell || !above.enable || above.isLocked)
                {
                    continue;
                }
                // Blockers are not movable and stay put, holding up the column above them.
                if (above.HasElement() && above.element.isMovable)
                {
                    cell.element = above.element;
                    above.element = null;
                    PlaceElement(cell);
                    changed = true;
                }
                else if (above.collection != null)
                {
                    // A collectable falls the same way when the cell above has no movable element.
                    cell.collection = above.collection;
                    above.collection = null;
                    cell.collection.row = cell.row;
                    cell.collection.col = cell.col;
                    changed = true;
                }
            }
        }
        // Generators drop after the falls; every dropped piece may carry inspiration, and any drop
        // counts as a change so Collapse is called again.
        foreach (CellModel dropped in level.ItemGeneratorManager.Generate())
        {
            MarkInspiration(dropped, TimeLimitedDecorActivityCommonConf.Instance.inspirationDropProbability);
            changed = true;
        }
        return changed;
    }

    /// <summary>
    /// Collectables that reached the bottom of their column are collected.
    /// </summary>
    private void CollectAtBottom()
    {
        // Tails are the cells at the bottom of their columns.
        for (int i = 0; i < grid.tails.Count; i++)
        {
            CellModel cell = grid.tails[i];
            if (cell.collection != null)
            {
                CollectionModel collection = cell.collection;
                cell.collection = null;
                // Taken off the grid's list as well as the cell, then counted for the goals.
                grid.collections.Remove(collection);
                CountTarget(ItemType.Collection, (int)collection.type, cell);
            }
        }
    }

    /// <summary>
    /// Moves the plain pieces around at random until a swap exists and no match is on the board;
    /// returns the cells whose pieces moved.
    /// </summary>
    private List<CellModel> Shuffle()
    {
        List<CellModel> cells = new List<CellModel>();
        foreach (CellModel cell in grid.ActiveCells())
        {
            if (cell.HasElement() && cell.element.isMatchable && !cell.isLocked)
            {
                cells.Add(cell);
            }
        }
        // With fewer than three plain pieces no shuffle happens, and the caller sees an empty
        // list.
        if (cells.Count < 3)
        {
            return new List<CellModel>();
        }
        List<ElementModel> elements = new List<ElementModel>();
        for (int i = 0; i < cells.Count; i++)
        {
            elements.Add(cells[i].element);
        }
        for (int tries = 0; tries < SHUFFLE_TRIES; tries++)
        {
            // Fisher–Yates shuffle of the pieces, then each is set into the cell at its new index.
            for (int i = elements.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                ElementModel tmp = elements[i];
                elements[i] = elements[j];
                elements[j] = tmp;
            }
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].element = elements[i];
                PlaceElement(cells[i]);
            }
            // Accepts the first arrangement with no ready match and at least one working swap.
            if (FindMatches(null, null).Count == 0 && GetAllSwapablePairs(grid.activeRange).Count > 0)
            {
                break;
            }
        }
        round.shuffleType = ShuffleType.Normal;
        // All candidate cells are returned, including ones whose piece happened to land back in
        // place.
        return cells;
    }

    private IEnumerable<CellModel> Neighbours(CellModel cell)
    {
        // The four cells sharing a side; inactive and out-of-grid cells come back null and are
        // skipped.
        CellModel[] around =
        {
            grid.GetActiveCellAt(cell.row + 1, cell.col),
            grid.GetActiveCellAt(cell.row - 1, cell.col),
            grid.GetActiveCellAt(cell.row, cell.col + 1),
            grid.GetActiveCellAt(cell.row, cell.col - 1),
        };
        for (int i = 0; i < around.Length; i++)
        {
            if (around[i] != null)
            {
                yield return around[i];
            }
        }
    }

    /// <summary>
    /// A cleared item counts for the first unmet goal of its kind: the goal bar hears of it at once
    /// and again when the item's flight has landed.
    /// </summary>
    private void CountTarget(ItemType type, int subType, CellModel cell)
    {
        for (int i = 0; i < level.targets.Count; i++)
        {
            TargetModel target = level.targets[i];
            // Only the first goal that is still open and matches the item counts it; an item no
            // open goal wants counts nothing.
            if (target.isComplete || !target.Matches(type, subType))
            {
                continue;
            }
            target.numElim++;
            // Where the flight starts; without a grid view it starts at the world origin.
            Vector3 source = Vector3.zero;
            if (LevelController.Current != null && LevelController.Current.currGridView != null)
            {
                source = LevelController.Current.currGridView.GetCellWorldPosition(cell.row, cell.col);
            }
            ModelBinder.OnPropChanged(ModelPropKey.LevelTargetsInstantly.ToString(), new TargetModelInstantChangeInfo(target, source));
            ModelBinder.OnPropChanged(ModelPropKey.LevelTargets.ToString(), new TargetModelChangeInfo(target, -1, true), TARGET_FLY_TIME);
            return;
        }
    }

    #endregion
}
