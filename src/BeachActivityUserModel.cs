/*
 * Holds the player's saved progress in the beach event: period, win counts, energy and its
 * recovery start time, cutscene flags, per-period award flags and per-level play counts. The
 * energy property pushes every change to the model binder so bound UI updates. Reset restores
 * fresh-event defaults and SerializeToJson writes each field under its own key.
 * DeserializeFromJson reads them back with defaults and falls back to Reset when given null. Once
 * the event is closed and its close cutscene has fired, serialization drops all beach fields and
 * asks the base to clear.
 */
using UnityEngine;

using QuabeRex.Utils;

public class BeachActivityUserModel : ActivityUserModel
{
    /**Model data start**/

    public int period = 0;

    public int winCount = 0;

    public int lastWinCount = 0;
    // 体力
    private int _energyLeft;

    public int energyLeft {
        get { return _energyLeft; }
        // Every assignment notifies bound views through the "BeachActivity.energyCount" key, even
        // one that sets the same value.
        set {
            _energyLeft = value;
            QuabeRex.ModelBinder.OnPropChanged ("BeachActivity.energyCount", _energyLeft, 0f);
        }
    }

    /// <summary>
    /// One flag per period, sized by PERIOD_AMOUNT; allocated by Reset, by DeserializeFromJson or
    /// lazily by the first SetGotPeriodAwards.
    /// </summary>
    private bool[] _isGotPeriodAwards;

    public long energyRecoverStartTime = 0;

    public int lastLevelShowVideoTutorial = -1;

    public bool isBeachSceneOpenCutsceneTriggered = false;

    public bool isBeachSceneOpenCutsceneFinished = false;

    public bool isP0CompleteCutsceneFinished = false;

    public bool isP1CompleteCutsceneFinished = false;

    public bool isP2CompleteCutsceneFinished = false;

    public bool isP0CompleteCutscene2Finished = false;

    public bool isP1CompleteCutscene2Finished = false;

    public bool isP2CompleteCutscene2Finished = false;

    public long lastAutoShowMainUITime = 0;
    /**Model data end**/

    // 标记闯关了没有
    public bool GetIsGotPeriodAwards (int period)
    {
        // Indexes the array directly, so one of those allocations must come first and period must
        // lie within 0..PERIOD_AMOUNT-1.
        return _isGotPeriodAwards [period];
    }

    public void SetGotPeriodAwards (int period)
    {
        this.SetIsGotPeriodAwards (period, true);
    }

    private void SetIsGotPeriodAwards (int period, bool value)
    {
        if (this._isGotPeriodAwards == null) {
            // Lazy allocation lets the loader fill flags one at a time without a prior Reset.
            this._isGotPeriodAwards = new bool[BeachActivityController.PERIOD_AMOUNT];
        }

        this._isGotPeriodAwards [period] = value;
    }

    // 默认胜场奖励动画播放的开关
    public int lastLevelWinCutsceneIndex = -1;


    /// <summary>
    /// Maps a level number written as a string to how many times that level was played.
    /// </summary>
    private MTJSONObject _levelPlayCount = MTJSONObject.CreateDict ();
    // 标记某一关玩过的记录
    public int GetLevelPlayCount (int level)
    {
        // Guarded because deserialization replaces this object with whatever the save holds under
        // "levelPlayCount".
        if (_levelPlayCount != null) {
            return _levelPlayCount.GetInt (level.ToString (), 0);
        }

        return 0;
    }

    public void AddLevelPlayCount (int level, int addCount)
    {
        if (this._levelPlayCount == null) {
            this._levelPlayCount = MTJSONObject.CreateDict ();
        }

        // Reads the current count, adds to it and writes the sum back under the same key; e.g.
        // level 12 at 2 with addCount 1 stores "12": 3.
        int count = this._levelPlayCount.GetInt (level.ToString (), 0);
        count += addCount;
        this._levelPlayCount.Add (level.ToString (), count);
    }

    public override void Reset ()
    {
        base.Reset ();
        this.period = 0;
        this.winCount = 0;
        this.lastWinCount = 0;
        // A reset starts with full energy, which also fires the binder notification.
        this.energyLeft = BeachActivityController.MAX_ENERGY_COUNT;
        this.energyRecoverStartTime = 0;
        this.lastLevelShowVideoTutorial = -1;
        this.isBeachSceneOpenCutsceneTriggered = false;
        this.isBeachSceneOpenCutsceneFinished = false;
        this.isP0CompleteCutsceneFinished = false;
        this.isP1CompleteCutsceneFinished = false;
        this.isP2CompleteCutsceneFinished = false;

        this.isP0CompleteCutscene2Finished = false;
        this.isP1CompleteCutscene2Finished = false;
        this.isP2CompleteCutscene2Finished = false;
        this.lastAutoShowMainUITime = 0;
        this.lastLevelWinCutsceneIndex = -1;
        // New array and dict instead of clearing, so no earlier award flags or play counts carry
        // over.
        this._isGotPeriodAwards = new bool[BeachActivityController.PERIOD_AMOUNT];

        this._levelPlayCount = MTJSONObject.CreateDict ();
    }

    public override MTJSONObject SerializeToJson (bool clear = false)
    {
        // When the event is closed and its close cutscene triggered, the base serializer gets
        // clear set and the beach fields below are skipped.
        MTJSONObject data = base.SerializeToJson (clear || (isClosed && isCloseCutsceneTriggered));

        if (!isClosed || !isCloseCutsceneTriggered) {
            data.Add ("period", this.period);
            data.Add ("winCount", this.winCount);
            data.Add ("lastWinCount", this.lastWinCount);

            data.Add ("energyLeft", this.energyLeft);
            data.Add ("energyRecoverStartTime", this.energyRecoverStartTime);
            data.Add ("lastLevelShowVideoTutorial", this.lastLevelShowVideoTutorial);

            data.Add ("isBeachSceneOpenCutsceneTriggered", this.isBeachSceneOpenCutsceneTriggered);
            data.Add ("isBeachSceneOpenCutsceneFinished", this.isBeachSceneOpenCutsceneFinished);
            data.Add ("isP0CompleteCutsceneFinished", this.isP0CompleteCutsceneFinished);
            data.Add ("isP1CompleteCutsceneFinished", this.isP1CompleteCutsceneFinished);
            data.Add ("isP2CompleteCutsceneFinished", this.isP2CompleteCutsceneFinished);
            data.Add ("isP0CompleteCutscene2Finished", this.isP0CompleteCutscene2Finished);
            data.Add ("isP1CompleteCutscene2Finished", this.isP1CompleteCutscene2Finished);
            data.Add ("isP2CompleteCutscene2Finished", this.isP2CompleteCutscene2Finished);
            data.Add ("lastAutoShowMainUITime", this.lastAutoShowMainUITime);
            data.Add ("lastLevelWinCutsceneIndex", this.lastLevelWinCutsceneIndex);
            // Award flags are flattened to keys "isGotPeriodAwards0", "isGotPeriodAwards1" and so
            // on, matching the loader's loop.
            if (this._isGotPeriodAwards != null) {
                for (int i = 0; i < BeachActivityController.PERIOD_AMOUNT; i++) {
                    data.Add ("isGotPeriodAwards" + i, this._isGotPeriodAwards [i]);
                }
            }

            data.Add ("levelPlayCount", this._levelPlayCount);
        }

        return data;
    }

    public override void DeserializeFromJson (MTJSONObject data)
    {
        base.DeserializeFromJson (data);

        if (data != null) {
            // Missing keys fall back to 0 or false, not to the values Reset uses.
            this.period = data.GetInt ("period", 0);
            this.winCount = data.GetInt ("winCount", 0); 
            this.lastWinCount = data.GetInt ("lastWinCount", 0);

            // Goes through the property, so loading also notifies the binder.
            this.energyLeft = data.GetInt ("energyLeft", 0); 
            this.energyRecoverStartTime = data.GetLong ("energyRecoverStartTime", 0);
            this.lastLevelShowVideoTutorial = data.GetInt ("lastLevelShowVideoTutorial", 0);
            this.isBeachSceneOpenCutsceneTriggered = data.GetBool ("isBeachSceneOpenCutsceneTriggered", false);
            this.isBeachSceneOpenCutsceneFinished = data.GetBool ("isBeachSceneOpenCutsceneFinished", false);
            this.isP0CompleteCutsceneFinished = data.GetBool ("isP0CompleteCutsceneFinished", false);
            this.isP1CompleteCutsceneFinished = data.GetBool ("isP1CompleteCutsceneFinished", false);
            this.isP2CompleteCutsceneFinished = data.GetBool ("isP2CompleteCutsceneFinished", false);
            this.isP0CompleteCutscene2Finished = data.GetBool ("isP0CompleteCutscene2Finished", false);
            this.isP1CompleteCutscene2Finished = data.GetBool ("isP1CompleteCutscene2Finished", false);
            this.isP2CompleteCutscene2Finished = data.GetBool ("isP2CompleteCutscene2Finished", false);
            this.lastAutoShowMainUITime = data.GetLong ("lastAutoShowMainUITime", 0);
            this.lastLevelWinCutsceneIndex = data.GetInt ("lastLevelWinCutsceneIndex", 0);
            // Always allocates the award array through the lazy setter, even when the save has no
            // award keys.
            for (int i = 0; i < BeachActivityController.PERIOD_AMOUNT; i++) {
                this.SetIsGotPeriodAwards (i, data.GetBool ("isGotPeriodAwards" + i, false));
            }

            this._levelPlayCount = data.Get ("levelPlayCount");
        } else {
            // Null data is treated as a new player.
            this.Reset ();
        }
    }
}
