/// <summary>
/// Where the house being visited comes from.
/// </summary>
public enum VisitFriendType
{
    DefaultFriend,      // 游戏内置的好友
    FacebookFriend,     // Facebook好友
    ServerRandom,       // 服务器随机的玩家
    LocalRandom         // 本地生成的访问
}
