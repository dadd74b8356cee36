/*
 * Activity user model that clears its saved data once the activity has closed and the closing
 * cutscene has been triggered.
 */
using QuabeRex.Utils;
using UnityEngine;
using QuabeRex;

public class TimeLimitedDecorActivityUserModel : ActivityUserModel
{

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // && binds tighter than ||, so clearing is forced only when both flags are true.
        return base.SerializeToJson(clear || isClosed && isCloseCutsceneTriggered);
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
    }

    public override void Reset()
    {
        base.Reset();
    }
}
