/*
 * Holds game-wide tuning values as static fields, some with defaults, and overwrites them from the
 * common section of GameConfig. Init takes the first object in that section, walks its keys, and
 * passes each entry's "value" member to InitCommonValue. InitCommonValue matches the key against
 * CommonConfEnum names and stores the value as an int, a rebuilt list or set, a string, or award
 * items. Fields whose key is absent keep their default, or stay zero or null. GetBuildTimeCost
 * reads two parallel lists filled here, so Init must run before it is called.
 */
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;

public class CommonConfig
{

    static CommonConfig _instance;
    public static int energyMax = 5;
    public static int recoverInterval = 1800;
    public static int initCash;
    public static int initStar;
    public static int diamondPriceOfFullEnergy;
    public static int facebookConnectBoxDiamondAward = 90;
    public static int facebookConnectBoxAutoInterval = 7200;
    /// <summary>
    /// Stays -1 when the facebookConnectBoxAutoLevel list is empty or never loaded; otherwise
    /// InitCommonValue sets it to the smallest level in that list.
    /// </summary>
    public static int facebookConnectBoxAutoShowLevelLimit = -1;
    public static HashSet<int> facebookConnectBoxAutoLevels;
    public static List<int> mapAutoBoxesOrder;
    public static float cameraWaitTime;
    public static int dailyBonuesEnableLevel;
    public static int dailyBonusTimeFirstDayMinutes;
    public static int dailybonusTimeIntervalMinutes;
    public static List<int> buildTimeLength;
    public static List<int> buildTimeCost;
    public static string GameVersion;
    public static int levelEndBonusGold;
    public static List<SystemAwardItem> levelEndBonusAwards;


    /// <summary>
    /// Maps remaining time to a cost through parallel threshold and cost lists. For example, with
    /// buildTimeLength [60, 300] and buildTimeCost [1, 5], 30 returns 1, 100 returns 5, and 500
    /// matches no threshold and also returns 5. Zero or negative time costs nothing.
    /// </summary>
    public static int GetBuildTimeCost(long leftTime)
    {
        if (leftTime <= 0)
        {
            return 0;
        }
        // Thresholds are tested in list order, so they must be ascending for the first match to be
        // the right tier, and buildTimeCost needs at least as many entries as buildTimeLength.
        for (int i = 0; i < buildTimeLength.Count; ++i)
        {
            if (leftTime < buildTimeLength[i])
            {
                return buildTimeCost[i];
            }
        }
        // Times at or above every threshold use the cost paired with the last threshold.
        return buildTimeCost[buildTimeLength.Count - 1];
    }
    
    
    public static int VisitingGeneratedRandomNameCount = 10;
    public static int VisitingGeneratedRandomLockSkinMaxCount = 2;

    //首付弹窗数据
    public static int FirstPromotionComeOutLevel = 0;
    public static int FirstPromotionComeOutDay = 0;
    public static int FirstPromotionComeOutCoins = 0;
    public static int OtherPromotionComeOutLevel = 0;
    public static int OtherPromotionComeOutDay = 0;
    public static int OtherPromotionComeOutCoins = 0;
    
    public static string SRVersion;

    public static List<int> VideoAdsNewPlayerGroups;    // 视频广告实验: 新玩家AB测组别

    CommonConfig()
    {

    }
    /// <summary>
    /// Created on first access; the constructor is private, so this getter is the only way to get
    /// an instance.
    /// </summary>
    public static CommonConfig Instance
    {

        get
        {
            if (_instance == null)
            {
                _instance = new CommonConfig();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Maps each config key to its entry object, taken from the first object of the common config
    /// section.
    /// </summary>
    Dictionary<string, MTJSONObject> _data;

    public void Init()
    {
        var confName = CommonConfEnumsFileEnum.CommonConf.ToString();
        Dictionary<string, MTJSONObject> commPart = GameConfig.Instance.GetConfig(confName).dict;
        if (commPart != null)
        {
            // A count other than one is only logged; loading continues with the first object the
            // enumerator yields.
            if (commPart.Count != 1)
            {
                MTDebug.LogError("CommonConfig::Init: Config should has only one object.");
            }

            Dictionary<string, MTJSONObject>.Enumerator firstPart = commPart.GetEnumerator();
            firstPart.MoveNext();
            _data = firstPart.Current.Value.dict;
            foreach (KeyValuePair<string, MTJSONObject> subPair in _data)
            {
                string keyName = subPair.Key;
                Dictionary<string, MTJSONObject> commondata = subPair.Value.dict;
                // Each entry must carry a "value" member, otherwise the dictionary indexer throws
                // and the remaining keys are not loaded.
                InitCommonValue(keyName, commondata["value"]);
            }
        }
        else
        {
            MTDebug.LogError("CommonConfig::Init: Config is null.");
        }
    }

    /// <summary>
    /// Compares the key with each CommonConfEnum member name in turn and ignores keys that match
    /// none. List-valued keys replace their field with a new collection rather than appending, so a
    /// repeated Init does not accumulate entries.
    /// </summary>
    void InitCommonValue(string keystr, MTJSONObject jsObj)
    {
        if (keystr == CommonConfEnum.diamondPriceOfFullEnergy.ToString())
        {
            diamondPriceOfFullEnergy = jsObj.i;
        }
        else if (keystr == CommonConfEnum.initCash.ToString())
        {
            initCash = jsObj.i;
        }
        else if (keystr == CommonConfEnum.energyMax.ToString())
        {
            energyMax = jsObj.i;
        }
        else if (keystr == CommonConfEnum.recoverInterval.ToString())
        {
            recoverInterval = jsObj.i;
        }
        else if (keystr == CommonConfEnum.facebookConnectBoxDiamondAward.ToString())
        {
            facebookConnectBoxDiamondAward = jsObj.i;
        }
        else if (keystr == CommonConfEnum.facebookConnectBoxAutoInterval.ToString())
        {
            facebookConnectBoxAutoInterval = jsObj.i;
        }
        else if (keystr == CommonConfEnum.facebookConnectBoxAutoLevel.ToString())
        {
			List<MTJSONObject> facebookConnectBoxAutoLevelsList = jsObj.list;
			// The set and the limit are rebuilt together. For example, [12, 5, 20] gives the set
			// {12, 5, 20} and a limit of 5, and duplicate levels collapse into one set entry.
			facebookConnectBoxAutoLevels = new HashSet<int>();
            facebookConnectBoxAutoShowLevelLimit = -1;
            for (int i = 0; i < facebookConnectBoxAutoLevelsList.Count; ++i)
            {
                int level = facebookConnectBoxAutoLevelsList[i].i;
                facebookConnectBoxAutoLevels.Add(level);
                if (facebookConnectBoxAutoShowLevelLimit == -1)
                {
                    facebookConnectBoxAutoShowLevelLimit = level;
                }
                else
                {
                    facebookConnectBoxAutoShowLevelLimit = Mathf.Min(facebookConnectBoxAutoShowLevelLimit, level);
                }
            }
        }
        else if (keystr == CommonConfEnum.mapAutoBoxesOrder.ToString())
        {
            List<MTJSONObject> mapAutoBoxesOrderList = jsObj.list;
            mapAutoBoxesOrder = new List<int>();
            for (int i = 0; i < mapAutoBoxesOrderList.Count; ++i)
            {
                mapAutoBoxesOrder.Add(mapAutoBoxesOrderList[i].i);
            }
        }
        else if (keystr == CommonConfEnum.cameraWaitTime.ToString())
        {
			// The config integer is scaled by 0.001, so 1500 becomes 1.5f.
			cameraWaitTime = jsObj.i * 0.001f;
        }
        else if (keystr == CommonConfEnum.dailyBonuesEnableLevel.ToString())
        {
            dailyBonuesEnableLevel = jsObj.i;
        }
        else if (keystr == CommonConfEnum.dailyBonusTimeFirstDayMinutes.ToString())
        {
            dailyBonusTimeFirstDayMinutes = jsObj.i;
        }
        else if (keystr == CommonConfEnum.dailybonusTimeIntervalMinutes.ToString())
        {
            dailybonusTimeIntervalMinutes = jsObj.i;
        }
        else if (keystr == CommonConfEnum.buildTimeCost.ToString())
        {
            List<MTJSONObject> buildTimeCostList = jsObj.list;
            buildTimeCost = new List<int>();
            for (int i = 0; i < buildTimeCostList.Count; ++i)
            {
                buildTimeCost.Add(buildTimeCostList[i].i);
            }
        }
        else if (keystr == CommonConfEnum.buildTimeLength.ToString())
        {
            List<MTJSONObject> buildTimeLengthList = jsObj.list;
            buildTimeLength = new List<int>();
            for (int i = 0; i < buildTimeLengthList.Count; ++i)
            {
                buildTimeLength.Add(buildTimeLengthList[i].i);
            }
        }
        else if (keystr == CommonConfEnum.GooglePlay.ToString())
        {
            // GameVersion and SRVersion are read from keys whose names differ from the field
            // names, so search by the enum members used here.
            GameVersion = jsObj.s;
        }
        else if (keystr == CommonConfEnum.levelEndBonusGold.ToString())
        {
            levelEndBonusGold = jsObj.i;
        }
        else if (keystr == CommonConfEnum.levelEndBonusAwards.ToString())
        {
            List<MTJSONObject> awards = jsObj.list;
            // Items are collected in a local list and assigned only after every SystemAwardItem
            // has been built.
            List<SystemAwardItem> items = new List<SystemAwardItem>();
            foreach (MTJSONObject v in awards)
            {
                SystemAwardItem s = new SystemAwardItem(v);
                items.Add(s);
            }
            levelEndBonusAwards = items;
        }
        else if (keystr == CommonConfEnum.VisitingGeneratedRandomNameCount.ToString())
        {
            VisitingGeneratedRandomNameCount = jsObj.i;
        }
        else if (keystr == CommonConfEnum.VisitingGeneratedRandomLockSkinMaxCount.ToString())
        {
            VisitingGeneratedRandomLockSkinMaxCount = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FirstPromotionComeOutLevel.ToString())
        {
            FirstPromotionComeOutLevel= jsObj.i;
        }
        else if (keystr == CommonConfEnum.FirstPromotionComeOutDay.ToString())
        {
            FirstPromotionComeOutDay = jsObj.i;
        }
        else if (keystr == CommonConfEnum.FirstPromotionComeOutCoins.ToString())
        {
            FirstPromotionComeOutCoins = jsObj.i;
        }
        else if (keystr == CommonConfEnum.OtherPromotionComeOutLevel.ToString())
        {
            OtherPromotionComeOutLevel = jsObj.i;
        }
        else if (keystr == CommonConfEnum.OtherPromotionComeOutDay.ToString())
        {
            OtherPromotionComeOutDay = jsObj.i;
        }
        else if (keystr == CommonConfEnum.OtherPromotionComeOutCoins.ToString())
        {
            OtherPromotionComeOutCoins = jsObj.i;
        }
        else if (keystr == CommonConfEnum.SRVersion_GooglePlay.ToString())
        {
            SRVersion = jsObj.s;
        }
        else if (keystr == CommonConfEnum.VideoAdsNewPlayerGroups.ToString())
        {
            List<MTJSONObject> videoAdsGroupList = jsObj.list;
            VideoAdsNewPlayerGroups = new List<int>();
            for (int i = 0; i < videoAdsGroupList.Count; ++i)
            {
                VideoAdsNewPlayerGroups.Add(videoAdsGroupList[i].i);
            }
        }
    }
}
