/*
 * Holds the player's star count and the index of the next star gift, and keeps stars at zero or
 * above. AddStar and ReduceStar both go through ChangeStar. ChangeStar marks the user for sync
 * and, only for the current user, reports the change to ModelBinder. SetStar, Reset and
 * DeserializeFromJson write the fields directly, so they neither notify nor mark the user for
 * sync.
 */
using System;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The player's stars, paid for map tasks, and the index of the next star gift.
/// </summary>
public class StarInfo
{
    private UserModel _user;
    private int _star;
    private int _giftIndex;

    public StarInfo(UserModel user)
    {
        _user = user;
    }

    public int Star
    {
        get { return _star; }
    }

    public int GiftIndex
    {
        get { return _giftIndex; }
        set
        {
            _giftIndex = value;
            _user.MarkSyncDirty();
        }
    }

    public void AddStar(int num, TrackGotSource source)
    {
        // A negative total is clamped, so 3 stars plus -5 gives 0 rather than -2.
        ChangeStar(Math.Max(0, _star + num));
    }

    public void ReduceStar(int num, UseStarSourceType source)
    {
        ChangeStar(Math.Max(0, _star - num));
    }

    /// <summary>
    /// Sets the stars of a new player, without notifying.
    /// </summary>
    internal void SetStar(int star)
    {
        _star = Math.Max(0, star);
    }

    private void ChangeStar(int star)
    {
        // The delta, not the new total, is reported: going from 5 to 2 sends -3. A call with no
        // change returns before marking sync dirty.
        int change = star - _star;
        if (change == 0)
        {
            return;
        }
        _star = star;
        if (_user.CurrUser)
        {
            ModelBinder.OnPropChanged(ModelPropKey.UserStar.ToString(), change);
        }
        _user.MarkSyncDirty();
    }

    public void Reset()
    {
        _star = 0;
        _giftIndex = 0;
    }

    public MTJSONObject SerializeToJson()
    {
        MTJSONObject json = MTJSONObject.CreateDict();
        json.Set("star", _star);
        json.Set("giftIndex", _giftIndex);
        return json;
    }

    public void DeserializeFromJson(MTJSONObject json)
    {
        // Keys missing from the saved JSON keep the values already held.
        _star = json.GetInt("star", _star);
        _giftIndex = json.GetInt("giftIndex", _giftIndex);
    }
}
