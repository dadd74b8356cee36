/*
 * String keys for the time-limited decor activity's events and properties, shared as constants by
 * senders and listeners.
 */
using UnityEngine;

public class TimeLimitedDecorActivityEventName
{
    public const string BOUGHT_HOUSE_OBJ = "TLDActivity.BoughtHouseObj";

    public const string ACTIVITY_CLOSED = "TLDActivity.Closed";

    public const string INSPIRATION_PROP_KEY = "TLDActivity.Inspiration";

    public const string GOT_HOUSE_KEY = "TLDActivity.GotHouseKey";
}
