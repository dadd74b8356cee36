/*
 * Opens the time speed-up box for id, using the normal popup way.
 */
using UnityEngine;

public class ProjectTimeSpeedUpShowEvent : ProjectBaseEvent
{
    public string id;

    public override void Execute()
    {
        PopupPanelManager.Current.ShowTimeSpeedUpBox(id, PopupPanelWayType.Normal, null);
    }
}
