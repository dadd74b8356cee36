using System.Collections.Generic;

/// <summary>
/// State of the level being played: its id and seed, the moves left, the goals and the board.
/// </summary>
public class LevelModel
{
    public readonly int id;
    public readonly int seedId;
    public readonly List<TargetModel> targets = new List<TargetModel>();
    public readonly GridModel currentGrid;
    public readonly ItemGeneratorManager ItemGeneratorManager;

    private int _moves;

    public LevelModel(LevelConfig conf, int seedId)
    {
        id = conf.id;
        this.seedId = seedId;
        _moves = conf.moves;
        for (int i = 0; i < conf.targets.Count; i++)
        {
            targets.Add(new TargetModel(conf.targets[i]));
        }
        currentGrid = new GridModel(conf.seeds[seedId].grids[0]);
        ItemGeneratorManager = new ItemGeneratorManager(currentGrid);
    }

    /// <summary>
    /// Changes are announced to the bound views (the moves counter).
    /// </summary>
    public int moves
    {
        get { return _moves; }
        set
        {
            _moves = value;
            QuabeRex.ModelBinder.OnPropChanged(ModelPropKey.LevelMoves.ToString(), _moves);
        }
    }

    public bool isComplete
    {
        get
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (!targets[i].isComplete)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
