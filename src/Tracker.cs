/*
 * Collects analytics events and delivers them in batches. Every public Track method turns its
 * arguments into strings and calls Send. Send builds a record with the event name, the ordered
 * values, a timestamp, the tracking id and confVersion, then appends it to a queue capped at
 * MAX_PENDING_COUNT. Update starts PostPending at most once per SEND_INTERVAL, only while records
 * wait and no post is running. PostPending posts a snapshot of the queue together with the device
 * profile and removes those records only when the request has no error, so a failed batch is sent
 * again along with later events.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Purchase;

/// <summary>
/// Analytics. Each Track call builds one event record (event name, its values in order, the time and
/// the tracking id) and hands it to the sender, which posts the queued records as a JSON list to the
/// track server every few seconds and keeps them for the next post when a post fails.
/// </summary>
public class Tracker : QuabeRex.Singleton<Tracker>
{
    /// <summary>
    /// Where a Facebook picture is asked for.
    /// </summary>
    public enum GetFacebookPicLocation
    {
        None,
        BoardGameActivity
    }

    /// <summary>
    /// Endpoint that every batch built in PostPending is posted to as a JSON body.
    /// </summary>
    private const string TRACK_URL = "http://track.example/track.do";
    /// <summary>
    /// PlayerPrefs key that keeps the tracking id across launches; both TrackId and
    /// CheckTrackChangeId write it.
    /// </summary>
    private const string TRACK_ID_KEY = "Tracker.TrackId";
    /// <summary>
    /// Seconds of real time between the starts of two posts; a failed batch waits this long before
    /// it is retried.
    /// </summary>
    private const float SEND_INTERVAL = 10f;
    /// <summary>
    /// Queue cap: when a 501st record arrives, Send drops the oldest one, so during a long outage
    /// only the latest 500 events survive.
    /// </summary>
    private const int MAX_PENDING_COUNT = 500;

    /// <summary>
    /// Written into every record; it stays -1 unless assigned from outside this class.
    /// </summary>
    public int confVersion = -1;

    /// <summary>
    /// Built lazily by TrackId and replaced by CheckTrackChangeId.
    /// </summary>
    private DeviceID _trackId;
    /// <summary>
    /// Device profile sent once per batch; it is built on the first post if UpdateProgileSet was
    /// not called earlier.
    /// </summary>
    private MTJSONObject _profile;
    /// <summary>
    /// Records waiting for a successful post, oldest first.
    /// </summary>
    private List<MTJSONObject> _pending = new List<MTJSONObject>();
    /// <summary>
    /// True while a PostPending coroutine runs, so Update never starts a second one.
    /// </summary>
    private bool _sending = false;
    /// <summary>
    /// Real time before which Update starts no post; the initial 0 lets the first queued record go
    /// out on the next frame.
    /// </summary>
    private float _nextSendTime = 0f;

    /// <summary>
    /// The id all events are reported under: the one saved at the first launch, else this device's id.
    /// </summary>
    public DeviceID TrackId
    {
        get
        {
            // The id is read from PlayerPrefs once and cached, and later calls return the same
            // object until CheckTrackChangeId replaces it.
            if (_trackId == null)
            {
                string savedId = PlayerPrefs.GetString(TRACK_ID_KEY, string.Empty);
                // On first launch the current device id is saved, so later launches report under
                // the same id even if the device id changes.
                if (string.IsNullOrEmpty(savedId))
                {
                    savedId = SystemInfo.deviceUniqueIdentifier;
                    PlayerPrefs.SetString(TRACK_ID_KEY, savedId);
                }
                _trackId = new DeviceID(savedId, DeviceIDType.AndroidID);
            }
            return _trackId;
        }
    }

    /// <summary>
    /// Refreshes the profile sent with every event: app, device and system.
    /// </summary>
    public void UpdateProgileSet()
    {
        // Each call builds a new dictionary, so the next batch carries the current values while a
        // batch already posting keeps the object it was given.
        _profile = MTJSONObject.CreateDict();
        _profile.Add("app", GameConfig.APP_VERSION);
        _profile.Add("os", SystemInfo.operatingSystem);
        _profile.Add("device", SystemInfo.deviceModel);
        _profile.Add("language", Application.systemLanguage.ToString());
        _profile.Add("platform", Application.platform.ToString());
    }

    /// <summary>
    /// When this device's id is no longer the one events are reported under, the change is reported
    /// and the new id is used from then on.
    /// </summary>
    public void CheckTrackChangeId()
    {
        // Compares against TrackId, which first loads the saved id if it is not cached yet.
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        // An empty device id is ignored, so the saved id is never replaced by an empty one.
        if (!string.IsNullOrEmpty(deviceId) && deviceId != TrackId.id)
        {
            string oldId = TrackId.id;
            // Order matters here: the id is swapped before Send, so the changeId record carries
            // the new id as its trackId and has old and new ids as its two values, e.g. trackId B
            // with values [A, B].
            _trackId = new DeviceID(deviceId, DeviceIDType.AndroidID);
            PlayerPrefs.SetString(TRACK_ID_KEY, deviceId);
            Send("changeId", oldId, deviceId);
        }
    }

    /// <summary>
    /// Generic entry point: values are copied into the record in the order given, and a null value
    /// becomes an empty string.
    /// </summary>
    public void Track(string eventName, params string[] values)
    {
        Send(eventName, values);
    }

    public void TrackLauncherLoaderStep(LauncherLoaderStep step)
    {
        // Enum steps are sent by name through ToString, so renaming an enum member changes the
        // reported value.
        Send("launcherLoaderStep", step.ToString());
    }

    public void TrackGameLaunchStep(GameLaunchStep step)
    {
        Send("gameLaunchStep", step.ToString());
    }

    public void TrackInstall()
    {
        Send("install", GameConfig.APP_VERSION);
    }

    public void TrackDeviceInfo()
    {
        // Six values in this order: model, OS, system memory, graphics memory, processor count and
        // screen size as width x height, e.g. 1080x1920.
        Send("deviceInfo", SystemInfo.deviceModel, SystemInfo.operatingSystem, SystemInfo.systemMemorySize.ToString(),
            SystemInfo.graphicsMemorySize.ToString(), SystemInfo.processorCount.ToString(), Screen.width + "x" + Screen.height);
    }

    public void TrackDebugASTC()
    {
        // Sends 1 when the GPU supports 4x4 RGBA ASTC textures and 0 otherwise, followed by the
        // graphics device name.
        Send("debugASTC", SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_RGBA_4x4) ? "1" : "0", SystemInfo.graphicsDeviceName);
    }

    public void TrackCheatOpen()
    {
        // Sends an event with an empty value list.
        Send("cheatOpen");
    }

    public void FriendsCount(int facebookFriendCount, int otherFriendCount)
    {
        Send("friendsCount", facebookFriendCount.ToString(), otherFriendCount.ToString());
    }

    public void TrackTechLog(string log)
    {
        Send("techLog", log);
    }

    public void TrackCrashReport(string crashType, string className, string methodName, string exceptionString)
    {
        Send("crash", crashType, className, methodName, exceptionString);
    }

    public void TrackFPS(string eventType, float averageFPS, ulong warnFPSCount, ulong errorFPSCount, float timeCount)
    {
        // Average frame rate and time are formatted to one decimal place, so 58.333 becomes 58.3;
        // the two counters go out as whole numbers.
        Send("fps", eventType, averageFPS.ToString("F1"), warnFPSCount.ToString(), errorFPSCount.ToString(), timeCount.ToString("F1"));
    }

    public void TrackADDownloadResult(int result, AssetInfo info, string errorMessage)
    {
        // A null info still sends the event, with an empty name and a size of 0.
        Send("assetDownload", result.ToString(), info != null ? info.name : string.Empty, info != null ? info.size.ToString() : "0", errorMessage);
    }

    public void TrackEnterMap(string sceneSource, string mapType)
    {
        Send("enterMap", sceneSource, mapType);
    }

    public void TrackLeavelMap(long timeCount, string sceneSource, string mapType)
    {
        // The elapsed time comes first, before the scene source and the map type.
        Send("leaveMap", timeCount.ToString(), sceneSource, mapType);
    }

    public void TrackVisitFriends(VisitFriendType type, bool fake)
    {
        // Booleans are sent as 1 or 0 throughout this class.
        Send("visitFriends", type.ToString(), fake ? "1" : "0");
    }

    public void TrackSkinsPreview(string action, string source, string skins)
    {
        Send("skinsPreview", action, source, skins);
    }

    public void TrackSkinCustomize(string skinId, SkinCustomizePanelEntry entry, int toggleCount, int skinIndex, bool confirm, bool changed, bool close, string validSkins)
    {
        // Sends eight values; the confirm, changed and close flags are each 1 or 0, and the skin
        // list is passed on as given.
        Send("skinCustomize", skinId, entry.ToString(), toggleCount.ToString(), skinIndex.ToString(), confirm ? "1" : "0",
            changed ? "1" : "0", close ? "1" : "0", validSkins);
    }

    public void TrackUseProp(string propId, int remain)
    {
        Send("useProp", propId, remain.ToString());
    }

    public void TrackGetEnergy(int count, TrackGotSource source)
    {
        // The source goes out as its TrackGotSource member name, not as the number that is saved.
        Send("getEnergy", count.ToString(), source.ToString());
    }

    public void TrackEvaluation(int action)
    {
        Send("evaluation", action.ToString());
    }

    public void TrackNotifySetting(string action)
    {
        Send("notifySetting", action);
    }

    public void TrackDailybonus(DailyBonusTrackAction action, int dayIndex, int dayIndexInCycle, string reward)
    {
        Send("dailyBonus", action.ToString(), dayIndex.ToString(), dayIndexInCycle.ToString(), reward);
    }

    public void TrackInfoPanel(string action)
    {
        Send("infoPanel", action);
    }

    #region Social
    public void StartFbLogin(SocialTrackSource source, FBLoginTrackAction action)
    {
        // Both social events send the source name first and the action name second.
        Send("fbLogin", source.ToString(), action.ToString());
    }

    public void Share(SocialTrackSource source, ShareAction action)
    {
        Send("share", source.ToString(), action.ToString());
    }
    #endregion

    #region Ads
    public void TrackVideoAds(VideoAdsTrackAction action, VideoAdsTrackSource source, string award, VideoAdsTrackHideEntryReason hideReason)
    {
        // The award is sent as given, and the hide reason's name is always the fourth value.
        Send("videoAds", action.ToString(), source.ToString(), award, hideReason.ToString());
    }

    public void TrackInterstitialAds(InterstitialAdsTrackAction action, AdsPosition position, InterstitialAdsFailedReason reason, AdsPlatform platform)
    {
        // Each of the four enums goes out by member name, in parameter order.
        Send("interstitialAds", action.ToString(), position.ToString(), reason.ToString(), platform.ToString());
    }
    #endregion

    #region Purchase
    public void TrackPromotionStarted(string iapId, string iapKey)
    {
        Send("promotionStarted", iapId, iapKey);
    }

    public void TrackGotGiftBox(string iapKey, string iapId, int activityId)
    {
        // Values go iapKey, iapId, then the activity id; promotionStarted and payFailed put iapId
        // before iapKey.
        Send("gotGiftBox", iapKey, iapId, activityId.ToString());
    }

    public void TrackPayFailed(string sourceVia, string iapId, string iapKey, MTPurchaseResult result, string message)
    {
        // The purchase result is sent by its enum member name, and the message is sent as given.
        Send("payFailed", sourceVia, iapId, iapKey, result.ToString(), message);
    }

    public void TrackPurchaseInitEvent(string initEvent, string message)
    {
        Send("purchaseInit", initEvent, message);
    }

    public void TrackPurchasePurchaseEvent(string purchaseEvent, string iapId, string message)
    {
        Send("purchaseEvent", purchaseEvent, iapId, message);
    }

    public void TrackPayCheck(PurchaseBillingItem item, string step, int result)
    {
        // The step comes first, then the billing item's iap id, transaction id and check count,
        // then the result number.
        Send("payCheck", step, item.iapId, item.transactionId, item.checkCount.ToString(), result.ToString());
    }
    #endregion

    #region Mail
    public void TrackReceivedMail(MailData mail)
    {
        // Each mail gives one event made of its type name, mail id and sender id.
        Send("receivedMail", mail.mailType.ToString(), mail.ID, mail.FromUid);
    }

    public void TrackReceivedMail(IList<MailData> mails)
    {
        // Sends one receivedMail event for each mail, in list order; an empty list sends nothing.
        foreach (MailData mail in mails)
        {
            TrackReceivedMail(mail);
        }
    }

    public void TrackPastMail(MailData mail)
    {
        Send("pastMail", mail.mailType.ToString(), mail.ID, mail.FromUid);
    }

    public void TrackHandleMail(MailData mail, int handleType, int waitSeconds)
    {
        // The handle type and wait seconds are sent as text after the mail type and id.
        Send("handleMail", mail.mailType.ToString(), mail.ID, handleType.ToString(), waitSeconds.ToString());
    }

    public void TrackClickMail()
    {
        Send("clickMail");
    }

    public void TrackMailLetterPaperPanel(string mailType, string mailId, string action)
    {
        Send("mailLetterPaperPanel", mailType, mailId, action);
    }
    #endregion

    #region Activities
    public void TrackCloseActivity(string type, string activityId, string reason)
    {
        Send("closeActivity", type, activityId, reason);
    }

    public void TrackOpenPiggyBank()
    {
        Send("openPiggyBank");
    }

    public void TrackPiggyBankPanel(int action, int source)
    {
        // Action and source are integer codes sent as text; the piggy bank events carry no
        // activity id.
        Send("piggyBankPanel", action.ToString(), source.ToString());
    }

    public void TrackPiggyClick(int action, int confirm, int source)
    {
        Send("piggyClick", action.ToString(), confirm.ToString(), source.ToString());
    }

    public void TrackGotPiggyCoin(int addMoney, int money)
    {
        Send("gotPiggyCoin", addMoney.ToString(), money.ToString());
    }

    public void TrackOpenCooking(int activityId)
    {
        Send("openCooking", activityId.ToString());
    }

    public void TrackCookingPanel(int action, int source, int activityId)
    {
        Send("cookingPanel", action.ToString(), source.ToString(), activityId.ToString());
    }

    public void TrackCookingRewardsPanel(int action, int source, int activityId)
    {
        Send("cookingRewardsPanel", action.ToString(), source.ToString(), activityId.ToString());
    }

    public void TrackGotCooking(int got, string cakeSkin, int cakeGroup, int totalCakeCount, int leftCount, int activityId)
    {
        // Sends six values, with got first and the activity id last.
        Send("gotCooking", got.ToString(), cakeSkin, cakeGroup.ToString(), totalCakeCount.ToString(), leftCount.ToString(), activityId.ToString());
    }

    public void TrackGotCookingRewards(int cakeGroup, int rewardCount, int totalRewardCount, int totalCakeCount, int activityId)
    {
        Send("gotCookingRewards", cakeGroup.ToString(), rewardCount.ToString(), totalRewardCount.ToString(), totalCakeCount.ToString(), activityId.ToString());
    }

    public void TrackOpenIceTruck(int activityId)
    {
        Send("openIceTruck", activityId.ToString());
    }

    public void TrackGetIceRewards(int activityId, int step, List<SystemAwardItem> awards, int period)
    {
        // The award list becomes a single text value through AwardsString, placed between the step
        // and the period.
        Send("getIceRewards", activityId.ToString(), step.ToString(), AwardsString(awards), period.ToString());
    }

    public void TrackOpenDuck(string activityId)
    {
        Send("openDuck", activityId);
    }

    public void TrackGetDuck(string count, string type, string activityId)
    {
        Send("getDuck", count, type, activityId);
    }

    public void TrackGetDuckRewards(string activityId)
    {
        Send("getDuckRewards", activityId);
    }

    public void TrackOpenBalloon(string playerGroup, string awardsGroup, string activityId)
    {
        Send("openBalloon", playerGroup, awardsGroup, activityId);
    }

    public void TrackBalloonPanel(string action, string source, string rank, string timeLeft, string activityId)
    {
        Send("balloonPanel", action, source, rank, timeLeft, activityId);
    }

    public void TrackBalloonKeepPlay(string action, string activityId)
    {
        Send("balloonKeepPlay", action, activityId);
    }

    public void TrackGotBalloonBomb(string playerGroup, string gotCount, string totalCount, string activityId)
    {
        Send("gotBalloonBomb", playerGroup, gotCount, totalCount, activityId);
    }

    public void TrackGotBalloonRewards(string playerGroup, string actionType, string groupType, string activityId)
    {
        Send("gotBalloonRewards", playerGroup, actionType, groupType, activityId);
    }

    public void TrackOpenLS(string activityId)
    {
        Send("openLS", activityId);
    }

    public void TrackLSPanel(string action, string source, string activityId)
    {
        Send("lsPanel", action, source, activityId);
    }

    public void TrackGotLSRewards(string rewardLevel, string activityId, string roundCount, string streakCount)
    {
        Send("gotLSRewards", rewardLevel, activityId, roundCount, streakCount);
    }

    public void TrackOpenMS(string activityId)
    {
        Send("openMS", activityId);
    }

    public void TrackMSPanel(string action, string source, string timeLeft, string streakCount, string activityId)
    {
        Send("msPanel", action, source, timeLeft, streakCount, activityId);
    }

    public void TrackGotMSRewards(string rewardLevel, string roundCount, string streakCount, string activityId)
    {
        Send("gotMSRewards", rewardLevel, roundCount, streakCount, activityId);
    }

    public void TrackOpenSnowball(string playerCategory, string activityId)
    {
        Send("openSnowball", playerCategory, activityId);
    }

    public void TrackSnowBallPanel(string action, string source, string activityId)
    {
        Send("snowBallPanel", action, source, activityId);
    }

    public void TrackSnowLevelStart(string playerCategory, string snowLevel, string snowCount, string activityId)
    {
        Send("snowLevelStart", playerCategory, snowLevel, snowCount, activityId);
    }

    public void TrackGotSnowScore(string playerCategory, string lastSnowLevel, string snowLevel, string roundCount, string streakCount, string gotScore, string score, string activityId)
    {
        // Sends eight values in parameter order, with the activity id last.
        Send("gotSnowScore", playerCategory, lastSnowLevel, snowLevel, roundCount, streakCount, gotScore, score, activityId);
    }

    public void TrackGetRankAward(string playerCategory, string category, string rank, string activityId)
    {
        Send("getRankAward", playerCategory, category, rank, activityId);
    }

    public void TrackOpenToyCar(string playerGroupId, string activityId)
    {
        Send("openToyCar", playerGroupId, activityId);
    }

    public void TrackToyCarPanel(string action, string source, string activityId)
    {
        Send("toyCarPanel", action, source, activityId);
    }

    public void TrackToyCarMainPanel(string action, string activityId, string timeLeft, string score)
    {
        Send("toyCarMainPanel", action, activityId, timeLeft, score);
    }

    public void TrackToyCarSelectCar(string action, string carId, string selectCount, string activityId)
    {
        Send("toyCarSelectCar", action, carId, selectCount, activityId);
    }

    public void TrackToyCarJoinSuccess(string action, string activityId)
    {
        Send("toyCarJoinSuccess", action, activityId);
    }

    public void TrackToyCarGotRedPillow(string gotScore, string score, string activityId)
    {
        Send("toyCarGotRedPillow", gotScore, score, activityId);
    }

    public void TrackToyCarGotAwarding(string rank, string type, string activityId, string playerGroupId)
    {
        Send("toyCarGotAwarding", rank, type, activityId, playerGroupId);
    }

    public void TrackToyCarGotTeamRewards(string activityId, string playerGroupId)
    {
        Send("toyCarGotTeamRewards", activityId, playerGroupId);
    }

    public void TrackOpenBeachParty()
    {
        Send("openBeachParty");
    }

    public void TrackEnterBeachMap(string lastLevelResult)
    {
        Send("enterBeachMap", lastLevelResult);
    }

    public void TrackBeachPartyPanel(string action)
    {
        Send("beachPartyPanel", action);
    }

    public void TrackBeachPertyHowToPlay(string action)
    {
        Send("beachPartyHowToPlay", action);
    }

    public void TrackBeachPartyInfo(string period, string action)
    {
        Send("beachPartyInfo", period, action);
    }

    public void TrackBeachChallenge(int levelId, string period)
    {
        // The level id is turned into text, and the period is passed on as given.
        Send("beachChallenge", levelId.ToString(), period);
    }

    public void TrackBeachPartyGotEnergy(string count, string source, string period)
    {
        Send("beachPartyGotEnergy", count, source, period);
    }

    public void TrackBeachAttemptsPanel(int levelId, string action)
    {
        Send("beachAttemptsPanel", levelId.ToString(), action);
    }

    public void TrackGotBeachRewards(string period)
    {
        Send("gotBeachRewards", period);
    }

    public void TrackBeachGuide(string guideId, string action, string type)
    {
        Send("beachGuide", guideId, action, type);
    }

    public void TrackOpenHalloween()
    {
        Send("openHalloween");
    }

    public void TrackEnterHalloweenMap(string lastLevelResult)
    {
        Send("enterHalloweenMap", lastLevelResult);
    }

    public void TrackHalloweenChallenge(int levelId, string period)
    {
        Send("halloweenChallenge", levelId.ToString(), period);
    }

    public void TrackHalloweenGotEnergy(string count, string source, string period)
    {
        Send("halloweenGotEnergy", count, source, period);
    }

    public void TrackHalloweenAttemptsPanel(int levelId, string action)
    {
        Send("halloweenAttemptsPanel", levelId.ToString(), action);
    }

    public void TrackGotHalloweenRewards(string period)
    {
        Send("gotHalloweenRewards", period);
    }

    public void TrackHalloweenGuide(string guideId, string action, string type)
    {
        Send("halloweenGuide", guideId, action, type);
    }

    public void TrackBeforeChristmas(string action, string status)
    {
        Send("beforeChristmas", action, status);
    }

    public void TrackChristmasTotuPanel(string action)
    {
        Send("christmasTotuPanel", action);
    }

    public void TrackChristmasLogin(string action, string source, string mayGetCount, string alreadyGetCount, string day)
    {
        // Sends five string values as given, with the day last.
        Send("christmasLogin", action, source, mayGetCount, alreadyGetCount, day);
    }

    public void TrackChristmasDecoration(string alreadyGetCount, string mayGetCount, string timeLeft)
    {
        Send("christmasDecoration", alreadyGetCount, mayGetCount, timeLeft);
    }

    public void TrackChristmasSalPreOpen(string action)
    {
        Send("christmasSalePreOpen", action);
    }

    public void TrackChristmasSaleBox(string action, string source, string index)
    {
        Send("christmasSaleBox", action, source, index);
    }

    public void TrackChristmasSaleGift(string giftIndex, int purchasedCount, string timeLeft)
    {
        // purchasedCount is the only number here and is turned into text.
        Send("christmasSaleGift", giftIndex, purchasedCount.ToString(), timeLeft);
    }

    public void TrackValentineSalePanel(string action, string source, string activityId)
    {
        Send("valentineSalePanel", action, source, activityId);
    }

    public void TrackOpenLovegift()
    {
        Send("openLovegift");
    }

    public void TrackLovegiftPanel(string type, string source, string gotDay, string openDay)
    {
        Send("lovegiftPanel", type, source, gotDay, openDay);
    }

    public void TrackGotLovegift(string day, string awardNum, string gotDay, string timeLeft)
    {
        Send("gotLovegift", day, awardNum, gotDay, timeLeft);
    }

    public void TrackCloseLovegift(string action, string timeLeft)
    {
        Send("closeLovegift", action, timeLeft);
    }

    public void TrackBoardGameOpenBoard(string cutscene, string policy, string unitId)
    {
        Send("boardGameOpenBoard", cutscene, policy, unitId);
    }

    public void TrackMedonEnterMap(EnterTLDActivityHouseSource source, int inspiration, int unlockedObjCount, int timeLeft, string houseId)
    {
        // The source goes out by its EnterTLDActivityHouseSource member name and the counts as
        // text, with the house id last.
        Send("medonEnterMap", source.ToString(), inspiration.ToString(), unlockedObjCount.ToString(), timeLeft.ToString(), houseId);
    }

    public void TrackMedonMultiHouseUI(int action, string houseId, int progress, int timeLeft)
    {
        // The action is an integer code sent as text.
        Send("medonMultiHouseUI", action.ToString(), houseId, progress.ToString(), timeLeft.ToString());
    }

    public void TrackMedonHouseBriefUI(int action, int activityId, string houseId)
    {
        Send("medonHouseBriefUI", action.ToString(), activityId.ToString(), houseId);
    }

    public void TrackMedonOpenMailUI(int activityId, string houseId)
    {
        Send("medonOpenMailUI", activityId.ToString(), houseId);
    }

    public void TrackMedonGotInspiration(int count, int inspiration, string houseId, int activityId, AddInspirationSource source)
    {
        // The source is sent by its AddInspirationSource member name as the fifth value.
        Send("medonGotInspiration", count.ToString(), inspiration.ToString(), houseId, activityId.ToString(), source.ToString());
    }

    public void TrackMedonUseInspiration(int cost, int type, string objId, int inspiration, string houseId, int activityId)
    {
        Send("medonUseInspiration", cost.ToString(), type.ToString(), objId, inspiration.ToString(), houseId, activityId.ToString());
    }

    public void TrackMedonUnlockFurniture(string objId, int unlockedObjCount, string houseId, int activityId)
    {
        Send("medonUnlockFurniture", objId, unlockedObjCount.ToString(), houseId, activityId.ToString());
    }

    public void TrackMedonHouseComplete(int unlockedObjCount, int inspiration, string houseId, int timeLeft, int activityId)
    {
        Send("medonHouseComplete", unlockedObjCount.ToString(), inspiration.ToString(), houseId, timeLeft.ToString(), activityId.ToString());
    }
    #endregion

    private static string AwardsString(List<SystemAwardItem> awards)
    {
        // A null list gives an empty value, so the event is still sent.
        if (awards == null)
        {
            return string.Empty;
        }
        List<string> parts = new List<string>();
        foreach (SystemAwardItem award in awards)
        {
            // Each award becomes its type and count joined by a dot, and the parts are joined with
            // semicolons; e.g. awards of types a and b with counts 50 and 2 give a.50;b.2.
            parts.Add(award.type + "." + award.num);
        }
        return string.Join(";", parts.ToArray());
    }

    /// <summary>
    /// Builds the record of one event and queues it for the sender.
    /// </summary>
    private void Send(string eventName, params string[] values)
    {
        // Every event uses the same record layout: name, value list, time, tracking id and
        // confVersion.
        MTJSONObject record = MTJSONObject.CreateDict();
        record.Add("event", eventName);
        MTJSONObject valueList = MTJSONObject.CreateList();
        // A null params array gives an empty value list instead of a failure.
        if (values != null)
        {
            foreach (string value in values)
            {
                valueList.Add(value ?? string.Empty);
            }
        }
        record.Add("values", valueList);
        // The time is taken when the event is queued, not when its batch is posted.
        record.Add("time", TimeUtil.GetUTCTimestamp());
        record.Add("trackId", TrackId.id);
        record.Add("confVersion", confVersion);

        // Drops the oldest record first to hold the queue at MAX_PENDING_COUNT; with 500 waiting,
        // the new record replaces the earliest one.
        if (_pending.Count >= MAX_PENDING_COUNT)
        {
            _pending.RemoveAt(0);
        }
        _pending.Add(record);
    }

    private void Update()
    {
        // Real time is used, so paused or slowed game time does not delay sending.
        if (!_sending && _pending.Count > 0 && Time.realtimeSinceStartup >= _nextSendTime)
        {
            // The next slot is set when a post starts, so after a failure the retry waits a full
            // interval.
            _nextSendTime = Time.realtimeSinceStartup + SEND_INTERVAL;
            StartCoroutine(PostPending());
        }
    }

    /// <summary>
    /// Posts the queued records; they leave the queue only once the server has taken them.
    /// </summary>
    private IEnumerator PostPending()
    {
        _sending = true;
        if (_profile == null)
        {
            UpdateProgileSet();
        }

        // This is a snapshot: records queued while the request is in flight are not in this batch
        // and stay queued for the next one.
        List<MTJSONObject> records = new List<MTJSONObject>(_pending);
        MTJSONObject body = MTJSONObject.CreateDict();
        body.Add("profile", _profile);
        MTJSONObject events = MTJSONObject.CreateList();
        foreach (MTJSONObject record in records)
        {
            events.Add(record);
        }
        body.Add("events", events);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Content-Type"] = "application/json";
        // The body is the JSON text encoded as UTF-8 without a byte order mark, and the using
        // block disposes the request after the reply.
        using (WWW www = new WWW(TRACK_URL, FileUtil.utf8NoBOM.GetBytes(body.ToString()), headers))
        {
            yield return www;
            // Only an empty error counts as success; on failure nothing is removed and the same
            // records are sent again later.
            if (string.IsNullOrEmpty(www.error))
            {
                foreach (MTJSONObject record in records)
                {
                    // Records are removed by reference; one that the cap already dropped during
                    // the post is simply not found.
                    _pending.Remove(record);
                }
            }
        }
        // Reset after either outcome, which lets Update start the next post.
        _sending = false;
    }
}
