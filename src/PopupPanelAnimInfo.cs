/*
 * Parameters for opening a popup: the panel type or url, how it is shown, a free data object for
 * the panel, tracking values and a load callback.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class PopupPanelAnimInfo
{

    public string url = string.Empty;
    public Type popupPanelType = null;
    public PopupPanelWayType wayType = PopupPanelWayType.Normal;
    public object data = null;

    public PopupPanelType trackV1 = PopupPanelType.Default;
    public int trackV3 = 0;
    public string trackV4 = "";

    public Action<PopupPanel> onLoadDone = null;

    /// <summary>
    /// Runs the load callback at most once: it is cleared after the call, so later calls do nothing
    /// until a new callback is assigned.
    /// </summary>
    public void InvokeOnLoadDone(PopupPanel panel) {
        if (onLoadDone != null) {
            onLoadDone(panel);
            onLoadDone = null;                    
        }
    }

    public override string ToString()
    {
        return $"PopupPanelAnimInfo: popupPanelType = {popupPanelType}, url = {url}, wayType = {wayType}, " +
               $"data = {data}, trackV1 = {trackV1}, trackV3 = {trackV3}, trackV4 = {trackV4}, onLoadDone = {onLoadDone}";
    }
}
