/*
 * Collects statistics for one level attempt: counters that gameplay code raises, a tally of props
 * used keyed by system id, and a scan of the board for leftover obstacles. SerializeToJson writes
 * the counters and the prop tally into a JSON dictionary. DeserializeToJson reads them back and
 * keeps a field's current value when its key is absent. The baking counters need
 * InitBakingEventData to set a target before CollectOneCake can raise the current count. Several
 * counters are not written to JSON at all, among them inspiration, the baking, balloon and toy car
 * counts, and the swap and bomb counts.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex.Utils;

public class LevelLog {
    public string targetInfo = string.Empty;
    public LevelLogResult result;
    public int level;
    public int seedId;
    public int shuffleCount;
    public int initMoves;
    public int currMoves;
    public int numProps;
    public int challengeCount;
    public int coinObtained;
    public long timePassed;
    public int bombRound;
    public int failedOperation;
    public int levelEndRemainObstacleCount;
    public int levelEndRemainObstacleLayers;
    /// <summary>
    /// Ten slots by index; each is saved under "continuousElim" plus its index, e.g.
    /// continuousElim3.
    /// </summary>
    public int[] continuousElim = new int[10];
    public int bombExplode;
    private int _bombCreated;
    private int _inspiration;
    private int _targetCakeBakingEvent;
    private int _currentCakeBakingEvent;
    private int _bombGenerateCountForEventC;
    private int _redElementCountForCarEvent;
    private int _addFiveStep;

    /// <summary>
    /// Count of each prop used, keyed by the id UserModel.GetSystemId builds from item kind and
    /// type. Start props, auto start props and in-level props share this one map.
    /// </summary>
    private Dictionary<string, int> usedProps = new Dictionary<string, int>();
    
    public int moveStepLeft;
    public int moveStepLevelBeforeJammingTime;
    public int failedCount;

    public LevelLog() {
        for (int i = 0; i < continuousElim.Length; i++)
            continuousElim[i] = 0;
    }

    /// <summary>
    /// Recounts from zero on each call, so a second call gives the same totals instead of doubling
    /// them. It returns early and keeps the earlier values when there is no level or grid view.
    /// </summary>
    public void UpdateObstacleInformation() {
        if (LevelController.Current == null)
            return;
        if (LevelController.Current.currGridView == null)
            return;
        levelEndRemainObstacleCount = 0;
        levelEndRemainObstacleLayers = 0;
        GridModel model = LevelController.Current.currGridView.model;
        for (int r = 0; r < model.rowSpan; ++r) {
            List<CellModel> row = new List<CellModel>(model.colSpan);
            for (int c = 0; c < model.colSpan; ++c) {
                CellModel cell = model.GetActiveCellAt(r, c);
                if ((cell != null) && cell.enable) {
                    int layers = 0;
                    bool blocker = false;
                    // GetLayerInfo reports a cell's layer count and whether it blocks. Layers are
                    // summed, and each blocking cell adds one to the count.
                    cell.GetLayerInfo(ref layers, ref blocker);
                    levelEndRemainObstacleLayers += layers;
                    levelEndRemainObstacleCount += blocker ? 1 : 0;
                }
            }
        }
        // Button elements that share a subType count once, by their highest hp: two of subType 2
        // with hp 1 and 3 add 3 layers, not 4.
        Dictionary<int, int> buttonLayers = new Dictionary<int, int>();
        CellModel[] cellArr = Engine.Instance.GetActiveCells(model, new Engine.CellFilter(delegate (CellModel cell) {
            return cell.HasElement() && cell.element.type == ElementType.Button;
        }));
        if (cellArr !=null && cellArr.Length > 0) {
            foreach (CellModel cell in cellArr) {
                if (buttonLayers.ContainsKey(cell.element.subType)) {
                    buttonLayers [cell.element.subType] = Math.Max(buttonLayers [cell.element.subType], cell.element.hp);
                }
                else {
                    buttonLayers [cell.element.subType] = cell.element.hp;
                }
            }
        }

        foreach (int hp in buttonLayers.Values) {
            levelEndRemainObstacleLayers += hp;
        }

    }

    public int bombCreated {
        get {
            return _bombCreated;
        }
        set {
            _bombCreated = value;
        }
    }

    public int OperateCount {
        // Player operations are swaps plus triggered bombs.
        get { return SwapCount + TriggerBombCount; }
    }

    public int SwapCount { get; set; }

    public int TriggerBombCount { get; set; }

    public int inspiration {
        get {
            return _inspiration;
        }
    }

    public void GotOneInInspiration() {
        _inspiration++;
    }

    public int targetCakeBakingEvent {
        get {
            return _targetCakeBakingEvent;
        }
    }

    public int currentCakeBakingEvent {
        get {
            return _currentCakeBakingEvent;
        }
    }

    public void CollectOneCake() {
        // The current count is capped at the target; before InitBakingEventData the target is 0,
        // so collecting does nothing.
        if (_currentCakeBakingEvent >= _targetCakeBakingEvent)
            return;
        _currentCakeBakingEvent++;
    }

    public bool BakingEventCollectCompeleted() {
        // Also true when both counts are still 0.
        return _currentCakeBakingEvent >= _targetCakeBakingEvent;
    }

    public void CheatCompeleteBakingEvent() {
        // Has an effect only in cheat mode.
        if (!GameManager.Instance.IsCheat)
            return;
        _currentCakeBakingEvent = _targetCakeBakingEvent;
    }

    public void InitBakingEventData() {
        _targetCakeBakingEvent = BakeActivityConfig.Current.GetMinCakePieceCount();
    }

    public int bombGenerateCountForEventC {
        get { return _bombGenerateCountForEventC;	}
    }

    public void AddOneBombForEventC() {
        // Counts only while the current level can earn Balloon_A daily event rewards.
        if (!ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.DailyEvent_Balloon_A, GameManager.Instance.CurrLevelStatus))
            return;
        _bombGenerateCountForEventC++;
    }

    public int redElementCountForCarEvent {
        get {
            return _redElementCountForCarEvent;
        }
    }

    public void AddRedElementElimCount() {
        // Each elimination adds the toy car config's score multiplier, not 1; e.g. with
        // scoreMagnification 2, three eliminations give 6.
        _redElementCountForCarEvent += ToyCarActivityConfig.Current.scoreMagnification;
    }

    public int addFiveStep {
        get { return _addFiveStep; }
        set { _addFiveStep = value; }
    }

    public bool HasUsedCertainProp(PropsType type) {
        string key = UserModel.GetSystemId(SysteItemType.Prop, type);
        // Checks only whether the key for an in-level prop of this type exists, not how many were
        // used.
        return usedProps.ContainsKey(key);
    }

    /// <summary>
    /// None is ignored and leaves numProps alone. numProps rises by one per call whatever num is.
    /// AddStartPropUsed(x, 3) adds 3 to the key's count but 1 to numProps.
    /// </summary>
    public void AddStartPropUsed(StartPropType type, int num = 1) {

        if (type == StartPropType.None) {
            return;
        }

        string key = UserModel.GetSystemId(SysteItemType.StartProp, type);
        if (usedProps.ContainsKey(key)) {
            usedProps [key] = usedProps [key] + num;
        } else {
            usedProps.Add(key, num);
        }

        ++numProps;
    }

    /// <summary>
    /// Works like AddStartPropUsed for auto start props: EMPTY is ignored, the key's count grows by
    /// num and numProps grows by one.
    /// </summary>
    public void AddAutoStartPropUsed(AutoStartPropType type, int num = 1) {

        if (type == AutoStartPropType.EMPTY) {
            return;
        }

        string key = UserModel.GetSystemId(SysteItemType.AutoStartProp, type);
        if (usedProps.ContainsKey(key)) {
            usedProps [key] = usedProps [key] + num;
        } else {
            usedProps.Add(key, num);
        }

        ++numProps;
    }

    /// <summary>
    /// Has no skip value: every call adds num to the key's count and one to numProps.
    /// </summary>
    public void AddPropUsed(PropsType type, int num = 1) {
        string key = UserModel.GetSystemId(SysteItemType.Prop, type);
        if (usedProps.ContainsKey(key)) {
            usedProps[key] = usedProps[key] + num;
        } else {
            usedProps.Add(key, num);
        }

        ++numProps;
    }

    public MTJSONObject SerializeToJson() {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("level", this.level, true);
        json.Set("seedId", this.seedId, true);
        json.Set("result", (int)this.result, true);
        json.Set("shuffleCount", this.shuffleCount, true);
        json.Set("addFiveStep", this.addFiveStep, true);
        json.Set("initMoves", this.initMoves, true);
        json.Set("currMoves", this.currMoves, true);
        json.Set("moveStepLeft", this.moveStepLeft, true);
        json.Set("targetInfo", this.targetInfo, true);
        json.Set("bombCreated", this._bombCreated, true);
        json.Set("numProps", this.numProps, true);
        json.Set("challengeCount", this.challengeCount, true);
        json.Set("coinObtained", this.coinObtained, true);
        json.Set("timePassed", this.timePassed, true);
        json.Set("bombRound", this.bombRound, true);
        json.Set("failedOperation", this.failedOperation, true);
        json.Set("levelEndRemainObstacleCount", this.levelEndRemainObstacleCount, true);
        json.Set("levelEndRemainObstacleLayers", this.levelEndRemainObstacleLayers, true);
        for (int i = 0; i < this.continuousElim.Length; ++i) {
            json.Set("continuousElim" + i, this.continuousElim[i], true);
        }
        MTJSONObject props = MTJSONObject.CreateDict();
        foreach (KeyValuePair<string, int> pair in this.usedProps) {
            props.Set(pair.Key, pair.Value, true);
        }
        json.Set("usedProps", props, true);
        return json;
    }
    /// <summary>
    /// Each key is read with the field's current value as default, so JSON with only some keys
    /// overwrites only those fields.
    /// </summary>
    public void DeserializeToJson(MTJSONObject json) {
        this.level = json.GetInt("level", this.level);
        this.seedId = json.GetInt("seedId", this.seedId);
        this.result = (LevelLogResult)json.GetInt("result", (int)this.result);
        this.shuffleCount = json.GetInt("shuffleCount", this.shuffleCount);
        this.addFiveStep = json.GetInt("addFiveStep", this.addFiveStep);
        this.initMoves = json.GetInt("initMoves", this.initMoves);
        this.currMoves = json.GetInt("currMoves", this.currMoves);
        this.moveStepLeft = json.GetInt("moveStepLeft", this.moveStepLeft);
        this.targetInfo = json.GetString("targetInfo", this.targetInfo);
        this._bombCreated = json.GetInt("bombCreated", this._bombCreated);
        this.numProps = json.GetInt("numProps", this.numProps);
        this.challengeCount = json.GetInt("challengeCount", this.challengeCount);
        this.coinObtained = json.GetInt("coinObtained", this.coinObtained);
        this.timePassed = json.GetLong("timePassed", this.timePassed);
        this.bombRound = json.GetInt("bombRound", this.bombRound);
        this.failedOperation = json.GetInt("failedOperation", this.failedOperation);
        this.levelEndRemainObstacleCount = json.GetInt("levelEndRemainObstacleCount", this.levelEndRemainObstacleCount);
        this.levelEndRemainObstacleLayers = json.GetInt("levelEndRemainObstacleLayers", this.levelEndRemainObstacleLayers);
        for (int i = 0; i < this.continuousElim.Length; ++i) {
            this.continuousElim[i] = json.GetInt("continuousElim" + i, this.continuousElim[i]);
        }
        // The prop tally is replaced rather than merged; each entry's count comes from the integer
        // member i of its JSON value.
        this.usedProps.Clear();
        MTJSONObject des_usedProps = json["usedProps"];
        foreach (KeyValuePair<string, MTJSONObject> pair in des_usedProps.dict) {
            this.usedProps.Add(pair.Key, pair.Value.i);
        }
    }
}
