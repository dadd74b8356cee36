/*
 * Describes one award item to fly across the screen and hands it to FlyPropsManager, first copying
 * the item and shrinking targetScale to 0.1 for most item types.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FlyProp : MonoBehaviour
{
    public SystemAwardItem item;
    public string customCurve = string.Empty;
    public string customParticle = string.Empty;
    public float customFlyTime;

    public Vector2 targetScale = Vector2.one;
    public UnityEngine.UI.Text labelCoinReward;

    public virtual void FlyInit ()
    {
    }

    public virtual void Fly (Action flyItemGenerateOver, Action flyOver, string particlePath, bool addDelayInfo)
    {
        this.CheckTargetScale ();
        FlyPropsManager.current.Fly (this, flyItemGenerateOver, flyOver, particlePath, addDelayInfo);
    }

    public virtual void Fly (Action flyItemGenerateOver, Action flyOver)
    {
        this.CheckTargetScale ();
        FlyPropsManager.current.Fly (this, flyItemGenerateOver, flyOver, string.Empty, true);
    }

    /// <summary>
    /// Diamond, Energy, UnlimitEnergy and Star keep their target scale, and any other type gets
    /// 0.1. The scale is only ever lowered here, never restored.
    /// </summary>
    private void CheckTargetScale ()
    {
        this.item = new SystemAwardItem (this.item);
        if (this.item.type != SysteItemType.Diamond &&
            this.item.type != SysteItemType.Energy &&
            this.item.type != SysteItemType.UnlimitEnergy &&
            this.item.type != SysteItemType.Star) {
            this.targetScale = Vector2.one * 0.1f;
        }
    }

    public virtual void Fly ()
    {
        // Same copy-then-shrink rule as CheckTargetScale, but the beach, Halloween and
        // time-limited decor activity currencies also keep their scale. The fly has no callbacks
        // and no particle path, and addDelayInfo is true.
        this.item = new SystemAwardItem (this.item);
        if (this.item.type != SysteItemType.Diamond &&
            this.item.type != SysteItemType.Energy &&
            this.item.type != SysteItemType.UnlimitEnergy &&
            this.item.type != SysteItemType.Star &&
            this.item.type != SysteItemType.BeachActivityEnergy &&
            this.item.type != SysteItemType.HalloweenActivityEnergy &&
            this.item.type != SysteItemType.TimeLimitedDecorActivityInspiration) {
            this.targetScale = Vector2.one * 0.1f;
        }
        FlyPropsManager.current.Fly (this, null, null, string.Empty, true);
    }
}
