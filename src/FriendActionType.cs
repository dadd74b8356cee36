/// <summary>
/// What is done with a friend: nothing, send a gift, or ask for one.
/// </summary>
public enum FriendActionType
{
    None,
    Send,
    Ask
}
