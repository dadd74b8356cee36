/*
 * Shows a level-based Spine animation on the snowball start box. Refresh hides the object for a
 * negative level, a level above the config's snowMaxLv, or a missing SkeletonGraphic. Otherwise it
 * plays "lv{n}_In" once and queues the looping "lv{n}" on track 0. FadeAway plays "lv{n}_Out" for
 * the level last passed to Refresh.
 */
using System;
using Spine;
using UnityEngine;

/// <summary>
/// Serializable NPC settings per category, with min/max ranges. The constructor copies each
/// argument into the field of the same name.
/// </summary>
[Serializable]
public struct SnowBallNpcCategoryItem
{
    public string npcCategory;
    public int npcCount;
    public int refreshMin;
    public int refreshMax;
    public int oneLevelScoreMin;
    public int oneLevelScoreMax;
    public int refreshTime;

    public SnowBallNpcCategoryItem(string npcCategoryValue, 
        int npcCountValue, int refreshMinValue, int refreshMaxValue,int oneLevelScoreMinValue,int oneLevelScoreMaxValue,int refreshTimeValue)
    {
        npcCategory = npcCategoryValue;
        npcCount = npcCountValue;
        refreshMin = refreshMinValue;
        refreshMax = refreshMaxValue;
        oneLevelScoreMin = oneLevelScoreMinValue;
        oneLevelScoreMax = oneLevelScoreMaxValue;
        refreshTime = refreshTimeValue;
    }
}

public class SnowBallStartBoxUI : MonoBehaviour
{
    [SerializeField] private Spine.Unity.SkeletonGraphic _anim;

    private int _level;

    public void Refresh(int level)
    {
        _level = level;
        if (level < 0)
        {
            gameObject.SetActive(false);
            return;
        }

        if (level > SnowBallActivityConfig.Instance.staticItem.snowMaxLv)
        {
            gameObject.SetActive(false);
            return;
        }

        if (_anim == null)
        {
            gameObject.SetActive(false);
            return;
        }
        else
        {
            gameObject.SetActive(true);
            if (_anim.AnimationState == null)
            {
                MTDebug.LogError("_anim.AnimationState is null");
                return;
            }

            _anim.AnimationState.SetAnimation(0, string.Format("lv{0}_In", level), false);
            _anim.AnimationState.AddAnimation(0, "lv" + level, true,0);
            // Update(0) applies the new animation pose right away instead of at the next frame.
            _anim.Update(0);
        }
    }

    public void FadeAway()
    {
        if (_anim != null && gameObject.activeInHierarchy)
            _anim.AnimationState.SetAnimation(0, string.Format("lv{0}_Out", _level), false);
    }
}
