/// <summary>
/// Kinds of friend as flags: MM is the game's own built-in friend, Facebook a friend from the
/// player's Facebook account.
/// </summary>
[System.Flags]
public enum FriendType
{
    None = 0,
    MM = 1,
    Facebook = 2,
}
