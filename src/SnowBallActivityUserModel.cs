/*
 * Keeps the player's snowball-event progress and a set of simulated rivals, and combines both into
 * a sorted ranking. Rivals are created once from the player's category. They can later receive
 * server-supplied names and Facebook ids. They gain score in fixed time steps whenever
 * RefreshRankList advances them to now, capped at the time-up moment once time has run out.
 * CheckScoreGrade and RefreshRankList set scoreCurGrade and isScoreRankUp, which the main panel
 * shows and then clears. The event fields are written to the save only until the event is closed
 * and its close cutscene has fired.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

/// <summary>
/// Saved progress of the snowball event: the player's snowball level and score, win streaks, the
/// score grade reached and the ranking against simulated rivals whose number and pace come from the
/// player's category. scoreCurGrade (a newly reached grade) and isScoreRankUp wait for the main
/// panel to show them.
/// </summary>
public class SnowBallActivityUserModel : ActivityUserModel
{
    public int playerSnowLevel;
    public int lastPlayerSnowLevel;
    public bool isCompleteActTasks;
    public string playerCategory = string.Empty;
    public int playerScore;
    /// <summary>
    /// Used as the player's tie-break time in the ranking: between equal scores, the earlier time
    /// ranks higher.
    /// </summary>
    public long lastAddScoreTime;
    public int streakCount;
    public int lastStreakCount;
    public int roundCount;
    public int trackStreakCount;
    public int trackLastStreakCount;
    public int trackRoundCount;
    /// <summary>
    /// A value of 0 means the player has never been ranked, so the first real ranking cannot count
    /// as a rank-up.
    /// </summary>
    public int curRank;
    public int scoreGrade;          // highest grade reached
    public int scoreCurGrade;       // grade reached and not shown yet, 0 for none
    public bool isScoreRankUp;
    public bool hasGotOverAwards;
    public bool hasGotNPCHeadIconsAndNames;
    public List<NPCModel> npcs = new List<NPCModel>();
    /// <summary>
    /// Rebuilt on every RefreshRankList call and never saved.
    /// </summary>
    public List<RankListItemData> rankList = new List<RankListItemData>();

    /// <summary>
    /// Creates the rivals of the player's category once: npcCount of each NPC group it lists.
    /// </summary>
    public void PreCreateNpc(string category)
    {
        // Any rivals already present, including ones loaded from a save, block a second creation,
        // so a later call with another category changes nothing.
        if (npcs.Count > 0)
        {
            return;
        }
        List<string> groups = SnowBallActivityConfig.Instance.GetNpcGroupsByPlayerCategory(category);
        for (int g = 0; g < groups.Count; g++)
        {
            SnowBallNpcCategoryItem conf = SnowBallActivityConfig.Instance.GetNpcItemDataByCategory(groups[g]);
            for (int i = 0; i < conf.npcCount; i++)
            {
                NPCModel npc = new NPCModel();
                npc.npcCategory = groups[g];
                // Random.Range with ints excludes its upper bound, so the id is "1" through "15".
                npc.defaultHeadIconID = UnityEngine.Random.Range(1, 16).ToString();
                npc.name = LangConfig.Current.GetRandomUserName();
                npcs.Add(npc);
            }
        }
    }

    /// <summary>
    /// Gives the server's robot names and Facebook heads to distinct rivals picked at random.
    /// </summary>
    public void SetNPCHeadIconsAndNames(List<EvroRel> data)
    {
        List<int> free = new List<int>();
        for (int i = 0; i < npcs.Count; i++)
        {
            free.Add(i);
        }
        // The loop stops when either side runs out. With 10 rivals and 3 entries, 3 distinct
        // rivals are renamed; with 3 rivals and 10 entries, only the first 3 entries are used. The
        // flag is set even when data is empty.
        for (int i = 0; i < data.Count && free.Count > 0; i++)
        {
            int pick = free[UnityEngine.Random.Range(0, free.Count)];
            // The list holds distinct indexes, so removing the picked value keeps any rival from
            // being chosen twice.
            free.Remove(pick);
            npcs[pick].fbID = data[i].fbId;
            npcs[pick].name = data[i].name;
        }
        hasGotNPCHeadIconsAndNames = true;
    }

    /// <summary>
    /// Notes a newly reached score grade in scoreCurGrade.
    /// </summary>
    public void CheckScoreGrade()
    {
        int reached = scoreGrade;
        foreach (SnowBallScoreItem item in SnowBallActivityConfig.Instance.scoreItems)
        {
            // The highest grade whose needScore is met wins, whatever order the config lists them
            // in. Example: scoreGrade 1 and score 250, with grades (2,100), (3,200), (4,300),
            // gives 3.
            if (item.grade > reached && playerScore >= item.needScore)
            {
                reached = item.grade;
            }
        }
        if (reached > scoreGrade)
        {
            scoreGrade = reached;
            // A jump from 1 to 3 records only 3. An earlier grade not yet shown is overwritten by
            // the higher one.
            scoreCurGrade = reached;
        }
    }

    /// <summary>
    /// After a long streak the best rival moves to a stronger category, to catch up with the player.
    /// </summary>
    public void AddBuffToBestNpc(string npcCategory)
    {
        NPCModel best = null;
        for (int i = 0; i < npcs.Count; i++)
        {
            // The strict comparison makes the first rival win ties. The new category takes effect
            // in later Refresh calls, which read the config by npcCategory each time.
            if (best == null || npcs[i].score > best.score)
            {
                best = npcs[i];
            }
        }
        if (best != null)
        {
            best.npcCategory = npcCategory;
        }
    }

    /// <summary>
    /// Brings the rivals up to now (or the time-up moment), sorts everyone by score (earlier score
    /// first on ties) and sets the ranks; a better rank than before sets isScoreRankUp unless this
    /// is the first ranking.
    /// </summary>
    public void RefreshRankList(bool isFirst = false)
    {
        long now = TimeUtil.GetUTCTimestamp();
        if (timeLeft <= 0 && timeUpTime > 0)
        {
            // Once time has run out, now is capped at the time-up moment, so rivals stop gaining
            // score after the event ends.
            now = Math.Min(now, timeUpTime);
        }
        // Without a start time, new rivals anchor at this moment and gain nothing on this call.
        long start = startTime > 0 ? startTime : now;
        rankList.Clear();
        rankList.Add(RankListItemData.ForSelf(playerScore, lastAddScoreTime));
        for (int i = 0; i < npcs.Count; i++)
        {
            npcs[i].Refresh(start, now);
            rankList.Add(RankListItemData.ForNPC(npcs[i]));
        }
        // Higher score comes first. Between equal scores, the smaller scoreTime (the earlier one)
        // comes first.
        rankList.Sort((a, b) => a.scoreCount == b.scoreCount ? a.scoreTime.CompareTo(b.scoreTime) : b.scoreCount.CompareTo(a.scoreCount));
        for (int i = 0; i < rankList.Count; i++)
        {
            bool tie = i > 0 && rankList[i].scoreCount == rankList[i - 1].scoreCount;
            // Equal scores share a rank and the next rank skips ahead: scores 500, 400, 400, 300
            // get ranks 1, 2, 2, 4.
            rankList[i].rank = tie ? rankList[i - 1].rank : i + 1;
            if (rankList[i].isSelf)
            {
                // Example: moving from rank 5 to rank 3 sets the flag. Nothing here clears the
                // flag; that is left to the main panel.
                if (!isFirst && curRank > 0 && rankList[i].rank < curRank)
                {
                    isScoreRankUp = true;
                }
                curRank = rankList[i].rank;
            }
        }
    }

    /// <summary>
    /// Emptying npcs lets PreCreateNpc build a fresh set of rivals next time.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
        playerSnowLevel = 0;
        lastPlayerSnowLevel = 0;
        isCompleteActTasks = false;
        playerCategory = string.Empty;
        playerScore = 0;
        lastAddScoreTime = 0;
        streakCount = 0;
        lastStreakCount = 0;
        roundCount = 0;
        trackStreakCount = 0;
        trackLastStreakCount = 0;
        trackRoundCount = 0;
        curRank = 0;
        scoreGrade = 0;
        scoreCurGrade = 0;
        isScoreRankUp = false;
        hasGotOverAwards = false;
        hasGotNPCHeadIconsAndNames = false;
        npcs.Clear();
        rankList.Clear();
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        // After the event is closed and its close cutscene has fired, only the base fields are
        // written, so a later load gets defaults for everything below.
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("playerSnowLevel", playerSnowLevel);
            json.Add("lastPlayerSnowLevel", lastPlayerSnowLevel);
            json.Add("isCompleteActTasks", isCompleteActTasks);
            json.Add("playerCategory", playerCategory);
            json.Add("playerScore", playerScore);
            json.Add("lastAddScoreTime", lastAddScoreTime);
            json.Add("streakCount", streakCount);
            json.Add("lastStreakCount", lastStreakCount);
            json.Add("roundCount", roundCount);
            json.Add("trackStreakCount", trackStreakCount);
            json.Add("trackLastStreakCount", trackLastStreakCount);
            json.Add("trackRoundCount", trackRoundCount);
            json.Add("curRank", curRank);
            json.Add("scoreGrade", scoreGrade);
            json.Add("scoreCurGrade", scoreCurGrade);
            json.Add("isScoreRankUp", isScoreRankUp);
            json.Add("hasGotOverAwards", hasGotOverAwards);
            json.Add("hasGotNPCHeadIconsAndNames", hasGotNPCHeadIconsAndNames);
            // The ranking is not saved, because RefreshRankList rebuilds it from the player's
            // fields and the rivals.
            MTJSONObject npcList = MTJSONObject.CreateList();
            for (int i = 0; i < npcs.Count; i++)
            {
                npcList.Add(npcs[i].SerializeToJson());
            }
            json.Add("npcs", npcList);
        }
        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        // With null data these fields keep their current values.
        if (data != null)
        {
            playerSnowLevel = data.GetInt("playerSnowLevel", 0);
            lastPlayerSnowLevel = data.GetInt("lastPlayerSnowLevel", 0);
            isCompleteActTasks = data.GetBool("isCompleteActTasks", false);
            playerCategory = data.GetString("playerCategory", string.Empty);
            playerScore = data.GetInt("playerScore", 0);
            lastAddScoreTime = data.GetLong("lastAddScoreTime", 0);
            streakCount = data.GetInt("streakCount", 0);
            lastStreakCount = data.GetInt("lastStreakCount", 0);
            roundCount = data.GetInt("roundCount", 0);
            trackStreakCount = data.GetInt("trackStreakCount", 0);
            trackLastStreakCount = data.GetInt("trackLastStreakCount", 0);
            trackRoundCount = data.GetInt("trackRoundCount", 0);
            curRank = data.GetInt("curRank", 0);
            scoreGrade = data.GetInt("scoreGrade", 0);
            scoreCurGrade = data.GetInt("scoreCurGrade", 0);
            isScoreRankUp = data.GetBool("isScoreRankUp", false);
            hasGotOverAwards = data.GetBool("hasGotOverAwards", false);
            hasGotNPCHeadIconsAndNames = data.GetBool("hasGotNPCHeadIconsAndNames", false);
            // Saved rivals replace the current list. If the save has no "npcs" entry, the list
            // stays empty and PreCreateNpc will create new rivals.
            npcs.Clear();
            MTJSONObject npcList = data.Get("npcs");
            if (npcList != null && npcList.isList)
            {
                for (int i = 0; i < npcList.count; i++)
                {
                    NPCModel npc = new NPCModel();
                    npc.DeserializeFromJson(npcList[i]);
                    npcs.Add(npc);
                }
            }
        }
    }

    /// <summary>
    /// A simulated rival: every refreshTime minutes of its category it plays refreshMin to
    /// refreshMax levels, each worth oneLevelScoreMin to oneLevelScoreMax.
    /// </summary>
    public class NPCModel
    {
        public string npcCategory = string.Empty;
        public string fbID = string.Empty;
        public string defaultHeadIconID = string.Empty;
        public string name = string.Empty;
        public int score;
        public long lastRefreshTime;

        public void Refresh(long start, long now)
        {
            SnowBallNpcCategoryItem conf = SnowBallActivityConfig.Instance.GetNpcItemDataByCategory(npcCategory);
            // refreshTime minutes are turned into 60 units per minute. The value is floored at one
            // minute, so a zero or negative config still gives a positive step and the loop below
            // ends.
            long step = Math.Max(1, conf.refreshTime) * 60L;
            if (lastRefreshTime == 0)
            {
                // The first refresh anchors at the event start, so a rival created late catches up
                // on every step since then.
                lastRefreshTime = start;
            }
            // Example: refreshTime 10 gives a step of 600. If 1900 has passed, 3 steps run,
            // lastRefreshTime moves forward by 1800, and the remaining 100 carries over to the
            // next call.
            while (now - lastRefreshTime >= step)
            {
                // The +1 makes the upper bound inclusive: refreshMin 2 and refreshMax 4 give 2, 3
                // or 4 levels.
                int levels = UnityEngine.Random.Range(conf.refreshMin, conf.refreshMax + 1);
                for (int i = 0; i < levels; i++)
                {
                    score += UnityEngine.Random.Range(conf.oneLevelScoreMin, conf.oneLevelScoreMax + 1);
                }
                lastRefreshTime += step;
            }
        }

        public MTJSONObject SerializeToJson()
        {
            MTJSONObject json = MTJSONObject.CreateDict();
            json.Add("npcCategory", npcCategory);
            json.Add("fbID", fbID);
            json.Add("defaultHeadIconID", defaultHeadIconID);
            json.Add("name", name);
            json.Add("score", score);
            json.Add("lastRefreshTime", lastRefreshTime);
            return json;
        }

        public void DeserializeFromJson(MTJSONObject data)
        {
            npcCategory = data.GetString("npcCategory", string.Empty);
            fbID = data.GetString("fbID", string.Empty);
            defaultHeadIconID = data.GetString("defaultHeadIconID", string.Empty);
            name = data.GetString("name", string.Empty);
            score = data.GetInt("score", 0);
            lastRefreshTime = data.GetLong("lastRefreshTime", 0);
        }
    }

    /// <summary>
    /// One row of the ranking: the player or a rival, with its score and rank.
    /// </summary>
    public class RankListItemData : ActivityMagicRankList.ItemDataBase
    {
        public int rank;
        public int scoreCount;
        public long scoreTime;
        public bool isSelf;
        private NPCModel _npc;

        public static RankListItemData ForSelf(int score, long time)
        {
            RankListItemData data = new RankListItemData();
            data.isSelf = true;
            data.scoreCount = score;
            data.scoreTime = time;
            return data;
        }

        public static RankListItemData ForNPC(NPCModel npc)
        {
            RankListItemData data = new RankListItemData();
            data._npc = npc;
            data.scoreCount = npc.score;
            // A rival's tie-break time is its last refresh step.
            data.scoreTime = npc.lastRefreshTime;
            return data;
        }

        public void SetHeadIconAndName(Image img, Text nameTxt)
        {
            if (isSelf)
            {
                // The player's own row shows the Facebook portrait and the player's name.
                img.sprite = FacebookHelper.Instance.GetUserHeadPortrait();
                nameTxt.text = GameManager.Instance.User.PlayerName;
            }
            else
            {
                if (!string.IsNullOrEmpty(_npc.fbID))
                {
                    // Rivals with an fbID load a bundled portrait by that id. The others use the
                    // avatar icon numbered by defaultHeadIconID.
                    img.sprite = AssetBundleManager.Instance.LoadAsset<Sprite>(string.Format("Assets/Art/AbResources/Activity/FacebookHeadPortrait/{0}.png", _npc.fbID), null);
                }
                else
                {
                    img.sprite = AssetUtility.CreateIconImage("Avata" + _npc.defaultHeadIconID);
                }
                img.gameObject.SetActive(true);
                nameTxt.text = _npc.name;
            }
        }
    }
}
