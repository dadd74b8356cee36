/*
 * Holds rewarded-video ad settings, one instance per file in VideoAdsEnums.fileNames, added in
 * that order by Init. Current picks the instance at the user's adsConfigIndex, so Init must have
 * run and the index must be within the list; with no user it returns a fresh instance with field
 * defaults. Derived properties convert the day and hour settings to seconds.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

public class VideoAdsConfig
{
  public const int UNLOCK_LEVEL = 50;
  public const int UNLOCK_LEVEL1 = 114;

  /// <summary>
  /// Lowest of the five unlock levels in a loaded config; instances built without data keep 0.
  /// </summary>
  public int minUnlockLevel;
  public int unlockDays = 7;
  public bool neadRecordPay = true;
  public float coldDownTimeHours = 20f;
  public int totalShowCountMax = 10;

  public int taskUnlockLevel = 50;
  public int taskShowCountMax = 3;
  public int taskCoinsReward = 50;

  public int energyUnlockLevel = 50;
  public int energyShowCountMax = 3;

  public int LevelWinUnlockLevel = 50;
  public int levelWinShowCountMax = 1;
  public float levelWinCoinsTimes = 2;

  public int buildingSpeedUpUnlockLevel = 50;
  public int buildingSpeedUpCountMax = 4;
  public float buildingSpeedUpHours = 1;

  public bool addFiveAdsOpen = true;
  public int AddFiveUnlockLevel = 114;

  private VideoAdsConfig()
  {
  }

  private VideoAdsConfig(Dictionary<string, MTJSONObject> rawData)
  {
    if (null != rawData)
    {
      // More than one object only logs an error; whichever the enumerator yields first is read
      // either way.
      if (rawData.Count != 1)
        MTDebug.LogError("VideoAdsConfig::Init: Config should has only one object.");
      var enumerator = rawData.GetEnumerator();
      enumerator.MoveNext();

      var iter = enumerator.Current.Value.dict;

      unlockDays = iter["unlockDays"].GetInt("Value", 0);

      // Starts at int.MaxValue so the first Min takes the task level; with 50, 50, 50, 60 and 114
      // the result is 50. Unlock keys are optional and keep their defaults when absent.
      minUnlockLevel = int.MaxValue;

      if (iter.ContainsKey("taskUnlockLevel"))
      {
        taskUnlockLevel = iter["taskUnlockLevel"].GetInt("Value", 0);
      }

      minUnlockLevel = Mathf.Min(minUnlockLevel, taskUnlockLevel);

      if (iter.ContainsKey("energyUnlockLevel"))
      {
        energyUnlockLevel = iter["energyUnlockLevel"].GetInt("Value", 0);
      }

      minUnlockLevel = Mathf.Min(minUnlockLevel, energyUnlockLevel);

      if (iter.ContainsKey("LevelWinUnlockLevel"))
      {
        LevelWinUnlockLevel = iter["LevelWinUnlockLevel"].GetInt("Value", 0);
      }

      minUnlockLevel = Mathf.Min(minUnlockLevel, LevelWinUnlockLevel);

      if (iter.ContainsKey("buildingSpeedUpUnlockLevel"))
      {
        buildingSpeedUpUnlockLevel = iter["buildingSpeedUpUnlockLevel"].GetInt("Value", 0);
      }

      minUnlockLevel = Mathf.Min(minUnlockLevel, buildingSpeedUpUnlockLevel);

      if (iter.ContainsKey("AddFiveUnlockLevel"))
      {
        AddFiveUnlockLevel = iter["AddFiveUnlockLevel"].GetInt("Value", 0);
      }

      minUnlockLevel = Mathf.Min(minUnlockLevel, AddFiveUnlockLevel);

      // The remaining keys are read without a presence check, so each file is expected to contain
      // them; every value sits under a Value field with 0 or false passed as the default.
      neadRecordPay = iter["neadRecordPay"].GetBool("Value", false);
      coldDownTimeHours = iter["coldDownTimeHours"].GetFloat("Value", 0f);

      totalShowCountMax = iter["totalShowCountMax"].GetInt("Value", 0);

      taskShowCountMax = iter["taskShowCountMax"].GetInt("Value", 0);
      taskCoinsReward = iter["taskCoinsReward"].GetInt("Value", 0);

      energyShowCountMax = iter["energyShowCountMax"].GetInt("Value", 0);
      levelWinShowCountMax = iter["levelWinShowCountMax"].GetInt("Value", 0);
      buildingSpeedUpCountMax = iter["buildingSpeedUpCountMax"].GetInt("Value", 0);

      buildingSpeedUpHours = iter["buildingSpeedUpHours"].GetFloat("Value", 0);

      levelWinCoinsTimes = iter["levelWinCoinsTimes"].GetFloat("Value", 0);

      addFiveAdsOpen = iter["addFiveAdsOpen"].GetBool("Value", false);
    }
  }

  private static List<VideoAdsConfig> confList = new List<VideoAdsConfig>();

  public static VideoAdsConfig Current
  {
    get
    {
      if (GameManager.Instance.User != null)
        return confList[GameManager.Instance.User.videoAdsModel.adsConfigIndex];
      // Each call without a user builds a new instance, so changes made to it are not kept.
      return new VideoAdsConfig();
    }
  }

  public int unlockDaysSeconds
  {
    get
    {
      // 7 days gives 604800 seconds.
      return unlockDays * 24 * 60 * 60;
    }
  }

  public int coldDownTimeSecs
  {
    get
    {
      // The cast truncates: 20 hours gives 72000, and 0.0001 hours gives 0.
      return (int)(coldDownTimeHours * 60 * 60);
    }
  }

  public int buildingSpeedUpSecs
  {
    get
    {
      return (int)(buildingSpeedUpHours * 3600);
    }
  }

  public static void Init()
  {
    // Each call appends to confList, whose positions must match adsConfigIndex values.
    foreach (string filename in VideoAdsEnums.fileNames)
    {
      confList.Add(new VideoAdsConfig(Singleton<GameConfig>.Instance.GetConfig(filename).dict));
    }
  }
}
