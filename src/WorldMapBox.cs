/*
 * Turns the children of mapItemsHolder into map buttons, each child's name standing for a map.
 * Awake wires each child that has a Button to OnMapClick with that name, and every show refreshes
 * the lock marks from HopEnvController. A click goes through CanEnterMap first, which may call
 * ShowLockedTip, then hides the panel before any travel starts.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

/// <summary>
/// World map: one button per map, the children of mapItemsHolder named after the map (MapType). A
/// locked map shows its "Lock" child and a tip when chosen; an open one is travelled to behind the
/// map switch loading screen.
/// </summary>
public class WorldMapBox : PopupPanel
{
    private const string LOCK_NAME = "Lock";
    private const string LOCKED_TIP_KEY = "CommingSoon.textMiddle";

    public Transform mapItemsHolder;

    protected override void Awake()
    {
        base.Awake();
        for (int i = 0; i < mapItemsHolder.childCount; i++)
        {
            Transform item = mapItemsHolder.GetChild(i);
            Button button = item.GetComponent<Button>();
            if (button != null)
            {
                // Each listener captures its own name, so every button reports its own map.
                string mapType = item.name;
                button.onClick.AddListener(() => OnMapClick(mapType));
            }
        }
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        for (int i = 0; i < mapItemsHolder.childCount; i++)
        {
            Transform item = mapItemsHolder.GetChild(i);
            Transform lockMark = item.Find(LOCK_NAME);
            if (lockMark != null)
            {
                // This runs on every show, so a map unlocked since the last opening loses its
                // mark.
                lockMark.gameObject.SetActive(!HopEnvController.Current.IsMapAreaUnlock(item.name));
            }
        }
    }

    public void OnMapClick(string mapType)
    {
        if (IsShowingOrHiding() || HopEnvController.Current == null)
        {
            return;
        }
        if (!HopEnvController.Current.CanEnterMap(mapType, true, ShowLockedTip))
        {
            return;
        }
        PopupPanelManager.Current.HideWorldMap(this, PopupPanelCloseType.OK);
        // Picking the map already shown only closes the panel. Otherwise Enum.Parse needs the
        // child's name to match a MapType member exactly.
        if (mapType != Singleton<GameManager>.Instance.User.CurrentMap.ToString())
        {
            HopEnvController.Current.GotoMapWithLoadingAnim(null, (MapType)Enum.Parse(typeof(MapType), mapType));
        }
    }

    private void ShowLockedTip()
    {
        PromptInfo.Current.ShowPrompt(LangConfig.Current.GetLangByKey(LOCKED_TIP_KEY));
    }

    public void OnClose()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideWorldMap(this, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        // The back key closes the panel like the close button, unless the base panel refuses.
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }
}
