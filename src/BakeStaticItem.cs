/*
 * Serializable value holding six cutscene names: a begin and an end cutscene for each of three
 * places (house, island and downtown). The constructor sets all six together, in that order.
 */
using System;
using UnityEngine;
using QuabeRex.Utils;

[Serializable]
public struct BakeStaticItem
{
    public string beginCutscene_House;
    public string endCutscene_House;
    public string beginCutscene_Island;
    public string endCutscene_Island;
    public string beginCutscene_Downtown;
    public string endCutscene_Downtown;

    public BakeStaticItem(string beginCtHouseValue, string endCtHouseValue, string beginCtIslandValue, string endCtIslandValue, string beginCtDowntownValue, string endCtDowntownValue)
    {
        beginCutscene_House = beginCtHouseValue;
        endCutscene_House = endCtHouseValue;
        beginCutscene_Island = beginCtIslandValue;
        endCutscene_Island = endCtIslandValue;
        beginCutscene_Downtown = beginCtDowntownValue;
        endCutscene_Downtown = endCtDowntownValue;
    }
}
