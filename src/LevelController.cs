using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Runs the level scene. It builds the level (board of the chosen seed, goals, moves) and its
/// views, shows the goals preview, then lets the player swap until the goals are met or the moves
/// run out. A won level turns the moves left into bonus bombs, records the pass and shows the
/// rewards; a lost one offers extra moves before it fails. Quitting ends the level as failed, or
/// without loss when no move was made. Idle players are shown a possible swap.
/// </summary>
public class LevelController : MonoBehaviour
{
    public const string LEVEL_DOSTART_EVENT = "LevelController_LEVEL_DOSTART_EVENT";
    public const string TUTOR_NAME = "level";
    private const int TUTOR_SCENE = 2;
    private const float TUTOR_DELAY = 0.5f;
    private const float DEFAULT_HINT_INTERVAL = 5f;
    private const float HINT_MOVE = 0.15f;
    private const float HINT_TIME = 0.3f;
    private const float WIN_DELAY = 0.5f;
    private const string TARGETS_OBJECT = "targets";
    private const string MOVES_OBJECT = "moves";

    public static LevelDifficultyController diffCtrler = new LevelDifficultyController();

    private static LevelController _current;

    public static LevelController Current
    {
        get { return _current; }
    }

    public Transform board;
    public Grid currGridView;
    public GridCamera gridCamera;
    public GridMask gridMask;
    public GridMaskForUseProp gridMaskForUseProp;
    public Canvas uiRoot;

    public LevelConfig conf;
    public LevelModel level;
    public LevelLog levelLog;
    public LevelSkinType levelSkinType = LevelSkinType.Normal;
    public RewardPanelController RewardPanelCtrl;

    public CellModel swapActiveCell;
    public CellModel swapPassiveCell;
    public SwapablePair swapHintPair;

    public PropertyViewDelayInfo<int> StartDelayInfo;
    public PropertyViewDelayInfo<int> GoldDelayInfo;

    private Engine _engine;
    private LevelPlayStep _playStep = LevelPlayStep.None;
    private bool _playCountAdded;
    private bool _addFiveConfirmed;
    private bool _ended;
    private float _idleTime;
    private float _startTime;
    private List<Element> _hintElements = new List<Element>();

    public bool IsPlayCountAdded
    {
        get { return _playCountAdded; }
    }

    /// <summary>
    /// True while a tutorial step guides the use of a prop.
    /// </summary>
    public bool CanUsePropWhenShowTutor
    {
        get
        {
            TutorManager.TutoStep step = TutorManager.isTutorAct() ? Singleton<TutorManager>.Instance.CurrentStep : null;
            return step != null && !string.IsNullOrEmpty(step.useProp);
        }
    }

    /// <summary>
    /// True while a tutorial step wants a prop used on its highlighted cells only.
    /// </summary>
    public bool MustUsePropWhenShowTutor
    {
        get
        {
            TutorManager.TutoStep step = TutorManager.isTutorAct() ? Singleton<TutorManager>.Instance.CurrentStep : null;
            return step != null && !string.IsNullOrEmpty(step.useProp) && step.hightCells.Count > 0;
        }
    }

    /// <summary>
    /// The level is built here, before any view of the scene starts and reads it.
    /// </summary>
    private void Awake()
    {
        _current = this;
        BuildLevel();
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
        if (_engine != null)
        {
            _engine.RoundEnded -= OnRoundEnded;
            Engine.Clear();
        }
        TutorManager.UnRegist(TUTOR_NAME);
    }

    private void Start()
    {
        Singleton<UIManager>.Instance.SetCanvas(uiRoot);
        InitViews();
        RewardPanelCtrl = new RewardPanelController(this);
        _startTime = Time.realtimeSinceStartup;
        _playStep = LevelPlayStep.Start;
        // A level with a video tutorial shows it in place of the goals preview; either starts play.
        LevelVideoTutorialConfig.Item video = LevelVideoTutorialConfig.Current.GetItem(level.id);
        if (video != null)
        {
            PopupPanelManager.Current.ShowObstaclesIntroducePanel(Singleton<AssetBundleManager>.Instance.GetAssetInfo(true, video.videoName).localFile);
        }
        else
        {
            PopupPanelManager.Current.ShowLevelRequirePreviewBox();
        }
    }

    private void BuildLevel()
    {
        GameManager gameManager = Singleton<GameManager>.Instance;
        LevelStatus status = gameManager.CurrLevelStatus;
        int seed;
        if (LevelEditor.LevelEditorController.testLevelConf != null)
        {
            conf = LevelEditor.LevelEditorController.testLevelConf;
            seed = LevelEditor.LevelEditorController.testLevelSeed;
        }
        else
        {
            conf = Singleton<GameConfig>.Instance.GetLevel(gameManager.currLevel);
            LoadSeeds(conf);
            seed = diffCtrler.ChooseSeed(conf, status != null ? status.PlayCount : 0);
        }
        levelSkinType = status != null && status.IsHalloweenActivityLevel() ? LevelSkinType.Halloween : LevelSkinType.Normal;

        level = new LevelModel(conf, seed);
        levelLog = new LevelLog();
        levelLog.level = conf.id;
        levelLog.seedId = seed;
        levelLog.initMoves = conf.moves;
        levelLog.currMoves = conf.moves;
        levelLog.InitBakingEventData();

        _engine = new Engine(level, levelLog);
        _engine.RoundEnded += OnRoundEnded;
        _engine.FillBoard();
    }

    private static void LoadSeeds(LevelConfig levelConf)
    {
        if (levelConf.seeds != null)
        {
            return;
        }
        MTJSONObject json = Singleton<GameConfig>.Instance.GetConfig("seeds_" + levelConf.id);
        if (json != null && json.dict != null && json.dict.ContainsKey("seeds"))
        {
            levelConf.SetSeeds(json.dict["seeds"].list);
        }
        else
        {
            MTDebug.LogError("LevelController: seeds of level " + levelConf.id + " are missing.");
        }
    }

    private void InitViews()
    {
        if (board == null)
        {
            board = new GameObject("Board").transform;
        }
        if (currGridView == null)
        {
            currGridView = board.GetComponentInChildren<Grid>();
            if (currGridView == null)
            {
                GameObject gridObj = new GameObject("Grid");
                gridObj.transform.SetParent(board, false);
                currGridView = gridObj.AddComponent<Grid>();
            }
        }
        if (gridCamera == null)
        {
            gridCamera = gameObject.AddComponent<GridCamera>();
        }
        if (gridMask == null)
        {
            gridMask = currGridView.gameObject.AddComponent<GridMask>();
        }
        if (gridMaskForUseProp == null)
        {
            gridMaskForUseProp = FindObjectOfType<GridMaskForUseProp>();
            if (gridMaskForUseProp == null)
            {
                gridMaskForUseProp = board.gameObject.AddComponent<GridMaskForUseProp>();
            }
        }
        gridMaskForUseProp.Hide();
        currGridView.Init(level.currentGrid);
        gridCamera.Fit(level.currentGrid);
        if (currGridView.GetComponent<DirectionGuide>() == null)
        {
            currGridView.gameObject.AddComponent<DirectionGuide>();
        }

        TutorObj tuto = new TutorObj(TUTOR_NAME);
        if (LevelTopBar.Current != null)
        {
            for (int i = 0; i < level.targets.Count; i++)
            {
                GameObject requireObj = LevelTopBar.Current.GetTargetSubObj(i);
                Require require = requireObj != null ? requireObj.GetComponent<Require>() : null;
                if (require != null)
                {
                    require.gameObject.SetActive(true);
                    require.InitView(RequireType.LevelTopBar, level.targets[i], levelSkinType);
                }
            }
            for (int i = level.targets.Count; LevelTopBar.Current.GetTargetSubObj(i) != null; i++)
            {
                LevelTopBar.Current.GetTargetSubObj(i).SetActive(false);
            }
            tuto.AddObject(TARGETS_OBJECT, LevelTopBar.Current.GetTargetObj());
            tuto.AddObject(MOVES_OBJECT, LevelTopBar.Current.GetMovesPanel());
        }
        if (LevelBottomBar.Current != null)
        {
            LevelBottomBar.Current.Init();
            for (int i = (int)PropsType.None + 1; i < (int)PropsType.Count; i++)
            {
                GameObject item = LevelBottomBar.Current.GetItem((PropsType)i);
                if (item != null)
                {
                    tuto.AddObject(((PropsType)i).ToString(), item);
                }
            }
        }
        Singleton<TutorManager>.Instance.Register(TUTOR_NAME, tuto);
    }

    #region Flow

    /// <summary>
    /// The goals preview is leaving; the board is about to start.
    /// </summary>
    public void OnLevelPreviewMoveOut()
    {
        board.gameObject.SetActive(true);
    }

    /// <summary>
    /// Play starts: the chosen start props become bombs on the board and the level's tutorial is
    /// offered.
    /// </summary>
    public void LevelDoStart()
    {
        if (_playStep != LevelPlayStep.Start)
        {
            return;
        }
        _playStep = LevelPlayStep.Playing;
        ApplyStartProps();
        ApplyGuitarStreakProps();
        EventManager.ExecuteEvent(LEVEL_DOSTART_EVENT);
        Singleton<TutorManager>.Instance.CheckActive(TUTOR_SCENE, TUTOR_DELAY, level.id, -1, false);
        _idleTime = 0f;
        // A board that starts with no swap is shuffled, as after a round.
        if (_engine.GetAllSwapablePairs(level.currentGrid.activeRange).Count == 0)
        {
            DoShuffle();
        }
    }

    private void ApplyStartProps()
    {
        UserModel user = Singleton<GameManager>.Instance.User;
        List<StartPropType> props = new List<StartPropType>(user.activeStartProps);
        List<CellModel> free = new List<CellModel>(_engine.GetActiveCells(level.currentGrid, cell => cell.HasElement() && cell.element.isMatchable && !cell.isLocked));
        for (int i = 0; i < props.Count && free.Count > 0; i++)
        {
            CellModel cell = free[Random.Range(0, free.Count)];
            free.Remove(cell);
            BombType bomb = GetStartPropBomb(props[i]);
            _engine.ReplaceElement(cell.element, new ElementModel(ElementType.Bomb, (int)bomb, ElementColor.None, 1, 1, 1, ElementColor.None, cell.row, cell.col, Direction.None));
            if (!user.activeUnlimitedStartProps.Contains(props[i]))
            {
                user.ReduceStartProp(props[i], 1, TrackGotSource.none);
            }
            levelLog.AddStartPropUsed(props[i]);
        }
        user.ClearSelectedStartProp();
    }

    /// <summary>
    /// The boosters of the guitar streak carried into the level fly from the guitar onto cells of
    /// the board and become bombs there.
    /// </summary>
    private void ApplyGuitarStreakProps()
    {
        GuitarStreakActivityController guitar = Singleton<ActivityManager>.Instance.GetController<GuitarStreakActivityController>(ActivityType.DailyEvent_GuitarStreak, false);
        if (guitar == null || !guitar.IsCanGetAwardsInLevel(Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            return;
        }
        List<AutoStartPropType> props = new List<AutoStartPropType>();
        foreach (SystemAwardItem award in guitar.GetAwardsByStreakCount(true) ?? new List<SystemAwardItem>())
        {
            for (int i = 0; i < award.num; i++)
            {
                props.Add((AutoStartPropType)award.subType);
            }
        }
        List<CellModel> free = new List<CellModel>(_engine.GetActiveCells(level.currentGrid, cell => cell.HasElement() && cell.element.isMatchable && !cell.isLocked));
        List<CellModel> cells = new List<CellModel>();
        while (cells.Count < props.Count && free.Count > 0)
        {
            CellModel cell = free[Random.Range(0, free.Count)];
            free.Remove(cell);
            cells.Add(cell);
        }
        if (cells.Count > 0)
        {
            new UseGuitarStartPropCmd(cells.ToArray(), props).Start();
        }
    }

    private static BombType GetStartPropBomb(StartPropType type)
    {
        switch (type)
        {
            case StartPropType.Stripe:
                return Random.Range(0, 2) == 0 ? BombType.Horizontal : BombType.Vertical;
            case StartPropType.Square:
                return BombType.Square;
            default:
                return BombType.Color;
        }
    }

    /// <summary>
    /// The board takes input: play is on and no round is running.
    /// </summary>
    public bool IsOperableBasically()
    {
        return _playStep == LevelPlayStep.Playing && !_ended && _engine != null && !_engine.isRoundRunning;
    }

    /// <summary>
    /// IsOperableBasically with no popup open over the level.
    /// </summary>
    public bool IsOperatable(bool fromUI = false)
    {
        return IsOperableBasically() && !UIBoxOverlay.HasBox();
    }

    /// <summary>
    /// The level can be left until its bonus time after a win starts.
    /// </summary>
    public bool CanQuitLevel()
    {
        return _playStep < LevelPlayStep.JammingTime && !_ended;
    }

    /// <summary>
    /// Swaps swapActiveCell with swapPassiveCell. While a tutorial step guides a swap only that
    /// swap is taken, and it completes the step.
    /// </summary>
    public void DoSwap()
    {
        if (swapActiveCell == null || swapPassiveCell == null || !IsOperableBasically())
        {
            return;
        }
        TutorManager.TutoStep step = TutorManager.isTutorAct() ? Singleton<TutorManager>.Instance.CurrentStep : null;
        if (step != null && step.ctrlCells.Count >= 2)
        {
            if (!IsGuidedSwap(step, swapActiveCell, swapPassiveCell))
            {
                return;
            }
            Singleton<TutorManager>.Instance.TutoDone();
        }
        StopGuideActions();
        AddPlayCount();
        StartCoroutine(_engine.Swap(swapActiveCell, swapPassiveCell));
        swapActiveCell = null;
        swapPassiveCell = null;
    }

    private static bool IsGuidedSwap(TutorManager.TutoStep step, CellModel a, CellModel b)
    {
        Vector2 first = step.ctrlCells[0];
        Vector2 second = step.ctrlCells[1];
        bool forward = (int)first.x == a.row && (int)first.y == a.col && (int)second.x == b.row && (int)second.y == b.col;
        bool backward = (int)first.x == b.row && (int)first.y == b.col && (int)second.x == a.row && (int)second.y == a.col;
        return forward || backward;
    }

    /// <summary>
    /// The first move of an attempt counts it as a play of the level.
    /// </summary>
    private void AddPlayCount()
    {
        if (_playCountAdded)
        {
            return;
        }
        _playCountAdded = true;
        LevelStatus status = Singleton<GameManager>.Instance.CurrLevelStatus;
        if (status != null)
        {
            status.PlayCount++;
        }
    }

    private void OnRoundEnded()
    {
        levelLog.currMoves = level.moves;
        levelLog.moveStepLeft = level.moves;
        if (_playStep != LevelPlayStep.Playing || _ended)
        {
            return;
        }
        _idleTime = 0f;
        if (level.isComplete)
        {
            StartCoroutine(Win());
        }
        else if (level.moves <= 0)
        {
            OutOfMoves();
        }
    }

    private void OutOfMoves()
    {
        _addFiveConfirmed = false;
        PopupPanelManager.Current.ShowAdd5Box(true);
    }

    /// <summary>
    /// Extra moves bought: they are added at once, and the failure counts toward the next offer's
    /// price.
    /// </summary>
    public void OnConfirmAddFive(AddMovesData addMovesData)
    {
        _addFiveConfirmed = true;
        levelLog.failedCount++;
        if (addMovesData == null)
        {
            return;
        }
        level.moves += addMovesData.AddMove;
        levelLog.addFiveStep += addMovesData.AddMove;
    }

    /// <summary>
    /// The extra-moves box is gone: play goes on with the bought moves, or the level is lost.
    /// </summary>
    public void OnAddFiveLevelHide(AddMovesData addMovesData = null)
    {
        if (_addFiveConfirmed && level.moves > 0)
        {
            _addFiveConfirmed = false;
            _idleTime = 0f;
            return;
        }
        EndLevel(LevelLogResult.Failed);
    }

    public void OnMorePropBuyBoxHide()
    {
        _idleTime = 0f;
    }

    /// <summary>
    /// Exit from the settings: without a move the level is left at once, otherwise the quit is
    /// confirmed first.
    /// </summary>
    public void UserChoseQuitLevel()
    {
        if (!CanQuitLevel())
        {
            return;
        }
        if (levelLog.OperateCount == 0)
        {
            ComfirmQuitGameWithoutMove();
        }
        else
        {
            PopupPanelManager.Current.ShowQuitConfirmBox();
        }
    }

    /// <summary>
    /// Quitting after moves were made loses the level.
    /// </summary>
    public void ComfirmQuitGame()
    {
        EndLevel(LevelLogResult.QuitLevel);
    }

    /// <summary>
    /// Quitting before any move costs nothing: the energy is given back.
    /// </summary>
    public void ComfirmQuitGameWithoutMove()
    {
        if (_ended)
        {
            return;
        }
        LevelStatus status = Singleton<GameManager>.Instance.CurrLevelStatus;
        if (status != null && status.IsMainOrBonusLevel())
        {
            Singleton<GameManager>.Instance.User.EnergyStatus.AddEnergy(1, TrackGotSource.none);
        }
        if (status != null)
        {
            Singleton<ActivityManager>.Instance.OnLevelLeaveWithoutMove(status);
        }
        EndLevel(LevelLogResult.QuitLevelWithoutSwap);
    }

    private IEnumerator Win()
    {
        _playStep = LevelPlayStep.JammingTime;
        levelLog.moveStepLevelBeforeJammingTime = level.moves;
        StopGuideActions();
        yield return new WaitForSeconds(WIN_DELAY);
        yield return _engine.JammingTime(OnJammingBomb);
        _playStep = LevelPlayStep.Ended;
        _ended = true;

        GameManager gameManager = Singleton<GameManager>.Instance;
        UserModel user = gameManager.User;
        LevelStatus status = gameManager.CurrLevelStatus;
        int coins = LevelTopBar.Current != null ? LevelTopBar.Current.CoinReward : 0;
        coins += LevelSetConfig.Current.PassLevelReward;
        if (LevelTopBar.Current != null && LevelSetConfig.Current.PassLevelReward > 0)
        {
            LevelTopBar.Current.AddCash(LevelSetConfig.Current.PassLevelReward);
        }
        levelLog.coinObtained = coins;
        if (status != null)
        {
            status.IsPass = true;
            if (status.IsMainOrBonusLevel())
            {
                user.EnergyStatus.AddEnergy(1, TrackGotSource.none);
                user.StarInfo.AddStar(1, TrackGotSource.LevelWin);
                StartDelayInfo = UserInfo.Current.starPropertyView.AddDelayInfo(float.MaxValue, 1, false);
            }
            Singleton<ActivityManager>.Instance.OnLevelWin(status);
        }
        if (coins > 0)
        {
            user.AddCash(coins, TrackGotSource.LevelWin);
            GoldDelayInfo = UserInfo.Current.goldPropertyView.AddDelayInfo(float.MaxValue, coins, false);
            EventManager.ExecuteEvent<int>("LEVEL_WIN_GOT_COIN", coins);
        }
        FinishLog(LevelLogResult.Succ);
        gameManager.SaveData();
        PopupPanelManager.Current.ShowCongratulationTip();
    }

    private void OnJammingBomb()
    {
        if (LevelTopBar.Current != null && LevelSetConfig.Current.BombReward > 0)
        {
            LevelTopBar.Current.AddCash(LevelSetConfig.Current.BombReward);
        }
    }

    /// <summary>
    /// The win banner is gone: the reward panels follow, then the map.
    /// </summary>
    public void OnHideCongratulationTip()
    {
        LevelStatus status = Singleton<GameManager>.Instance.CurrLevelStatus;
        if (status != null)
        {
            Singleton<ActivityManager>.Instance.OnLevelComplete(status);
        }
        RewardPanelCtrl.StartShowRewardPanel();
    }

    private void EndLevel(LevelLogResult result)
    {
        if (_ended)
        {
            return;
        }
        _ended = true;
        _playStep = LevelPlayStep.Ended;
        StopGuideActions();
        FinishLog(result);
        Singleton<GameManager>.Instance.SaveData();
        Singleton<GameManager>.Instance.GotoMapScene();
    }

    private void FinishLog(LevelLogResult result)
    {
        levelLog.result = result;
        levelLog.currMoves = level.moves;
        levelLog.timePassed = (long)(Time.realtimeSinceStartup - _startTime);
        levelLog.UpdateObstacleInformation();
        List<string> targets = new List<string>();
        for (int i = 0; i < level.targets.Count; i++)
        {
            targets.Add(level.targets[i].GetDebugInfo());
        }
        levelLog.targetInfo = string.Join(";", targets.ToArray());
        LevelStatus status = Singleton<GameManager>.Instance.CurrLevelStatus;
        if (status != null)
        {
            status.PlayTime += levelLog.timePassed;
        }
    }

    #endregion

    #region Hints

    private void Update()
    {
        if (!IsOperatable() || TutorManager.isTutorAct() || swapHintPair != null)
        {
            return;
        }
        _idleTime += Time.deltaTime;
        float interval = LevelSetConfig.Current.hintInterval > 0f ? LevelSetConfig.Current.hintInterval : DEFAULT_HINT_INTERVAL;
        if (_idleTime < interval)
        {
            return;
        }
        _idleTime = 0f;
        SwapablePair pair = _engine.GetRandomSwapablePairs(level.currentGrid, level.currentGrid.activeRange);
        if (pair != null)
        {
            ShowSwapHintAnim(pair);
        }
    }

    /// <summary>
    /// Nudges the two pieces of pair toward each other until the player acts.
    /// </summary>
    public void ShowSwapHintAnim(SwapablePair pair)
    {
        StopGuideActions();
        swapHintPair = pair;
        AddHint(pair.activeCell, pair.passiveCell);
        AddHint(pair.passiveCell, pair.activeCell);
    }

    private void AddHint(CellModel from, CellModel to)
    {
        Element element = currGridView.GetElement(from.element);
        if (element == null)
        {
            return;
        }
        Vector3 offset = new Vector3(to.col - from.col, to.row - from.row, 0f) * HINT_MOVE;
        element.gameObject.RepeatForever(new MTMoveBy(HINT_TIME, offset), new MTMoveBy(HINT_TIME, -offset));
        _hintElements.Add(element);
    }

    public void StopGuideActions()
    {
        for (int i = 0; i < _hintElements.Count; i++)
        {
            if (_hintElements[i] != null)
            {
                _hintElements[i].gameObject.StopAllActions();
                _hintElements[i].ResetPosition();
            }
        }
        _hintElements.Clear();
        swapHintPair = null;
        _idleTime = 0f;
    }

    public void DoShuffle()
    {
        StopGuideActions();
        StartCoroutine(_engine.ShuffleBoard());
    }

    #endregion

    #region Cheats

    /// <summary>
    /// Meets every goal and wins with the moves left.
    /// </summary>
    public void CheatWin()
    {
        if (!IsOperableBasically())
        {
            return;
        }
        for (int i = 0; i < level.targets.Count; i++)
        {
            level.targets[i].numElim = level.targets[i].numReq;
        }
        StartCoroutine(Win());
    }

    /// <summary>
    /// Wins with bonus time: at least a few moves are left to turn into bombs.
    /// </summary>
    public void CheatShowJammingWin()
    {
        if (!IsOperableBasically())
        {
            return;
        }
        level.moves = Mathf.Max(level.moves, 5);
        CheatWin();
    }

    public void CheatShowDirection()
    {
        DirectionGuide guide = currGridView.GetComponent<DirectionGuide>();
        if (guide != null)
        {
            guide.CheatShowDirection();
        }
    }

    public void CheatRestart()
    {
        _ended = true;
        Singleton<GameManager>.Instance.GotoLevelScene(level.id);
    }

    /// <summary>
    /// The robot ran out of moves on its last level: the level ends as failed.
    /// </summary>
    public void CheatLevelOverRobot()
    {
        EndLevel(LevelLogResult.Failed);
    }

    #endregion
}
