/*
 * Queues, loads and opens popup panels, and builds the tracking info that goes with opening and
 * closing them. Most Show methods turn a panel class into a PopupPanelAnimInfo through
 * CreateDefaultPopupPanelAnimInfo, which fixes the prefab url and the trackV1 tracking type; they
 * add their own data and pass the info to ShowBox. ShowBox opens a cached instance at once, or
 * appends the info to _popupPanelLoadInfoes. CheckLoadBox then loads one prefab at a time, from an
 * asset bundle or in a coroutine, and LoadFinished instantiates and shows it, drops the queue head
 * and loops back. _currLoadInfo marks the single load in flight, and UpdateView keeps this object
 * active and in front only while requests wait; Hide methods build a matching info with the close
 * reason and hand it to the open panel's HidePopupPanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using LevelEditor;

/// <summary>
/// UIManager caches this component as a global entry of the Box holder through the UICacheInfo
/// members, and other code reaches it through Current; through IEscape it reports CanEscape.
/// </summary>
public class PopupPanelManager : MonoBehaviour ,UICacheInfo, IEscape
{
    /// <summary>
    /// The request whose prefab is loading now. While it is non-null, CheckLoadBox returns at once,
    /// so only one load runs at a time. While set, it is the entry at index 0 of the queue, because
    /// CheckLoadBox takes it from there and ShowBox only appends; LoadFinished relies on this when
    /// it removes index 0.
    /// </summary>
    private PopupPanelAnimInfo _currLoadInfo;
    /// <summary>
    /// Requests whose panel was not in the cache, in call order. An entry leaves only through
    /// LoadFinished (on success or on a null prefab), through the null skip in CheckLoadBox, or
    /// through Reset.
    /// </summary>
    private List<PopupPanelAnimInfo> _popupPanelLoadInfoes = new List<PopupPanelAnimInfo>();
    /// <summary>
    /// Added by the first UpdateView call that finds a pending request, and reused after that. Its
    /// alphaValue is written again on every such call.
    /// </summary>
    private UIBoxOverlayInfo _UIBoxOverlayInfo;
    /// <summary>
    /// Why the start box was last opened. ShowStartBox overwrites it only when the caller passes a
    /// reason other than keepSameReason, so default calls keep the earlier value.
    /// </summary>
    private ShowStartBoxReason _lastStartReason = ShowStartBoxReason.otherReason;

    /// <summary>
    /// Returns the stored reason and changes nothing. Callers get otherReason until some
    /// ShowStartBox call passes a different explicit reason.
    /// </summary>
    public ShowStartBoxReason GetShowStartBoxReason()
    {
        return _lastStartReason;
    }

    /// <summary>
    /// Reports the Box holder to UIManager; LoadFinished also parents loaded panels under this
    /// holder.
    /// </summary>
    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Box;
    }

    bool UICacheInfo.GlobalCache()
    {
        return true;
    }

    /// <summary>
    /// Gives UIManager this component's own GameObject as the object to cache.
    /// </summary>
    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// Looked up in UIManager's cache on every access instead of being kept in a static field, so
    /// it returns whatever instance Awake registered there.
    /// </summary>
    public static PopupPanelManager Current
    {
        get
        {
            return Singleton<UIManager>.Instance.GetCacheGameObject<PopupPanelManager>();
        }
    }
    /// <summary>
    /// Escape is offered only while this object is active. UpdateView ties that to the queue
    /// holding requests.
    /// </summary>
    public bool CanEscape()
    {
        return gameObject.activeSelf;
    }
    /// <summary>
    /// Registers with UIManager's cache first. If AddCacheGameObject returns false, the method
    /// returns before the tag is set and before Reset, so the instance keeps the state it had in
    /// the scene.
    /// </summary>
    void Awake()
    {
        if (!Singleton<UIManager>.Instance.AddCacheGameObject<PopupPanelManager>(this))
        {
            return;
        }
        gameObject.tag = "IEscape";
        // Reset runs after registration. With an empty queue, UpdateView deactivates the object,
        // and it stays hidden until ShowBox queues a load.
        Reset();
    }

    /// <summary>
    /// Matches visibility to the queue: a pending request brings the object to the front and turns
    /// it on, and an empty queue turns it off. It is called from Reset, before each load in
    /// CheckLoadBox, and when a null entry is skipped.
    /// </summary>
    void UpdateView()
    {
        // The queue count is the only input. A ShowBox call that hits the cache never reaches this
        // method, so a panel opened from the cache does not activate this object.
        if (_popupPanelLoadInfoes.Count > 0)
        {
            // Becoming the last sibling draws the object above earlier siblings under the same
            // parent, following Unity UI draw order.
            transform.SetAsLastSibling();
            if (_UIBoxOverlayInfo == null)
            {
                _UIBoxOverlayInfo = gameObject.AddComponent<UIBoxOverlayInfo>();
            }
            // The overlay alpha is 100/255, about 0.39, when UIBoxOverlay.HasBox() is true, and 0
            // otherwise. It is computed again on each call, so a change in HasBox between loads
            // takes effect.
            _UIBoxOverlayInfo.alphaValue = UIBoxOverlay.HasBox() ? 100.0f / 255.0f : 0;
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Drops every queued request and the in-flight marker. A bundle load already started is
    /// ignored when it completes; a coroutine load still calls LoadFinished later, and with
    /// _currLoadInfo null it skips the show and the RemoveAt and goes straight on to CheckLoadBox.
    /// </summary>
    public void Reset()
    {
        _currLoadInfo = null;
        _popupPanelLoadInfoes.Clear();
        // The queue is empty here, so UpdateView deactivates the object and CanEscape turns false.
        UpdateView();
    }

    /// <summary>
    /// Entry point for nearly every Show method. A cached instance of info.popupPanelType opens in
    /// this call, so it can appear before requests still waiting in the queue. On a cache miss the
    /// info joins the queue and the method returns before the panel exists.
    /// </summary>
    public void ShowBox(PopupPanelAnimInfo info)
    {
        // A null info is ignored: nothing is queued, loaded or disabled.
        if (info == null)
        {
            return;
        }
        // The cache is queried with the type alone, so url matters only on a miss. For example,
        // once an Alert instance is cached, it is reused whichever Alert_ prefab ShowAlert named.
        PopupPanel popupPanel = Singleton<UIManager>.Instance.GetCacheGameObject(info.popupPanelType) as PopupPanel;
        if (popupPanel == null)
        {
            // Appending and then calling CheckLoadBox starts the load at once when nothing is in
            // flight. Otherwise CheckLoadBox returns, and this entry waits until LoadFinished
            // moves the queue up to it.
            _popupPanelLoadInfoes.Add(info);
            CheckLoadBox();
        }
        else
        {
            popupPanel.ShowPopupPanel(info);
        }
        // Runs on both paths, including a queued request that is not visible yet: while
        // BlackBar.Current is shown, the skip button is made non-interactable.
        if (BlackBar.Current != null && BlackBar.Current.IsShow)
        {
            SkipButton.Current.SetInteractable(false);
        }
    }

    /// <summary>
    /// Starts the load for the queue head unless a load is already running. Example: ShowBox(A) and
    /// then ShowBox(B) with an empty cache give queue [A, B]. A starts loading and B's call returns
    /// early. LoadFinished for A removes it and calls back here, which starts B. After B finishes,
    /// the queue is empty, UpdateView hides the object and the loop does not run.
    /// </summary>
    void CheckLoadBox()
    {
        // This guard keeps loads one at a time. LoadFinished sets _currLoadInfo to null before it
        // calls back in, so the next load can pass.
        if (_currLoadInfo != null)
        {
            return;
        }

        // The object is activated before the loop because Unity will not start a coroutine on an
        // inactive GameObject, and Reset or an earlier empty queue may have deactivated it.
        UpdateView();

        // The loop repeats only to skip null entries. The first non-null head starts a load and
        // breaks out, leaving _currLoadInfo set as the in-flight marker.
        while (_popupPanelLoadInfoes.Count > 0)
        {
            // The head is read but not removed. Removal waits for LoadFinished, so the guard and
            // the queue stay in step.
            _currLoadInfo = _popupPanelLoadInfoes[0];
            // A null head is dropped and _currLoadInfo stays null. If every entry was null,
            // nothing is left in flight and the last UpdateView call has hidden the object.
            if (_currLoadInfo == null)
            {
                _popupPanelLoadInfoes.RemoveAt(0);
                UpdateView();
            }
            else if (AssetBundleManager.Instance.IsBundleAsset(_currLoadInfo.url))
            {
                // IsBundleAsset chooses the route, not the path prefix. The request is captured so
                // the callback can check that it is still current: after Reset, or once another
                // request holds _currLoadInfo, the comparison fails and the loaded object is
                // dropped without touching the queue.
                PopupPanelAnimInfo loadInfo = _currLoadInfo;
                AssetBundleManager.Instance.LoadAssetAsync<GameObject>(_currLoadInfo.url, (obj) =>
                {
                    if (loadInfo == _currLoadInfo)
                    {
                        // obj is cast with as, so a loaded asset that is not a GameObject reaches
                        // LoadFinished as null and is logged there.
                        LoadFinished(obj as GameObject);
                    }
                });
                // If the callback runs synchronously, LoadFinished and the nested CheckLoadBox
                // have already moved to the next entry by this point; break only leaves this outer
                // loop.
                break;
            }
            else
            {
                // Non-bundle urls load in a coroutine. It reads _currLoadInfo itself rather than
                // receiving the request as an argument.
                StartCoroutine(AsyncLoadBox());
                break;
            }
        }
    }

    /// <summary>
    /// Loads the prefab for _currLoadInfo and ends in LoadFinished on both branches, passing null
    /// when nothing was found, so the queue moves on either way.
    /// </summary>
    IEnumerator AsyncLoadBox()
    {
        GameObject prefab = null;

        // Urls that start with Assets, in any letter case, are full project paths read
        // synchronously through AssetBundleManager; other urls are Resources paths such as
        // Popup/EnergyBox. The first branch never yields, so LoadFinished runs inside the
        // StartCoroutine call.
        if(_currLoadInfo.url.StartsWith("Assets", StringComparison.OrdinalIgnoreCase))
        {
            prefab = AssetBundleManager.Instance.LoadAsset<GameObject>(_currLoadInfo.url);
        }
        else
        {
            // The url is read before the yield; after it, only request.asset is read.
            ResourceRequest request = Resources.LoadAsync<GameObject>(_currLoadInfo.url);
            yield return request;
            // A missing resource and an asset that is not a GameObject both give null here.
            prefab = request.asset as GameObject;
        }

        LoadFinished(prefab);
    }

    /// <summary>
    /// Completes the current request and moves the queue on. It instantiates the prefab, parents it
    /// under the Box holder and shows it with the request's info. A null prefab is logged, and the
    /// request is still dropped. It then clears the marker, removes the head and calls
    /// CheckLoadBox, which starts the next load or hides the object.
    /// </summary>
    void LoadFinished(GameObject prefab)
    {
        // _currLoadInfo is null here after Reset. In that case nothing is shown or removed, and
        // only the CheckLoadBox call below runs.
        if (_currLoadInfo != null)
        {
            if (prefab != null)
            {
                // The prefab's root is expected to carry a PopupPanel component. Each completed
                // load creates a new instance; nothing here checks the cache again.
                PopupPanel popupPanel = Instantiate(prefab).GetComponent<PopupPanel>();
                // The panel is parented under the Box holder before ShowPopupPanel, so it is
                // already in the UI hierarchy when it opens.
                Singleton<UIManager>.Instance.AddToHolder(UIHolderType.Box, popupPanel.transform);

                // The request's own info is passed, so the panel receives its data, wayType,
                // tracking fields and onLoadDone.
                popupPanel.ShowPopupPanel(_currLoadInfo);
            }
            else
            {
                // The url is logged so the prefab that failed to load can be identified; the
                // request is dropped just the same.
                MTDebug.LogError(string.Format("prefab is null after loaded, url:{0}", _currLoadInfo.url));
            }
            // The marker is cleared before RemoveAt and CheckLoadBox so the next load passes the
            // guard. Index 0 is the entry this load served, since _currLoadInfo was taken from it.
            _currLoadInfo = null;
            _popupPanelLoadInfoes.RemoveAt(0);
        }
        // Called on both paths, so after Reset the queue is still examined and requests queued
        // since then get started.
        CheckLoadBox();
    }

    /// <summary>
    /// Generic shortcut, so Show and Hide methods name their panel class only once.
    /// </summary>
    PopupPanelAnimInfo CreateDefaultPopupPanelAnimInfo<T>()
    {
        return CreateDefaultPopupPanelAnimInfo(typeof(T));
    }

    /// <summary>
    /// Maps a panel class to a new info holding popupPanelType, a prefab url and usually a trackV1
    /// tracking type. Urls such as Popup/SettingBox are Resources paths; urls that start with
    /// Assets/ are full prefab paths, and CheckLoadBox and AsyncLoadBox choose the route. A type
    /// that matches no branch comes back with only popupPanelType set. That is enough to reopen a
    /// cached instance, but gives a load no url.
    /// </summary>
    public PopupPanelAnimInfo CreateDefaultPopupPanelAnimInfo(Type type)
    {
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = type;
        if (type == typeof(SendMessageBox))
        {
            // SendMessageBox and PurchasePromptBox get no trackV1 here; their Show and Hide
            // methods set it from their data.
            info.url = "Popup/SendAndAskLifeBox";
        }
        else if (type == typeof(PurchasePromptBox))
        {
            info.url = "Popup/PurchasePromptBox";
        }
        else if (type == typeof(EnergyBox))
        {
            info.trackV1 = PopupPanelType.EnergyBox;
            info.url = "Popup/EnergyBox";
        }
        else if (type == typeof(LevelRequirePreview))
        {
            info.trackV1 = PopupPanelType.LevelRequirePreview;
            info.url = "Popup/LevelRequirePreview";
            // While IsCanGetAwardsInLevel is true for Halloween_Event_A in the current level
            // status, the Resources path is replaced by a bundle prefab. The check runs each time
            // an info is built, so the choice follows the level status at that moment.
            if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A ,GameManager.Instance.CurrLevelStatus))
            {
                info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenLevelRequirePreview.prefab";
            }
        }
        else if (type == typeof(LevelStart))
        {
            // ShowStartBox replaces this trackV1 with StartBox or RetryStartBox after this method
            // returns.
            info.trackV1 = PopupPanelType.StartBox;
            info.url = "Popup/Startbox";
        }
        else if (type == typeof(LevelStartHalloween))
        {
            info.trackV1 = PopupPanelType.LevelStartHalloweenUI;
            // ShowStartBox can reach this branch: it passes in whatever Type the level status's
            // GetStartBoxType returns.
            info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenPreLevelPopup.prefab";
        }
        else if (type == typeof(NoticeBox))
        {
            info.trackV1 = PopupPanelType.Notifications;
            info.url = "Popup/Notifications";
        }
        else if (type == typeof(DiamondShopBox))
        {
            info.trackV1 = PopupPanelType.DiamondShop;
            info.url = "Popup/DiamondShop";
        }
        else if (type == typeof(CheatPanel))
        {
            info.trackV1 = PopupPanelType.CheatPanel;
            info.url = "Popup/CheatPanel";
        }
        else if (type == typeof(PropBuyBox))
        {
            info.trackV1 = PopupPanelType.PropBuyBox;
            info.url = "Popup/PropBuyBox";
        }
        else if (type == typeof(PropClaimBox))
        {
            info.trackV1 = PopupPanelType.PropClaimBox;
            info.url = "Popup/PropClaimBox";
        }
        else if (type == typeof(AddFiveStep))
        {
            info.trackV1 = PopupPanelType.Add5;
            info.url = "Popup/Add5";
            // ChristmasLogin is tested first, so when both activities qualify the ChristmasLogin
            // prefab wins. When neither does, the Popup/Add5 path stays.
            if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.ChristmasLogin, GameManager.Instance.CurrLevelStatus))
            {
                info.url = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginAdd5.prefab";
            }
            else if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A, GameManager.Instance.CurrLevelStatus))
            {
                info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_Add5.prefab";
            }
        }
        else if (type == typeof(LevelQuit))
        {
            info.trackV1 = PopupPanelType.QuitConfirm;
            info.url = "Popup/QuitConfirm";
        } else if(type == typeof(GameQuitComfirmBox))
        {
            info.trackV1 = PopupPanelType.GameQuitComfirmBox;
            info.url = "Popup/GameQuitComfirmBox";
        }
        else if (type == typeof(CongratulationTip))
        {
            info.trackV1 = PopupPanelType.CongratulationTip;
            info.url = "Popup/congratulation";
            // Same override pattern as above, but only ChristmasLogin is checked, so the
            // Halloween_Event_A status has no effect on this box.
            if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.ChristmasLogin, GameManager.Instance.CurrLevelStatus))
            {
                info.url = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLogincongratulation.prefab";
            }
        }

        else if (type == typeof(HopUIDailyBonus))
        {
            // HopUIDailyBonus and DailyBonusBox share the DailyBonus tracking type but load
            // different prefabs, one from Resources and one from a bundle path.
            info.trackV1 = PopupPanelType.DailyBonus;
            info.url = "Popup/DailyBonus";
        }
        else if (type == typeof(DailyBonusBox))
        {
            info.trackV1 = PopupPanelType.DailyBonus;
            info.url = "Assets/Art/AbResources/HopUI/DailyBonus/DailyBonusBox.prefab";
        }
        else if (type == typeof(EvaluationBox))
        {
            info.trackV1 = PopupPanelType.Evaluation;
            info.url = "Popup/MapUIRatingGame";
        }
        else if (type == typeof(OpenGiftView))
        {
            info.trackV1 = PopupPanelType.OpenGiftView;
            info.url = "Popup/OpenGiftView";
        }
        else if (type == typeof(CollectAwardsView))
        {
            info.trackV1 = PopupPanelType.CollectAwardsView;
            info.url = "Popup/CollectAwardsView";
        }
        else if (type == typeof(AddStarBox))
        {
            info.trackV1 = PopupPanelType.AddStarBox;
            info.url = "Popup/AddStarBox";
        }
        else if (type == typeof(TimeSpeedUpBox))
        {
            info.trackV1 = PopupPanelType.TimeSpeedUpBox;
            info.url = "Popup/TimeSpeedUpBox";
        }
        else if (type == typeof(SettingBox))
        {
            info.trackV1 = PopupPanelType.SettingBox;
            info.url = "Popup/SettingBox";
        }
        else if (type == typeof(ChooseAvatarBox))
        {
            info.trackV1 = PopupPanelType.ChooseAvatarBox;
            info.url = "Popup/NonFacebookAvatar";
        }
        else if (type == typeof(MailBoxUI))
        {
            info.trackV1 = PopupPanelType.MailBox;
            info.url = "Popup/MailBox";
        }
        else if (type == typeof(MailLetterPaper))
        {
            info.trackV1 = PopupPanelType.MailPaper;
            info.url = "Popup/MailLetterPaper";
        }
        else if (type == typeof(TaskUpdateShow))
        {
            info.trackV1 = PopupPanelType.TaskUpdateUI;
            info.url = "Popup/TaskUpdateUI";
        }
        else if (type == typeof(GameBonusBox))
        {
            info.trackV1 = PopupPanelType.GameBonusBox;
            info.url = "Popup/GameBonusBox";
        }
        else if (type == typeof(InputNameBox))
        {
            info.trackV1 = PopupPanelType.InputNameBox;
            info.url = "Popup/InputNameBox";
        }
        else if (type == typeof(NetworkDisconnectivityBox))
        {
            info.trackV1 = PopupPanelType.NetworkDisconnectivityBox;
            info.url = "Popup/NetworkDisconnectivityBox";
        }
        else if (type == typeof(ResourcesDownloadBox))
        {
            info.trackV1 = PopupPanelType.ResourcesDownloadBox;
            info.url = "Popup/ResourcesDownloadBox";
        }
        else if (type == typeof(NotEnoughStorageBox))
        {
            info.trackV1 = PopupPanelType.NotEnoughStorageBox;
            info.url = "Popup/NotEnoughStorageBox";
        }
        else if (type == typeof(UserSyncChooseBox))
        {
            info.trackV1 = PopupPanelType.UserSyncChooseBox;
            info.url = "Popup/UserSyncChooseBox";
        }
        else if (type == typeof(CharacterInfoPanel))
        {
            info.trackV1 = PopupPanelType.CharacterInfoBox;
            info.url = "Popup/CharacterInfoBox";
        }
        else if (type == typeof(RoomCompeleteBox))
        {
            info.trackV1 = PopupPanelType.RoomCompeleteBox;
            info.url = "Popup/RoomCompeleteBox";
        }
        else if (type == typeof(MorePropBuyPanel))
        {
            info.trackV1 = PopupPanelType.LevelFailedPropBuyBox;
            info.url = "Popup/LevelFailPropBuyBox";
        }
        else if (type == typeof(FB1stLoginAwardBox))
        {
            info.trackV1 = PopupPanelType.FB1stLoginAwardBox;
            info.url = "Popup/FB1stLoginAwardBox";
        }
        else if (type == typeof(FacebookConnectedBox))
        {
            info.trackV1 = PopupPanelType.FacebookConnectedBox;
            info.url = "Popup/FacebookConnectedBox";
        }
        else if (type == typeof(UserSyncConfirmBox))
        {
            info.trackV1 = PopupPanelType.UserSyncConfirmBox;
            info.url = "Popup/UserSyncConfirmBox";
        }
        else if (type == typeof(RatingGameFeedbackBox))
        {
            info.trackV1 = PopupPanelType.RatingGameFeedbackBox;
            info.url = "Popup/RatingGameFeedbackBox";
        }
        else if (type == typeof(AlertNoAds))
        {
            info.trackV1 = PopupPanelType.Alert_NoAds;
            info.url = "Popup/Alert_NoAds";
        }
        else if (type == typeof(VideoAdsRewardBox))
        {
            info.trackV1 = PopupPanelType.VideoAdsRewardBox;
            info.url = "Popup/VideoAdsRewardBox";
        }
        else if (type == typeof(CoinSaleGiftBoxPop))
        {
            info.trackV1 = PopupPanelType.CoinSaleGiftBox;
            info.url = "Assets/Art/AbResources/HopUI/CoinSaleGiftBox/CoinScaleGiftBox.prefab";
        }
        else if (type == typeof(CoinSaleFeatureGiftBoxPop))
        {
            info.trackV1 = PopupPanelType.CoinSaleFeatureGiftBoxPop;
            info.url = "Assets/Art/AbResources/Activity/CommonFeature/CoinScaleFeatureGiftBox.prefab";
        }
        else if (type == typeof(AmazonGiftBox))
        {
            info.trackV1 = PopupPanelType.AmazonGiftBox;
            info.url = "Assets/Art/AbResources/Activity/AmazonGift/AmazonGiftBox.prefab";
        }
        else if (type == typeof(HalloweenGiftPreOpenBox))
        {
            info.trackV1 = PopupPanelType.HalloweenGiftPreOpenBox;
            info.url = "Assets/Art/AbResources/Activity/BlackCatSale/Halloween_BlackCatSaleBeforeStart.prefab";
        }
        else if (type == typeof(HalloweenGiftBox))
        {
            info.trackV1 = PopupPanelType.HalloweenGiftBox;
            info.url = "Assets/Art/AbResources/Activity/BlackCatSale/Halloween_BlackCat.prefab";
        }
        else if (type == typeof(DayOfTheDeadGiftPreOpenBox))
        {
            info.trackV1 = PopupPanelType.DayOfTheDeadGiftPreOpenBox;
            info.url = "Assets/Art/AbResources/Activity/DayOfTheDeadSale/DayOfTheDead_Promotional.prefab";
        }
        else if (type == typeof(DayOfTheDeadGiftBox))
        {
            info.trackV1 = PopupPanelType.DayOfTheDeadGiftBox;
            info.url = "Assets/Art/AbResources/Activity/DayOfTheDeadSale/DayOfTheDead_SalePopup.prefab";
        }
        else if (type == typeof(RatingTransistionPopup))
        {
            info.trackV1 = PopupPanelType.RatingTransistionPopup;
            info.url = "Popup/RatingTransistionPopup";
        }
        else if (type == typeof(LanguageSettingBox))
        {
            info.trackV1 = PopupPanelType.LanguageSettingBox;
            info.url = "Popup/LanguageSettingBox";

        }
        else if (type == typeof(LanguageSettingComfirmBox))
        {
            info.trackV1 = PopupPanelType.LanguageSettingComfirmBox;
            info.url = "Popup/LanguageSettingComfirmBox";

        }
        else if (type == typeof(FoodTruckActivityMainUI))
        {
            info.trackV1 = PopupPanelType.FoodTruckActivityMainUI;
            info.url = "Assets/Art/AbResources/DailyEventFoodTruck/MapUIFoodTruckBox.prefab";
        }
        else if (type == typeof(SaveMoneyActivityBox))
        {
            info.trackV1 = PopupPanelType.SaveMoneyActivityBox;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSaveMoney/MapUISaveMoney.prefab";
        }
        else if (type == typeof(BalloonActivityMainUI))
        {
            info.trackV1 = PopupPanelType.BalloonActivityBox;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBalloon/MapUIBalloonBox.prefab";
        }
        else if (type == typeof(ConfirmBox))
        {
            info.trackV1 = PopupPanelType.ConfirmBox;
            info.url = "Popup/ConfirmBox";
        }
        else if (type == typeof(BalloonCollectPromptAddFive))
        {
            info.trackV1 = PopupPanelType.BalloomPromptAddFive;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBalloon/MapUIBalloon_CollectPrompt.prefab";
        }
        else if (type == typeof(WorldMapBox))
        {
            info.trackV1 = PopupPanelType.WorldMapBox;
            info.url = "Popup/MapUIWorldMap";
        }
        else if (type == typeof(LuckyStreakActivityMainUI))
        {
            info.trackV1 = PopupPanelType.LuckyStreakActivityBox;
            info.url = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/MapUILuckyStreak.prefab";
        }
        else if (type == typeof(LuckyStreakPomptAddFive))
        {
            info.trackV1 = PopupPanelType.LuckyStreakPomptAddFive;
            info.url = "Assets/Art/AbResources/Activity/DailyEventLuckyStreak/LuckyStreak_QuitComfirm.prefab";
        }
        else if (type == typeof(GuitarStreakActivityMainUI))
        {
            info.trackV1 = PopupPanelType.GuitarStreakActivity;
            info.url = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakMain.prefab";
        }
        else if (type == typeof(GuitarStreakPomptAddFive))
        {
            info.trackV1 = PopupPanelType.GuitarStreakPomptAddFive;
            info.url = "Assets/Art/AbResources/Activity/DailyEventGuitarStreak/GuitarStreakGiveUp.prefab";
        }
        else if (type == typeof(AreaResourcesReadyBox))
        {
            // Tracking type names need not match class names: AreaResourcesReadyBox is tracked as
            // Alert_DownloadFinishReloadMapScene.
            info.trackV1 = PopupPanelType.Alert_DownloadFinishReloadMapScene;
            info.url = "Popup/AreaResourcesReadyBox";
        }
        else if (type == typeof(DeepLinkAwardErrorBox))
        {
            info.trackV1 = PopupPanelType.DeepLinkAwardErrorBox;
            info.url = "Popup/DeepLinkAwardErrorBox";
        }
        else if (type == typeof(BeachActivityBuyEnergyUI))
        {
            info.trackV1 = PopupPanelType.BeachActivityChanceUI;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_BuyShovel.prefab";
        }
        else if (type == typeof(BeachActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.BeachActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_RuleIntro.prefab";
        }
        else if (type == typeof(BeachActivityMainUI))
        {
            info.trackV1 = PopupPanelType.BeachActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/Beachparty_MainPanel.prefab";
        }
        else if (type == typeof(BeachActivityStatusUI))
        {
            info.trackV1 = PopupPanelType.BeachActivityStatusUI;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_StatusBox.prefab";
        }
        else if (type == typeof(ObstaclesIntroducePanel))
        {
            info.trackV1 = PopupPanelType.ObstaclesIntroducePanel;
            info.url = "Popup/ObstaclesIntroducePanel";
            // Halloween_Event_A swaps in the bundle prefab, using the same test on the current
            // level status as for LevelRequirePreview.
            if (ActivityManager.Instance.IsCanGetAwardsInLevel(ActivityType.Halloween_Event_A, GameManager.Instance.CurrLevelStatus))
            {
                info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenObstacleIntroductionsPopup.prefab";
            }
        }
        else if (type == typeof(SummerPromptQuitLevel))
        {
            info.trackV1 = PopupPanelType.BeachActivityPromptQuitLevel;
            info.url = "Assets/Art/AbResources/Activity/BeachPartyEvent/BeachParty_ShovelReduce.prefab";
        }
        else if (type == typeof(FindDucksActivityMainUI))
        {
            info.trackV1 = PopupPanelType.FindDucksActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucks.prefab";
        }
        else if (type == typeof(FindDucksActivityMapEnergyUI))
        {
            info.trackV1 = PopupPanelType.FindDucksActivityMapEnergyUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/FindingDucksMapEnergyUI.prefab";
        }
        else if (type == typeof(FindDucksGiftBox))
        {
            info.trackV1 = PopupPanelType.FindDucksGiftBox;
            info.url = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapUIDucksPromo.prefab";
        }
        else if (type == typeof(ToyCarRacingActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Start.prefab";
        }
        else if (type == typeof(ToyCarRacingActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Main.prefab";
        }
        else if (type == typeof(ToyCarRacingActivitySelectTeamUI))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingActivitySelectTeamUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Choose.prefab";
        }
        else if (type == typeof(ToyCarRacingActivityStartRaceUI))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingActivityStartRaceUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_Joined.prefab";
        }
        else if (type == typeof(ToyCarRacingLevelQuitConfirm))
        {
            info.trackV1 = PopupPanelType.ToyCarRacingLevelQuitConfirmUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventToyCar/ToyCarRacing_GiveUp.prefab";
        }
        else if (type == typeof(BakeEventLevelQuitConfirm))
        {
            info.trackV1 = PopupPanelType.BakeEventLevelQuitConfirmUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventGiveUp.prefab";
        }
        else if (type == typeof(BakeActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.BakeActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventStart.prefab";
        }
        else if (type == typeof(BakeActivityMainUI))
        {
            info.trackV1 = PopupPanelType.BakeActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventBakingEvent/BakingEventExchange.prefab";
        }
        else if (type == typeof(HalloweenActivityBuyEnergyUI))
        {
            info.trackV1 = PopupPanelType.HalloweenActivityChanceUI;
            info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_BuyCandies.prefab";
        }
        else if (type == typeof(HalloweenActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.HalloweenActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenInfoPopup.prefab";
        }
        else if (type == typeof(HalloweenActivityMainUI))
        {
            info.trackV1 = PopupPanelType.HalloweenActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenIntroPopup.prefab";
        }
        else if (type == typeof(HalloweenActivityStatusUI))
        {
            info.trackV1 = PopupPanelType.HalloweenActivityStatusUI;
            info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenAwardBox.prefab";
        }
        else if (type == typeof(HalloweenActivityPreIntroUI))
        {
            info.trackV1 = PopupPanelType.HalloweenActivityPreIntroUI;
            info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/HalloweenPreEventInfoPopup.prefab";
        }
        else if (type == typeof(HalloweenPromptQuitLevel))
        {
            info.trackV1 = PopupPanelType.HalloweenAttemptsLostPopupUI;
            info.url = "Assets/Art/AbResources/Activity/HalloweenEvent/Halloween_AttemptsLostPopup.prefab";
        }
        else if (type == typeof(BoardGameActivityMainUI))
        {
            info.trackV1 = PopupPanelType.BoardGameActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/BoardGame/BoardGameMain.prefab";
        }
        else if (type == typeof(BoardGameActivityIntroUI))
        {
            info.trackV1 = PopupPanelType.BoardGameActivityIntroUI;
            info.url = "Assets/Art/AbResources/Activity/BoardGame/BoardGameDescription.prefab";
        }
        else if (type == typeof(BoardGameActivityRandomView))
        {
            info.trackV1 = PopupPanelType.BoardGameActivityRandomViewUI;
            info.url = "Assets/Art/AbResources/Activity/BoardGame/BoardGameRandomView.prefab";
        }
        else if (type == typeof(ChristmasLoginActivityPreUI))
        {
            info.trackV1 = PopupPanelType.ChristmasLoginActivityPreUI;
            info.url = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginMain.prefab";
        }
        else if (type == typeof(ChristmasLoginActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ChristmasLoginActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ChristmasLogin/ChristmasLoginCalendar.prefab";
        }
        else if (type == typeof(ThanksGivingSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ThanksGivingSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ThanksgivingSale/ThanksgivingPurchase.prefab";
        }
        else if (type == typeof(UpdateGameBox))
        {
            info.trackV1 = PopupPanelType.UpdateGameBox;
            info.url = "Popup/UpdateGamePanel";
        }
        else if (type == typeof(UnlimitedStartPropTutorialBox))
        {
            info.trackV1 = PopupPanelType.UnlimitedStartPropTutorialBox;
            info.url = "Popup/UnlimitedStartPropTutorialBox";
        }        
        else if (type == typeof(SnowBallActivityPictureUI))
        {
            info.trackV1 = PopupPanelType.SnowBallActivityPictureUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallPostcard.prefab";
        }
        else if (type == typeof(SnowBallActivityTutoUI))
        {
            info.trackV1 = PopupPanelType.SnowBallActivityTutoUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallNotice.prefab";
        }
        else if (type == typeof(SnowBallActivityInfoUI))
        {
            info.trackV1 = PopupPanelType.SnowBallActivityInfoUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallExplain.prefab";
        }
        else if (type == typeof(SnowBallActivityMainUI))
        {
            info.trackV1 = PopupPanelType.SnowBallActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/MapUISnowBallBox.prefab";
        }
        else if (type == typeof(SnowBallPomptAddFive))
        {
            info.trackV1 = PopupPanelType.SnowBallPomptAddFiveUI;
            info.url = "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallGiveUp.prefab";
            
        }
        else if (type == typeof(NewYearGiftPreOpenBox))
        {
            info.trackV1 = PopupPanelType.NewYearSalePreOpenUI;
            info.url = "Assets/Art/AbResources/Activity/NewYearSale/NewYearSale_ForeshownPopup.prefab";
        }
        else if (type == typeof(NewYearGiftBox))
        {
            info.trackV1 = PopupPanelType.NewYearSaleMainUI;
            info.url = "Assets/Art/AbResources/Activity/NewYearSale/NewYearSale_BuyPopup.prefab";
        }
        else if (type == typeof(ChristmasSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ChristmasSaleMainUI;
            info.url = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSalePurchase.prefab";
        }
        else if (type == typeof(ChristmasSalePreStartBox))
        {
            info.trackV1 = PopupPanelType.ChristmasSalePreStartBox;
            info.url = "Assets/Art/AbResources/Activity/ChristmasSale/ChristmasSaleBeforeStart.prefab";
        }
        else if (type == typeof(TimeLimitedDecorActivityOpenMailUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityOpenMailUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedStartLetter.prefab";
        }
        else if (type == typeof(TimeLimitedDecorActivityHouseBriefUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityHouseBriefUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedRoomIntro.prefab";
        }
        else if (type == typeof(TimeLimitedDecoActivityEndPromptUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityEndPromptUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedEndPromptPanel.prefab";
        }
        else if (type == typeof(TimeLimitedDecorActivityAddInspirationPromptUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityAddInspirationPromptUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedAddInspiration.prefab";
        }
        else if (type == typeof(TimeLimitedDecorActivityRuleUI))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityRuleUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedRuleDescription.prefab";
        }
        else if (type == typeof(SkinPreviewUI))
        {
            info.trackV1 = PopupPanelType.SkinPreviewBox;
            info.url = "Popup/SkinPreviewUI";
        }
        else if (type == typeof(WinterSaleActivityPreopenUI))
        {
            info.trackV1 = PopupPanelType.WinterSalePreopenUI;
            info.url = "Assets/Art/AbResources/Activity/WinterSale/WinterSale_ForeshownPopup.prefab";
        }
        else if (type == typeof(WinterSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.WinterSaleMainUI;
            info.url = "Assets/Art/AbResources/Activity/WinterSale/WinterSale_BuyPopup.prefab"; 
        }
        else if (type == typeof(TimeLimitedDecorActivityTaskFinishView))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecorActivityTaskFinishBox;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedDecorTaskPanel.prefab";
        }
        else if (type == typeof(TimeLimitedDecoAddFive))
        {
            info.trackV1 = PopupPanelType.TimeLimitedDecoAddFiveUI;
            info.url = "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/TimeLimitedGiveUp.prefab";

        }
        else if (type == typeof(ValentineSaleActivityPreopenUI))
        {
            info.trackV1 = PopupPanelType.ValentineSalePreopenUI;
            info.url = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_ForeshownPopup.prefab";
        }
        else if (type == typeof(ValentineSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.ValentineSaleMainUI;
            info.url = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_BuyPopup.prefab";
        }
        else if (type == typeof(BirdLoginMainUI))
        {
            info.trackV1 = PopupPanelType.BirdLoginMainUI;
            // The tracking type follows the class name, but the prefab comes from the
            // ValentineSale folder.
            info.url = "Assets/Art/AbResources/Activity/ValentineSale/ValentineSale_ExplainPopup.prefab";
        }
        else if (type == typeof(CombinationTeaSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.CombinationTeaSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ASetofNewSales_Tea/ASetofNewSales_Tea.prefab";
        }
        else if(type == typeof(CombinationSofaSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.CombinationSofaSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ASetofNewSales_Sofa/ASetofNewSales_Sofa.prefab";
        }
        else if(type == typeof(CombinationClockSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.CombinationClockSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ASetofNewSales_Clock/ASetofNewSales_Clock.prefab";
        }
        else if(type == typeof(CombinationPackageSaleActivityMainUI))
        {
            info.trackV1 = PopupPanelType.CombinationPackageSaleActivityMainUI;
            info.url = "Assets/Art/AbResources/Activity/ASetofNewSales_Package/ASetofNewSales_Package.prefab";
        }
        // Fields not set above keep PopupPanelAnimInfo's defaults. Callers add data, wayType,
        // trackV3, trackV4 or onLoadDone afterwards.
        return info;
    }

    /// <summary>
    /// Builds an Alert info directly instead of through the mapping, because the prefab depends on
    /// alertType: the enum name is appended, so AlertType.Close gives Popup/Alert_Close. trackV1
    /// takes the caller's type, so one Alert class can be tracked under many names.
    /// </summary>
    public void ShowAlert(PopupPanelType type, AlertInfo data, AlertType alertType = AlertType.Close)
    {
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = typeof(Alert);
        info.url = "Popup/Alert_" + alertType;
        info.trackV1 = type;
        info.data = data;
        ShowBox(info);
    }

    /// <summary>
    /// No url is set, because closing never loads anything. The close info needs only the type, the
    /// tracking type and the close reason.
    /// </summary>
    public void HideAlert(PopupPanel popup, PopupPanelType type, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = typeof(Alert);
        info.trackV1 = type;
        info.trackV3 = (int)closeType;
        // The caller supplies the popup to close. The manager keeps no list of open panels, so
        // every Hide method needs it passed in.
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Send and Ask are both tracked as SendMessageBox; any other action type leaves trackV1 at its
    /// default. trackV4 holds data.type as text, produced by string.Format.
    /// </summary>
    public void ShowSendMessageBox(SendMessageInfo data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SendMessageBox>();
        if (data.actionType == FriendActionType.Send)
        {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        else if (data.actionType == FriendActionType.Ask)
        {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        info.data = data;
        info.trackV4 = string.Format("{0}", data.type);
        ShowBox(info);
    }

    public void HideSendMessageBox(PopupPanel popup, SendMessageInfo data, PopupPanelCloseType closeType)
    {
        // Built from the same mapping as the show, so the close info carries the same type and
        // url.
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SendMessageBox>();
        if (data.actionType == FriendActionType.Send)
        {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        else
        {
            info.trackV1 = PopupPanelType.SendMessageBox;
        }
        info.trackV3 = (int)closeType;
        info.trackV4 = string.Format("{0}", data.type);
        // When data.exitEvent exists and returns true for data.data, the hide uses wayType
        // Recover; otherwise wayType keeps its default.
        if (data != null && data.exitEvent != null && data.exitEvent(data.data))
        {
            info.wayType = PopupPanelWayType.Recover;
        }
        popup.HidePopupPanel(info);
    }
    /// <summary>
    /// A cancelled purchase shows nothing and logs nothing. Success, Failed, ServerError and
    /// Invalid each get their own tracking type, and any other result is logged and dropped.
    /// trackV4 records data.item.iapID, so data.item must be set for those four results.
    /// </summary>
    public void ShowPurchasePromptBox(PurchasePromptBoxInfo data)
    {
        if(data.type == QuabeRex.Purchase.MTPurchaseResult.Cancel)
        {
            return;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PurchasePromptBox>();
        if (data.type == QuabeRex.Purchase.MTPurchaseResult.Success)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Succ;
        }
        else if (data.type == QuabeRex.Purchase.MTPurchaseResult.Failed)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Failed;
        }
        else if (data.type == QuabeRex.Purchase.MTPurchaseResult.ServerError)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_ServerError;
        }
        else if (data.type == QuabeRex.Purchase.MTPurchaseResult.Invalid)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Invalid;
        }
        else
        {
            MTDebug.LogError("ShowPurchasePromptBox type = " + data.type);
            return;
        }
        info.data = data;
        info.trackV4 = data.item.iapID;
        ShowBox(info);
    }

    /// <summary>
    /// Repeats the result mapping, so the close is tracked under the same type as the open. A
    /// result outside the four is logged, and the method returns without calling HidePopupPanel.
    /// </summary>
    public void HidePurchasePromptBox(PopupPanel popup, PurchasePromptBoxInfo data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PurchasePromptBox>();
        if (data.type == QuabeRex.Purchase.MTPurchaseResult.Success)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Succ;
        }
        else if (data.type == QuabeRex.Purchase.MTPurchaseResult.Failed)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Failed;
        }
        else if (data.type == QuabeRex.Purchase.MTPurchaseResult.ServerError)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_ServerError;
        }
        else if (data.type == QuabeRex.Purchase.MTPurchaseResult.Invalid)
        {
            info.trackV1 = PopupPanelType.PurchasePromptBox_Invalid;
        }
        else
        {
            MTDebug.LogError("HidePurchasePromptBox type = " + data.type);
            return;
        }
        // exitEvent receives data.parameter, and a true result asks for Recover. trackV3 is always
        // Confirm for this box, whatever closed it.
        if (data != null && data.exitEvent != null && data.exitEvent(data.parameter))
        {
            info.wayType = PopupPanelWayType.Recover;
        }
        info.trackV3 = (int)PopupPanelCloseType.Confirm;
        info.trackV4 = data.item.iapID;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// wayType comes from the caller. Nothing here stores it, so HideEnergyBox needs the caller to
    /// pass it again.
    /// </summary>
    public void ShowEnergyBox(EnergyBoxInfo  data, PopupPanelWayType wayType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EnergyBox>();
        info.data = data;
        info.wayType = wayType;
        ShowBox(info);
    }

    /// <summary>
    /// trackV4 defaults to an empty string when the caller has no extra tracking value.
    /// </summary>
    public void HideEnergyBox(PopupPanel popup, PopupPanelWayType wayType, PopupPanelCloseType closeType, string trackV4 = "")
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EnergyBox>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = trackV4;
        popup.HidePopupPanel(info);
    }
    public void ShowNotiPromptBox(NoticeBoxInfo data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NoticeBox>();
        info.data = data;
        ShowBox(info);
    }

    public void HideNotiPromptBox(PopupPanel popup, NoticeBoxInfo data, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NoticeBox>();
        // Same exit rule as the send message box: a true result from exitEvent for data.parameter
        // turns the hide into a Recover.
        if (data != null && data.exitEvent != null && data.exitEvent(data.parameter))
        {
            info.wayType = PopupPanelWayType.Recover;
        }
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Checks prices first. If DiamondShopBox.PriceAvailable fails, nothing is queued and false is
    /// returned; the network box is shown only when auto is false, so automatic openings fail
    /// quietly. True means the request reached ShowBox, not that the panel is visible yet.
    /// </summary>
    public bool ShowDiamondShopBox(DiamondShopBoxInfo data, bool auto = false)
    {
        if (!DiamondShopBox.PriceAvailable(data))
        {
            if(!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DiamondShopBox>();
        info.data = data;
        ShowBox(info);
        return true;
    }

    /// <summary>
    /// The close reason is always BackButton here; callers cannot pass another.
    /// </summary>
    public void HideDiamondShopBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DiamondShopBox>();
        info.trackV3 = (int)PopupPanelCloseType.BackButton;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// trackV4 holds the item's system id from UserModel.GetSystemId, built from data.type cast to
    /// SysteItemType and from data.id. HidePropBuyBox builds it from the same fields, so the open
    /// and the close carry the same id.
    /// </summary>
    public void ShowPropBuyBox(PropBuyInfo  data, PopupPanelWayType wayType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PropBuyBox>();
        info.data = data;
        info.wayType = wayType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        ShowBox(info);
    }

    public void HidePropBuyBox(PopupPanel popup, PropBuyInfo data, PopupPanelWayType wayType, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PropBuyBox>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Same data and id tracking as ShowPropBuyBox, but opens MorePropBuyPanel, which the mapping
    /// ties to the LevelFailPropBuyBox prefab.
    /// </summary>
    public void ShowMorePropBuyBox(PropBuyInfo data, PopupPanelWayType wayType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MorePropBuyPanel>();
        info.data = data;
        info.wayType = wayType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        ShowBox(info);
    }

    public void HideMorePropBuyBox(PopupPanel popup, PropBuyInfo data, PopupPanelWayType wayType, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MorePropBuyPanel>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Tracks the system id the same way as the buy boxes, using the fields of PropClaimInfo.
    /// </summary>
    public void ShowPropClaimBox(PropClaimInfo data, PopupPanelWayType wayType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PropClaimBox>();
        info.data = data;
        info.wayType = wayType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        ShowBox(info);
    }

    public void HidePropClaimBox(PopupPanel popup, PropClaimInfo data, PopupPanelWayType wayType, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<PropClaimBox>();
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = string.Format("{0}", UserModel.GetSystemId((SysteItemType)data.type, data.id));
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Checks a level and opens its start box. The order matters: editor test mode comes first,
    /// then the lock state, then a pending game bonus. The reason is recorded only after those
    /// checks, so a call stopped by them leaves _lastStartReason unchanged; a missing level config
    /// is checked later and stops the call after the reason is stored.
    /// </summary>
    public void ShowStartBox(int level, PopupPanelWayType wayType, ShowStartBoxReason reason = ShowStartBoxReason.keepSameReason, Action<PopupPanel> onLoadDone = null)
    {
        // With a test level config loaded and no LevelStart panel present, the call switches to
        // the map scene instead of opening anything.
        if (LevelEditorController.testLevelConf != null && LevelStart.Current == null)
        {
            GameManager.Instance.GotoMapScene();
            return;
        }

        // A level status from ActivityManager does two jobs: it lets a level past MaxOpenedLevel
        // through, and below it picks the start box class.
        LevelStatus tmpLevelStatus = ActivityManager.Instance.GetLevelStatus(level);

        // The level counts as locked only when all four conditions hold. Example: with
        // MaxOpenedLevel 100, level 101, no test config, no level status and a bonus level other
        // than 101, the CommingSoon alert is shown. If 101 were the bonus level, the call would go
        // on to open the box.
        if (level > LevelSetConfig.Current.MaxOpenedLevel && LevelEditorController.testLevelConf == null && BonusDataManager.Instance.GetBonusLevel() != level
            && tmpLevelStatus == null)
        {
            AlertInfo info = new AlertInfo();
            // The alert text comes from LangConfig under CommingSoon.textMiddle and goes out
            // through the general ShowAlert path.
            info.content = LangConfig.Current.GetLangByKey("CommingSoon.textMiddle");
            ShowAlert(PopupPanelType.Alert_LevelLocked, info, AlertType.Close);
        }
        else
        {
            // When GameBonusBoxState is 1, the game bonus box opens instead of the start box, and
            // the method returns before the reason is stored.
            if (BonusDataManager.Instance.GameBonusBoxState == 1)
            {
                PopupPanelManager.Current.ShowGameBonusBoxUI();
                return;
            }
            if (reason != ShowStartBoxReason.keepSameReason)
            {
                _lastStartReason = reason;
            }
            // Only fromCurrentFailedLevel counts as a retry. With keepSameReason, isRetry is false
            // even if the stored reason is fromCurrentFailedLevel.
            bool isRetry = reason == ShowStartBoxReason.fromCurrentFailedLevel;
            LevelConfig data = null;
            // In test mode the test config is used whatever level number was passed.
            if (LevelEditorController.testLevelConf != null)
            {
                data = LevelEditorController.testLevelConf;
            }
            else
            {
                // Outside test mode the level number is looked up in GameConfig. A null result
                // stops the call before any start box is queued.
                data = Singleton<GameConfig>.Instance.GetLevel(level);
            }
            // A level with no config gets a locked alert whose text includes the requested level
            // number.
            if (data == null)
            {
                AlertInfo info = new AlertInfo();
                info.content = "Is not opened！(Lv." + level + ")";
                ShowAlert(PopupPanelType.Alert_LevelLocked, info, AlertType.Close);
                return;
            }
            // LevelStart is the default. A level status can choose another start box class, and
            // the mapping then supplies that class's url.
            Type type = typeof(LevelStart);
            if(tmpLevelStatus != null)
            {
                type = tmpLevelStatus.GetStartBoxType();
            }
            PopupPanelAnimInfo startBoxInfo = CreateDefaultPopupPanelAnimInfo(type);
            // Overrides the trackV1 set by the mapping, so retries are tracked apart from first
            // attempts.
            startBoxInfo.trackV1 = isRetry ? PopupPanelType.RetryStartBox : PopupPanelType.StartBox;
            startBoxInfo.data = data;
            startBoxInfo.wayType = wayType;
            // onLoadDone is stored on the info for the opened panel; ShowStartBox does not call it
            // itself.
            startBoxInfo.onLoadDone = onLoadDone;
            // LevelStartBase.IsRetry is static and is set before ShowBox, so the panel can read it
            // even when it opens from the cache within this call.
            LevelStartBase.IsRetry = isRetry;
            ShowBox(startBoxInfo);
        }
    }

    public void HideStartBox(LevelStartBase popup, PopupPanelWayType wayType, PopupPanelCloseType closeType, string trackV4 = "")
    {
        // Asks the open panel for its start box type, so the close info matches whichever start
        // box class was opened.
        Type type = popup.GetStartBoxType();
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo(type);
        info.wayType = wayType;
        info.trackV3 = (int)closeType;
        info.trackV4 = trackV4;
        popup.HidePopupPanel(info);
    }

    public void ShowLevelRequirePreviewBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelRequirePreview>();
        ShowBox(info);
    }

    /// <summary>
    /// As with the diamond shop, the close reason is fixed to BackButton rather than taken from the
    /// caller.
    /// </summary>
    public void HideLevelRequirePreviewBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelRequirePreview>();
        info.trackV3 = (int)PopupPanelCloseType.BackButton;
        popup.HidePopupPanel(info);
    }

    public void ShowCongratulationTip()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CongratulationTip>();
        ShowBox(info);
    }

    public void HideCongratulationTip(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CongratulationTip>();
        info.trackV3 = (int)PopupPanelCloseType.BackButton;
        popup.HidePopupPanel(info);
    }
    
    public void ShowEvaluationBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EvaluationBox>();
        ShowBox(info);
    }

    public void HideEvaluationBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<EvaluationBox>();
        info.trackV3 = (int)PopupPanelCloseType.BackButton;
        popup.HidePopupPanel(info);
    }

    public void ShowCheatBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CheatPanel>();
        ShowBox(info);
    }

    public void HideCheatBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CheatPanel>();
        info.trackV3 = (int)PopupPanelCloseType.BackButton;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// The flag is stored as info.data, boxed as an object, for the panel to read.
    /// </summary>
    public void ShowAdd5Box(bool showFromLevelFaile)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddFiveStep>();
        info.data = showFromLevelFaile;
        ShowBox(info);
    }

    public void HideAdd5Box(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddFiveStep>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowQuitConfirmBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelQuit>();
        ShowBox(info);
    }

    public void HideQuitConfirmBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LevelQuit>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowQuitGameConfirmBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameQuitComfirmBox>();
        ShowBox(info);
    }

    public void HideQuitGameConfirmBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameQuitComfirmBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Opens DailyBonusBox, whose url is a bundle prefab path, not the HopUIDailyBonus Resources
    /// prefab.
    /// </summary>
    public void ShowDailyBonus()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DailyBonusBox>();
        ShowBox(info);
    }

    public void HideDailyBonus(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DailyBonusBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowOpenGiftView(OpenGiftView.Data data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<OpenGiftView>();
        info.data = data;
        ShowBox(info);
    }

    public void HideOpenGiftView(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<OpenGiftView>();
        info.trackV3 = (int)PopupPanelCloseType.Confirm;
        popup.HidePopupPanel(info);
    }

    public void ShowCollectAwardsView(CollectAwardsView.CollectAwardsViewData data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CollectAwardsView>();
        info.data = data;
        ShowBox(info);
    }

    public void HideCollectAwardsView(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CollectAwardsView>();
        info.trackV3 = (int)PopupPanelCloseType.Confirm;
        popup.HidePopupPanel(info);
    }

    public void ShowAddStarBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddStarBox>();
        ShowBox(info);
    }

    public void HideAddStarBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AddStarBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// The id string travels as data. onLoadDone is kept on the info; this class never calls it.
    /// </summary>
    public void ShowTimeSpeedUpBox(string id, PopupPanelWayType wayType, Action<PopupPanel> onLoadDone = null)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeSpeedUpBox>();
        info.data = id;
        info.wayType = wayType;
        info.onLoadDone = onLoadDone;
        ShowBox(info);
    }

    public void HideTimeSpeedUpBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        // Unlike most Hide methods, a null popup is logged and ignored instead of being
        // dereferenced.
        if (popup == null)
        {
            MTDebug.LogError("[PopupPanelManager]HideTimeSpeedUpBox: popup = null");
            return;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeSpeedUpBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowSettingBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SettingBox>();
        ShowBox(info);
    }

    public void HideSettingBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SettingBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowChooseAvatarBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChooseAvatarBox>();
        ShowBox(info);
    }

    public void HideChooseAvatarBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChooseAvatarBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowMailBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailBoxUI>();
        ShowBox(info);
    }

    public void HideMailBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailBoxUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowMailLetterPaper()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailLetterPaper>();
        ShowBox(info);
    }

    public void HideMailLetterPaper(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<MailBoxUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowTaskUpdateUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TaskUpdateShow>();
        ShowBox(info);
    }

    public void HideTaskUpdateUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TaskUpdateShow>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowGameBonusBoxUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameBonusBox>();
        ShowBox(info);
    }

    public void HideGameBonusBoxUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GameBonusBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Same price check as ShowDiamondShopBox. source is kept in trackV4 and data holds the pay
    /// item.
    /// </summary>
    public bool ShowSaleGiftBoxUI(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!CoinSaleGiftBoxPop.PriceAvailable(payItem))
        {
            if(!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CoinSaleGiftBoxPop>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }

    public void HideSaleGiftBoxUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CoinSaleGiftBoxPop>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public bool ShowSaleFeatureGiftBoxUI(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!CoinSaleFeatureGiftBoxPop.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CoinSaleFeatureGiftBoxPop>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }

    public void HideSaleFeatureGiftBoxUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CoinSaleFeatureGiftBoxPop>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Built by hand like ShowAlert, but with a fixed prefab and text from the LangConfig key
    /// Feature_Promotion_Newbie_Mail_Content. It is tracked as Alert_FeatureGiftTip.
    /// </summary>
    public void ShowAlertOKItemAward()
    {
        AlertInfo data = new AlertInfo();
        data.content = LangConfig.Current.GetLangByKey("Feature_Promotion_Newbie_Mail_Content");
        PopupPanelAnimInfo info = new PopupPanelAnimInfo();
        info.popupPanelType = typeof(Alert);
        info.url = "Popup/Alert_OK_ItemAward";
        info.trackV1 = PopupPanelType.Alert_FeatureGiftTip;
        info.data = data;
        ShowBox(info);
    }

    public bool ShowAmazonGiftBox(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!AmazonGiftBox.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AmazonGiftBox>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }

    public void HideAmazonGiftBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AmazonGiftBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// The pre-open box has no price check, unlike ShowHalloweenGiftBox just below, so it is always
    /// passed to ShowBox.
    /// </summary>
    public void ShowHalloweenGiftPreOpenBox(DiamondPayItem payItem, string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenGiftPreOpenBox>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
    }
    /// <summary>
    /// Price check and return value as in ShowDiamondShopBox, with source kept in trackV4.
    /// </summary>
    public bool ShowHalloweenGiftBox(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!HalloweenGiftBox.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenGiftBox>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }

    public void HideHalloweenGiftPreOpenBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenGiftPreOpenBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void HideHalloweenGiftBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenGiftBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowDayOfTheDeadGiftPreOpenBox(DiamondPayItem payItem, string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DayOfTheDeadGiftPreOpenBox>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
    }
    public bool ShowDayOfTheDeadGiftBox(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!DayOfTheDeadGiftBox.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DayOfTheDeadGiftBox>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }

    public void HideDayOfTheDeadGiftPreOpenBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DayOfTheDeadGiftPreOpenBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void HideDayOfTheDeadGiftBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DayOfTheDeadGiftBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public bool ShowFindDucksGiftBox(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!FindDucksGiftBox.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksGiftBox>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }

    public void HideFindDucksGiftBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksGiftBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// The object name goes in as data. A caller that needs the panel once it is loaded passes
    /// onLoadDone.
    /// </summary>
    public void ShowInputNameBox(string objName, Action<PopupPanel> onLoadDone = null)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<InputNameBox>();
        info.data = objName;
        info.onLoadDone = onLoadDone;
        ShowBox(info);
    }

    /// <summary>
    /// No close reason is recorded here; trackV3 keeps its default.
    /// </summary>
    public void HideInputNameBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<InputNameBox>();
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Each failed price check with auto false calls this method, and it does nothing to stop
    /// repeat calls.
    /// </summary>
    public void ShowNetworkDisconnectivityBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NetworkDisconnectivityBox>();
        ShowBox(info);
    }

    public void HideNetworkDisconnectivityBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NetworkDisconnectivityBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowResourcesDownloadBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ResourcesDownloadBox>();
        ShowBox(info);
    }

    public void HideResourcesDownloadBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ResourcesDownloadBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowAreaResourcesReadyBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AreaResourcesReadyBox>();
        ShowBox(info);
    }

    public void HideAreaResourcesReadyBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AreaResourcesReadyBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowNotEnoughStorageBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NotEnoughStorageBox>();
        ShowBox(info);
    }

    public void HideNotEnoughStorageBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NotEnoughStorageBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowUserSyncChooseBox(UserSyncChooseBoxData data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncChooseBox>();
        info.data = data;
        ShowBox(info);
    }

    public void HideUserSyncChooseBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncChooseBox>();
        popup.HidePopupPanel(info);
    }
    
    public void ShowCharacterInfoBox(CharacterInfoBoxData data)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CharacterInfoPanel>();
        info.data = data;
        ShowBox(info);
    }

    public void HideCharacterInfoBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CharacterInfoPanel>();
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// When no areaKey is given, an empty string is passed as data.
    /// </summary>
    public void ShowRoomCompeleteBox(string areaKey = "")
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RoomCompeleteBox>();
        info.data = areaKey;
        ShowBox(info);
    }

    public void HideRoomCompeleteBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RoomCompeleteBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowFB1stLoginAwardBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FB1stLoginAwardBox>();
        ShowBox(info);
    }

    public void HideFB1stLoginAwardBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FB1stLoginAwardBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowFacebookConnectedBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FacebookConnectedBox>();
        ShowBox(info);
    }

    public void HideFacebookConnectedBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FacebookConnectedBox>();
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// data is the choose box instance itself, which gives the confirm box a reference back to it.
    /// </summary>
    public void ShowUserSyncConfirmBox(UserSyncChooseBox userSyncChooseBox)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncConfirmBox>();
        info.data = userSyncChooseBox;
        ShowBox(info);
    }

    public void HideUserSyncConfirmBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UserSyncConfirmBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowRatingGameFeedbackBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingGameFeedbackBox>();
        ShowBox(info);
    }
    public void HideRatingGameFeedbackBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingGameFeedbackBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowNoVideoAdsBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AlertNoAds>();
        ShowBox(info);
    }

    public void HideNoVideoAdsBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<AlertNoAds>();
        popup.HidePopupPanel(info);
    }

    public void ShowVideoAdsRewardBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<VideoAdsRewardBox>();
        ShowBox(info);
    }

    public void HideVideoAdsRewardBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<VideoAdsRewardBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowRatingTransistionPopup()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingTransistionPopup>();
        ShowBox(info);
    }

    public void HideRatingTransistionPopup(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<RatingTransistionPopup>();
        popup.HidePopupPanel(info);
    }

    public void ShowLanguageSettingBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LanguageSettingBox>();
        ShowBox(info);
    }

    public void HideLanguageSettingBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LanguageSettingBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowLanguageSettingComfirmBox(string curLangCode)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LanguageSettingComfirmBox>();
        info.data = curLangCode;
        ShowBox(info);
    }

    public void HideLanguageSettingComfirmBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LanguageSettingComfirmBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowDeepLinkAwardErrorBox(string msgId)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DeepLinkAwardErrorBox>();
        info.data = msgId;
        ShowBox(info);
    }

    public void HideDeepLinkAwardErrorBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<DeepLinkAwardErrorBox>();
        popup.HidePopupPanel(info);
    }
    /// <summary>
    /// isAutoShow travels as boxed data. The default false is used when the box is opened by hand.
    /// </summary>
    public void ShowFoodTruckActivityMainUI(bool isAutoShow = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FoodTruckActivityMainUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void  HideFoodTruckActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FoodTruckActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowSaveMoneyActivityBox(bool isAutoShow = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SaveMoneyActivityBox>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideSaveMoneyActivityBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SaveMoneyActivityBox>();
        popup.HidePopupPanel(info);
    }
    public void ShowBalloomPromptAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BalloonCollectPromptAddFive>();
        ShowBox(info);
    }

    public void HideBalloomPromptAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BalloonCollectPromptAddFive>();
        popup.HidePopupPanel(info);
    }

    public void ShowBalloonActivityMainUI(bool isAutoShow = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BalloonActivityMainUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideBalloonActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BalloonActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowLuckyStreakActivityMainUI(string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LuckyStreakActivityMainUI>();
        info.data = source;
        ShowBox(info);
    }

    public void HideLuckyStreakActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LuckyStreakActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowLuckyStreakPomptAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LuckyStreakPomptAddFive>();
        ShowBox(info);
    }

    public void HideLuckyStreakPomptAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<LuckyStreakPomptAddFive>();
        popup.HidePopupPanel(info);
    }

    public void ShowConfirmBox(ConfirmBoxInfo confirmInfo)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ConfirmBox>();
        info.data = confirmInfo;
        ShowBox(info);
    }

    public void HideConfirmBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ConfirmBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowBeachActivityBuyEnergyUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityBuyEnergyUI>();
        ShowBox(info);
    }

    public void HideBeachActivityBuyEnergyUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityBuyEnergyUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowBeachActivityIntroUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityIntroUI>();
        ShowBox(info);
    }

    public void HideBeachActivityIntroUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityIntroUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowBeachActivityMainUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityMainUI>();
        ShowBox(info);
    }

    public void HideBeachActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityMainUI>();
        popup.HidePopupPanel(info);
    }
    public void ShowBeachActivityStatusUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityStatusUI>();
        ShowBox(info);
    }

    public void HideBeachActivityStatusUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BeachActivityStatusUI>();
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// The flag goes into a static field before ShowBox instead of into info.data, so it must be
    /// set first, and every SummerPromptQuitLevel instance sees the same value.
    /// </summary>
    public void ShowSummerPromptQuitLevel(bool quitLevelFail)
    {
        SummerPromptQuitLevel.quitLevelFail = quitLevelFail;
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SummerPromptQuitLevel>();
        ShowBox(info);
    }
    public void HideSummerPromptQuitLevel(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SummerPromptQuitLevel>();
        popup.HidePopupPanel(info);
    }

    public void ShowWorldMap()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<WorldMapBox>();
        ShowBox(info);
    }
    public void HideWorldMap(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<WorldMapBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowObstaclesIntroducePanel(string videoName)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ObstaclesIntroducePanel>();
        info.data = videoName;
        ShowBox(info);
    }

    public void HideObstaclesIntroducePanel(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ObstaclesIntroducePanel>();
        popup.HidePopupPanel(info);
    }

    public void ShowFindDucksActivityMainUI(bool isAutoShow = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityMainUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideFindDucksActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowFindDucksActivityMapEnegyUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityMapEnergyUI>();
        ShowBox(info);
    }

    public void HideFindDucksActivityMapEnegyUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<FindDucksActivityMapEnergyUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowToyCarRacingActivityIntroUI(bool isAutoShow = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityIntroUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideToyCarRacingActivityIntroUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityIntroUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowToyCarRacingActivityMainUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityMainUI>();
        ShowBox(info);
    }

    public void HideToyCarRacingActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowToyCarRacingActivitySelectTeamUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivitySelectTeamUI>();
        ShowBox(info);
    }

    public void HideToyCarRacingActivitySelectTeamUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivitySelectTeamUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowToyCarRacingActivityStartRaceUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityStartRaceUI>();
        ShowBox(info);
    }

    public void HideToyCarRacingActivityStartRaceUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingActivityStartRaceUI>();
        popup.HidePopupPanel(info);
    }
    
    public void ShowToyCarRacingLevelQuitConfirm()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingLevelQuitConfirm>();
        ShowBox(info);
    }

    public void HideToyCarRacingLevelQuitConfirm(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ToyCarRacingLevelQuitConfirm>();
        popup.HidePopupPanel(info);
    }

    public void ShowBakeActivityIntroUI(bool isAutoShow)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeActivityIntroUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideBakeActivityIntroUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeActivityIntroUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowBakeActivityMainUI(bool isAutoShow)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeActivityMainUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideBakeActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeActivityMainUI>();
        popup.HidePopupPanel(info);
    }
    public void ShowBakeEventLevelQuitConfirm()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeEventLevelQuitConfirm>();
        ShowBox(info);
    }

    public void HideBakeEventLevelQuitConfirm(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BakeEventLevelQuitConfirm>();
        popup.HidePopupPanel(info);
    }
    public void ShowHalloweenActivityBuyEnergyUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityBuyEnergyUI>();
        ShowBox(info);
    }

    public void HideHalloweenActivityBuyEnergyUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityBuyEnergyUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowHalloweenActivityIntroUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityIntroUI>();
        ShowBox(info);
    }

    public void HideHalloweenActivityIntroUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityIntroUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowHalloweenActivityMainUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityMainUI>();
        ShowBox(info);
    }

    public void HideHalloweenActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityMainUI>();
        popup.HidePopupPanel(info);
    }
    public void ShowHalloweenActivityStatusUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityStatusUI>();
        ShowBox(info);
    }

    public void HideHalloweenActivityStatusUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityStatusUI>();
        popup.HidePopupPanel(info);
    }
    public void ShowHalloweenActivityPreIntroUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityPreIntroUI>();
        ShowBox(info);
    }

    public void HideHalloweenActivityPreIntroUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenActivityPreIntroUI>();
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Same static-field hand-off as ShowSummerPromptQuitLevel, here for HalloweenPromptQuitLevel.
    /// </summary>
    public void ShowHalloweenPromptQuitLevel(bool quitLevelFail)
    {
        HalloweenPromptQuitLevel.quitLevelFail = quitLevelFail;
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenPromptQuitLevel>();
        ShowBox(info);
    }
    public void HideHalloweenPromptQuitLevel(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<HalloweenPromptQuitLevel>();
        popup.HidePopupPanel(info);
    }

    public void ShowNewYearPreOpenGiftBox(DiamondPayItem payItem, string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NewYearGiftPreOpenBox>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
    }
    public void HideNewYearPreOpenGiftBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NewYearGiftPreOpenBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Price check and return value as in ShowDiamondShopBox; the pre-open variant above has no
    /// such check.
    /// </summary>
    public bool ShowNewYearGiftBox(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!NewYearGiftBox.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NewYearGiftBox>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }

    public void HideNewYearGiftBox(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<NewYearGiftBox>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// An empty list returns false without the network box, even when auto is false. Otherwise
    /// every item must pass PriceAvailable, and the first failure ends the loop. The list is not
    /// attached to the info; only source is, as text in trackV4.
    /// </summary>
    public bool ShowThanksGivingSaleMainUI(List<DiamondPayItem> payItems,int source,bool auto = false)
    {
        if(payItems.Count <=0)
        {
            return false;
        }
        for (int i = 0; i < payItems.Count; i++)
        {
            if (!ThanksGivingSaleActivityMainUI.PriceAvailable(payItems[i]))
            {
                if (!auto)
                {
                    Current.ShowNetworkDisconnectivityBox();
                }
                return false;
            }
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ThanksGivingSaleActivityMainUI>();
        info.trackV4 = source.ToString();
        ShowBox(info);
        return true;
    }
    public void HideThanksGivingSaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ThanksGivingSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public void ShowGuitarStreakActivityMainUI(string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GuitarStreakActivityMainUI>();
        info.data = source;
        ShowBox(info);
    }

    public void HideGuitarStreakActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GuitarStreakActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowGuitarStreakPomptAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GuitarStreakPomptAddFive>();
        ShowBox(info);
    }

    public void HideGuitarStreakPomptAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<GuitarStreakPomptAddFive>();
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Passes only onLoadDone. No data goes with this box.
    /// </summary>
    public void ShowSnowBallActivityPictureUI(Action<PopupPanel> onLoadDone) {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityPictureUI>();
        info.onLoadDone = onLoadDone;
        ShowBox(info);
    }

    public void HideSnowBallActivityPictureUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityPictureUI>();
        popup.HidePopupPanel(info);
    }
    /// <summary>
    /// source goes into data here, whereas the sale boxes put it in trackV4.
    /// </summary>
    public void ShowSnowBallActivityTutoUI(string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityTutoUI>();
        info.data = source;
        ShowBox(info);
    }

    public void HideSnowBallActivityTutoUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityTutoUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowSnowBallActivityInfoUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityInfoUI>();
        ShowBox(info);
    }

    public void HideSnowBallActivityInfoUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityInfoUI>();
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// showType is an int passed through as boxed data; the panel decides what its values mean.
    /// </summary>
    public void ShowSnowBallActivityMainUI(int showType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityMainUI>();
        info.data = showType;
        ShowBox(info);
    }

    public void HideSnowBallActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallActivityMainUI>();
        popup.HidePopupPanel(info);
    }
    
    public void ShowSnowBallPomptAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallPomptAddFive>();
        ShowBox(info);
    }
    public void HideSnowBallPomptAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SnowBallPomptAddFive>();
        popup.HidePopupPanel(info);
    }
    /// <summary>
    /// The bool is passed as boxed data, as the other activity panels do with isAutoShow.
    /// </summary>
    public void ShowChristmasLoginActivityPreUI(bool isPreOpenValue)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasLoginActivityPreUI>();
        info.data = isPreOpenValue;
        ShowBox(info);
    }
    public void HideChristmasLoginActivityPreUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasLoginActivityPreUI>();
        popup.HidePopupPanel(info);
    }
    public void ShowChristmasLoginActivityMainUI(bool isForcePopupValue)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasLoginActivityMainUI>();
        info.data = isForcePopupValue;
        ShowBox(info);
    }
    public void HideChristmasLoginActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasLoginActivityMainUI>();
        popup.HidePopupPanel(info);
    }

    public void ShowUpdateGameBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UpdateGameBox>();
        ShowBox(info);
    }

    public void HideUpdateGameBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UpdateGameBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowUnlimitedPropBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UnlimitedStartPropTutorialBox>();
        ShowBox(info);
    }

    public void HideUnlimitedPropBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<UnlimitedStartPropTutorialBox>();
        popup.HidePopupPanel(info);
    }
    public void ShowBoardGameActivityMainUI(bool isAutoShow = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityMainUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideBoardGameActivityMainUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityMainUI>();
        popup.HidePopupPanel(info);
    }
    public void ShowBoardGameActivityRandomView()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityRandomView>();
        ShowBox(info);
    }

    public void HideBoardGameActivityRandomView(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityRandomView>();
        popup.HidePopupPanel(info);
    }
    public void ShowBoardGameActivityIntroUI(bool isAutoShow = false)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityIntroUI>();
        info.data = isAutoShow;
        ShowBox(info);
    }

    public void HideBoardGameActivityIntroUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BoardGameActivityIntroUI>();
        popup.HidePopupPanel(info);
    }
    /// <summary>
    /// Same rules as ShowThanksGivingSaleMainUI: an empty list returns false, every item must pass
    /// PriceAvailable, and only source is attached as text.
    /// </summary>
    public bool ShowChristmasSaleMainUI(List<DiamondPayItem> payItems, int source, bool auto = false)
    {
        if (payItems.Count <= 0)
        {
            return false;
        }
        for (int i = 0; i < payItems.Count; i++)
        {
            if (!ChristmasSaleActivityMainUI.PriceAvailable(payItems[i]))
            {
                if (!auto)
                {
                    Current.ShowNetworkDisconnectivityBox();
                }
                return false;
            }
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasSaleActivityMainUI>();
        info.trackV4 = source.ToString();
        ShowBox(info);
        return true;
    }
    public void HideChristmasSaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    public void ShowChristmasSalePreStartUI()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasSalePreStartBox>();
        ShowBox(info);
    }
    public void HideChristmasSalePreStartUI(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ChristmasSalePreStartBox>();
        popup.HidePopupPanel(info);
    }

    public void ShowSkinPreviewBox()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SkinPreviewUI>();
        ShowBox(info);
    }

    /// <summary>
    /// The close info sets wayType to Normal explicitly instead of leaving the default; the
    /// TimeLimited decor hides below do the same.
    /// </summary>
    public void HideSkinPreviewBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<SkinPreviewUI>();
        info.wayType = PopupPanelWayType.Normal;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Like the other pre-open boxes, this shows without a price check.
    /// </summary>
    public void ShowWinterPreOpenUI(DiamondPayItem payItem, string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<WinterSaleActivityPreopenUI>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
    }
    public void HideWinterSalePreOpenUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<WinterSaleActivityPreopenUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Price check and return value as in ShowDiamondShopBox.
    /// </summary>
    public bool ShowWinterSaleMainUI(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!WinterSaleActivityMainUI.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<WinterSaleActivityMainUI>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }
    public void HideWinterSaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<WinterSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// The two callbacks are wrapped in the panel's BoxParamInfo, so they travel as the single data
    /// object.
    /// </summary>
    public void ShowTimeLimitedDecorFinishTaskBox(Action cancelBC, Action confirmBC)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeLimitedDecorActivityTaskFinishView>();
        TimeLimitedDecorActivityTaskFinishView.BoxParamInfo infoParam = new TimeLimitedDecorActivityTaskFinishView.BoxParamInfo();
        infoParam.cancleAction = cancelBC;
        infoParam.confirmAction = confirmBC;
        info.data = infoParam;
        ShowBox(info);
    }

    public void HideTimeLimitedDecorFinishTaskBox(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeLimitedDecorActivityTaskFinishView>();
        info.wayType = PopupPanelWayType.Normal;
        popup.HidePopupPanel(info);
    }

    public void ShowTimeLimitedDecoAddFive()
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeLimitedDecoAddFive>();
        ShowBox(info);
    }

    public void HideTimeLimitedDecoAddFive(PopupPanel popup)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<TimeLimitedDecoAddFive>();
        info.wayType = PopupPanelWayType.Normal;
        popup.HidePopupPanel(info);
    }

    public void ShowValentineSalePreOpenUI(DiamondPayItem payItem, string source)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ValentineSaleActivityPreopenUI>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
    }

    public void HideValentineSalePreOpenUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ValentineSaleActivityPreopenUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// Price check and return value as in ShowDiamondShopBox, with the pay item as data.
    /// </summary>
    public bool ShowValentineSaleMainUI(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!ValentineSaleActivityMainUI.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ValentineSaleActivityMainUI>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }
    public void HideValentineSaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<ValentineSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    /// <summary>
    /// The source enum goes in data, and closeOpenSaleUI, a plain string that defaults to No, goes
    /// in trackV4.
    /// </summary>
    public void ShowBirdLoginMainUI(ValentineLoveGiftPanelSource source, string closeOpenSaleUI="No")
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BirdLoginMainUI>();
        info.data = source;
        info.trackV4 = closeOpenSaleUI;
        ShowBox(info);
    }

    public void HideBirdLoginMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<BirdLoginMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    /// <summary>
    /// All four Combination sale boxes share the price check and return rules of
    /// ShowDiamondShopBox; only the panel class differs.
    /// </summary>
    public bool ShowCombination_Clock_SaleMainUI(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!CombinationClockSaleActivityMainUI.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CombinationClockSaleActivityMainUI>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }
    public void HideCombination_Clock_SaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CombinationClockSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public bool ShowCombination_Package_SaleMainUI(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!CombinationPackageSaleActivityMainUI.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CombinationPackageSaleActivityMainUI>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }
    public void HideCombination_Package_SaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CombinationPackageSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public bool ShowCombination_Sofa_SaleMainUI(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!CombinationSofaSaleActivityMainUI.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CombinationSofaSaleActivityMainUI>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }
    public void HideCombination_Sofa_SaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CombinationSofaSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }

    public bool ShowCombination_Tea_SaleMainUI(DiamondPayItem payItem, string source, bool auto = false)
    {
        if (!CombinationTeaSaleActivityMainUI.PriceAvailable(payItem))
        {
            if (!auto)
            {
                Current.ShowNetworkDisconnectivityBox();
            }
            return false;
        }
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CombinationTeaSaleActivityMainUI>();
        info.data = payItem;
        info.trackV4 = source;
        ShowBox(info);
        return true;
    }

    /// <summary>
    /// As with the other sale hides, the close reason from the caller is stored in trackV3 as its
    /// int value.
    /// </summary>
    public void HideCombination_Tea_SaleMainUI(PopupPanel popup, PopupPanelCloseType closeType)
    {
        PopupPanelAnimInfo info = CreateDefaultPopupPanelAnimInfo<CombinationTeaSaleActivityMainUI>();
        info.trackV3 = (int)closeType;
        popup.HidePopupPanel(info);
    }
    }
