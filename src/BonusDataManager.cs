/// <summary>
/// The bonus level the map's bonus animal offers between main levels: its progress, whether the
/// level being started is it, and whether the bonus box waits to be shown before the start box.
/// -1 means no bonus level is on offer.
/// </summary>
public class BonusDataManager
{
    private static BonusDataManager _instance;

    public static BonusDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BonusDataManager();
            }
            return _instance;
        }
    }

    private int _bonusLevel = -1;
    private LevelStatus _bonusLevelStatus;
    private string _cheatBirdType = string.Empty;

    /// <summary>
    /// Whether the level being started is the bonus level.
    /// </summary>
    public bool isBonus;

    /// <summary>
    /// 1 while the bonus box is to be shown in place of the start box, else 0.
    /// </summary>
    public int GameBonusBoxState;

    public void Init()
    {
        _bonusLevel = -1;
        _bonusLevelStatus = null;
        isBonus = false;
        GameBonusBoxState = 0;
    }

    public int GetBonusLevel()
    {
        return _bonusLevel;
    }

    public LevelStatus BonusLevelStatus
    {
        get
        {
            if (_bonusLevelStatus == null || _bonusLevelStatus.Level != _bonusLevel)
            {
                _bonusLevelStatus = new LevelStatus(QuabeRex.Singleton<GameManager>.Instance.User, _bonusLevel, LevelGroupType.Bonus);
            }
            return _bonusLevelStatus;
        }
    }

    /// <summary>
    /// Cheat: the kind of bonus animal to show next.
    /// </summary>
    public void Cheat_ASSIGN_BIRD_TYPE(string birdType)
    {
        _cheatBirdType = birdType ?? string.Empty;
    }
}
