using System;
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// Saved progress of the toy car race: the car the player drives (1 to 5, 0 before choosing), the
/// player's pillow score and rank against four simulated rivals, and the state of the three
/// personal rewards and the team reward in awardsGotLog (0 not reached, 1 reached, 2 paid; index 3
/// is the team reward, 1 when the player's car won).
/// </summary>
public class ToyCarRacingActivityUserModel : ActivityUserModel
{
    public const int PERSONAL_AWARD_COUNT = 3;
    public const int NPC_COUNT = 4;

    public int period;              // 0 choosing a car, 1 racing
    public int carId;
    public int teamSelectCount;     // car taps in the choosing panel, for tracking
    public int score;
    public int rank = 1;
    public bool isMainUIRaceStarted;
    public int lastMainUIShowScore;
    public string playerGroupId = string.Empty;
    public int[] awardsGotLog = new int[PERSONAL_AWARD_COUNT + 1];
    public List<NPCModel> npcs = new List<NPCModel>();

    /// <summary>
    /// The personal rewards in order of their scores, from the config.
    /// </summary>
    public List<ToyCarActivityConfig.PersonalAwardsConf> personalAwardConfs
    {
        get
        {
            List<ToyCarActivityConfig.PersonalAwardsConf> confs = new List<ToyCarActivityConfig.PersonalAwardsConf>();
            for (int i = 1; i <= PERSONAL_AWARD_COUNT; i++)
            {
                confs.Add(ToyCarActivityConfig.Current.GetPersonalAwards(i));
            }
            return confs;
        }
    }

    /// <summary>
    /// Brings the rivals' scores up to now (or to the time-up moment) and ranks everyone by score;
    /// equal scores share a rank. The player's group, and with it the rivals' groups, is picked on
    /// the first call from yesterday's passed levels.
    /// </summary>
    public void RefreshNPCs()
    {
        if (string.IsNullOrEmpty(playerGroupId) || npcs.Count < NPC_COUNT)
        {
            DailyPassLevelCountUserModel passModel = GameManager.Instance.User.GetDataModel<DailyPassLevelCountUserModel>();
            ToyCarActivityConfig.PlayerGroupConf groupConf = ToyCarActivityConfig.Current.GetPlayerGroupConf(passModel.DailyPassLevelCount);
            playerGroupId = groupConf.groupId;
            for (int i = npcs.Count; i < NPC_COUNT; i++)
            {
                NPCModel npc = new NPCModel();
                npc.groupId = groupConf.npcGroups[i];
                npcs.Add(npc);
            }
        }

        long now = TimeUtil.GetUTCTimestamp();
        if (timeLeft <= 0 && timeUpTime > 0)
        {
            now = Math.Min(now, timeUpTime);
        }
        long start = startTime > 0 ? startTime : now;
        for (int i = 0; i < npcs.Count; i++)
        {
            npcs[i].Refresh(start, now);
        }

        List<int> scores = new List<int>();
        scores.Add(score);
        for (int i = 0; i < npcs.Count; i++)
        {
            scores.Add(npcs[i].score);
        }
        rank = RankOf(score, scores);
        for (int i = 0; i < npcs.Count; i++)
        {
            npcs[i].rank = RankOf(npcs[i].score, scores);
        }
    }

    private static int RankOf(int value, List<int> scores)
    {
        int higher = 0;
        for (int i = 0; i < scores.Count; i++)
        {
            if (scores[i] > value)
            {
                higher++;
            }
        }
        return higher + 1;
    }

    /// <summary>
    /// Marks the personal rewards whose score has been reached.
    /// </summary>
    public void UpdatePersonalAwardsLog()
    {
        List<ToyCarActivityConfig.PersonalAwardsConf> confs = personalAwardConfs;
        for (int i = 0; i < PERSONAL_AWARD_COUNT; i++)
        {
            if (awardsGotLog[i] == 0 && confs[i] != null && score >= confs[i].score)
            {
                awardsGotLog[i] = 1;
            }
        }
    }

    /// <summary>
    /// At the end of the race the team reward is won when the player's car is first.
    /// </summary>
    public void UpdateTeamAwardLog()
    {
        if (awardsGotLog[PERSONAL_AWARD_COUNT] == 0 && carId > 0 && rank == 1)
        {
            awardsGotLog[PERSONAL_AWARD_COUNT] = 1;
        }
    }

    public override void Reset()
    {
        base.Reset();
        period = 0;
        carId = 0;
        teamSelectCount = 0;
        score = 0;
        rank = 1;
        isMainUIRaceStarted = false;
        lastMainUIShowScore = 0;
        playerGroupId = string.Empty;
        awardsGotLog = new int[PERSONAL_AWARD_COUNT + 1];
        npcs.Clear();
    }

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        MTJSONObject json = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("period", period);
            json.Add("carId", carId);
            json.Add("teamSelectCount", teamSelectCount);
            json.Add("score", score);
            json.Add("rank", rank);
            json.Add("isMainUIRaceStarted", isMainUIRaceStarted);
            json.Add("lastMainUIShowScore", lastMainUIShowScore);
            json.Add("playerGroupId", playerGroupId);
            for (int i = 0; i < awardsGotLog.Length; i++)
            {
                json.Add("awardsGotLog" + i, awardsGotLog[i]);
            }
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
        if (data != null)
        {
            period = data.GetInt("period", 0);
            carId = data.GetInt("carId", 0);
            teamSelectCount = data.GetInt("teamSelectCount", 0);
            score = data.GetInt("score", 0);
            rank = data.GetInt("rank", 1);
            isMainUIRaceStarted = data.GetBool("isMainUIRaceStarted", false);
            lastMainUIShowScore = data.GetInt("lastMainUIShowScore", 0);
            playerGroupId = data.GetString("playerGroupId", string.Empty);
            for (int i = 0; i < awardsGotLog.Length; i++)
            {
                awardsGotLog[i] = data.GetInt("awardsGotLog" + i, 0);
            }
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
    /// A simulated rival: it plays a level every refreshSpeed minutes of its group, up to a daily
    /// number of passes rolled each day, and gains pillows for each.
    /// </summary>
    public class NPCModel
    {
        public string groupId = string.Empty;
        public string headPicPath = string.Empty;
        public int score;
        public int rank = 1;
        public long lastRefreshTime;
        public int levelPassedCurDay;
        public int maxLevelPerDay = -1;

        public void Refresh(long start, long now)
        {
            ToyCarActivityConfig.NPCGroupConf conf = ToyCarActivityConfig.Current.GetNPCGroupConf(groupId);
            long step = Math.Max(1, conf.refreshSpeed) * 60L;
            if (lastRefreshTime == 0)
            {
                lastRefreshTime = start;
            }
            if (maxLevelPerDay < 0)
            {
                maxLevelPerDay = UnityEngine.Random.Range(conf.minDailyPass, conf.maxDailyPass + 1);
            }
            while (now - lastRefreshTime >= step)
            {
                long checkTime = lastRefreshTime + step;
                if (TimeManager.IsCrossDay(checkTime, lastRefreshTime))
                {
                    levelPassedCurDay = 0;
                    maxLevelPerDay = UnityEngine.Random.Range(conf.minDailyPass, conf.maxDailyPass + 1);
                }
                if (levelPassedCurDay < maxLevelPerDay)
                {
                    levelPassedCurDay++;
                    score += UnityEngine.Random.Range(conf.minPillowCountPerMission, conf.maxPillowCountPerMission + 1);
                }
                lastRefreshTime = checkTime;
            }
        }

        public MTJSONObject SerializeToJson()
        {
            MTJSONObject json = MTJSONObject.CreateDict();
            json.Add("groupId", groupId);
            json.Add("headPicPath", headPicPath);
            json.Add("score", score);
            json.Add("rank", rank);
            json.Add("lastRefreshTime", lastRefreshTime);
            json.Add("levelPassedCurDay", levelPassedCurDay);
            json.Add("maxLevelPerDay", maxLevelPerDay);
            return json;
        }

        public void DeserializeFromJson(MTJSONObject data)
        {
            groupId = data.GetString("groupId", string.Empty);
            headPicPath = data.GetString("headPicPath", string.Empty);
            score = data.GetInt("score", 0);
            rank = data.GetInt("rank", 1);
            lastRefreshTime = data.GetLong("lastRefreshTime", 0);
            levelPassedCurDay = data.GetInt("levelPassedCurDay", 0);
            maxLevelPerDay = data.GetInt("maxLevelPerDay", -1);
        }
    }
}
