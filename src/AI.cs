using System.Collections.Generic;
using QuabeRex;

/// <summary>
/// Keeps the board fair while elements are generated: at most one special (non-jelly) element of a
/// type per round, music notes preferably in colours not yet on the board. It also judges what
/// clearing some cells would do for the goals.
/// </summary>
public class AI : Singleton<AI>
{
    private const int SPECIAL_PER_ROUND = 1;

    private int _round = -1;
    private Dictionary<ElementType, int> _createdThisRound = new Dictionary<ElementType, int>();

    public void RecodeCreate(ElementType type, int round)
    {
        if (round != _round)
        {
            _round = round;
            _createdThisRound.Clear();
        }
        int count;
        _createdThisRound.TryGetValue(type, out count);
        _createdThisRound[type] = count + 1;
    }

    public bool CanGenerateType(ElementType type)
    {
        if (type == ElementType.Jelly)
        {
            return true;
        }
        if (Engine.Instance != null && Engine.Instance.round.step != _round)
        {
            return true;
        }
        int count;
        _createdThisRound.TryGetValue(type, out count);
        return count < SPECIAL_PER_ROUND;
    }

    /// <summary>
    /// Drops the weight of colours that already have a music note on the board, unless that would
    /// leave no colour at all.
    /// </summary>
    public void CanGenerateMusic(int[] colorWeights)
    {
        if (Engine.Instance == null)
        {
            return;
        }
        int[] weights = (int[])colorWeights.Clone();
        foreach (CellModel cell in Engine.Instance.grid.ActiveCells())
        {
            if (cell.HasElement() && cell.element.type == ElementType.MusicNote)
            {
                int index = (int)cell.element.color - 1;
                if (index >= 0 && index < weights.Length)
                {
                    weights[index] = 0;
                }
            }
        }
        int sum = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            sum += weights[i];
        }
        if (sum > 0)
        {
            System.Array.Copy(weights, colorWeights, weights.Length);
        }
    }

    /// <summary>
    /// LevelComplete when clearing the cells would meet every goal, TargetProgress when it counts
    /// for some goal.
    /// </summary>
    public ComplexEliminateResult EstimateEliminateResult(List<CellModel> cells, LevelModel level)
    {
        Dictionary<TargetModel, int> gains = new Dictionary<TargetModel, int>();
        for (int i = 0; i < cells.Count; i++)
        {
            CellModel cell = cells[i];
            for (int t = 0; t < level.targets.Count; t++)
            {
                TargetModel target = level.targets[t];
                if (Counts(cell, target))
                {
                    int gain;
                    gains.TryGetValue(target, out gain);
                    gains[target] = gain + 1;
                }
            }
        }
        if (gains.Count == 0)
        {
            return ComplexEliminateResult.None;
        }
        for (int t = 0; t < level.targets.Count; t++)
        {
            TargetModel target = level.targets[t];
            int gain;
            gains.TryGetValue(target, out gain);
            if (target.numElim + gain < target.numReq)
            {
                return ComplexEliminateResult.TargetProgress;
            }
        }
        return ComplexEliminateResult.LevelComplete;
    }

    private static bool Counts(CellModel cell, TargetModel target)
    {
        if (cell.obstacle != null)
        {
            return cell.obstacle.hp <= 1 && target.Matches(ItemType.Obstacle, (int)cell.obstacle.type);
        }
        if (cell.element != null && target.Matches(ItemType.Element, (int)cell.element.type))
        {
            return true;
        }
        return cell.addition != null && cell.addition.hp <= 1 && target.Matches(ItemType.Addition, (int)cell.addition.type);
    }
}
