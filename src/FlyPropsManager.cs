using System;
using System.Collections;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flies copies of a FlyProp's icon from where it stands to the info bar counter of its award
/// (coins, lives, stars ...). The award is already in the save: with addDelayInfo the counter holds
/// back each copy's share until that copy lands. Coins, lives and stars split into up to
/// MAX_FLY_ITEMS copies that leave one after another; the prop's reward label counts down as they go.
/// </summary>
public class FlyPropsManager : MonoBehaviour
{
    private const string DEFAULT_CURVE = "GoldFlyCurve1";
    private const float DEFAULT_FLY_TIME = 0.8f;
    private const float GENERATE_INTERVAL = 0.1f;
    private const int MAX_FLY_ITEMS = 5;
    private const string GOLD_FLYING_PARTICLE = "Effects/Particle/Gold/Gold_flying_y";
    private const string STAR_FLYING_PARTICLE = "Effects/Particle/Gold/Star_flying_y";

    private static FlyPropsManager _current;

    public static FlyPropsManager current
    {
        get
        {
            if (_current == null)
            {
                _current = new GameObject("FlyPropsManager").AddComponent<FlyPropsManager>();
            }
            return _current;
        }
    }

    /// <summary>
    /// One flying copy: its object, the part of the award it carries and what lets the counter
    /// show that part when it lands.
    /// </summary>
    private class FlyItem
    {
        public GameObject gameObject;
        public GameObject particle;
        public int num;
        public Action releaseDelayInfo;
    }

    private void Awake()
    {
        _current = this;
    }

    private void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    /// <summary>
    /// flyItemGenerateOver runs when the last copy has set off, flyOver when the last copy has
    /// landed. particlePath, when given, is the trail each copy carries instead of the prop's own.
    /// </summary>
    public void Fly(FlyProp prop, Action flyItemGenerateOver, Action flyOver, string particlePath, bool addDelayInfo)
    {
        SystemAwardItem item = prop.item;
        Transform holder = Singleton<UIManager>.Instance.GetHolderByType(UIHolderType.Effect);
        float flyTime = prop.customFlyTime > 0f ? prop.customFlyTime : DEFAULT_FLY_TIME;
        string curveName = string.IsNullOrEmpty(prop.customCurve) ? DEFAULT_CURVE : prop.customCurve;
        if (string.IsNullOrEmpty(particlePath))
        {
            particlePath = string.IsNullOrEmpty(prop.customParticle) ? GetDefaultParticle(item.type) : prop.customParticle;
        }

        // The copies are all made now, while the prop still stands where it was: callers often
        // hide or close the prop's panel right after calling Fly.
        int count = GetFlyItemCount(item);
        int share = item.num / count;
        List<FlyItem> flyItems = new List<FlyItem>(count);
        for (int i = 0; i < count; i++)
        {
            FlyItem flyItem = new FlyItem();
            // The last copy also carries the remainder, e.g. 23 coins fly as 4, 4, 4, 4 and 7.
            flyItem.num = i == count - 1 ? item.num - share * (count - 1) : share;
            flyItem.gameObject = CreateCopy(prop, holder);
            flyItem.gameObject.SetActive(false);
            if (addDelayInfo)
            {
                flyItem.releaseDelayInfo = AddDelayInfo(item.type, flyItem.num);
            }
            flyItems.Add(flyItem);
        }
        StartCoroutine(FlyItems(flyItems, item, prop.targetScale, prop.labelCoinReward, holder, curveName, particlePath, flyTime,
            flyItemGenerateOver, flyOver));
    }

    private IEnumerator FlyItems(List<FlyItem> flyItems, SystemAwardItem item, Vector2 targetScale, Text labelCoinReward,
        Transform holder, string curveName, string particlePath, float flyTime, Action flyItemGenerateOver, Action flyOver)
    {
        int remain = item.num;
        int landed = 0;
        for (int i = 0; i < flyItems.Count; i++)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(GENERATE_INTERVAL);
            }
            FlyItem flyItem = flyItems[i];
            remain -= flyItem.num;
            if (labelCoinReward != null)
            {
                labelCoinReward.text = remain.ToString();
            }
            Launch(flyItem, item.type, targetScale, holder, curveName, particlePath, flyTime, () =>
            {
                landed++;
                if (landed == flyItems.Count && flyOver != null)
                {
                    flyOver();
                }
            });
        }
        if (flyItemGenerateOver != null)
        {
            flyItemGenerateOver();
        }
    }

    private void Launch(FlyItem flyItem, SysteItemType type, Vector2 targetScale, Transform holder, string curveName,
        string particlePath, float flyTime, Action landed)
    {
        GameObject go = flyItem.gameObject;
        go.SetActive(true);
        if (!string.IsNullOrEmpty(particlePath))
        {
            flyItem.particle = AssetUtility.InstantiatePrefab(particlePath);
            if (flyItem.particle != null)
            {
                flyItem.particle.transform.SetParent(go.transform, false);
                flyItem.particle.transform.localPosition = Vector3.zero;
                EffectController.TrailRendererBugFix(flyItem.particle);
            }
        }

        // Distances are in the effect holder's space, where the curve moves the copy.
        Vector3 start = go.transform.localPosition;
        Vector3 end = holder.InverseTransformPoint(GetTargetPosition(type, go.transform.position));
        Vector3 endScale = Vector3.Scale(go.transform.localScale, new Vector3(targetScale.x, targetScale.y, 1f));
        go.RunActions(new MTScaleTo(flyTime, endScale));

        AnimCurveInfo info = new AnimCurveInfo(go, end.x - start.x, end.y - start.y, 1f, 1f, flyTime);
        info.endCallBack = () =>
        {
            if (flyItem.releaseDelayInfo != null)
            {
                flyItem.releaseDelayInfo();
            }
            if (flyItem.particle != null)
            {
                AssetUtility.PoolDestroy(flyItem.particle, 0f);
            }
            go.StopAllActions();
            Destroy(go);
            landed();
        };
        AnimCurveManager.Current.CurveFlyTo(info, curveName);
    }

    private GameObject CreateCopy(FlyProp prop, Transform holder)
    {
        GameObject copy = Instantiate(prop.gameObject);
        copy.name = prop.gameObject.name;
        // The copy only flies; it is not a FlyProp itself.
        FlyProp copyProp = copy.GetComponent<FlyProp>();
        if (copyProp != null)
        {
            Destroy(copyProp);
        }
        copy.transform.position = prop.transform.position;
        copy.transform.rotation = prop.transform.rotation;
        copy.transform.localScale = prop.transform.lossyScale;
        copy.transform.SetParent(holder, true);
        return copy;
    }

    /// <summary>
    /// Coins, lives and stars fly as one copy per unit, at most MAX_FLY_ITEMS; unlimited time and
    /// items without a counter fly as one.
    /// </summary>
    private static int GetFlyItemCount(SystemAwardItem item)
    {
        switch (item.type)
        {
            case SysteItemType.Diamond:
            case SysteItemType.Energy:
            case SysteItemType.Star:
            case SysteItemType.BeachActivityEnergy:
            case SysteItemType.HalloweenActivityEnergy:
            case SysteItemType.TimeLimitedDecorActivityInspiration:
                return Mathf.Clamp(item.num, 1, MAX_FLY_ITEMS);
            default:
                return 1;
        }
    }

    private static string GetDefaultParticle(SysteItemType type)
    {
        switch (type)
        {
            case SysteItemType.Diamond:
                return GOLD_FLYING_PARTICLE;
            case SysteItemType.Star:
                return STAR_FLYING_PARTICLE;
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// The counter the award belongs to; the event energies and the inspiration go to the view
    /// their event has put in place of the lives / stars counter. Items without a counter go to the
    /// player's portrait. Without an info bar the copy stays where it is.
    /// </summary>
    private static Vector3 GetTargetPosition(SysteItemType type, Vector3 from)
    {
        UserInfo userInfo = UserInfo.Current;
        if (userInfo == null)
        {
            return from;
        }
        switch (type)
        {
            case SysteItemType.Diamond:
                return userInfo.GetGoldViewPos();
            case SysteItemType.Energy:
            case SysteItemType.UnlimitEnergy:
            case SysteItemType.BeachActivityEnergy:
            case SysteItemType.HalloweenActivityEnergy:
                return userInfo.energyPropertyView.GetPropFlyTargetPos();
            case SysteItemType.Star:
            case SysteItemType.TimeLimitedDecorActivityInspiration:
                return userInfo.GetStarViewPos();
            default:
                return userInfo.avatarView != null ? userInfo.avatarView.transform.position : from;
        }
    }

    /// <summary>
    /// Holds num back from the award's counter until the returned action runs, which lets the
    /// counter show it (and play its arrival effect). Null when the award has no counter.
    /// </summary>
    private static Action AddDelayInfo(SysteItemType type, int num)
    {
        UserInfo userInfo = UserInfo.Current;
        if (userInfo == null)
        {
            return null;
        }
        switch (type)
        {
            case SysteItemType.Diamond:
                return Hold(userInfo.goldPropertyView, num);
            case SysteItemType.Energy:
            case SysteItemType.BeachActivityEnergy:
            case SysteItemType.HalloweenActivityEnergy:
                return Hold(userInfo.energyPropertyView, new EnergyStruct(num, 0));
            case SysteItemType.UnlimitEnergy:
                return Hold(userInfo.energyPropertyView, new EnergyStruct(0, num));
            case SysteItemType.Star:
            case SysteItemType.TimeLimitedDecorActivityInspiration:
                return Hold(userInfo.currShowingStarPropertyView, num);
            default:
                return null;
        }
    }

    private static Action Hold<T>(PropertyView<T> view, T value)
    {
        if (view == null)
        {
            return null;
        }
        PropertyViewDelayInfo<T> info = view.AddDelayInfo(float.MaxValue, value);
        // Ending the delay now lets the view announce the arrival on its next frame and drop it.
        return () => info.SetDelayTime(0f);
    }
}
