/*
 * Sets the environment's fake skin key from the serialized field.
 */
using UnityEngine;

public class ProjectFakeVisitEvent : ProjectBaseEvent
{

    public string skinKey;


    public override void Execute()
    {
        HopEnvController.Current.SetFakeSkinKey(skinKey);
    }
}
