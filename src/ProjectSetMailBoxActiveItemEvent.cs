/*
 * Passes the serialized id to the mail manager's SetActiveItem call.
 */
using UnityEngine;

public class ProjectSetMailBoxActiveItemEvent : ProjectBaseEvent
{
    public string id;

    public override void Execute()
    {
        MailManager.current.SetActiveItem(id);
    }
}
