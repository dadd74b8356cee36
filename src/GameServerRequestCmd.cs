/// <summary>
/// Commands of the game server; each is posted to its own path under the server url.
/// </summary>
public enum GameServerRequestCmd
{
    pullUser,
    syncUser,
    getFriendList,
    getFavoriteFriend,
    visit,
    getAdsInfo,
    getMailList,
    sendMail,
    replyMail,
    getImportantMsgList,
    claimImportantMsg,
    getActivityIds,
    getActivityInfo,
    getRobots,
    getEmergencyStop,
    getDeepLinkAward
}
