/*
 * A persistent on-screen robot that plays levels by itself. Play starts a coroutine that, while a
 * level runs, picks a swap through the engine and AI or triggers a bomb. When moves run out, it
 * restarts or advances the level. The object survives scene loads and restarts the coroutine on
 * each level start event, so simulation carries across levels. The slider sets Time.timeScale only
 * while simulating, and Stop restores it to 1. _simLvIndex is the current level's position in the
 * configured level id list.
 */
using UnityEngine;
using System.Collections;
using QuabeRex;
using LevelEditor;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelRobot : MonoBehaviour
{
    /// <summary>
    /// The slider value from 0 to 1 is mapped linearly between these bounds; with 0 and 2, a value
    /// of 0.5 gives time scale 1.
    /// </summary>
    [SerializeField]
    private float _minTimeScale = 0f;
    [SerializeField]
    private float _maxTimeScale = 2f;
    [SerializeField]
    private GameObject _rootObj = null;
    [SerializeField]
    private Button _playOrStopButton = null;
    [SerializeField]
    private Text _levelIdText = null;
    [SerializeField]
    private Text _stopOrPlayText = null;
    [SerializeField]
    private Toggle _autoNextLevel = null;
    [SerializeField]
    private Toggle _alwayWin = null;
    [SerializeField]
    private Slider _sliderTimeScale = null;

    //索引
    private int _simLvIndex = 0;
    //是否开始模拟
    private bool _isSimulating = false;
    //是否自动游玩下一关。
    private bool _simNextLevel = false;
    private bool _isInvencible = false;

    private float _sliderValue = 0.5f;
    //是否显示机器人
    private bool isVisible = false;
    /// <summary>
    /// Set in Awake, so the last LevelRobot to wake is the instance. It stays null until one
    /// exists, which IsSimulating checks.
    /// </summary>
    private static LevelRobot _instance;
    public static LevelRobot Instance
    {
        get
        {
            return _instance;
        }
    }
    public static bool IsSimulating()
    {
        return Instance != null && Instance._isSimulating;
    }

    public bool simNextLevel
    {
        get { return _simNextLevel; }
    }

    /// <summary>
    /// Advances one level only when auto next level is on; otherwise it reloads the same level.
    /// Past the end of the list it only logs and loads nothing.
    /// </summary>
    private void RestartSimLv()
    {
        var lList = GameConfig.Instance.levelIdList;
        if (_simNextLevel)
        {
            _simLvIndex++;
        }
        if (_simLvIndex < lList.Count)
        {
            int levelId = lList[_simLvIndex];
            GameManager.Instance.GotoLevelScene(levelId);
        }
        else
        {
            MTDebug.LogError("All level run over...");
        }
    }

    #region 机器人游戏过程
    /// <summary>
    /// The index is resynced from the current level first. With auto next level off, HasNextLevel
    /// returns true, so the robot still moves on one level; the bounds check below guards the last
    /// level.
    /// </summary>
    public void PlayNextLevel()
    {
        RefreshCurrentSimLvIndex();
        if (HasNextLevel())
        {
            StopRobotCoroutine();
            //关卡往下增加一关。
            var lList = GameConfig.Instance.levelIdList;
            _simLvIndex++;
            if (_simLvIndex < lList.Count)
            {
                int levelId = lList[_simLvIndex];
                GameManager.Instance.GotoLevelScene(levelId);
            }
        }
    }

    public bool HasNextLevel()
    {
        //只有自动播放下一关才需要检查。
        if (!_simNextLevel)
        {
            return true;
        }
        var lList = GameConfig.Instance.levelIdList;
        return _simLvIndex + 1 < lList.Count;
    }
    #endregion

    private void RefreshLevelId()
    {
        if (LevelController.Current != null && LevelController.Current.level != null)
        {
            _levelIdText.text = LevelController.Current.level.id.ToString();
        }
    }

    /// <summary>
    /// Finds the current level's position in the id list; if the level is not in the list, the
    /// previous index is kept.
    /// </summary>
    private void RefreshCurrentSimLvIndex()
    {
        var list = GameConfig.Instance.levelIdList;
        var curId = GameManager.Instance.currLevel;
        for (var i = 0; i < list.Count; i++)
        {
            if (list[i] == curId)
            {
                _simLvIndex = i;
                return;
            }
        }
    }

    private void Awake()
    {
        _instance = this;
        GameObject.DontDestroyOnLoad(gameObject);
        EventManager.RegisterEvent("LevelController_LEVEL_DOSTART_EVENT", LevelDoStart);
        UpdateButtonText();
        // The toggles are set before any listener is added, so these assignments trigger none.
        // After that, each change flips the matching flag, which keeps flag and toggle in step.
        _autoNextLevel.isOn = _simNextLevel;
        _alwayWin.isOn = _isInvencible;
        // Not simulating yet, so this only stores 0.5 as the slider value; it takes effect when
        // Play runs.
        SetTimeScale(0.5f);
        _sliderTimeScale.value = _sliderValue;
        _autoNextLevel.onValueChanged.AddListener(a =>
        {
            _simNextLevel = !_simNextLevel;
        });
        _alwayWin.onValueChanged.AddListener(a =>
        {
            _isInvencible = !_isInvencible;
        });
        _playOrStopButton.onClick.AddListener(() =>
        {
            if (_isSimulating)
            {
                Stop();
            }
            else
            {                
                SettingsBar.Current.OnTouchOverlay();
                Play();
            }
        });
        _sliderTimeScale.onValueChanged.AddListener(SetTimeScale);
        RefreshVisible();
    }

    private void SetTimeScale(float value)
    {
        _sliderValue = value;
        if (_isSimulating)
        {
            Time.timeScale = _minTimeScale + (_maxTimeScale - _minTimeScale) * _sliderValue;
        }
    }

    private void OnDestroy()
    {
        EventManager.UnregisterEvent("LevelController_LEVEL_DOSTART_EVENT", LevelDoStart);
    }

    /// <summary>
    /// Called by the level start event; resumes simulated play in the new level when simulation is
    /// on.
    /// </summary>
    private void LevelDoStart()
    {
        RefreshVisible();
        SimulatePlay();
    }

    private void UpdateButtonText()
    {
        _stopOrPlayText.text = _isSimulating ? "STOP" : "PLAY";
    }

    #region UI控制
    public void SwitchVisibleState()
    {
        this.isVisible = !this.isVisible;
        RefreshVisible();
    }

    public void Hide()
    {
        _rootObj.SetActive(false);
    }

    private void RefreshVisible()
    {
        _rootObj.SetActive(isVisible);
        if (isVisible)
        {
            RefreshLevelId();
        }
    }
    #endregion

    /// <summary>
    /// Resyncs the index to the current level, so restarts and next-level moves count from the
    /// level being played.
    /// </summary>
    void Play()
    {
        RefreshCurrentSimLvIndex();
        _isSimulating = true;
        SimulatePlay();
        UpdateButtonText();
        SetTimeScale(_sliderValue);
    }

    /// <summary>
    /// Only clears the flag; a running coroutine leaves its loop at its next check of the flag.
    /// </summary>
    public void Stop()
    {
        _isSimulating = false;
        Time.timeScale = 1;
        UpdateButtonText();
    }

    #region 重新开始游戏相关
    public void SimRestartLv()
    {
        //给场景烘托的时间。
        StartCoroutine(SimRestartLvWaitSeconds());
    }

    private IEnumerator SimRestartLvWaitSeconds()
    {
        yield return new WaitForSeconds(4f);
        RestartSimLv();
    }
    #endregion

    #region 模拟点击游戏。
    private void SimulatePlay()
    {
        if (_isSimulating)
        {
            StartCoroutine(SimulatePlayCoroutine(0.5f));
        }
    }

    public void StopRobotCoroutine()
    {
        StopAllCoroutines();
    }

    public void AutoReplayCurLevel()
    {
        StopRobotCoroutine();
        //按序号拿到levelId
        int levelId = GameConfig.Instance.levelIdList[_simLvIndex];
        GameManager.Instance.GotoLevelScene(levelId);
    }

    /// <summary>
    /// Waits 1.2 seconds, then checks once per frame and leaves when there is no level or it is
    /// complete. When no round runs, moves are 0 or fewer and always win is off, it restarts or
    /// advances after 4 seconds if a next level exists; otherwise it stops and ends the level
    /// through the cheat. Otherwise it swaps after `time` seconds whenever the level accepts input.
    /// </summary>
    IEnumerator SimulatePlayCoroutine(float time = 0f)
    {
        yield return new WaitForSeconds(1.2f);
        //判定是否可物理模拟操作。
        while (_isSimulating)
        {
            if (LevelController.Current == null || LevelController.Current.level == null || LevelController.Current.level.isComplete)
            {
                break;
            }
            if (!Engine.Instance.isRoundRunning && LevelController.Current.level.moves <= 0 && !_isInvencible)
            {
                if (HasNextLevel())
                {
                    yield return new WaitForSeconds(4f);
                    RestartSimLv();
                    break;
                }
                Stop();
                LevelController.Current.CheatLevelOverRobot();
                yield break;
            }
            // && binds tighter than ||, so with always win on, the basic operability check alone
            // is enough.
            if (LevelController.Current.IsOperatable() || _isInvencible && LevelController.Current.IsOperableBasically())
            {
                yield return new WaitForSeconds(time);
                DoSimSwap();
            }
            yield return null;
        }
    }

    /// <summary>
    /// With swappable pairs, if the first pair's type is below Cross_Cross, it takes the first pair
    /// with a match estimated not to complete the level, else a random pair. If the first type is
    /// Cross_Cross or above, it always takes pair 0. With no pairs, it triggers the heaviest plain
    /// bomb, if any, and marks the tutorial done.
    /// </summary>
    private void DoSimSwap()
    {
        if (LevelController.Current == null || LevelController.Current.level == null)
        {
            StopRobotCoroutine();
            return;
        }
        AI ai = QuabeRex.Singleton<AI>.Instance;
        LevelModel level = LevelController.Current.level;
        List<SwapablePair> pairs = Engine.Instance.GetAllSwapablePairs(level.currentGrid.activeRange);
        if (pairs != null && pairs.Count > 0)
        {
            bool findPairs = false;
            if (pairs[0].type < SwapType.Cross_Cross)
            {
                for (int i = 0; i < pairs.Count; i++)
                {
                    SwapablePair pair = pairs[i];
                    if (pair.activeMatchInfo != null)
                    {
                        List<CellModel> cells = pair.activeMatchInfo.matchCells;
                        // A pair qualifies when either side's match is not estimated as
                        // LevelComplete.
                        if (ai.EstimateEliminateResult(cells, level) != ComplexEliminateResult.LevelComplete)
                        {
                            findPairs = true;
                        }
                    }
                    if (pair.passiveMatchInfo != null)
                    {
                        List<CellModel> cells = pair.passiveMatchInfo.matchCells;
                        if (ai.EstimateEliminateResult(cells, level) != ComplexEliminateResult.LevelComplete)
                        {
                            findPairs = true;
                        }
                    }
                    if (findPairs)
                    {
                        LevelController.Current.swapActiveCell = pair.activeCell;
                        LevelController.Current.swapPassiveCell = pair.passiveCell;
                        LevelController.Current.DoSwap();
                        break;
                    }
                }
            }
            if (!findPairs)
            {
                int index = 0;
                if (pairs[0].type < SwapType.Cross_Cross)
                {
                    index = Random.Range(0, pairs.Count);
                }
                LevelController.Current.swapHintPair = pairs[index];
                LevelController.Current.swapActiveCell = LevelController.Current.swapHintPair.activeCell;
                LevelController.Current.swapPassiveCell = LevelController.Current.swapHintPair.passiveCell;
                LevelController.Current.DoSwap();
            }
        }
        else
        {
            //检查引爆检查，如果可以引爆飞机，則引爆飞机
            List<CellModel> bombCells = GetTriggerBombs();
            if (bombCells.Count > 0)
            {
                Engine.Instance.TriggerBombByClick(bombCells[0]);
                QuabeRex.Singleton<TutorManager>.Instance.TutoDone();
            }
        }
    }

    /// <summary>
    /// Collects non-color bombs in the grid range that have no obstacle and either no curtain or an
    /// open one. They are sorted by weight from highest down; for weights 3 and 7, the 7 comes
    /// first.
    /// </summary>
    private List<CellModel> GetTriggerBombs()
    {
        var grid = LevelController.Current.currGridView.model;
        List<CellModel> bombs = new List<CellModel>();
        for (int i = grid.range.minRow; i <= grid.range.maxRow; ++i)
        {
            for (int j = grid.range.minCol; j <= grid.range.maxCol; ++j)
            {
                CellModel cell = grid.cells[i][j];
                bool isBomb = cell != null && cell.HasElement() && cell.element.type == ElementType.Bomb && !cell.element.isColorBomb;
                if (!isBomb || cell.HasObstacle())
                {
                    continue;
                }
                if (!cell.HasCurtain || cell.Curtain.isOpen)
                {
                    bombs.Add(cell);
                }
            }
        }
        //若是没有则走权重。
        bombs.Sort((p1, p2) =>
        {
            return p2.weight - p1.weight;
        });
        return bombs;
    }
    #endregion


}
