/*
 * Tree variant with a 5 by 6 box that reveals a new ribbon with a one-shot Spine animation placed
 * on it, then swaps that animation for the ribbon itself.
 */
using UnityEngine;
using Spine;

public class IslandWishingTreeItem : MapWishingTreeItem
{
    protected override void OnEnable()
    {
        base.OnEnable();
        treeWidth = 5f;
        treeHeight = 6f;
    }

    public override void SetFlyRibbonAnimation(string skinName)
    {
        flyRibbonAnim.gameObject.SetActive(true);
        flyRibbonAnim.transform.position = ribbonNeadToShow.transform.position;
        flyRibbonAnim.Skeleton.SetSkin(skinName);
        flyRibbonAnim.AnimationState.ClearTracks();
        // Track 0 plays "enter" once, and its Complete hides the animation and shows the ribbon,
        // so ribbonNeadToShow must be set before this call.
        flyRibbonAnim.AnimationState.SetAnimation(0, "enter", false).Complete += OnEnterAnimComplete;
    }

    private void OnEnterAnimComplete(TrackEntry trackEntry)
    {
        flyRibbonAnim.gameObject.SetActive(false);
        ribbonNeadToShow.gameObject.SetActive(true);
    }
}
