/*
 * Wishing tree that reveals a ribbon without the fly curve: the target ribbon's first child's name
 * becomes the skin of the current tree's Spine ribbon animation.
 */
using UnityEngine;

public class IslandMapWishingTree : MapWishingTree
{
    protected override void PlayRibbonAnimation()
    {
        if (_targetRibbon == null)
        {
            return;
        }
        string skinName = _targetRibbon.GetChild(0).name;
        CurTree.ribbonNeadToShow = _targetRibbon.gameObject;
        CurTree.SetFlyRibbonAnimation(skinName);
    }
}
