/*
 * Shows or hides the scene's mail box entry according to show, and does nothing when no entry
 * exists.
 */
using UnityEngine;

public class ProjectHopUIMailBoxEntryAnimEvent : ProjectBaseEvent {

    public bool show;
    public override void Execute()
    {
        var hopUIMailBoxEntry = FindObjectOfType<HopUIMailBoxEntry>();
        if(hopUIMailBoxEntry != null) {
            if(show) {
                hopUIMailBoxEntry.Show();
            } else {
                hopUIMailBoxEntry.Hide(true);
            }
        }
    }
}
