/*
 * Hides the current skin customize panel when one exists, otherwise does nothing.
 */
using UnityEngine;

public class ProjectSkinCustomizePanelCloseEvent : ProjectBaseEvent
{
    public override void Execute()
    {
        if (ContentUIBase<SkinCustomizePanel>.Current != null)
        {
            ContentUIBase<SkinCustomizePanel>.Current.Hide();
        }
    }
}
