/*
 * Adds num cash to the user, tagged with the given tracking source.
 */
using UnityEngine;

public class ProjectUserModelAddCashEvent : ProjectBaseEvent
{
    public int num;
    public TrackGotSource source;

    public override void Execute()
    {
        QuabeRex.Singleton<GameManager>.Instance.User.AddCash(num, source);
    }
}
