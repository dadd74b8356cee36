/*
 * Tree variant that uses a 5 by 4 box for the visibility test and returns its own transform for
 * every ribbon index.
 */
using UnityEngine;
using Spine.Unity;

public class DowntownWishingTreeItem : MapWishingTreeItem
{
    protected override void OnEnable()
    {
        base.OnEnable();
        treeWidth = 5f;
        treeHeight = 4f;
    }

    public override Transform GetRibbon(int index)
    {
        return transform;
    }
}
