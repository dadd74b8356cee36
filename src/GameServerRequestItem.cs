using QuabeRex.Utils;

/// <summary>
/// One request to the game server: the command and its parameters as sent (baseItem), and where
/// the answer goes.
/// </summary>
public class GameServerRequestItem
{
    /// <summary>
    /// The part of a request that goes over the wire.
    /// </summary>
    public class BaseItem
    {
        public GameServerRequestCmd cmd;
        public MTJSONObject param;
    }

    public delegate void RequestCallback(int ret, GameServerRequestItem request, MTJSONObject res);

    public BaseItem baseItem;
    public RequestCallback callback;

    public GameServerRequestItem(GameServerRequestCmd cmd, MTJSONObject param, RequestCallback callback)
    {
        baseItem = new BaseItem();
        baseItem.cmd = cmd;
        baseItem.param = param;
        this.callback = callback;
    }
}
