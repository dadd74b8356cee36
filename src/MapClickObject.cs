/*
 * Click reaction for a map object: plays the item's click animation if it has one and its click
 * sound, and sets NextPoints to the item's click point when that point exists, before the base
 * click handling.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;
using QuabeRex.UI;

public class MapClickObject : MapObject
{
    public override void OnClick()
    {
        MapObjectItem item = MapObjectItem;
        if (item.clickAnim.Length > 0)
        {
            this.PlayAnim(item.clickAnim, false, 0f);
        }

        SoundManager.Instance.PlaySound(item.clickSound, 0f, 1f, false);
        MapPoint point = MapManager.Current.GetPoint(item.clickPointId);
        if (point != null)
        {
            MapManager.Current.NextPoints = point;
        }
        base.OnClick();
    }
}
