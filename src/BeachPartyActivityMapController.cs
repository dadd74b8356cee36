/*
 * Drives the beach event's map scene. Three sandcastle Spine skeletons show progress through the
 * three periods, a barbecue rack reacts to character C10, and victory and failure cutscenes load
 * from prefabs under one path pattern. Awake caches the event's model and controller, reads the
 * castle sizes from config, and hooks the map-enter event and sandcastle taps. Before the map's
 * entry animation, the castles, stand points and character skins are set for the total win count.
 * Castle animation names are built from a prefix, the castle letter and a level, and every
 * animation that is set also adjusts that castle's VariableLevelCollider.
 */
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;

public class BeachPartyActivityMapController : MonoBehaviour 
{
    
    private const string CUTSCENE_FULL_PATH = "Assets/Art/AbResources/Activity/BeachPartyEvent/Cutscenes/{0}.prefab";

    private static BeachPartyActivityMapController _instance = null;
    public static BeachPartyActivityMapController Current
    {
        get
        {
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
        _activityModel = Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.Summer_Event_A, false).GetUserModel() as BeachActivityUserModel;
        _activityController = Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.Summer_Event_A, false); 
        
        // These values replace the 3, 5 and 8 defaults, and every split of a total level count
        // below depends on them.
        castle1Num = BeachActivityConfig.Current.GetLevels(0).Count;
        castle2Num = BeachActivityConfig.Current.GetLevels(1).Count;
        castle3Num = BeachActivityConfig.Current.GetLevels(2).Count;
        EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
        foreach (SkeletonAnimation sandcastle in _sandcastleSpine)
        {
            EventTriggerListener.Get(sandcastle.gameObject).onClick += OnSandcastleClicked;
        }
    }

    /// <summary>
    /// A tap on a sandcastle tells the event, which shows its status.
    /// </summary>
    private void OnSandcastleClicked(GameObject go)
    {
        EventManager.ExecuteEvent(BeachActivityController.ON_SANDCASTLE_CLICK_EVENT);
    }

    void OnEnable()
    {

    }

    /// <summary>
    /// Reads the castle letter back out of an animation name and sets that castle's collider level.
    /// It returns the parsed index, or 0 for names matching neither prefix.
    /// </summary>
    private int RefixSandcastleCollider(string animName)
    {
        int index = 0;

        if(animName.StartsWith("broken"))
        {
            // In "brokenB" the letter sits at position 6, and a broken castle gets collider level
            // -1.
            index = GetCastleIndex(animName[6]);
            _variableHeightColliders[index].ExectFixCollider(-1);
        }
        else if(animName.StartsWith(BarbecueRackAnimStill))
        {
            index = GetCastleIndex(animName[5]);

            int period = _activityModel.period;
            int winCount = _activityModel.winCount;
            
            // A period whose wins equal its level count counts as the next period with no wins.
            // With counts 3, 5 and 8, period 0 with 3 wins becomes period 1 with 0 wins, so A gets
            // level 2 and B gets -1.
            if(_activityModel.winCount == BeachActivityConfig.Current.GetLevels(_activityModel.period).Count)
            {
                period ++;
                winCount = 0;
            }
            
            // The current castle gets its win count minus one, earlier castles get their full
            // count minus one, and later castles get -1.
            if(index == period)
            {
                _variableHeightColliders[index].ExectFixCollider(winCount - 1);
            }
            else if(index < period)
            {
                _variableHeightColliders[index].ExectFixCollider(BeachActivityConfig.Current.GetLevels(index).Count - 1);
            }
            else
            {
                _variableHeightColliders[index].ExectFixCollider(-1);
            }
        }

        return index;
    }

    private void BeforeEnterLoadingAnim(bool changeScene)
    {
        PlayStillAnim(_activityController.GetTotalWinCount());
        UpdateTiffanyIdlePoint();
        SetCharactorSkin();
    }

    /// <summary>
    /// The total win count picks one list of stand points by index. With 2 wins, for example, list
    /// 2 is enabled and the points of every other list are disabled. A count at or above the number
    /// of lists leaves every point disabled. Names missing from MapManager are logged and skipped.
    /// </summary>
    public void UpdateTiffanyIdlePoint()
    {
        int count = _activityController.GetTotalWinCount() ;
        List<string> tiffanyStandPoint = null;

        for(int i = 0; i < BeachActivityConfig.Current.tiffanyStandPoints.Count; i ++)
        {
            if(count == i)
            {
                tiffanyStandPoint = BeachActivityConfig.Current.tiffanyStandPoints[i];
                continue;
            }

            for(int j = 0; j < BeachActivityConfig.Current.tiffanyStandPoints[i].Count; j ++)
            {
                string sp = BeachActivityConfig.Current.tiffanyStandPoints[i][j];
                if(MapManager.Current.MapPoints.ContainsKey(sp))
                {
                    MapManager.Current.MapPoints[sp].Enable = false;
                }
                else
                {
                    MTDebug.LogError(string.Format("tiffany闲置点{0}在MapManager里不存在", sp));
                }
            }
        }

        // Disabling runs first, so a point that appears in both the chosen list and another list
        // ends up enabled.
        if(tiffanyStandPoint == null) return;

        for(int i = 0; i < tiffanyStandPoint.Count; i ++)
        {
            string sp = tiffanyStandPoint[i];
            if(MapManager.Current.MapPoints.ContainsKey(sp))
            {
                MapManager.Current.MapPoints[sp].Enable = true;
            }
            else
            {
                MTDebug.LogError(string.Format("tiffany闲置点{0}在MapManager里不存在", sp));
            }
        }
    }

    private string[] _charactorsName = new string[]{"C1", "C3", "C6", "C7", "C10", "C16"};
    private Dictionary<string, MapCharactorObject> _charactors;
    /// <summary>
    /// Each listed character is switched to skin 2. A character that MapManager can't find is
    /// logged and skipped.
    /// </summary>
    private void SetCharactorSkin()
    {
        for(int i = 0; i < _charactorsName.Length; i ++)
        {
            MapCharactorObject ch = MapManager.Current.GetMapCharactorObject(_charactorsName[i]);
            if(ch == null)
            {
                MTDebug.LogError(string.Format("角色{0}在MapManager找不着", _charactorsName[i]));
                continue;
            }
            
            ch.SetSkin(2);
        }
    }

    void OnDestroy()
    {
        _instance = null;
        EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
    }

    /// <summary>
    /// Indexed directly by level, so level must be 0 to 15; each entry gives a victory cutscene
    /// number.
    /// </summary>
    private int[] applauseCutSceneIndex = new int[]{1, 1, 2, 3, 3, 4, 4, 5, 6, 6, 6, 6, 6, 6, 6, 6};
    //6-6和6-7有特殊要求
    private int[] lastApplauseCutsene = new int[]{6, 7};
    public int  PLayApplauseCutScene(int level, int lastIndex)
    {
        int index = applauseCutSceneIndex[level];

        // When the table yields the first entry of lastApplauseCutsene, random indexes into that
        // array are drawn until one differs from lastIndex. The number at that index then replaces
        // the table value and is returned.
        if(applauseCutSceneIndex[level] == lastApplauseCutsene[0])
        {
            int rand = MTRandom.GetRandomInt(0, lastApplauseCutsene.Length - 1);
            while(rand == lastIndex)
            {
                rand = MTRandom.GetRandomInt(0, lastApplauseCutsene.Length - 1);
            }
        
            index = lastApplauseCutsene[rand];
        }

        // The barbecue afterwards drops back to its meatless still pose, which starts the C10
        // distance watch.
        string scene = string.Format("E_Seasonal_Summer_Victory{0}", index);
        CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, scene), CutsceneStartType.Event, false);
        PlayBarbecueStillAnim(false);

        return index;
    }

    private int castle1Num = 3;
    private int castle2Num = 5;
    private int castle3Num = 8;

    /// <summary>
    /// Splits a total level count across the castles in order, filling each castle before the next.
    /// With counts 3, 5 and 8, level 10 gives A 3, B 5 and C 2; level 5 gives A 3, B 2 and C 0;
    /// level 3 fills only A; level 16 fills all three.
    /// </summary>
    public void PlayStillAnim(int level)
    {
        if(level == castle1Num + castle2Num + castle3Num)
        {
            PlayCastleAnim(0, castle1Num, false);
            PlayCastleAnim(1, castle2Num, false);
            PlayCastleAnim(2, castle3Num, false);
        }
        else if(level > castle1Num + castle2Num)
        {
            PlayCastleAnim(0, castle1Num, false);
            PlayCastleAnim(1, castle2Num, false);
            PlayCastleAnim(2, level - (castle1Num + castle2Num), false);
        }
        else if(level > castle1Num)
        {
            PlayCastleAnim(0, castle1Num, false);
            PlayCastleAnim(1, level - castle1Num, false);
            PlayCastleAnim(2, 0, false);
        }
        else
        {
            PlayCastleAnim(0, level, false);
            PlayCastleAnim(1, 0, false);
            PlayCastleAnim(2, 0, false);
        }
    }

    /// <summary>
    /// Breaks the castle that holds lastLevel while the other castles show still poses. A level
    /// that exactly fills A or B keeps that castle still instead. With counts 3, 5 and 8, lastLevel
    /// 6 breaks B at level 3, while lastLevel 8 leaves B full.
    /// </summary>
    private void PlayBrokeAnim(int lastLevel)
    {
        if(lastLevel > castle1Num + castle2Num)
        {
            PlayCastleAnim(2, lastLevel - (castle1Num + castle2Num), true);
            PlayCastleAnim(0, castle1Num, false);
            PlayCastleAnim(1, castle2Num, false);
        }
        else if(lastLevel > castle1Num)
        {
            PlayCastleAnim(1, lastLevel - castle1Num, lastLevel == castle1Num + castle2Num ? false : true);
            PlayCastleAnim(0, castle1Num, false);
            PlayCastleAnim(2, 0, false);
        }
        else
        {
            PlayCastleAnim(0, lastLevel, lastLevel == castle1Num ? false : true);
            PlayCastleAnim(1, 0, false);
            PlayCastleAnim(2, 0, false);
        }
    }

    /// <summary>
    /// Lays the castles out for the level at once and plays the failure cutscene numbered by period
    /// plus one. After 2.2 seconds the break follows, in a coroutine that stops if this GameObject
    /// is deactivated or the component is destroyed.
    /// </summary>
    public void PlayBrokeCutScene(int level)
    {
        PlayStillAnim(level);
        string scene = string.Format("E_Seasoanl_Summer_Fail{0}", _activityModel.period + 1);
        CutsceneManager.Current.Play(string.Format(CUTSCENE_FULL_PATH, scene), CutsceneStartType.Event, false);
        StartCoroutine(DelayPlayBrokeAnim(level, 2.2f));
    }

    private IEnumerator DelayPlayBrokeAnim(int level, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        PlayBrokeAnim(level);
    }

    public Spine.Unity.SkeletonAnimation[] _sandcastleSpine; 
    /// <summary>
    /// Level 0 loops "broken" plus the letter. Otherwise a break plays, for example, "brokeB3" once
    /// and queues the looping broken animation, while the still path loops, for example, "stillC2".
    /// The collider is set for the final state immediately. The break path returns the new track
    /// entry's AnimationTime, and every other path returns 0.
    /// </summary>
    private float PlayCastleAnim(int animIndex, int level, bool isBroke)
    {
        float time = 0;
        if(level == 0)
        {
            string broken = "broken" + GetCastleIndex(animIndex);
            _sandcastleSpine[animIndex].AnimationState.SetAnimation(0, broken, true);
            RefixSandcastleCollider(broken);
        }
        else
        {
            string broke = "broke" + GetCastleIndex(animIndex) + level;
            string broken = "broken" + GetCastleIndex(animIndex);
            string still = BarbecueRackAnimStill + GetCastleIndex(animIndex) + level;
            if(isBroke)
            {
                _sandcastleSpine[animIndex].AnimationState.SetAnimation(0, broke, false);
                time = _sandcastleSpine[animIndex].AnimationState.GetCurrent(0).AnimationTime;
                _sandcastleSpine[animIndex].AnimationState.AddAnimation(0, broken, true, 0);
                RefixSandcastleCollider(broken); 
            }
            else
            {
                _sandcastleSpine[animIndex].AnimationState.SetAnimation(0, still, true);
                RefixSandcastleCollider(still);
            }
        }

        return time;
    }

    public Spine.Unity.SkeletonAnimation _barbecueRackSpine;
    public const string BarbecueRackAnimEnter = "enter";
    public const string BarbecueRackAnimStill = "still";
    private bool _hasMeat = false;
    /// <summary>
    /// A "2" suffix selects the meat variant. Without meat, a coroutine watches C10 approach the
    /// rack.
    /// </summary>
    public void PlayBarbecueStillAnim(bool hasMeat)
    {
        if(_barbecueRackSpine != null)
        {
            _barbecueRackSpine.AnimationState.SetAnimation(0, BarbecueRackAnimStill + (hasMeat ? "2" : string.Empty), true);
        }
        _hasMeat = hasMeat;
        if(!_hasMeat)
        {
            StartCoroutine(UpdateForBarbecueAnim());
        }
    }

    public void PlayBarbecueEnterAnim(bool hasMeat)
    {
        if(_barbecueRackSpine != null)
        {
            _barbecueRackSpine.AnimationState.SetAnimation(0, BarbecueRackAnimEnter + (hasMeat ? "2" : string.Empty), false);
            _barbecueRackSpine.AnimationState.AddAnimation(0, BarbecueRackAnimStill + (hasMeat ? "2" : string.Empty), true, 0);
        }
        _hasMeat = hasMeat;
        if(!_hasMeat)
        {
            StartCoroutine(UpdateForBarbecueAnim());
        }
    }

    /// <summary>
    /// Polls every frame while the rack has no meat, skipping frames in which C10 is null or
    /// paused. Once C10 comes within 1 world unit of the rack, the meat enter animation plays and
    /// sets _hasMeat, which ends the loop.
    /// </summary>
    private IEnumerator UpdateForBarbecueAnim()
    {
        if(_hasMeat) yield break;

        var c10 = MapManager.Current.Charactors["C10"];

        while(!_hasMeat)
        {
            if(c10 == null){yield return null;continue;}
            if(c10.IsPuase()){yield return null;continue;}
            
            Vector3 offset = _barbecueRackSpine.transform.position - c10.transform.position;
            if(offset.magnitude < 1)
            {
                PlayBarbecueEnterAnim(true);
            }
            yield return null;
        }
    }

    public VariableLevelCollider[] _variableHeightColliders;
    /// <summary>
    /// Index 0, 1 or 2 maps to letter A, B or C; the char overload below maps them back, and
    /// unknown input falls back to A or 0.
    /// </summary>
    private string GetCastleIndex(int index)
    {
        switch(index)
        {
            case 0:
            {
                return "A";
            }
            case 1:
            {
                return "B";
            }
            case 2:
            {
                return "C";
            }
        }

        return "A";
    }

    private int GetCastleIndex(char identify)
    {
        switch(identify)
        {
            case 'A':
            {
                return 0;
            }
            case 'B':
            {
                return 1;
            }
            case 'C':
            {
                return 2;
            }
        }

        return 0;
    }

    private BeachActivityUserModel _activityModel;
    private BeachActivityController _activityController;
}
