/*
 * Shows the close-up whose ID is set in the id field.
 */
using UnityEngine;

public class ProjectCloseUpShowEvent : ProjectBaseEvent
{
    public string id;

    public override void Execute()
    {
        Closeup.Current.ShowById(id);
    }
}
