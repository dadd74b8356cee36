/*
 * Holds a player's balloon activity state: bomb count, period, award flags, and a simulated field
 * of rival NPCs that are ranked against the player. OnBombCountChanged applies the pending
 * bombCache, and RefreshNPCs then advances every NPC in fixed time steps and adds a combo share of
 * the player's gain. RefreshRankList updates the player's own entry, refreshes the NPCs again
 * without a gain, sorts the list and assigns shared ranks. npcs and rankList grow together through
 * InsertNewNPC, with each NPC paired to a rank entry that reads its live count, while the player's
 * entry is a snapshot that SetSelfData must update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex.Actions;

public class BalloonActivityUserModel : ActivityUserModel
{
    public string playerGroup;
    public List<SystemAwardItem> periodOneAwardsCache = new List<SystemAwardItem>();
    public List<SystemAwardItem> periodTwoAwardsCache = new List<SystemAwardItem>();
    public int bombCount;
    public int lastBombCount;
    public long lastGotBombTime;
    public int period;
    /// <summary>
    /// Pending change to bombCount, applied and zeroed by OnBombCountChanged; it may be negative,
    /// and the result is clamped at 0.
    /// </summary>
    public int bombCache;
    public bool hasGotBaseAwards;
    public bool hasGotRankAwards;
    /// <summary>
    /// lastShownRank and lastShowIndex use 0 to mean unset; RefreshRankList then places them one
    /// past the bottom of the list.
    /// </summary>
    public int lastShownRank;
    public int lastShowIndex;
    /// <summary>
    /// The player's own entry inside rankList; the constructor and Reset both add it, so rankList
    /// always holds at least this entry.
    /// </summary>
    public RankListItemData selfRankListItemData;
    public List<RankListItemData> rankList = new List<RankListItemData>();
    public List<NPCModel> npcs = new List<NPCModel>();
    public bool hasGotNPCHeadIconsAndNames;

    public BalloonActivityUserModel() : base()
    {
        this.InitNPCList();
        this.InitRankList();
    }

    private void InitNPCList()
    {
        this.npcs.Clear();
    }

    private void InitRankList()
    {
        this.rankList.Clear();
        this.selfRankListItemData = new RankListItemData();
        // The player's entry is added before any NPC entry; its rank and position are set only by
        // sorting in RefreshRankList.
        this.selfRankListItemData.SetSelfData(this.bombCount, this.lastGotBombTime);
        this.rankList.Add(this.selfRankListItemData);
    }

    public override void Reset()
    {
        // lastGotBombTime is not cleared here, and the fresh self entry built below takes its
        // current value.
        base.Reset();
        this.playerGroup = null;
        this.bombCount = 0;
        this.bombCache = 0;
        this.lastBombCount = 0;
        this.period = 0;
        this.lastShownRank = 0;
        this.lastShowIndex = 0;
        this.bombCache = 0;
        this.hasGotBaseAwards = false;
        this.hasGotRankAwards = false;
        this.hasGotNPCHeadIconsAndNames = false;
        // npcs is emptied and rankList is rebuilt with only the player's entry, so the two lists
        // stay paired.
        this.InitNPCList();
        this.InitRankList();
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once the activity is closed and its close cutscene has been triggered, the base object
        // is asked to clear, and none of the balloon fields are written.
        MTJSONObject json = base.SerializeToJson(clear || this.isClosed && this.isCloseCutsceneTriggered);
        if (!this.isClosed || !this.isCloseCutsceneTriggered)
        {
            json.Add("playerGroup", this.playerGroup);
            json.Add("bombCount", this.bombCount);
            json.Add("bombCache", this.bombCache);
            json.Add("lastBombCount", this.lastBombCount);
            json.Add("lastGotBombTime", this.lastGotBombTime);
            json.Add("period", this.period);
            json.Add("bombCache", this.bombCache);
            json.Add("lastShownRank", this.lastShownRank);
            json.Add("lastShowIndex", this.lastShowIndex);
            json.Add("hasGotBaseAwards", this.hasGotBaseAwards);
            json.Add("hasGotRankAwards", this.hasGotRankAwards);
            json.Add("hasGotNPCHeadIconsAndNames", this.hasGotNPCHeadIconsAndNames);

            // The list keeps NPCs in npcs order, and DeserializeFromJson matches them back by that
            // position.
            MTJSONObject npcDataJson = MTJSONObject.CreateList();
            List<MTJSONObject> list = npcDataJson.list;
            foreach (NPCModel models in this.npcs)
            {
                list.Add(models.SerializeToJson());
            }
            json.Add("npcData", npcDataJson);
        }

        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            // Missing keys fall back to empty or zero; playerGroup becomes an empty string rather
            // than null.
            this.playerGroup = data.GetString("playerGroup", string.Empty);
            this.bombCount = data.GetInt("bombCount", 0);
            this.bombCache = data.GetInt("bombCache", 0);
            this.lastBombCount = data.GetInt("lastBombCount", 0);
            this.lastGotBombTime = data.GetLong("lastGotBombTime", 0);
            this.period = data.GetInt("period", 0);
            this.lastShownRank = data.GetInt("lastShownRank", 0);
            this.lastShowIndex = data.GetInt("lastShowIndex", 0);
            this.hasGotBaseAwards = data.GetBool("hasGotBaseAwards", false);
            this.hasGotRankAwards = data.GetBool("hasGotRankAwards", false);
            this.hasGotNPCHeadIconsAndNames = data.GetBool("hasGotNPCHeadIconsAndNames", false);

            // NPCs are matched by position: existing models are overwritten in place, and
            // InsertNewNPC adds a model with its rank entry only when the saved list is longer.
            // Existing NPCs beyond the saved list's length are kept unchanged.
            MTJSONObject npcData = data.Get("npcData");
            if (npcData != null)
            {
                List<MTJSONObject> npcDatas = npcData.list;
                int count = npcDatas.Count;
                for (int i = 0; i < count; i++)
                {
                    if (i >= this.npcs.Count)
                    {
                        this.InsertNewNPC();
                    }
                    this.npcs[i].DeserializeFromJson(npcDatas[i]);
                }
            }
        }
        else
        {
            // Null data resets the model as if nothing had been saved.
            this.Reset();
        }
    }

    public void OnBombCountChanged()
    {
        this.lastBombCount = this.bombCount;
        // Example: bombCount 10 and bombCache 4 give lastBombCount 10 and bombCount 14; a
        // bombCache of -15 instead clamps bombCount to 0, a gain of -10.
        this.bombCount = Mathf.Max(this.bombCount + this.bombCache, 0);

        // bombCount - lastBombCount is passed to RefreshNPCs. That difference is the player's
        // gain and drives the rivals' combo bonus.
        this.RefreshNPCs(this.bombCount - this.lastBombCount);
        this.bombCache = 0;
        // Set after the NPC refresh; it records when the player last gained, which the ranking
        // uses to order equal counts.
        this.lastGotBombTime = this.lastRefreshTime;
    }

    /// <summary>
    /// A higher bomb count sorts first, and equal counts put the earlier lastGotBombTime first.
    /// Example: (20, t 500) sorts before (20, t 900), and both sort after any entry with 30.
    /// </summary>
    private static Comparison<RankListItemData> _rankComparison = delegate (RankListItemData item1, RankListItemData item2)
    {
        return item1.bombCount == item2.bombCount ? item1.lastGotBombTime.CompareTo(item2.lastGotBombTime) : item2.bombCount.CompareTo(item1.bombCount);
    };

    public void RefreshRankList()
    {
        this.selfRankListItemData.SetSelfData(this.bombCount, this.lastGotBombTime);
        // No gain is passed, so NPCs advance here only by elapsed time.
        this.RefreshNPCs();
        this.rankList.Sort(_rankComparison);

        // Safe to index because the player's entry is always in the list.
        this.rankList[0].rank = 1;
        this.rankList[0].index = 0;
        int count = this.rankList.Count;
        int rankCount = 0;
        // Equal counts share a rank, and the next distinct count skips the tied places; rankCount
        // holds how many extra entries share the previous rank. Example: counts 30, 20, 20, 10
        // give ranks 1, 2, 2, 4 and indexes 0 to 3.
        for (int i = 1; i < count; i++)
        {
            if (this.rankList[i].bombCount == this.rankList[i - 1].bombCount)
            {
                this.rankList[i].rank = this.rankList[i - 1].rank;
                rankCount++;
            }
            else
            {
                this.rankList[i].rank = this.rankList[i - 1].rank + rankCount + 1;
                rankCount = 0;
            }
            this.rankList[i].index = this.rankList[i - 1].index + 1;
        }
        // When unset, the stored rank and index go one past the last entry; a last rank of 4 at
        // index 3 gives 5 and 4.
        if (this.lastShownRank == 0)
        {
            this.lastShownRank = this.rankList[this.rankList.Count - 1].rank + 1;
            this.lastShowIndex = this.rankList[this.rankList.Count - 1].index + 1;
        }
    }

    private void RefreshNPCs(int playerBombGotInLevel = 0)
    {
        ActivityConfig aConfig = ActivityManager.Instance.GetConfig(ActivityType.DailyEvent_Balloon_A);
        // Picks the simulation end time. Before any refresh this is the current UTC time; once
        // time has run out it is the later of timeUpTime and the config close time; otherwise it
        // is lastRefreshTime.
        long now = 0;
        if (this.lastRefreshTime == 0)
        {
            now = TimeUtil.GetUTCTimestamp();
        }
        else if (this.timeLeft <= 0)
        {
            now = Math.Max(this.timeUpTime, aConfig.CloseTime);
        }
        else
        {
            now = this.lastRefreshTime;
        }

        DateTime localDateNow = TimeUtil.FromUTCTimestamp(now).ToLocalTime();
        DateTime localDateOpenTime = TimeUtil.FromUTCTimestamp(aConfig.OpenTime).ToLocalTime();
        int index = 0;
        DailyPassLevelCountUserModel userModel = GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>();
        // The NPC lineup follows the player's group, chosen from the daily passed-level count, and
        // playerGroup is overwritten on every refresh.
        BalloonActivityConfig.PlayerGroupConf playerGroupConf = BalloonActivityConfig.Current.GetPlayerGroupConf(userModel.DailyPassLevelCount);
        this.playerGroup = playerGroupConf.groupId;
        foreach (string groupName in playerGroupConf.npcGroups)
        {
            BalloonActivityConfig.NPCGroupConf npcGroupConf = BalloonActivityConfig.Current.GetNPCGroupConf(groupName);
            // index runs across all groups, so NPCs are bound to slots by position; if the group
            // layout changes, an existing NPC takes the configuration of whatever group now owns
            // its slot.
            for (int i = 0; i < npcGroupConf.npcCount; i++)
            {
                NPCModel npc = null;
                if (this.npcs.Count > index)
                {
                    npc = this.npcs[index];
                }
                else
                {
                    // Only newly created NPCs get a random head icon id and name; existing ones
                    // keep theirs.
                    npc = InsertNewNPC();
                    npc.defaultHeadIconID = MTRandom.GetRandomInt(1, 15).ToString();
                    npc.name = LangConfig.Current.GetRandomUserName();
                }
                npc.SetConf(groupName, npcGroupConf);
                npc.RefreshBombCount(playerBombGotInLevel, now, localDateNow, aConfig.OpenTime, localDateOpenTime);
                index++;
            }
        }
    }

    /// <summary>
    /// The rank entry reads this NPC's bombCount and lastRefreshTime live, so sorting sees current
    /// NPC values without copying them.
    /// </summary>
    private NPCModel InsertNewNPC()
    {
        NPCModel npc = new NPCModel();
        this.npcs.Add(npc);
        RankListItemData rankData = new RankListItemData();
        rankData.SetNPCData(npc);
        this.rankList.Add(rankData);
        return npc;
    }

    public void SetNPCHeadIconsAndNames(List<MTJSONObject> data)
    {
        // index holds the NPC positions not yet assigned; each pick removes one, so no NPC gets
        // two entries, and the loop ends when either list runs out.
        List<int> index = new List<int>();
        int npcCount = this.npcs.Count;
        for (int i = 0; i < npcCount; i++)
        {
            index.Add(i);
        }

        int newCount = data.Count;
        for (int i = 0; i < newCount; i++)
        {
            int j = index[UnityEngine.Random.Range(0, index.Count)];
            NPCModel model = this.npcs[j];
            model.fbID = data[i].GetString("fbId", string.Empty);
            model.name = data[i].GetString("name", string.Empty);
            index.Remove(j);
            if (index.Count == 0)
            {
                break;
            }
        }
        // The flag is set even when data was empty.
        this.hasGotNPCHeadIconsAndNames = true;
    }

    /// <summary>
    /// A simulated rival whose bomb count grows in fixed time steps, limited by a daily level cap
    /// and a start delay, plus a share of large player gains.
    /// </summary>
    public class NPCModel
    {
        public string fbID;
        public string defaultHeadIconID;
        public string name;
        public int bombCount;
        public long lastRefreshTime;

        private string _groupId;
        private BalloonActivityConfig.NPCGroupConf _conf;
        private int _maxLevelPerDay;
        private int _startRefreshSec;
        private int _levelPassedCurDay;
        private MTJSONObject _data;

        public void SetConf(string groupId, BalloonActivityConfig.NPCGroupConf conf)
        {
            this._conf = conf;
            // The daily cap and start offset are rolled only when the group changes, which
            // includes the first call; because _groupId is not saved, the first call after loading
            // rolls them again.
            if (this._groupId != groupId)
            {
                this._maxLevelPerDay = this.GetMaxLevelPerDay();
                // Unity's integer Random.Range excludes its upper bound, so + 1 makes refreshTime
                // reachable; the result is a whole number of minutes turned into seconds.
                this._startRefreshSec = UnityEngine.Random.Range(0, this._conf.refreshTime + 1) * 60;
                this._groupId = groupId;
            }
        }

        public void RefreshBombCount(int playerBombCount, long now, DateTime localDateNow, long openTime, DateTime localDateOpenTime)
        {
            int openHour = localDateOpenTime.Hour;
            int openMinute = localDateOpenTime.Minute;

            if (this.lastRefreshTime == 0)
            {
                // The first refresh starts the NPC at the activity open time with a random start
                // count from minStartBombs to maxStartBombs inclusive.
                this.lastRefreshTime = openTime;
                this.bombCount = UnityEngine.Random.Range(this._conf.minStartBombs, this._conf.maxStartBombs + 1);
            }

            if (playerBombCount >= this._conf.comboJudgeBoomCount)
            {
                int per = UnityEngine.Random.Range(this._conf.minComboBoomPer, this._conf.maxComboBoomPer + 1);
                // Integer arithmetic drops fractions. Example: a gain of 10 with per 35 adds 350 /
                // 100 = 3 bombs, and a gain below comboJudgeBoomCount adds nothing.
                this.bombCount += playerBombCount * per / 100;
            }

            // Replays steps of refreshTimeGap minutes from lastRefreshTime; the strict > leaves up
            // to one full gap unprocessed for a later call.
            while (now - this.lastRefreshTime > this._conf.refreshTimeGap * 60)
            {
                long checkTime = this.lastRefreshTime + this._conf.refreshTimeGap * 60;
                // On crossing the day boundary, counted by TimeManager from the open hour, a new
                // daily cap and start offset are rolled and the day's level count is reset.
                if (TimeManager.IsCrossDay(checkTime, this.lastRefreshTime, localDateOpenTime.Hour))
                {
                    this._maxLevelPerDay = this.GetMaxLevelPerDay();
                    this._startRefreshSec = UnityEngine.Random.Range(0, this._conf.refreshTime + 1) * 60;
                    this._levelPassedCurDay = 0;
                }

                // Whole UTC days since the epoch.
                int dateIndex = (int)(now / (24 * 60 * 60));
                int checkIndex = (int)(checkTime / (24 * 60 * 60));

                // A step counts early when it lies on an earlier UTC day than now, or on the same
                // UTC day while now's local time is still before the open time of day. Otherwise
                // it counts only once it is at least _startRefreshSec seconds past openTime.
                bool isRefreshTimeBeforeMapRefreshTime = (checkIndex < dateIndex) || (checkIndex == dateIndex && localDateNow.Hour < openHour) || (checkIndex == dateIndex && localDateNow.Hour == openHour && localDateNow.Minute < openMinute);
                bool isPassedDailyEventOpenTimeSecGap = false;
                if (!isRefreshTimeBeforeMapRefreshTime)
                {
                    long secondsSinceOpen = checkTime - openTime;
                    isPassedDailyEventOpenTimeSecGap = secondsSinceOpen >= this._startRefreshSec;
                }

                if (isRefreshTimeBeforeMapRefreshTime || isPassedDailyEventOpenTimeSecGap)
                {
                    // Each counted step adds one level and a random bomb amount from
                    // minBoomCountPerMission to maxBoomCountPerMission, up to _maxLevelPerDay
                    // levels per day; lastRefreshTime advances whether or not the step counted.
                    if (this._levelPassedCurDay < this._maxLevelPerDay)
                    {
                        this._levelPassedCurDay += 1;
                        this.bombCount += UnityEngine.Random.Range(this._conf.minBoomCountPerMission, this._conf.maxBoomCountPerMission + 1);
                    }
                }
                this.lastRefreshTime = checkTime;
            }
        }

        private int GetMaxLevelPerDay()
        {
            int sec = UnityEngine.Random.Range(this._conf.minRefreshTimeDuration, this._conf.maxRefreshTimeDuration + 1);
            // Integer division: a drawn duration of 120 with a gap of 15 allows 8 levels, and 100
            // with 15 allows 6.
            return sec / this._conf.refreshTimeGap;
        }

        public MTJSONObject SerializeToJson()
        {
            // The same object is reused on each call, including the one passed to
            // DeserializeFromJson, so the keys are written back into it.
            if (this._data == null)
            {
                this._data = MTJSONObject.CreateDict();
            }
            MTJSONObject data = this._data;
            data.Add("fbID", this.fbID);
            data.Add("defaultHeadIconID", this.defaultHeadIconID);
            data.Add("name", this.name);
            data.Add("bombCount", this.bombCount);
            data.Add("lastRefreshTime", this.lastRefreshTime);
            data.Add("maxLevelPerDay", this._maxLevelPerDay);
            data.Add("startRefreshSec", this._startRefreshSec);
            data.Add("levelPassedCurDay", this._levelPassedCurDay);
            return data;
        }

        public void DeserializeFromJson(MTJSONObject data)
        {
            this._data = data;
            if (data != null)
            {
                this.fbID = data.GetString("fbID", string.Empty);
                this.defaultHeadIconID = data.GetString("defaultHeadIconID", string.Empty);
                this.name = data.GetString("name", string.Empty);
                this.bombCount = data.GetInt("bombCount", 0);
                this.lastRefreshTime = data.GetLong("lastRefreshTime", 0);
                this._maxLevelPerDay = data.GetInt("maxLevelPerDay", 0);
                this._startRefreshSec = data.GetInt("startRefreshSec", 0);
                this._levelPassedCurDay = data.GetInt("levelPassedCurDay", 0);
            }
            else
            {
                // Null data returns the NPC to a fresh state, and the next RefreshBombCount then
                // rolls a new start count.
                this.Reset();
            }
        }

        public void Reset()
        {
            // Only identity and progress are cleared; the group, daily cap and start offset keep
            // their values.
            this.fbID = null;
            this.defaultHeadIconID = null;
            this.name = null;
            this.bombCount = 0;
            this.lastRefreshTime = 0;
            this._levelPassedCurDay = 0;
        }
    }

    /// <summary>
    /// One row of the ranking: either the player, holding a copied count and time, or an NPC,
    /// reading through to its model.
    /// </summary>
    public class RankListItemData
    {
        public int index;
        public int rank;
        public long refreshTime;

        private bool _isSelf;
        private long _selfLastGotBombTime;
        private int _selfBombCount;
        private NPCModel _npcModel;

        public int bombCount
        {
            get
            {
                if (this._isSelf)
                {
                    return this._selfBombCount;
                }
                else
                {
                    // NPC rows read the model live, so changes from RefreshNPCs show up without
                    // touching the rank list.
                    return this._npcModel.bombCount;
                }
            }
        }

        public long lastGotBombTime
        {
            get
            {
                if (this._isSelf)
                {
                    return this._selfLastGotBombTime;
                }
                else
                {
                    // For NPCs, the last step time serves as the gain time that orders ties.
                    return this._npcModel.lastRefreshTime;
                }
            }
        }

        public bool isSelf
        {
            get
            {
                return this._isSelf;
            }
        }

        public void SetSelfData(int bombCount, long lastGotBombTime)
        {
            this._isSelf = true;
            this._selfBombCount = bombCount;
            this._selfLastGotBombTime = lastGotBombTime;
        }

        public void SetNPCData(NPCModel npcModel)
        {
            this._npcModel = npcModel;
        }

        public void SetHeadIconAndName(Image img, Text nameTxt)
        {
            // The player's row uses the Facebook portrait and the player name. An NPC uses a
            // bundled portrait named by its fbID when one is set, and otherwise the avatar icon
            // chosen by defaultHeadIconID.
            if (this._isSelf)
            {
                img.sprite = FacebookHelper.Instance.GetUserHeadPortrait();
                nameTxt.text = GameManager.Instance.User.PlayerName;
            }
            else
            {
                if (!string.IsNullOrEmpty(this._npcModel.fbID))
                {
                    img.sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/Activity/FacebookHeadPortrait/{0}.png", this._npcModel.fbID), null);
                    img.gameObject.SetActive(true);
                }
                else
                {
                    img.sprite = AssetUtility.CreateIconImage("Avata" + this._npcModel.defaultHeadIconID);
                    img.gameObject.SetActive(true);
                }
                nameTxt.text = this._npcModel.name;
            }
        }
    }

}
