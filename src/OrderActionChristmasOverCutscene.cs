/*
 * Ends the Christmas login event once its recorded end time has passed: it restores the character
 * skin, marks the end as played and destroys the Christmas map controller object. Until that time
 * comes, it keeps a single persistent "ChristmasMap" object carrying that controller alive across
 * scene loads. GetEndScenePath picks the end cutscene prefab that matches the player's current
 * map.
 */
using UnityEngine;
using QuabeRex.Utils;

public class OrderActionChristmasOverCutscene : IOrderAction {

    /// <summary>
    /// 圣诞活动结束后出现的过场剧情
    /// </summary>
    public const string CHRISTMAS_END_CUTSCENE_HOUSE = "Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/E_Seasonal_Christmas_End.prefab";
    public const string CHRISTMAS_END_CUTSCENE_IMIST = "Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/E_Seasonal_Christmas_End_IMist.prefab";
    public const string CHRISTMAS_END_CUTSCENE_ISLAND = "Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/E_Seasonal_Christmas_End_Island.prefab";
    public const string CHIRSTMAS_END_CUTSCENE_DOWNTOWN = "Assets/Art/AbResources/Activity/ChristmasLogin/Cutscenes/E_Seasonal_Christmas_End_Downtown.prefab";

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.ChristmasOverCutscene;
    }

    public bool Execute() 
    {
        ChristmasOverModel data = GameManager.Instance.User.GetDataModel<ChristmasOverModel>();
        if (data == null) 
            return false;

        // Nothing happens when there is no end time, when the end has already been handled, or
        // while the ChristmasLogin activity is still started.
        if (data.OverTime <= 0 || data.HasPlayed)
            return false;

        ActivityPeriod period = ActivityManager.Instance.GetActivityPeriod(ActivityType.ChristmasLogin);
        if (period == ActivityPeriod.Started)
            return false;
        
        // The event is over when the end time is at or before the current UTC timestamp.
        bool showEndCutscene = data.OverTime <= TimeUtil.GetUTCTimestamp(true);
        if (showEndCutscene)
        {
            // recover charactor skin
            ChristmasActivityMapController.RecoverCharactorSkin();

            // Setting HasPlayed makes later calls leave at the earlier check, so this cleanup runs
            // once.
            data.HasPlayed = true;

            if (ChristmasActivityMapController.Current != null)
            {
                GameObject.DestroyImmediate(ChristmasActivityMapController.Current.gameObject);              
            }
            return false;
        }
        else
        {
            // The controller object is created only when none exists, and DontDestroyOnLoad keeps
            // it through scene changes until the end branch destroys it.
            if (ChristmasActivityMapController.Current == null)
            {
                GameObject controllerObj = new GameObject();
                controllerObj.name = "ChristmasMap";
                controllerObj.AddComponent<ChristmasActivityMapController>();
                GameObject.DontDestroyOnLoad(controllerObj);
            }
        }

        return showEndCutscene;
    }

    private string GetEndScenePath()
    {
        // On the Island map the prefab depends on whether task T_IMEntranceEnterGate is finished;
        // Downtown has its own prefab, and every other map uses the house version.
        if (GameManager.Instance.User.CurrentMap == MapType.Island)
        {
            if (GameManager.Instance.User.GetTaskInfo("T_IMEntranceEnterGate").Status == TaskStatus.Finish)
            {
                return CHRISTMAS_END_CUTSCENE_ISLAND;
            }
            else
            {
                return CHRISTMAS_END_CUTSCENE_IMIST;
            }
        }
        else if (GameManager.Instance.User.CurrentMap == MapType.Downtown)
        {
            return CHIRSTMAS_END_CUTSCENE_DOWNTOWN;
        }

        return CHRISTMAS_END_CUTSCENE_HOUSE;
    }
}
