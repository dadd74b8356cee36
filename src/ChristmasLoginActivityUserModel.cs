/*
 * Saved state of the Christmas login activity on top of the base activity model: how many days are
 * unlocked and collected, whether a new collection is waiting to be shown, and one played flag per
 * day's cutscene. SerializeToJson and DeserializeFromJson use the same keys, with the flag list
 * stored as cutSceneStateList.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using QuabeRex.Utils;

public class ChristmasLoginActivityUserModel : ActivityUserModel
{
    /// <summary>
    /// Starts at 1 so that the first day is open before any refresh.
    /// </summary>
    public int mayGetCount = 1;
    public int alreadyGetCount;
    public bool isCanUpdateProgress;
    public List<bool> cutsceneFinishStateList = new List<bool>();

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once the activity is closed and its close cutscene triggered, the base data is written
        // in clear mode and none of this model's fields are added.
        var jsonData = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (isClosed && isCloseCutsceneTriggered)
        {
            return jsonData;
        }
        jsonData.Add("mayGetCount", mayGetCount);
        jsonData.Add("alreadyGetCount", alreadyGetCount);
        jsonData.Add("isCanUpdateProgress", isCanUpdateProgress);
        var stateJson = MTJSONObject.CreateList();
        for (int i = 0; i < cutsceneFinishStateList.Count; i++)
        {
            stateJson.Add(cutsceneFinishStateList[i]);
        }
        jsonData.Add("cutSceneStateList", stateJson);

        return jsonData;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if (data != null)
        {
            // Missing keys read as 0 or false, so a save without mayGetCount gets 0 here, not the
            // field default of 1.
            mayGetCount = data.GetInt("mayGetCount", 0);
            alreadyGetCount = data.GetInt("alreadyGetCount", 0);
            isCanUpdateProgress = data.GetBool("isCanUpdateProgress", false);

            MTJSONObject cutsceneList = data.Get("cutSceneStateList");
            // The list is rebuilt from the save. A save without the "cutSceneStateList" key gets
            // one false entry for each possible day.
            cutsceneFinishStateList.Clear();
            if (cutsceneList == null)
            {
                for (int i = 0; i < ChristmasLoginActivityController.MAX_GET_COUNT; i++)
                {
                    cutsceneFinishStateList.Add(false);
                }
                return;
            }
            for (int i = 0; i < cutsceneList.list.Count; i++)
            {
                cutsceneFinishStateList.Add(cutsceneList.list[i].b);
            }
        }
        else
        {
            Reset();
        }
    }

    public override void Reset()
    {
        base.Reset();
        mayGetCount = 1;
        alreadyGetCount = 0;
        isCanUpdateProgress = false;
        cutsceneFinishStateList.Clear();
        // Refills one false flag per day, so the list has MAX_GET_COUNT entries and any collected
        // count from 1 to 14 indexes inside it.
        for (int i = 0; i < ChristmasLoginActivityController.MAX_GET_COUNT; i++)
        {
            cutsceneFinishStateList.Add(false);
        }
    }
}
