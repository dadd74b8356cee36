/*
 * Closes the open mail box panel, if any, through its OnClose.
 */
using UnityEngine;

public class ProjectCloseMailBoxEvent : ProjectBaseEvent
{

    public override void Execute()
    {
        if (MailBoxUI.current != null)
        {
            MailBoxUI.current.OnClose();
        }
        
    }
}
