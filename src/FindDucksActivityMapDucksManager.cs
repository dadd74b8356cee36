/*
 * Places hidden ducks on the map and tracks which ones the player has found. Refresh picks four
 * spots whose names contain "_e_" and three others from EggPoints, and stores each chosen spot
 * with a flag that stays true until it is found. The chosen set is saved in PlayerPrefs as
 * "|"-separated EggPoints indices, where a trailing "_" marks a found spot; Awake hides every spot
 * and restores that set. HitDuck raycasts a tap, marks the first unfound chosen spot it hits,
 * saves, raises FoundADuckInMapEvent with the screen position and plays a sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class FindDucksActivityMapDucksManager : ActivityMapBaseController
{
    public const string MOM_DUCK_SOUND = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/Mamma_Duck_Quack_Ver_1.wav";
    public const string BABY_DUCK_SOUND = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/Baby_Duck_3_Calls_Ver_1.wav";

    public static FindDucksActivityMapDucksManager instance;

    public const string FoundADuckInMapEvent = "FindDucksActivityMapDucksManager.FoundADuckInMapEvent";

    /// <summary>
    /// Array positions are the indices in the saved string, so reordering this array changes which
    /// spots saved data refers to.
    /// </summary>
    public FindDucksMapItem[] EggPoints;

    public DuckMomAnimal duckMom;


    /// <summary>
    /// True while the spot's duck is unfound and shown; false once found.
    /// </summary>
    private Dictionary<FindDucksMapItem, bool> CurrentEggPoints;
    //最多四个_e_
    private int totalEasyEggCount = 4;
    //最多三个_h_
    private int totalHardEggCount = 3;

    private const string prefsKey = "MapDucksManager_map_duck_current_points";

    private bool _cheatVisiable;

    [ContextMenu("自动挂载EggPoints的引用")]
    public void AutoFindChildDuck()
    {
        // Spots are read from the children of the first child transform only.
        int count = this.transform.GetChild(0).childCount;
        EggPoints = new FindDucksMapItem[count];

        for (int i = 0; i < count; i++)
        {
            FindDucksMapItem md = this.transform.GetChild(0).GetChild(i).GetComponent<FindDucksMapItem>();
            if (md == null)
            {
                md = this.transform.GetChild(0).GetChild(i).gameObject.AddComponent<FindDucksMapItem>();
            }

            EggPoints[i] = md;
        }

    }

    [ContextMenu("自动挂载子节点的引用")]
    public void AutoFindMapDuckChildPoint()
    {
        for (int i = 0; i < EggPoints.Length; i++)
            EggPoints[i].AutoFindDuckChild();
    }

    protected override void Awake()
    {
        base.Awake();

        instance = this;
        // 反序列化
        CurrentEggPoints = new Dictionary<FindDucksMapItem, bool>();

        int count = EggPoints.Length;

        // Hides every spot listed in EggPoints.
        for (int i = 0; i < count; i++)
        {
            EggPoints[i].SetVisiable(false);
        }

        Deserialize();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    public void HitDuck(Vector3 pos)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);
        // Every hit within 500 units is checked, not only the nearest.
        RaycastHit[] hits = Physics.RaycastAll(ray, 500);

        for (int j = 0; j < hits.Length; j++)
        {
            RaycastHit hit = hits[j];
            foreach (FindDucksMapItem point in CurrentEggPoints.Keys)
            {
                // A hit counts only when the collider's grandparent is the spot object itself.
                if (hit.collider.transform.parent == null || hit.collider.transform.parent.parent == null)
                    continue;
                if (point.gameObject == hit.collider.transform.parent.parent.gameObject)
                {
                    // Spots already found are skipped; the first unfound match is handled and the
                    // method returns.
                    if (CurrentEggPoints[point])
                    {
                        CurrentEggPoints[point] = false;
                        point.SetVisiable(false);
                        Serialize();

                        Vector3 screenPos = Camera.main.WorldToScreenPoint(hit.collider.transform.position);
                        QuabeRex.EventManager.ExecuteEvent(FoundADuckInMapEvent, screenPos);

                        SoundManager.Instance.PlaySoundBundle(BABY_DUCK_SOUND, 0, 1.0f);
                        return;
                    }
                }
            }  
        }
        
    }

    public void Refresh()
    {
        foreach (FindDucksMapItem point in CurrentEggPoints.Keys)
        {
            if (CurrentEggPoints[point])
            {
                point.SetVisiable(false);
            }
        }
        CurrentEggPoints.Clear();



        List<FindDucksMapItem> easyEggPoints = new List<FindDucksMapItem>();
        List<FindDucksMapItem> hardEggPoints = new List<FindDucksMapItem>();

        // Entries in the previous set still carry "_" if found, so only its unfound indices match;
        // for "3|5_|8" spots 3 and 8 are excluded and 5 is not.
        string[] findedMapDucks = PlayerPrefs.GetString(prefsKey, string.Empty).Split('|');

        for (int i = 0; i < EggPoints.Length; i++)
        {
            //检测当前的数据Map鸭子是否已经被玩家找到了
            bool isFinded = false;
            for (int j = 0; j < findedMapDucks.Length; j++)
            {
                if (findedMapDucks[j] == i.ToString())
                {
                    isFinded = true;
                    break;
                }
            }
            //如果已经找到，就不再放到listEasy 或listHard里面
            if (isFinded)
            {
                continue;
            }


            string pointName = EggPoints[i].gameObject.name;
            if (pointName.Contains("_e_"))//简单
                easyEggPoints.Add(EggPoints[i]);
            else//困难
                hardEggPoints.Add(EggPoints[i]);
        }

        // Without four easy and three hard candidates it logs and returns, leaving the set empty
        // and the saved string unchanged.
        if (easyEggPoints.Count < totalEasyEggCount)
        {
            MTDebug.LogError("map egg ESAY point 数量太少");
            return;
        }

        if (hardEggPoints.Count < totalHardEggCount)
        {
            MTDebug.LogError("map egg HARD point 数量太少");
            return;
        }


        for (int i = 0; i < totalEasyEggCount; i++)
        {
            // Each pick is removed from its list, so no spot is added twice.
            int rm = UnityEngine.Random.Range(0, easyEggPoints.Count);
            CurrentEggPoints.Add(easyEggPoints[rm], true);
            easyEggPoints.RemoveAt(rm);
        }

        for (int i = 0; i < totalHardEggCount; i++)
        {
            int rm = UnityEngine.Random.Range(0, hardEggPoints.Count);
            CurrentEggPoints.Add(hardEggPoints[rm], true);
            hardEggPoints.RemoveAt(rm);
        }

        Serialize();
    }

    public void ShowDucks()
    {
        foreach (FindDucksMapItem point in CurrentEggPoints.Keys)
        {
            // Found spots stay hidden; this also ends the cheat view so it can be shown again.
            point.SetVisiable(CurrentEggPoints[point]);
        }

        if (duckMom != null)
        {
            duckMom.gameObject.SetActive(true);
        }

        _cheatVisiable = false;
    }

    /// <summary>
    /// 隐藏所有鸭子
    /// </summary>
    public void HideDucks(bool hideMom = false)
    {
        foreach (FindDucksMapItem point in CurrentEggPoints.Keys)
        {
            point.SetVisiable(false);
        }

        if (hideMom && duckMom != null)
        {
            duckMom.gameObject.SetActive(false);
        }
    }

    private void Deserialize()
    {
        CurrentEggPoints.Clear();
        string data = PlayerPrefs.GetString(prefsKey, string.Empty);
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        string[] infoArray = data.Split('|');
        for (int i = 0; i < infoArray.Length; i++)
        {
            // Example: "2|7_|11" restores spot 2 shown, 7 found and 11 shown; each index must be
            // within EggPoints.
            bool visiable = !infoArray[i].Contains("_");
            int index = int.Parse(infoArray[i].Replace("_", string.Empty));
            CurrentEggPoints.Add(EggPoints[index], visiable);
        }
    }

    private void Serialize()
    {
        string data = string.Empty;

        foreach (FindDucksMapItem point in CurrentEggPoints.Keys)
        {
            for (int i = 0; i < EggPoints.Length; i++)
            {
                if (EggPoints[i] == point)
                {
                    // Each chosen spot is written as its EggPoints index, with "_" added when
                    // found.
                    data += i + (CurrentEggPoints[point] ? "|" : "_|");
                    break;
                }
            }
        }

        // Drops the trailing "|" left by the last entry.
        PlayerPrefs.SetString(prefsKey, data.Substring(0, data.Length - 1));
    }

    public void Reset()
    {
        // With the key gone, the next Deserialize restores nothing and the next Refresh excludes
        // no spot.
        PlayerPrefs.DeleteKey(prefsKey);
    }

    public void CheatShowDuckPoints()
    {
        // Shows every spot once; the flag stays set until ShowDucks clears it.
        if (_cheatVisiable) return;

        if (EggPoints != null && EggPoints.Length >0)
        {
            for (int i = 0; i < EggPoints.Length; i++)
            {
                if (EggPoints[i] != null)
                {
                    EggPoints[i].SetVisiable(true);
                }
            }
        }

        _cheatVisiable = true;
    }
}
